using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Adds back-blending remove and insert items to the grid's default context menu. The opening
    /// point and the current selection decide which items appear.
    /// </summary>
    public class BackBlendingContextMenuBuilder : GenericContextMenuBuilder
    {
        #region Member

        public ICommand RemoveDistillationPercentCommand { get; set; }
        public ICommand RemoveComponentCommand { get; set; }
        public ICommand RemoveInputPropertyCommnad { get; set; }

        public string RemoveDistillationPercentColumnHeader { get; set; }
        public string RemoveComponentColumnHeader { get; set; }
        public string RemoveInputPropertyColumnHeader { get; set; }

        public ParseCmdParamHandler GetCmdParamForRemoveDistillationPercent { get; set; }
        public ParseCmdParamHandler GetCmdParamForRemoveComponent { get; set; }
        public ParseCmdParamHandler GetCmdParamForRemoveInputProperty { get; set; }

        #endregion

        public override void BuildMainGridDefaultContextMenu(object sender, DefaultContextMenuEventArgs e)
        {
            var grid = sender as GridControls.GridControl;
            // Context menus from other senders are left unchanged.
            if (grid == null) return;

            // Any of these may be null. Null items are skipped below.
            var removeEntireColumnMenu = BuildMenuItem(sender, e, GetCmdParamForRemoveEntireClm, RemoveEntireColumnCommand, RemoveEntireColumnHeader);
            var insertEntireRowMenu = BuildMenuItem(sender, e, GetCmdParamForInsertEntireRow, InsertEntireRowCommand, InsertEntireRowHeader);

            var removeDistillationPercentMenu = BuildMenuItem(sender, e, GetCmdParamForRemoveDistillationPercent, RemoveDistillationPercentCommand, RemoveDistillationPercentColumnHeader);
            var removeInputPropertyMenu = BuildMenuItem(sender, e, GetCmdParamForRemoveInputProperty, RemoveInputPropertyCommnad, RemoveInputPropertyColumnHeader);
            var removeComponentMenu = BuildMenuItem(sender, e, GetCmdParamForRemoveComponent, RemoveComponentCommand, RemoveComponentColumnHeader);

            // Bound to ApplicationCommands, so WPF routes copy and paste to the command target.
            var copyMenu = new MenuItem() { Command = ApplicationCommands.Copy, Header = VALVARIABasicScreensResource.MenuItem_Copy };
            var pasteMenu = new MenuItem() { Command = ApplicationCommands.Paste, Header = VALVARIABasicScreensResource.MenuItem_Paste };

            var removeRowMenues = new List<MenuItem>();
            var insertRowMenues = new List<MenuItem>();
            var removeColumnMenues = new List<MenuItem>();

            if (removeEntireColumnMenu != null)
            {
                removeRowMenues.Add(removeEntireColumnMenu);
                removeColumnMenues.Add(removeEntireColumnMenu);
            }
            if (insertEntireRowMenu != null)
            {
                insertRowMenues.Add(insertEntireRowMenu);
                removeColumnMenues.Add(insertEntireRowMenu);
            }
            if (removeDistillationPercentMenu != null)
            {
                insertRowMenues.Add(removeDistillationPercentMenu);
                removeColumnMenues.Add(removeDistillationPercentMenu);
            }
            if (removeInputPropertyMenu != null)
            {
                insertRowMenues.Add(removeInputPropertyMenu);
                removeColumnMenues.Add(removeInputPropertyMenu);
            }
            if (removeComponentMenu != null)
            {
                insertRowMenues.Add(removeComponentMenu);
                removeColumnMenues.Add(removeComponentMenu);
            }

            // Column cases are tested first, so a cell with both columns and rows selected gets
            // the column menu.
            if (e.IsOpenFromColumnHeader || (e.IsOpenFromGridCell && grid.SelectedColumns.Any()))
            {
                var offsetIndex = 0;
                foreach (var removeRowMenu in removeRowMenues)
                {
                    // An increasing offset keeps the items in list order at the top, ahead of the
                    // default entries.
                    InsertMenuItem(e, removeRowMenu, offsetIndex);
                    offsetIndex++;
                }
                if (removeRowMenues.Any())
                {
                    // Adds a separator only if something was inserted above the default entries.
                    InsertSeparater(e, offsetIndex);
                }
                AddSeparater(e);
                AddMenuItem(e, copyMenu);
                AddMenuItem(e, pasteMenu);
            }
            else if (e.IsOpenFromRowHeader || (e.IsOpenFromGridCell && grid.SelectedRows.Any()))
            {
                foreach (var insertRowMenu in insertRowMenues)
                {
                    AddMenuItem(e, insertRowMenu);
                }
                AddSeparater(e);
                AddMenuItem(e, copyMenu);
                AddMenuItem(e, pasteMenu);
            }
            else if (e.IsOpenFromGridCell)
            {
                foreach (var removeColumnMenu in removeColumnMenues)
                {
                    AddMenuItem(e, removeColumnMenu);
                }
                AddSeparater(e);
                AddMenuItem(e, copyMenu);
                AddMenuItem(e, pasteMenu);
            }
        }
    }
}
