/*
 * Builds the main grid's right-click menu, with different entries depending on where it was
 * opened. Each remove or insert entry comes from a parameter parser, a command and a header, and
 * any entry the builder returns as null is dropped. A column header, or a cell with columns
 * selected, puts the column entries at the top of the existing menu. A row header, a cell with
 * rows selected, or a plain cell adds its entries at the end instead. Every case then appends Copy
 * and Paste after a separator.
 */
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelneLia.TorroRex.BasicScreens
{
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
            // Only GridControl senders are handled, because the branch choice below reads
            // SelectedColumns and SelectedRows; any other sender leaves the menu unchanged.
            var grid = sender as GridControls.GridControl;
            if (grid == null) return;

            // A null return means there is no entry for that action, and the null checks below
            // skip it.
            var removeEntireColumnMenu = BuildMenuItem(sender, e, GetCmdParamForRemoveEntireClm, RemoveEntireColumnCommand, RemoveEntireColumnHeader);
            var insertEntireRowMenu = BuildMenuItem(sender, e, GetCmdParamForInsertEntireRow, InsertEntireRowCommand, InsertEntireRowHeader);

            var removeDistillationPercentMenu = BuildMenuItem(sender, e, GetCmdParamForRemoveDistillationPercent, RemoveDistillationPercentCommand, RemoveDistillationPercentColumnHeader);
            var removeInputPropertyMenu = BuildMenuItem(sender, e, GetCmdParamForRemoveInputProperty, RemoveInputPropertyCommnad, RemoveInputPropertyColumnHeader);
            var removeComponentMenu = BuildMenuItem(sender, e, GetCmdParamForRemoveComponent, RemoveComponentCommand, RemoveComponentColumnHeader);

            // Copy and Paste use the WPF routed ApplicationCommands, so they run through whatever
            // command bindings the grid provides.
            var copyMenu = new MenuItem() { Command = ApplicationCommands.Copy, Header = VALVARIABasicScreensResource.MenuItem_Copy };
            var pasteMenu = new MenuItem() { Command = ApplicationCommands.Paste, Header = VALVARIABasicScreensResource.MenuItem_Paste };

            // An item can sit in two lists, but only one branch below runs, so it is added to the
            // menu at most once.
            var columnMenus = new List<MenuItem>();
            var rowMenus = new List<MenuItem>();
            var cellMenus = new List<MenuItem>();

            if (removeEntireColumnMenu != null)
            {
                columnMenus.Add(removeEntireColumnMenu);
                cellMenus.Add(removeEntireColumnMenu);
            }
            if (insertEntireRowMenu != null)
            {
                rowMenus.Add(insertEntireRowMenu);
                cellMenus.Add(insertEntireRowMenu);
            }
            if (removeDistillationPercentMenu != null)
            {
                rowMenus.Add(removeDistillationPercentMenu);
                cellMenus.Add(removeDistillationPercentMenu);
            }
            if (removeInputPropertyMenu != null)
            {
                rowMenus.Add(removeInputPropertyMenu);
                cellMenus.Add(removeInputPropertyMenu);
            }
            if (removeComponentMenu != null)
            {
                rowMenus.Add(removeComponentMenu);
                cellMenus.Add(removeComponentMenu);
            }

            // The column case is tested first, so a cell click with both columns and rows selected
            // gets the column menu.
            if (e.IsOpenFromColumnHeader || (e.IsOpenFromGridCell && grid.SelectedColumns.Any()))
            {
                // Column entries go in front of the existing items in their own order. For
                // example, one entry is inserted at 0 and its separator at 1.
                var offsetIndex = 0;
                foreach (var columnMenu in columnMenus)
                {
                    InsertMenuItem(e, columnMenu, offsetIndex);
                    offsetIndex++;
                }
                if (columnMenus.Any())
                {
                    InsertSeparater(e, offsetIndex);
                }
                // This second separator goes at the end, setting Copy and Paste apart from the
                // existing items.
                AddSeparater(e);
                AddMenuItem(e, copyMenu);
                AddMenuItem(e, pasteMenu);
            }
            else if (e.IsOpenFromRowHeader || (e.IsOpenFromGridCell && grid.SelectedRows.Any()))
            {
                // Row entries are appended after the existing items rather than inserted at the
                // top.
                foreach (var rowMenu in rowMenus)
                {
                    AddMenuItem(e, rowMenu);
                }
                AddSeparater(e);
                AddMenuItem(e, copyMenu);
                AddMenuItem(e, pasteMenu);
            }
            else if (e.IsOpenFromGridCell)
            {
                // A cell with no selection gets every built entry, column and row ones alike.
                foreach (var cellMenu in cellMenus)
                {
                    AddMenuItem(e, cellMenu);
                }
                AddSeparater(e);
                AddMenuItem(e, copyMenu);
                AddMenuItem(e, pasteMenu);
            }
        }
    }
}
