/*
 * Adds a nullable IsChecked dependency property, defaulting to null, to a binding data column
 * built from a binding key, and relays each change of it to the column's own property-changed
 * notification.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using System.Windows;

namespace BelneLia.TorroRex.BasicScreens
{
    public class CheckBoxColumn : BindingDataColumn
    {
        #region dependency properties

        public bool? IsChecked
        {
            get
            {
                return (bool?)this.GetValue(IsCheckedProperty);
            }
            set
            {
                this.SetValue(IsCheckedProperty, value);
            }
        }

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(CheckBoxColumn), new UIPropertyMetadata(null, OnIsCheckPropertyChanged));

        /// <summary>
        /// Runs whenever IsChecked changes value, including a change back to null, and raises the
        /// column's notification under the name "IsChecked" so anything listening to the column
        /// sees the new value.
        /// </summary>
        private static void OnIsCheckPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            CheckBoxColumn column = d as CheckBoxColumn;
            column.OnPropertyChanged("IsChecked");
        }
        #endregion
        #region constructors

        public CheckBoxColumn(string bindingkey)
            : base(bindingkey)
        {
        }

        #endregion
    }
}
