// Stand-in for the host's base of the module's screens: a headed WPF content control that the
// shell shows in a tab, given the container when it is initialized.
using System.Windows.Controls;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A screen of the shell: its header is the tab's text, its content the tab's page.
    /// </summary>
    public class VALVARIABasicScreen : HeaderedContentControl
    {
        /// <summary>
        /// The container the screen was initialized with.
        /// </summary>
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// The event aggregator of that container.
        /// </summary>
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Sets up the screen for its subject; keeps the container and its event aggregator.
        /// </summary>
        public virtual void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            UnityContainer = container;
            EventAggregator = container.Resolve<IEventAggregator>();
        }
    }
}
