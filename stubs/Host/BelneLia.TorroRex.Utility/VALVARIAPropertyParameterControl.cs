// Stand-in for the host's editor of a property and its parameter shown over a grid cell: a plain
// WPF combo box of the available properties; choosing one writes it back through the cell.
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
