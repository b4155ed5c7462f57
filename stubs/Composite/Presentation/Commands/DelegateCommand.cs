// Stand-in for Prism v1's DelegateCommand<T>: an ICommand that calls the delegates it is given.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Composite.Presentation.Commands
{
    /// <summary>
    /// A command whose Execute and CanExecute call the given delegates with the command parameter.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        #region Fields

        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        #endregion

        #region Constructors

        /// <summary>
        /// A command that is always executable and calls <paramref name="executeMethod"/>.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null)
        {
        }

        /// <summary>
        /// A command that calls <paramref name="executeMethod"/> and asks
        /// <paramref name="canExecuteMethod"/> (true when null) whether it may run.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            if (executeMethod == null)
            {
                throw new ArgumentNullException(nameof(executeMethod));
            }
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        #endregion

        #region Members

        /// <summary>
        /// Raised by <see cref="RaiseCanExecuteChanged"/> so bound controls ask CanExecute again.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Whether the command may run with <paramref name="parameter"/>; true without a
        /// canExecute delegate.
        /// </summary>
        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }

        /// <summary>
        /// Runs the command with <paramref name="parameter"/>.
        /// </summary>
        public void Execute(T parameter)
        {
            _executeMethod(parameter);
        }

        /// <summary>
        /// Raises <see cref="CanExecuteChanged"/> on the calling thread.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// ICommand's CanExecute, with the parameter cast to <typeparamref name="T"/>.
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute((T)parameter);
        }

        /// <summary>
        /// ICommand's Execute, with the parameter cast to <typeparamref name="T"/>.
        /// </summary>
        void ICommand.Execute(object parameter)
        {
            Execute((T)parameter);
        }

        #endregion
    }
}
