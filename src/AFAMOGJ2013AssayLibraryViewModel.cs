namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using Microsoft.Practices.Unity;
    using Microsoft.Practices.Composite.Events;
    using System.ComponentModel;

    /// <summary>
    /// View model for the OGJ2013 Assay Library node in navigation panel.
    /// </summary>
    public class AFAMOGJ2013AssayLibraryViewModel : VALVARIABuiltInAssayLibraryViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the AFAMOGJ2013AssayLibraryViewModel class.
        /// </summary>
        /// <param name="container">The <see cref="IUnityContainer"/>.</param>
        /// <param name="eventAggregator">The <see cref="IEventAggregator"/>.</param>
        public AFAMOGJ2013AssayLibraryViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            this.EventAggregator = eventAggregator;
            this._container = container;
            // Type carries the base built-in library's type name, not this class's own name, so
            // anything reading Type sees the same value as the base library node.
            this.Type = "VALVARIABuiltInAssayLibraryViewModel";
            this.Name = VALVARIABasicScreensResource.TextOGJ2013Library;
        }

        /// <summary>
        /// Gets or sets node configuration.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                // Each read builds a new config that points back at this view model, with display
                // text matching Name.
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = "VALVARIA.BuiltInAssayLibraryScreenFactory",
                    MainSubject = new VALVARIAScreenSubject() { ViewModel = this },
                    NodeDisplayText = VALVARIABasicScreensResource.TextOGJ2013Library
                };
            }
            // Assignments are ignored, because the getter always builds the config from this view
            // model.
            set
            {
            }
        }
    }
}
