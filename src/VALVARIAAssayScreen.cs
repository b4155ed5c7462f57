/*
 * Shows one assay node as a panel of labelled text boxes bound to the node's general information,
 * docked above a grid editor bound to the node's Table. InitializeScreen marks the view model
 * open, builds its data, lays out both parts and subscribes to assay change events. Any such event
 * naming this assay's id re-reads the header from the view model. OnClosed drops the subscription
 * and clears the open flag. A subject without an assay view model leaves the screen without
 * content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Screen of one assay node: the assay's general information above its detail table of bulk
    /// values. VALVARIAScreenCreator.CreateAssayScreen makes it.
    /// </summary>
    public class VALVARIAAssayScreen : VALVARIABasicScreen
    {
        #region Properties

        /// <summary>
        /// The key the screen is registered under.
        /// </summary>
        public static string FactoryKey
        {
            get
            {
                return VALVARIAScreenFactoryKeys.AssayScreenFactory;
            }
        }

        /// <summary>
        /// The assay node shown.
        /// </summary>
        public VALVARIAAssayViewModel ViewModel { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the information panel and the detail grid for the subject's assay node, and
        /// follows the assay's changes while open.
        /// </summary>
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            VALVARIAScreenSubject subject = screenSubjectOpaque as VALVARIAScreenSubject;
            // A null subject, or one holding another kind of view model, leaves ViewModel null.
            // The early return then skips the layout, and GetViewModel returns null.
            ViewModel = subject == null ? null : subject.ViewModel as VALVARIAAssayViewModel;
            if (ViewModel == null)
            {
                return;
            }
            Header = ViewModel.Name;
            ViewModel.ScreenOpened = true;
            // The table is built before the grid binds to "ViewModel.Table", so the first binding
            // finds data.
            ViewModel.BuildData();

            // The info rows use paths relative to this DataContext; for example, "AssayRegion"
            // resolves to ViewModel.AssayRegion.
            DockPanel panel = new DockPanel { DataContext = ViewModel };
            Grid info = new Grid();
            info.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            info.ColumnDefinitions.Add(new ColumnDefinition());
            // Only the full-name row is read-only and one-way. The other rows bind two-way, so an
            // edit goes through the view model's setters, which write it to the assay description.
            AddInfoRow(info, VALVARIABasicScreensResource.TextAssay, "AssayNameTooltip", true);
            AddInfoRow(info, VALVARIABasicScreensResource.TextPIMSTag, "AssayPIMSTag", false);
            AddInfoRow(info, VALVARIABasicScreensResource.TextAssayRegion, "AssayRegion", false);
            AddInfoRow(info, VALVARIABasicScreensResource.TextAssayCountry, "AssayCountry", false);
            AddInfoRow(info, VALVARIABasicScreensResource.TextAssayLaboratory, "AssayLabName", false);
            AddInfoRow(info, VALVARIABasicScreensResource.TextAssayCharacterizedBy, "AssayCharacterizationPerson", false);
            AddInfoRow(info, VALVARIABasicScreensResource.TextAssayCharacterizationNotes, "AssayCharacterizationNotes", false);
            // Docked on top; the grid, added last, takes the remaining space because a DockPanel
            // fills with its last child by default.
            DockPanel.SetDock(info, Dock.Top);
            panel.Children.Add(info);

            VALVARIACompositeEditorControl grid = new VALVARIACompositeEditorControl();
            grid.ViewModel = ViewModel;
            grid.SetGridBinding("ViewModel.Table");
            panel.Children.Add(grid);
            Content = panel;

            VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
            // This subscription lasts until OnClosed removes it.
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnHandleAssayChangedEvent);
            SetContextRibbon();
            Focusable = false;
        }

        private static void AddInfoRow(Grid info, string label, string path, bool readOnly)
        {
            // The next row index is the current row count, so each call appends. The first call
            // puts its label in row 0, column 0, and its box in row 0, column 1.
            int row = info.RowDefinitions.Count;
            info.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TextBlock text = new TextBlock { Text = label, Margin = new Thickness(4, 2, 8, 2) };
            Grid.SetRow(text, row);
            info.Children.Add(text);
            TextBox box = new TextBox { IsReadOnly = readOnly, Margin = new Thickness(2) };
            box.SetBinding(TextBox.TextProperty, new Binding(path) { Mode = readOnly ? BindingMode.OneWay : BindingMode.TwoWay });
            Grid.SetRow(box, row);
            Grid.SetColumn(box, 1);
            info.Children.Add(box);
        }

        /// <summary>
        /// A rename of this assay renews the header.
        /// </summary>
        private void OnHandleAssayChangedEvent(VALVARIAAssayChangeEventArgs args)
        {
            IValvariaAssay assay = ViewModel == null ? null : ViewModel.Assay;
            // Events with no id list, or whose list lacks this assay's uuid, leave the header
            // unchanged.
            if (assay == null || args.AssaysID == null || !args.AssaysID.Contains(assay.uuid))
            {
                return;
            }
            Header = ViewModel.Name;
        }

        /// <summary>
        /// Lets go of the assay change event when the screen closes.
        /// </summary>
        protected override void OnClosed(EventArgs args)
        {
            // The handler is removed before base.OnClosed runs, so later assay changes no longer
            // reach this closed screen.
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnHandleAssayChangedEvent);
            if (ViewModel != null)
            {
                ViewModel.ScreenOpened = false;
            }
            base.OnClosed(args);
        }

        /// <summary>
        /// The assay node shown.
        /// </summary>
        public override IValvariaViewModel GetViewModel()
        {
            // Null when InitializeScreen found no assay view model.
            return ViewModel;
        }

        #endregion
    }
}
