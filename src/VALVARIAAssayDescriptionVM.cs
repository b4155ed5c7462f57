namespace BelneLia.TorroRex.BasicScreens
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using BelneLia.TorroRex.Infrastructure;

    /// <summary>
    /// The list of assay description items offered as columns (the description part of the
    /// property-or-description dialog and of the description dialog).
    /// </summary>
    public class VALVARIAAssayDescriptionVM
    {
        /// <summary>
        /// Initializes a new instance of the VALVARIAAssayDescriptionVM class with one row per
        /// description item, all unticked.
        /// </summary>
        /// <param name="excludedTypes">Items the screen always shows and that are not offered
        /// (null offers all).</param>
        public VALVARIAAssayDescriptionVM(List<ValvariaDescriptionItemType> excludedTypes)
        {
            this.AssayDescriptions = new ObservableCollection<VALVARIAAssayDescriptionViewModel>();
            foreach (ValvariaDescriptionItemType type in Enum.GetValues(typeof(ValvariaDescriptionItemType)))
            {
                // A property is not a description item.
                if (type == ValvariaDescriptionItemType.Property)
                {
                    continue;
                }

                if (excludedTypes != null && excludedTypes.Contains(type))
                {
                    continue;
                }

                this.AssayDescriptions.Add(new VALVARIAAssayDescriptionViewModel(type, GetDisplayName(type)));
            }
        }

        /// <summary>
        /// Gets the description rows.
        /// </summary>
        public ObservableCollection<VALVARIAAssayDescriptionViewModel> AssayDescriptions { get; private set; }

        /// <summary>
        /// Gets or sets whether the dialog asked to insert the ticked descriptions.
        /// </summary>
        public bool Insert { get; set; }

        /// <summary>
        /// Gets the description items that are ticked, in list order.
        /// </summary>
        public List<ValvariaDescriptionItemType> CheckedTypes
        {
            get
            {
                return this.AssayDescriptions.Where(d => d.IsChecked).Select(d => d.DescriptionType).ToList();
            }
        }

        /// <summary>
        /// Gets the display setting of every row.
        /// </summary>
        /// <returns>One entry per row.</returns>
        public List<VALVARIAAssayDescriptionInfo> GetAssayDescriptions()
        {
            return this.AssayDescriptions.Select(d => new VALVARIAAssayDescriptionInfo
            {
                DescriptionType = d.DescriptionType,
                DisplayName = d.DisplayName,
                IsChecked = d.IsChecked
            }).ToList();
        }

        /// <summary>
        /// Ticks the rows as the given settings say; rows not named are unticked. The rows are
        /// then marked unchanged.
        /// </summary>
        /// <param name="descriptions">The settings (null unticks all).</param>
        public void SetAssayDescriptions(List<VALVARIAAssayDescriptionInfo> descriptions)
        {
            foreach (VALVARIAAssayDescriptionViewModel row in this.AssayDescriptions)
            {
                VALVARIAAssayDescriptionInfo info = descriptions == null ? null : descriptions.FirstOrDefault(d => d.DescriptionType == row.DescriptionType);
                row.IsChecked = info != null && info.IsChecked;
                row.IsChanged = false;
            }
        }

        /// <summary>
        /// Ticks exactly the given items and marks all rows unchanged.
        /// </summary>
        /// <param name="types">The items shown as columns.</param>
        public void SetCheckedTypes(IEnumerable<ValvariaDescriptionItemType> types)
        {
            List<ValvariaDescriptionItemType> list = types == null ? new List<ValvariaDescriptionItemType>() : types.ToList();
            foreach (VALVARIAAssayDescriptionViewModel row in this.AssayDescriptions)
            {
                row.IsChecked = list.Contains(row.DescriptionType);
                row.IsChanged = false;
            }
        }

        /// <summary>
        /// Gets the text shown for a description item: its name split into words
        /// (e.g. SampleDate gives "Sample Date").
        /// </summary>
        /// <param name="type">The description item.</param>
        /// <returns>The display text.</returns>
        public static string GetDisplayName(ValvariaDescriptionItemType type)
        {
            string name = type.ToString();
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
                {
                    text.Append(' ');
                }

                text.Append(name[i]);
            }

            return text.ToString();
        }
    }
}
