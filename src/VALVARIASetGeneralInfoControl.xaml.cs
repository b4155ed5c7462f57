/*
 * Hosts the general-information wizard step and holds a VALVARIASetGeneralInfoViewModel in a
 * dependency property. When that property changes, the static callback sets the DataContext and
 * forwards old and new values as IValvariaViewModel to OnViewModelChanged. OnViewModelChanged sets
 * the DataContext again and hands the same view model to the element named
 * VALVARIASetGeneralInfoGridControl. That grid binds to the view model's Table.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for VALVARIASetGeneralInfoControl.xaml
    /// </summary>
    public partial class VALVARIASetGeneralInfoControl : UserControl, IValvariaWizardWorkspaceControl
    {
        /// <summary>
        /// Dependency property with a null default; it is separate from the _customizedButtons
        /// field below.
        /// </summary>
        public static readonly DependencyProperty CustomerizedButtonsProperty =
            DependencyProperty.Register("CustomerizedButtons", typeof(List<Button>), typeof(VALVARIASetGeneralInfoControl),
            new UIPropertyMetadata(null));

        public List<Button> CustomerizedButtons
        {
            get { return (List<Button>)GetValue(CustomerizedButtonsProperty); }
            set { SetValue(CustomerizedButtonsProperty, value); }
        }

        /// <summary>
        /// Registered with OnViewModelPropertyChanged so every assignment, including from XAML or
        /// bindings, reaches the grid.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(VALVARIASetGeneralInfoViewModel), typeof(VALVARIASetGeneralInfoControl),
            new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        public VALVARIASetGeneralInfoViewModel ViewModel
        {
            get { return (VALVARIASetGeneralInfoViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Starts as an empty list and is not the same object as CustomerizedButtons, which
        /// defaults to null.
        /// </summary>
        private List<Button> _customizedButtons = new List<Button>();

        public VALVARIASetGeneralInfoControl()
        {
            InitializeComponent();
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIASetGeneralInfoControl thisControl = d as VALVARIASetGeneralInfoControl;
            if (thisControl != null)
            {
                // This step is skipped for a null value, but OnViewModelChanged still assigns
                // newValue, so the DataContext ends up null as well.
                if (e.NewValue != null)
                    thisControl.DataContext = e.NewValue;
                IValvariaViewModel oldValue = e.OldValue as IValvariaViewModel;
                // These casts yield null for a value that does not implement IValvariaViewModel,
                // so the grid would receive null.
                IValvariaViewModel newValue = e.NewValue as IValvariaViewModel;
                
                thisControl.OnViewModelChanged(oldValue, newValue);
            }
        }
        
        private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // The control and its grid always receive the same view model instance.
            DataContext = newValue;
            VALVARIASetGeneralInfoGridControl.ViewModel = newValue;
        }
    }

}
