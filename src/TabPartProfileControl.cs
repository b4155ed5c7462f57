/*
 * Shows a profile picker whose entries are the UI texts of the built-in libraries followed by one
 * user-profile entry, and turns a pick made from the open drop-down into a string written to
 * ProfileType. When the DataContext is a VALVARIABasicViewModel, ProfileType is bound
 * one-way-to-source to its ProfileDataSource, so each write reaches a setter such as the one in
 * TabPartProfileControlViewModel, which stores empty quietly and opens a dialog for other values.
 * On Loaded the control restyles two named elements found in its visual tree. Two converters strip
 * a file extension from a profile name and map a bool to 0 or 1.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.Utility;
using System.Globalization;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows.Threading;
using System.Windows.Media;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for TabPartProfileControl.xaml
    /// </summary>
    public partial class TabPartProfileControl : UserControl
    {
        /// <summary>
        /// Backing list for ProfileItems; the constructor fills it once, so the order of built-in
        /// entries first and the user-profile entry last holds for the life of the control.
        /// </summary>
        public ObservableCollection<ObjectWrapper> _ProfileItems = new ObservableCollection<ObjectWrapper>();

        public TabPartProfileControl()
        {
            InitializeComponent();
            foreach (string item in VALVARIALibraryConfiguration.GetBuildInLibraryNames())
            {
                // One entry per built-in library, in the order GetBuildInLibraryNames returns
                // them; each wrapper holds display text, not the library name, which is why the
                // selection handler maps text back to a name.
                ProfileItems.Add(new ObjectWrapper(VALVARIALibraryConfiguration.GetUITextByLibraryName(item)));
            }
            // Added after the built-in entries, so it is always the last item of the list.
            ProfileItems.Add(new ObjectWrapper(VALVARIABasicScreensResource.ComboBoxItemUserProfile));
            // The Loaded handler searches the visual tree, which exists only once the control has
            // been loaded and its templates applied.
            Loaded += new RoutedEventHandler(TabPartProfileControl_Loaded);
        }

        /// <summary>
        /// Default is the empty string; writes to this property carry a selection out through the
        /// OneWayToSource binding set up in PC_DataContextChanged.
        /// </summary>
        public static readonly DependencyProperty ProfileTypeProperty = DependencyProperty.Register(
            "ProfileType",
            typeof(string),
            typeof(TabPartProfileControl),
            new UIPropertyMetadata(string.Empty)
            );

        public ObservableCollection<ObjectWrapper> ProfileItems
        {
            get { return _ProfileItems; }
        }

        public string ProfileType
        {
            get { return (string)GetValue(ProfileTypeProperty); }
            set { this.SetValue(ProfileTypeProperty, value); }
        }

        /// <summary>
        /// Searches from sender, the control itself, for a Border named BackgroundGradient and
        /// gives it SaveButton's background; if that background is not a LinearGradientBrush, the
        /// as cast yields null and the border's background is cleared. A TextBlock named WaterMark,
        /// if found, is made fully opaque; missing elements are ignored.
        /// </summary>
        private void TabPartProfileControl_Loaded(object sender, RoutedEventArgs e)
        {
            DependencyObject border = GetChildByType(sender as DependencyObject, typeof(Border), "BackgroundGradient");
            if (border != null)
            {
                LinearGradientBrush linearGradientBrush = this.SaveButton.Background as LinearGradientBrush;
                (border as Border).Background = linearGradientBrush;
            }

            DependencyObject waterMarkControl = GetChildByType(sender as DependencyObject, typeof(TextBlock), "WaterMark");
            if (waterMarkControl != null)
            {
                (waterMarkControl as TextBlock).Opacity = 1;
            }
        }
        /// <summary>
        /// From an Original Control Get Type Control
        /// </summary>
        public static DependencyObject GetChildByType(DependencyObject originControl, Type type, string name)
        {
            // Depth-first, pre-order search. It returns the first element whose type is type or
            // derives from it and whose Name equals name. It returns null when nothing matches or
            // originControl is null.
            if (originControl == null) return null;
            int count = VisualTreeHelper.GetChildrenCount(originControl);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(originControl, i);
                // A null child ends the search of this whole level, not just this branch.
                if (child == null) return null;
                // Match needs the exact type or a subclass plus a FrameworkElement Name equal to
                // name; an element of the right type with another name is still descended into.
                if ((child.GetType().IsSubclassOf(type) || child.GetType().Equals(type))
                    && child is FrameworkElement && (child as FrameworkElement).Name.Equals(name))
                {
                    return child;
                }

                // Because recursion comes before the next sibling, a deep match under an earlier
                // child wins over a shallow match in a later child.
                DependencyObject result = GetChildByType(child, type, name);
                if (result != null) return result;
            }
            return null;
        }

        private void PC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same object as before: the existing binding is kept as it is.
            if (e.NewValue == e.OldValue) return;
            // The old binding is removed first so ProfileType stops writing into the previous
            // DataContext. A DataContext that is not a VALVARIABasicViewModel leaves ProfileType
            // unbound.
            BindingOperations.ClearBinding(this, ProfileTypeProperty);
            VALVARIABasicViewModel basicviewmodel = e.NewValue as VALVARIABasicViewModel;
            if (basicviewmodel != null)
            {
                // OneWayToSource: the control pushes ProfileType into ProfileDataSource but never
                // reads it back, so the view model's stored value does not flow into the picker.
                Binding b = new Binding()
                {
                    Source = e.NewValue,
                    Path = new PropertyPath("ProfileDataSource"),
                    Mode = BindingMode.OneWayToSource
                };
                BindingOperations.SetBinding(this, ProfileTypeProperty, b);
            }
        }

        private void ProfileSelection_SelectionChanged(object sender, EventArgs e)
        {
            ComboBox profileComboBox = sender as ComboBox;
            if (profileComboBox == null)
                return;
            // Only selections made while the drop-down is open are acted on; changes made while it
            // is closed, including programmatic ones, are ignored.
            if (!profileComboBox.IsDropDownOpen)
                return;

            // Deferred with BeginInvoke so the work, which can open a modal dialog through the
            // binding, runs after this SelectionChanged event has finished rather than inside it.
            this.Dispatcher.BeginInvoke(
                new Action(
                delegate
                {
                    // Cleared first, which the view model takes silently, so choosing the same
                    // entry again still changes ProfileType and opens the picker again.
                    ProfileType = string.Empty;
                    // Index 0 is the first built-in entry: its display text is mapped back to a
                    // library name, which becomes ProfileType, and the box then shows the prompt
                    // text again instead of the chosen entry.
                    if (profileComboBox.SelectedIndex == 0)
                    {
                        ProfileType = VALVARIALibraryConfiguration.GetLibraryNameByUIText(profileComboBox.SelectedItem.ToString());
                        profileComboBox.Text = VALVARIABasicScreensResource.ComboBoxSelectProfileText;
                    }
                    else if (profileComboBox.SelectedIndex == (int)AssayLibraryType.User)
                    {
                        // The user entry is recognised by comparing the index with the numeric
                        // value of AssayLibraryType.User, and the enum's name is written as
                        // ProfileType. Any other index leaves ProfileType empty after the clear
                        // above.
                        ProfileType = AssayLibraryType.User.ToString();
                        profileComboBox.Text = VALVARIABasicScreensResource.ComboBoxSelectProfileText;
                    }
                }
                ), DispatcherPriority.Normal);
        }
    }

    /// <summary>
    /// Maps true to 0 and false to 1, and back: 0 gives true, every other int gives false. Convert
    /// needs a boxed bool and ConvertBack a boxed int; null or another type makes the cast throw.
    /// </summary>
    internal class BoolToIntConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool v = (bool)value;
            if (v)
                return 0;
            else
                return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int v = (int)value;
            if (v == 0)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Drops the extension from a profile name: "crude.prof" has Extension ".prof" and becomes
    /// "crude"; any directory part in front is kept. Null, empty and extension-less values come
    /// back unchanged.
    /// </summary>
    public class ProfileNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return value;
            string s = value.ToString();
            if (string.IsNullOrEmpty(s))
                return value;
            System.IO.FileInfo fi = new System.IO.FileInfo(s);
            string ext = fi.Extension;
            if(string.IsNullOrEmpty(ext))
                return value;
            // LastIndexOf is used so the cut falls at the real extension: "a.prof.prof" is cut at
            // 6 and gives "a.prof", where IndexOf would cut at 1 and give "a".
            int index = s.LastIndexOf(ext);
            if (index >= 0)
            {
                return s.Substring(0, index);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
