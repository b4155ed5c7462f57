// Stand-in for the host grid's kinds of cell editor.
namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// How a cell edits its value.
    /// </summary>
    public enum CellUIType
    {
        /// <summary>
        /// A text box.
        /// </summary>
        TextBox,

        /// <summary>
        /// A combo box offering the cell's ItemsSource.
        /// </summary>
        ComboBox,

        /// <summary>
        /// A label that cannot be edited.
        /// </summary>
        Label,

        /// <summary>
        /// A check box.
        /// </summary>
        CheckBox,

        /// <summary>
        /// A drop-down list of choices.
        /// </summary>
        Combo,

        /// <summary>
        /// Text shown at all times, also while the cell is edited.
        /// </summary>
        AlwaysDisplayText
    }
}
