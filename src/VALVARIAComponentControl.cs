using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The component picker shown over a component cell of the pure-component grids: the
    /// components of the list, group by group, by display name. Picking one writes its display
    /// name into the cell and its name and group into the row's property parameter.
    /// </summary>
    public class VALVARIAComponentControl : ComboBox, IValvariaCompositeControl
    {
        #region Private members

        private VALVARIADataTag _tag = null;
        private readonly Dictionary<string, IValvariaComponent> _componentsByText = new Dictionary<string, IValvariaComponent>();

        #endregion

        #region Constructor

        /// <summary>
        /// An empty picker; a pick ends the edit.
        /// </summary>
        public VALVARIAComponentControl()
        {
            IsEditable = true;
            SelectionChanged += VALVARIAComponentControl_SelectionChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The map of component names to display names.
        /// </summary>
        public VALVARIAComponentMap ComponentMap { get; set; }

        /// <summary>
        /// The component groups, in the order offered.
        /// </summary>
        public IEnumerable<string> GroupList { get; set; }

        /// <summary>
        /// The program's components.
        /// </summary>
        public IValvariaComponentList ComponentList { get; set; }

        /// <summary>
        /// The case the grid shows.
        /// </summary>
        public IValvariaCase CurrentCase { get; set; }

        /// <summary>
        /// The view model's filter of the groups and items; null to offer every component.
        /// </summary>
        public IItemFilter ItemFilter { get; set; }

        /// <summary>
        /// The cell the picker is shown over.
        /// </summary>
        public GridControlCell AdorningCell { get; set; }

        /// <summary>
        /// Raised when a component is picked or the pick is dropped.
        /// </summary>
        public event EventHandler<VALVARIAHideControlEventArgs> HideControl;

        #endregion

        #region Methods

        /// <summary>
        /// Offers the components for the row of that tag, by group; a null tag empties the picker.
        /// </summary>
        public void InitializeControl(VALVARIADataTag tag)
        {
            _tag = tag;
            _componentsByText.Clear();
            Items.Clear();
            if (tag == null || ComponentList == null) return;

            List<string> groups = (GroupList == null) ? ComponentList.Groups.ToList() : GroupList.ToList();
            foreach (string group in groups)
            {
                foreach (string name in ComponentList.ComponentNamesByGroup(group))
                {
                    IValvariaComponent component = ComponentList.FindComponent(name);
                    if (component == null) continue;
                    string text = string.IsNullOrEmpty(component.DisplayName) ? component.Name : component.DisplayName;
                    if (_componentsByText.ContainsKey(text)) continue;
                    _componentsByText.Add(text, component);
                    Items.Add(text);
                }
            }
            if (tag.PropertyParameter != null && !string.IsNullOrEmpty(tag.PropertyParameter.PropertyName))
            {
                IValvariaComponent current = ComponentList.FindComponent(tag.PropertyParameter.PropertyName);
                if (current != null) SelectedItem = string.IsNullOrEmpty(current.DisplayName) ? current.Name : current.DisplayName;
            }
        }

        /// <summary>
        /// Writes the picked component to the cell and the row's parameter, or only ends the
        /// edit when the pick is dropped.
        /// </summary>
        public void Hide(bool commitChange)
        {
            string text = SelectedItem as string;
            if (commitChange && text != null && _componentsByText.ContainsKey(text))
            {
                IValvariaComponent component = _componentsByText[text];
                if (_tag != null && _tag.PropertyParameter != null)
                {
                    _tag.PropertyParameter.PropertyName = component.Name.ToUpperInvariant();
                    _tag.PropertyParameter.Group = component.GroupName;
                }
                if (AdorningCell != null && AdorningCell.Cell != null) AdorningCell.Cell.Value = text;
            }
            EventHandler<VALVARIAHideControlEventArgs> handler = HideControl;
            if (handler != null)
            {
                handler(this, new VALVARIAHideControlEventArgs() { AdorningCell = AdorningCell, AdorningControl = this, isCommitChange = commitChange });
            }
        }

        /// <summary>
        /// A pick from the list ends the edit with it.
        /// </summary>
        private void VALVARIAComponentControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsDropDownOpen) Hide(true);
        }

        #endregion
    }
}
