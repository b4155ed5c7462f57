/*
 * Hosts a case view model in a WPF user control. Assigning the ViewModel dependency property
 * copies the new value into DataContext, so the control's XAML bindings resolve against that view
 * model. The constructor also sets a fixed pale blue background.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for VALVARIACaseEditor.xaml
    /// </summary>
    public partial class VALVARIACaseEditor : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty =
        DependencyProperty.Register("ViewModel", typeof(VALVARIACaseViewModel), typeof(VALVARIACaseEditor), new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        public VALVARIACaseEditor()
        {
            this.InitializeComponent();
            this.Background = new SolidColorBrush(Color.FromRgb(239, 243, 255));
        }

        public VALVARIACaseViewModel ViewModel
        {
            get { return (VALVARIACaseViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            VALVARIACaseEditor editor = d as VALVARIACaseEditor;
            // A null new value leaves the previous DataContext in place, so clearing ViewModel
            // does not unbind the editor.
            if (args.NewValue != null)
            {
                editor.DataContext = args.NewValue;
            }
        }
    }
}
