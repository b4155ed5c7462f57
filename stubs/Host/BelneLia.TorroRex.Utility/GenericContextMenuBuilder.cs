// Stand-in for the host's builder of a grid's default context menu: adds "remove row", "remove
// column" and "insert row" items (each with its command, header and a handler that works out the
// command's parameter from where the menu opened) to the menu about to open, as plain WPF menu
// items.
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls.EventArgs;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Builds the remove and insert items of a grid's default context menu.
    /// </summary>
    public class GenericContextMenuBuilder
    {
        /// <summary>
        /// Works out a command's parameter from where the menu opened; false when the item does
        /// not apply there.
        /// </summary>
        public delegate bool ParseCmdParamHandler(object sender, DefaultContextMenuEventArgs e, out object param);

        /// <summary>
        /// The command that removes the rows, its menu header and its parameter handler.
        /// </summary>
        public ICommand RemoveEntireRowCommand { get; set; }
        public string RemoveEntireRowHeader { get; set; }
        public ParseCmdParamHandler GetCmdParamForRemoveEntireRow { get; set; }

        /// <summary>
        /// The command that removes the columns, its menu header and its parameter handler.
        /// </summary>
        public ICommand RemoveEntireColumnCommand { get; set; }
        public string RemoveEntireColumnHeader { get; set; }
        public ParseCmdParamHandler GetCmdParamForRemoveEntireClm { get; set; }

        /// <summary>
        /// The command that inserts a row, its menu header and its parameter handler.
        /// </summary>
        public ICommand InsertEntireRowCommand { get; set; }
        public string InsertEntireRowHeader { get; set; }
        public ParseCmdParamHandler GetCmdParamForInsertEntireRow { get; set; }

        /// <summary>
        /// Adds the items that apply where the menu opened: the remove-row item from a row header
        /// or cell, the remove-column item from a column header or cell, the insert-row item from
        /// a row header.
        /// </summary>
        public virtual void BuildMainGridDefaultContextMenu(object sender, DefaultContextMenuEventArgs e)
        {
            if (e == null || e.DefaultContextMenu == null)
            {
                return;
            }
            if (e.IsOpenFromRowHeader || e.IsOpenFromGridCell)
            {
                AddMenuItem(e, BuildMenuItem(sender, e, GetCmdParamForRemoveEntireRow, RemoveEntireRowCommand, RemoveEntireRowHeader));
            }
            if (e.IsOpenFromColumnHeader || e.IsOpenFromGridCell)
            {
                AddMenuItem(e, BuildMenuItem(sender, e, GetCmdParamForRemoveEntireClm, RemoveEntireColumnCommand, RemoveEntireColumnHeader));
            }
            if (e.IsOpenFromRowHeader)
            {
                AddMenuItem(e, BuildMenuItem(sender, e, GetCmdParamForInsertEntireRow, InsertEntireRowCommand, InsertEntireRowHeader));
            }
        }

        /// <summary>
        /// A menu item running the command with the parameter the handler works out; null without
        /// a command or handler, or when the handler finds the item does not apply.
        /// </summary>
        protected MenuItem BuildMenuItem(object sender, DefaultContextMenuEventArgs e, ParseCmdParamHandler handler, ICommand command, string header)
        {
            if (handler == null || command == null)
            {
                return null;
            }
            object param;
            if (!handler(sender, e, out param))
            {
                return null;
            }
            return new MenuItem() { Header = header, Command = command, CommandParameter = param };
        }

        /// <summary>
        /// Adds the item at the end of the menu; a null item is skipped.
        /// </summary>
        protected void AddMenuItem(DefaultContextMenuEventArgs e, MenuItem item)
        {
            if (item != null)
            {
                e.DefaultContextMenu.Items.Add(item);
            }
        }

        /// <summary>
        /// Inserts the item at the index of the menu; a null item is skipped.
        /// </summary>
        protected void InsertMenuItem(DefaultContextMenuEventArgs e, MenuItem item, int index)
        {
            if (item != null)
            {
                e.DefaultContextMenu.Items.Insert(index, item);
            }
        }

        /// <summary>
        /// Adds a separator at the end of the menu.
        /// </summary>
        protected void AddSeparater(DefaultContextMenuEventArgs e)
        {
            e.DefaultContextMenu.Items.Add(new Separator());
        }

        /// <summary>
        /// Inserts a separator at the index of the menu.
        /// </summary>
        protected void InsertSeparater(DefaultContextMenuEventArgs e, int index)
        {
            e.DefaultContextMenu.Items.Insert(index, new Separator());
        }
    }
}
