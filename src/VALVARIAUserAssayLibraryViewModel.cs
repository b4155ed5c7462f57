namespace BelneLia.TorroRex.BasicScreens
{
    using System.Collections.Generic;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// View model of a user assay library node: as the built-in library, with its own fixed
    /// description columns (UOPK, observation date and time), and its assays can be deleted.
    /// </summary>
    public class VALVARIAUserAssayLibraryViewModel : VALVARIABuiltInAssayLibraryViewModel
    {
        /// <summary>
        /// Initializes a new instance of the VALVARIAUserAssayLibraryViewModel class.
        /// </summary>
        /// <param name="container">The <see cref="IUnityContainer"/>.</param>
        /// <param name="eventAggregator">The <see cref="IEventAggregator"/>.</param>
        public VALVARIAUserAssayLibraryViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            this.Type = "VALVARIAUserAssayLibraryViewModel";
            this.Name = VALVARIABasicScreensResource.TabHeaderCustomLibrary;
        }

        /// <summary>
        /// Gets or sets the node configuration; each read builds it from this view model.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = VALVARIAUserAssayLibraryScreen.FactoryKey,
                    MainSubject = new VALVARIAScreenSubject() { ViewModel = this },
                    NodeDisplayText = this.Name
                };
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets UOPK and the observation date and time, which a user library always shows.
        /// </summary>
        public override List<ValvariaDescriptionItemType> DefaultDescriptionTypes
        {
            get { return new List<ValvariaDescriptionItemType>() { ValvariaDescriptionItemType.UOPK, ValvariaDescriptionItemType.ObservationDateTime }; }
        }

        /// <summary>
        /// Gets the column kind of description columns.
        /// </summary>
        protected override VALVARIADataColumnType DescriptionColumnType
        {
            get { return VALVARIADataColumnType.Custom; }
        }

        /// <summary>
        /// Gets the column kind of property columns.
        /// </summary>
        protected override VALVARIADataColumnType PropertyColumnType
        {
            get { return VALVARIADataColumnType.Property; }
        }

        /// <summary>
        /// Deletes the selected assays from the library and rebuilds the grid.
        /// </summary>
        public void DeleteAssayFromUserLibrary()
        {
            if (this.RemoveSelectedAssays() > 0)
            {
                this.BuildData();
            }
        }

        /// <summary>
        /// Removes the selected assays from the library when the library may change, and clears
        /// the selection.
        /// </summary>
        /// <returns>How many assays were removed.</returns>
        public int RemoveSelectedAssays()
        {
            LibraryConfig config = this.LibraryConfig;
            IValvariaAssayLibrary library = this.Library;
            if (config == null || library == null || !config.CanChange())
            {
                return 0;
            }

            int removed = 0;
            foreach (string name in this.SelectedAssays)
            {
                if (library.ContainsAssayName(name))
                {
                    library.RemoveFromLibrary(name);
                    removed++;
                }
            }

            this.SelectedAssays.Clear();
            return removed;
        }
    }
}
