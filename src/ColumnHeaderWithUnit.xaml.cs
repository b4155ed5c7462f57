/*
 * Column header content that offers a unit choice in a combo box and writes the user's pick back
 * to the owning editor. On a user selection it climbs to the enclosing
 * VALVARIACompositeEditorControl. If that control has a view model, and the header's data context
 * is a BindingDataColumn whose tag carries a property parameter, it passes the property name and
 * the chosen unit text to UpdatePropertyData.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for ColumnHeaderWithUnit.xaml
    /// </summary>
    public partial class ColumnHeaderWithUnit
    {
        #region Properties
        private System.Windows.HorizontalAlignment hAlignment;

        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnHeaderWithUnit"/> class.
        /// </summary>
        public ColumnHeaderWithUnit()
        {
            InitializeComponent();
        }
        #endregion
        #region Methods

        public System.Windows.HorizontalAlignment HAlignment
        {
            get { return this.hAlignment; }
            set { this.hAlignment = value; }
        }
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var comboBox = sender as System.Windows.Controls.ComboBox;
            // Changes made while the list is closed, such as a selection set through binding, are
            // ignored, so only a pick from the open list is written back.
            if (comboBox.IsDropDownOpen == false) return;

            // Looks up the enclosing VALVARIACompositeEditorControl; without one, or without its
            // view model, the selection is not applied.
            var control = BelneLia.TorroRex.Utility.VALVARIAUtility.GetParentByType(this, typeof(BelneLia.TorroRex.Utility.VALVARIACompositeEditorControl)) as BelneLia.TorroRex.Utility.VALVARIACompositeEditorControl;
            if (control != null)
            {
                if (control.ViewModel != null)
                {
                    var data = this.DataContext as BelneLia.TorroRex.GridControls.Bindings.BindingDataColumn;
                    if (data != null)
                    {
                        // Get the record successfully
                        var tag = data.Tag as BelneLia.TorroRex.Utility.VALVARIADataTag;
                        if (tag != null && tag.PropertyParameter != null)
                        {
                            // The unit is sent as the selected item's string form, keyed by the
                            // property name held in the column tag.
                            control.UpdatePropertyData(tag.PropertyParameter.PropertyName, (cbUnits.SelectedItem.ToString()));
                        }
                    }
                }
            }
        }

        #endregion
    }
}
