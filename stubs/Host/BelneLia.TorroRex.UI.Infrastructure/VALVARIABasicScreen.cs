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
    public class VALVARIABasicScreen : HeaderedContentControl, IScreen
    {
        /// <summary>
        /// Hooks the screen's Loaded and Unloaded events to its handlers.
        /// </summary>
        public VALVARIABasicScreen()
        {
            Loaded += (s, e) => VALVARIAScreen_Loaded(s, e);
            Unloaded += (s, e) => VALVARIAScreen_Unloaded(s, e);
        }

        /// <summary>
        /// The key of the navigation group the screen belongs to.
        /// </summary>
        public string NavigationGroupKey { get; set; }

        /// <summary>
        /// The kind of the screen while it is loaded.
        /// </summary>
        public VALVARIAScreenType ScreenType { get; set; }

        /// <summary>
        /// The ribbons shown while the screen is active.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Infragistics.Windows.Ribbon.XamRibbon> ContextualRibbons { get; } = new System.Collections.ObjectModel.ObservableCollection<Infragistics.Windows.Ribbon.XamRibbon>();

        /// <summary>
        /// Called when the screen is loaded.
        /// </summary>
        public virtual void VALVARIAScreen_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Called when the screen is unloaded.
        /// </summary>
        public virtual void VALVARIAScreen_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The container the screen was initialized with.
        /// </summary>
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// The event aggregator of that container; a new one is announced to
        /// OnEventAggregatorChanged.
        /// </summary>
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set
            {
                if (!object.ReferenceEquals(_eventAggregator, value))
                {
                    IEventAggregator oldValue = _eventAggregator;
                    _eventAggregator = value;
                    OnEventAggregatorChanged(oldValue, value);
                }
            }
        }

        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Called when the screen's event aggregator changes, so the screen can move its
        /// subscriptions; the base has none.
        /// </summary>
        protected virtual void OnEventAggregatorChanged(IEventAggregator oldValue, IEventAggregator newValue)
        {
        }

        /// <summary>
        /// The subject the screen was initialized with; a screen may point it at another view model.
        /// </summary>
        public ScreenSubject ScreenSubject { get; set; }

        /// <summary>
        /// Sets up the screen for its subject; keeps the subject, the container and its event
        /// aggregator.
        /// </summary>
        public virtual void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            ScreenSubject = screenSubjectOpaque;
            UnityContainer = container;
            EventAggregator = container.Resolve<IEventAggregator>();
        }

        /// <summary>
        /// Called by the shell when the screen's tab is about to close.
        /// </summary>
        protected virtual void OnClosing(System.ComponentModel.CancelEventArgs args)
        {
            System.ComponentModel.CancelEventHandler handler = Closing;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Raised when the screen's tab is about to close.
        /// </summary>
        public event System.ComponentModel.CancelEventHandler Closing;

        /// <summary>
        /// Raised when the screen's tab has closed.
        /// </summary>
        public event System.EventHandler Closed;

        /// <summary>
        /// Called by the shell when the screen's tab has closed.
        /// </summary>
        protected virtual void OnClosed(System.EventArgs args)
        {
            System.EventHandler handler = Closed;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Shows the screen's context ribbon tab; the stand-in shell has no ribbon.
        /// </summary>
        public virtual void SetContextRibbon()
        {
        }

        /// <summary>
        /// Whether the shell may dock the screen's tab elsewhere.
        /// </summary>
        public bool AllowDocking { get; set; }

        /// <summary>
        /// Whether the shell may float the screen's tab in a window of its own.
        /// </summary>
        public bool AllowFloating { get; set; }

        /// <summary>
        /// Called when the shell's zoom of the screen changes; the base scales nothing.
        /// </summary>
        protected virtual void OnZoomChanged(double oldValue, double newValue)
        {
        }

        /// <summary>
        /// The view model the screen shows; the base has none.
        /// </summary>
        public virtual IValvariaViewModel GetViewModel()
        {
            return null;
        }
    }
}
