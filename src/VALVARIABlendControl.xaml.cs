/*
 * Declares the control's ViewModel dependency property; assigning a view model makes it the
 * DataContext and passes it to the inner MainGrid, so the XAML bindings and the grid share one
 * view model.
 */
using System.Windows.Controls;
using System.Windows;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;


namespace BelneLia.TorroRex.BasicScreens
{
  /// <summary>
  /// Interaction logic for VALVARIABlendControl.xaml
  /// </summary>
  public partial class VALVARIABlendControl : UserControl
  {
    #region ViewModel

    public VALVARIABlendsViewModel ViewModel
    {
      get { return (VALVARIABlendsViewModel)GetValue(ViewModelProperty); }
      set { SetValue(ViewModelProperty, value); }
    }

    /// <summary>
    /// The default is null, so the callback first fires when a view model is assigned.
    /// </summary>
    public static readonly DependencyProperty ViewModelProperty =
        DependencyProperty.Register("ViewModel", typeof(VALVARIABlendsViewModel), typeof(VALVARIABlendControl),
        new UIPropertyMetadata(null, OnViewModelPropertyChanged));

    /// <summary>
    /// A null new value leaves DataContext as it was; the old value is passed on, but
    /// OnViewModelChanged does not use it.
    /// </summary>
    static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
      VALVARIABlendControl control = d as VALVARIABlendControl;
      if(args.NewValue != null)
      {
        control.DataContext = args.NewValue;
      }
      control.OnViewModelChanged(args.OldValue as VALVARIABlendsViewModel, args.NewValue as VALVARIABlendsViewModel);
    }

    void OnViewModelChanged(VALVARIABlendsViewModel oldValue, VALVARIABlendsViewModel newValue)
    {
      if (newValue != null)
      {
        // The inner grid gets the same view model through IValvariaViewModel. A null value
        // leaves the grid's view model unchanged.
        this.MainGrid.ViewModel = newValue;
      }
    }

    #endregion ViewModel


  }
}
