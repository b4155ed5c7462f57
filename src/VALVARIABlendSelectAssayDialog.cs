/*
 * Modal dialog in which the user ticks assays for a blend, with a tri-state check-all box. The
 * constructor that takes a view model backs up its ticks. Cancel marks the view model for restore,
 * and the Closed handler puts the backup back; OK only sets IsButtonOKClicked, which the caller
 * reads after ShowDialog returns. Closing the window any other way keeps the changed ticks and
 * leaves IsButtonOKClicked false.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using Infragistics.Controls.Grids;
using System;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Presentation.Commands;
using BelneLia.TorroRex.GridControls.EventArgs;
using GridControl = BelneLia.TorroRex.GridControls.GridControl;

namespace BelneLia.TorroRex.BasicScreens
{
  /// <summary>
  /// Interaction logic for VALVARIABlendSelectAssayDialog.xaml
  /// </summary>
  public partial class VALVARIABlendSelectAssayDialog : Window

  {
    #region fields
    /// <summary>
    /// Read by the caller after ShowDialog returns; only the OK button sets it.
    /// </summary>
    public bool IsButtonOKClicked = false;

    private VALVARIABlendSelectAssayVM _ViewModel = null;

    #endregion fields
    #region Construction
    public VALVARIABlendSelectAssayDialog()
    {
      this.InitializeComponent();
    }

    public VALVARIABlendSelectAssayDialog(VALVARIABlendSelectAssayVM vm)
      : this()
    {
      _ViewModel = vm;
      this.DataContext = vm;
      // Taken before the user changes anything, so Restore can return the ticks to this state.
      this._ViewModel.Backup();
    }
    #endregion Construction

    #region Event Handling
    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
      this.IsButtonOKClicked = true;
      this.Close();
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      this._ViewModel.NeedToRestore = true;
      this.Close();
    }

    /// <summary>
    /// The restore happens here rather than in the Cancel handler, and the flag is then reset so
    /// that a later close does not restore again.
    /// </summary>
    private void Window_Closed(object sender, EventArgs e)
    {
      if (this._ViewModel.NeedToRestore)
      {
        this._ViewModel.Restore();
        this._ViewModel.NeedToRestore = false;
      }
    }

    #region CheckAllDataSource
    /// <summary>
    /// State of the check-all box: true when all assays are checked, false when none are, null otherwise.
    /// <para>It is initialized as false</para>
    /// </summary>
    public bool? CheckAllDataSource
    {
      get { return (bool?)GetValue(CheckAllDataSourceProperty); }
      set { SetValue(CheckAllDataSourceProperty, value); }
    }

    public static readonly DependencyProperty CheckAllDataSourceProperty =
        DependencyProperty.Register("CheckAllDataSource", typeof(bool?), typeof(VALVARIABlendSelectAssayDialog),
        new UIPropertyMetadata(false));

    /// <summary>
    /// Clicking into the indeterminate state gives a null IsChecked and changes nothing; otherwise
    /// every listed assay takes the box's value.
    /// </summary>
    private void CheckBox_ClicktoCheckAll(object sender, RoutedEventArgs e)
    {
      CheckBox cb = sender as CheckBox;
      if (cb == null)
        return;
      bool? isCheckAll = cb.IsChecked;
      if (!isCheckAll.HasValue)
        return;
      foreach (BlendSelectAssay assay in _ViewModel.CurrentAssayList)
      {
        assay.IsChecked = isCheckAll.Value;
      }
    }
    private void CheckBox_Click(object sender, RoutedEventArgs e)
    {
      this.CheckSelectedAssaytoBlend();
    }
    /// <summary>
    /// Sets the check-all state from the ticks: with three assays, one ticked gives null, all three
    /// give true and none gives false. An empty list gives true.
    /// </summary>
    private void CheckSelectedAssaytoBlend()
    {
      bool allAreSelected = true;
      bool allAreStillDeselected = true;
      foreach (BlendSelectAssay assay in _ViewModel.CurrentAssayList)
      {
        if (assay.IsChecked)
        {
          if (allAreStillDeselected == true)
            allAreStillDeselected = false;
        }
        else
        {
          allAreSelected = false;
        }
      }
      if (allAreSelected)
      {
        CheckAllDataSource = true;
      }
      else if (allAreStillDeselected)
      {
        CheckAllDataSource = false;
      }
      else
      {
        CheckAllDataSource = null;
      }
    }
    #endregion CheckAllDataSource
    #endregion Event Handling


  }
}
