// Stand-in for the host's composite editor: the base of the module's grid editors, a plain WPF
// control holding its view model and showing its grid.
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A grid editor bound to a view model.
    /// </summary>
    public class VALVARIACompositeEditorControl : UserControl
    {
        /// <summary>
        /// The editor's view model; a change calls OnViewModelChanged.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(VALVARIACompositeEditorControl),
                new PropertyMetadata(null, OnViewModelPropertyChanged));

        private readonly GridControl _mainGrid = new GridControl();

        /// <summary>
        /// Creates the editor showing its grid.
        /// </summary>
        public VALVARIACompositeEditorControl()
        {
            Content = _mainGrid;
            _mainGrid.DataSourceChanged += MainGrid_DataSourceChanged;
        }

        /// <summary>
        /// The editor's view model.
        /// </summary>
        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// The grid the editor shows.
        /// </summary>
        public GridControl MainGrid
        {
            get { return _mainGrid; }
        }

        /// <summary>
        /// Called when the editor is given another view model.
        /// </summary>
        public virtual void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
        }

        /// <summary>
        /// Called when the grid is given another table.
        /// </summary>
        public virtual void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
        }

        /// <summary>
        /// Called when the editor's screen closes; the host keeps nothing of the editor here.
        /// </summary>
        public virtual void Closing()
        {
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VALVARIACompositeEditorControl)d).OnViewModelChanged((IValvariaViewModel)e.OldValue, (IValvariaViewModel)e.NewValue);
        }

        /// <summary>
        /// Records a change of a property's data, such as its unit, through the view model's
        /// "UpdatePropertyData" command.
        /// </summary>
        public virtual void UpdatePropertyData(string propertyName, string value)
        {
            if (ViewModel != null)
            {
                ViewModel.RunCommand("UpdatePropertyData", new string[] { propertyName, value });
            }
        }
    }
}
