// Stand-in for the host's progress window. The host runs the work on a thread behind a modal
// progress window and runs the closing callback on the window's thread when the work closes it;
// this stand-in shows no window: ShowProgressWindow waits for the work thread, then runs the
// callback the work left, on the calling thread. The stop button's cancellation source is kept for
// the work to check.
using System;
using System.Threading;
using System.Windows;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Runs work behind a progress window.
    /// </summary>
    public static class VALVARIAProgressWindowHelp
    {
        private static Thread _workThread;
        private static Action _closeCallback;
        private static CancellationTokenSource _stopSource = new CancellationTokenSource();

        /// <summary>
        /// Prepares the helper for a window owned by the given window (or the main window).
        /// </summary>
        public static void Initialize(Window owner)
        {
            _workThread = null;
            _closeCallback = null;
            _stopSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Starts the work, given its argument, on a thread of its own (as the host's
        /// ParameterizedThreadStart, which method groups and lambdas convert to).
        /// </summary>
        public static void StartWorkThread(ParameterizedThreadStart work, object argument)
        {
            StartWorkThread(() => work(argument));
        }

        /// <summary>
        /// Shows or hides the window's stop button (the stand-in has no window, so no button).
        /// </summary>
        public static void ShowStopButton(bool show)
        {
        }

        /// <summary>
        /// The source the stop button cancels; the work checks it.
        /// </summary>
        public static CancellationTokenSource GetStopSource()
        {
            return _stopSource;
        }

        /// <summary>
        /// Shows the progress message and moves the bar to the given step.
        /// </summary>
        public static void RefreshProgress(string message, int step)
        {
            RefreshProgress(message);
        }

        /// <summary>
        /// Prepares the window with its header text.
        /// </summary>
        public static void InitializeProgressWindow(string message)
        {
        }

        /// <summary>
        /// Starts the work on a thread of its own.
        /// </summary>
        public static void StartWorkThread(ThreadStart work)
        {
            _workThread = new Thread(work);
            _workThread.IsBackground = true;
            _workThread.Start();
        }

        /// <summary>
        /// Shows the window until the work closes it: here, waits for the work, then runs the
        /// closing callback it left.
        /// </summary>
        public static void ShowProgressWindow()
        {
            if (_workThread != null)
            {
                _workThread.Join();
            }

            Action callback = _closeCallback;
            _closeCallback = null;
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Shows the progress message.
        /// </summary>
        public static void RefreshProgress(string message)
        {
        }

        /// <summary>
        /// Closes the window from the work thread; the callback runs once it is closed.
        /// </summary>
        public static void CloseProgressWindow(Action callback = null)
        {
            _closeCallback = callback;
        }
    }
}
