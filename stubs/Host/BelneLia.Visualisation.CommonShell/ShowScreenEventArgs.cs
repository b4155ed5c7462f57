// Stand-in for the host shell's arguments of the show screen event: a plain holder of what
// callers set and read.
namespace BelneLia.Visualisation.CommonShell
{
    /// <summary>
    /// Which screen to show, on what, and how.
    /// </summary>
    public class ShowScreenEventArgs
    {
        /// <summary>
        /// The key of the screen in the screen factory catalog.
        /// </summary>
        public string ScreenFactoryKey { get; set; }

        /// <summary>
        /// What the screen is opened on.
        /// </summary>
        public ScreenSubject ScreenSubject { get; set; }

        /// <summary>
        /// How the screen is shown; set by ApplyShowScreenOptions.
        /// </summary>
        public ShowScreenOptions Options { get; private set; }

        /// <summary>
        /// Takes the options with the event.
        /// </summary>
        public void ApplyShowScreenOptions(ShowScreenOptions options)
        {
            Options = options;
        }
    }
}
