// Stand-in for the host's editor of a property and its parameter shown over a grid cell: a plain
// WPF combo box of the available properties; choosing one gives the row's tag that property and
// writes its description into the cell through the grid's validation, then closes the editor.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Edits the property (and its parameter) of a cell.
    /// </summary>
    public class VALVARIAPropertyParameterControl : ComboBox, IValvariaCompositeControl
    {
        /// <summary>
        /// The map of component names the editor shows components by.
        /// </summary>
        public VALVARIAComponentMap ComponentMap { get; set; }

        /// <summary>
        /// The pure components a property may be given for.
        /// </summary>
        public IValvariaComponentList ComponentList { get; set; }

        /// <summary>
        /// Whether the user may pick another property, not only its parameter.
        /// </summary>
        public bool IsAllowChangeProperty { get; set; }

        /// <summary>
        /// The case whose properties are edited.
        /// </summary>
        public IValvariaCase CurrentCase { get; set; }

        /// <summary>
        /// The classes of property offered.
        /// </summary>
        public List<ValvariaPropertyClass> PropertyFilter { get; set; }

        /// <summary>
        /// The properties offered, by group.
        /// </summary>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> AvailableProperties { get; set; }

        /// <summary>
        /// The cell the editor is shown over; null when none.
        /// </summary>
        public GridControlCell AdorningCell { get; set; }

        /// <summary>
        /// Raised when the editor closes.
        /// </summary>
        public event EventHandler<VALVARIAHideControlEventArgs> HideControl;

        /// <summary>
        /// Lists the available properties' names; null clears the list.
        /// </summary>
        public void InitializeControl(VALVARIADataTag tag)
        {
            _tag = tag;
            Items.Clear();
            if (tag == null || AvailableProperties == null)
            {
                return;
            }
            foreach (KeyValuePair<IValvariaPropertyGroup, IList<IValvariaProperty>> group in AvailableProperties)
            {
                foreach (IValvariaProperty property in group.Value)
                {
                    Items.Add(property.Name);
                }
            }
        }

        private VALVARIADataTag _tag;

        /// <summary>
        /// A property picked from the open list becomes the tag's property and the cell's
        /// description; the editor then closes, keeping the change when the grid took it.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            string name = SelectedItem as string;
            if (!IsDropDownOpen || name == null || _tag == null || AdorningCell == null || AdorningCell.Cell == null || AdorningCell.Grid == null)
            {
                return;
            }
            if (_tag.PropertyParameter == null)
            {
                _tag.PropertyParameter = new VALVARIAPropertyParameter();
            }
            string oldName = _tag.PropertyParameter.PropertyName;
            _tag.PropertyParameter.PropertyName = name;
            bool written = AdorningCell.Grid.WriteEditedValue(AdorningCell.Cell, VALVARIAUtility.GetDescriptionStringFromParameter(_tag.PropertyParameter, null));
            if (!written)
            {
                _tag.PropertyParameter.PropertyName = oldName;
            }
            Hide(written);
        }

        /// <summary>
        /// Closes the editor, keeping or dropping the change.
        /// </summary>
        public void Hide(bool commitChange)
        {
            EventHandler<VALVARIAHideControlEventArgs> handler = HideControl;
            if (handler != null)
            {
                handler(this, new VALVARIAHideControlEventArgs { AdorningCell = AdorningCell, isCommitChange = commitChange });
            }
        }

        /// <summary>
        /// The contexts the edited table is shown in.
        /// </summary>
        public List<BelneLia.TorroRex.UI.Infrastructure.ValvariaDisplayContext> DispContext { get; set; }

        /// <summary>
        /// The group names the editor offers.
        /// </summary>
        public List<string> GroupNameList { get; } = new List<string>();

        /// <summary>
        /// Forgets the properties offered, so they are read again from AvailableProperties.
        /// </summary>
        public void EmptyPropertyList()
        {
            GroupNameList.Clear();
        }
    }
}
