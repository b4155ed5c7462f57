namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;

    /// <summary>
    /// The display setting of one assay description item: which item and whether it is shown as a
    /// column. Handed out by VALVARIAAssayDescriptionVM.GetAssayDescriptions and taken back by
    /// SetAssayDescriptions.
    /// </summary>
    public class VALVARIAAssayDescriptionInfo
    {
        /// <summary>
        /// Gets or sets the description item.
        /// </summary>
        public ValvariaDescriptionItemType DescriptionType { get; set; }

        /// <summary>
        /// Gets or sets the text shown for the item.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets whether the item is shown as a column.
        /// </summary>
        public bool IsChecked { get; set; }
    }
}
