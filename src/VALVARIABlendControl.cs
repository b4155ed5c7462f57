/*
 * Hosts the blend screen, a grid of source assays with commands to add or remove assays, normalize
 * their fractions and create the blended assay. The constructor keeps the screen view model and
 * the Unity container, attaches handlers to the inner grid, and hides the PIMS code fields in
 * upstream run mode. Add Assay resolves the current case, shows a modal selection dialog over the
 * characterized assays not yet in the blend, then refills and rebuilds the screen view model from
 * the result. Adding and normalizing both re-check that the fractions sum to one within
 * VALVARIAPreDefineValue.TOL before leaving the Create button enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Threading;

using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Infragistics.Controls.Grids;
using GridControl = BelneLia.TorroRex.GridControls.GridControl;
using DataRow = BelneLia.TorroRex.GridControls.DataRow;

using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Utility;


using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
  /// <summary>
  /// Interaction logic for VALVARIABlendControl.xaml
  /// </summary>
  public partial class VALVARIABlendControl : UserControl
  {
    #region fields
    /// <summary>
    /// View model of the assay selection dialog; the instance built in the constructor is never
    /// shown, since Add Assay builds its own before calling ShowDialog.
    /// </summary>
    VALVARIABlendSelectAssayVM _BlendSelectAssayVM;
    /// <summary>
    /// Screen view model passed to the constructor; the constructor and Add Assay use it, while the
    /// other handlers go through the ViewModel dependency property.
    /// </summary>
    VALVARIABlendsViewModel _ScreenViewModel;
    /// <summary>
    /// Container used to resolve the run options, the current document and the event aggregator.
    /// </summary>
    IUnityContainer _container;

    #endregion fields

    #region Construction

    public VALVARIABlendControl(VALVARIABlendsViewModel VM, IUnityContainer container)
    {
      // InitializeComponent runs first because the later steps touch the named grid, button and
      // PIMS controls it creates.
      InitializeComponent();
      InitializeCommand();
      _ScreenViewModel = VM;
      _container = container;

      // Starts with nothing ticked. It lists only the characterized assays whose ids are in the
      // screen's AssayGuidListInput. Add Assay replaces this view model each time it opens the
      // dialog.
      _BlendSelectAssayVM = new VALVARIABlendSelectAssayVM(_ScreenViewModel.Case, false, _ScreenViewModel.AssayGuidListInput);
      // Create starts enabled only when the blend name is non-null and the fractions differ from
      // 1.0 by less than TOL.
      if(_ScreenViewModel.BlendName != null && System.Math.Abs(_ScreenViewModel.SumFraction - 1.0) < VALVARIAPreDefineValue.TOL)
        CreateAssayBtn.IsEnabled = true;
      else
        CreateAssayBtn.IsEnabled = false;

      // Both handlers go on the grid held inside the MainGrid control, not on MainGrid itself.
      this.MainGrid.MainGrid.DefaultContextMenuOpening += new EventHandler<DefaultContextMenuEventArgs>(MainGrid_DefaultContextMenuOpening);
      this.MainGrid.MainGrid.SelectionChanged += new System.Windows.RoutedEventHandler(MainGrid_SelectionChanged);

      this.Background = new SolidColorBrush(Color.FromRgb(239, 243, 255));

      // For upstream mode, the PIMS code is not available
      IValvariaOptions options = _container.Resolve<IValvariaOptions>();
      if (options.RunMode == VALVARIARunMode.ASPENAFAMUPSTREAM)
      {
        // Collapsed rather than hidden, so the fields take no layout space;
        // CreateAssayButton_Click also reads this visibility to decide whether a PIMS code is
        // required.
        LabelPIMSCode.Visibility = System.Windows.Visibility.Collapsed;
        TextboxPIMSCode.Visibility = System.Windows.Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Initialize the control's commands.
    /// </summary>
    private void InitializeCommand()
    {
      // Both commands can always execute; the context-menu items built in
      // MainGrid_DefaultContextMenuOpening bind to them.
      this.AddAssayCommand = new DelegateCommand<object>(this.ExecuteAddAssayCommand, this.CanExecuteAddAssayCommand);
      this.RemoveAssayCommand = new DelegateCommand<object>(this.ExecuteRemoveAssayCommand, this.CanExecuteRemoveAssayCommand);
    }
    #endregion Construction

    #region Event Handling
    /// <summary>
    /// Add assay to blend command
    /// </summary>
    public ICommand AddAssayCommand { get; private set; }
    private void ExecuteAddAssayCommand(object args)
    {
      // The button handler ignores both of its arguments, so passing the command parameter as
      // sender has no effect.
      this.AddAssayButton_Click(args, null);
    }
    private bool CanExecuteAddAssayCommand(object args)
    {
      return true;
    }

    /// <summary>
    /// Remove selected assays from blend command
    /// </summary>
    public ICommand RemoveAssayCommand { get; private set; }
    private void ExecuteRemoveAssayCommand(object args)
    {
      // Acts on the ids that MainGrid_SelectionChanged gathers into ViewModel.SelectedAssays.
      this.ViewModel.RemoveAssayFromBlend();
    }
    private bool CanExecuteRemoveAssayCommand(object args)
    {
      return true;
    }

    /// <summary>
    /// Adds the add/remove assay items to the grid's context menu
    /// </summary>
    /// <param name="e"></param>
    void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
    {
      // Only the row header and the header prefix area get the assay items; a menu opened anywhere
      // else keeps the grid's default entries unchanged.
      if (!e.IsOpenFromRowHeader && !e.IsOpenFromHeaderPrefixArea)
      {
        return;
      }

      int insertIndex = 0;
      if (e.IsOpenFromHeaderPrefixArea)
      {
        // From the header prefix area the new items go after the first three existing entries;
        // from a row header they go at the top.
        insertIndex = 3;
      }

      // Each insert advances insertIndex, so the added entries read separator, Add Assay, Remove
      // Assay in that order.
      e.DefaultContextMenu.Items.Insert(insertIndex, new Separator());
      insertIndex++;
      //Add Assay
      MenuItem addAssayMenuItem = new MenuItem() { Command = this.AddAssayCommand, CommandTarget = this };
      addAssayMenuItem.Header = VALVARIABasicScreensResource.MenuItem_AddAssay;
      addAssayMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
      addAssayMenuItem.IsEnabled = true;
      e.DefaultContextMenu.Items.Insert(insertIndex, addAssayMenuItem);
      insertIndex++;

      //Remove Assay
      MenuItem removeAssayMenuItem = new MenuItem() { Command = this.RemoveAssayCommand, CommandTarget = this };
      removeAssayMenuItem.Header = VALVARIABasicScreensResource.MenuItem_RemoveAssay;
      removeAssayMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
      removeAssayMenuItem.IsEnabled = true;
      e.DefaultContextMenu.Items.Insert(insertIndex, removeAssayMenuItem);

    }

    void MainGrid_SelectionChanged(object sender, RoutedEventArgs e)
    {
      // The list is cleared before the sender check, so a sender that is not a GridControl leaves
      // no assays selected.
      this.ViewModel.SelectedAssays.Clear();

      GridControl mainGrid = sender as GridControl;
      if (mainGrid == null)
      { return; }
      
      foreach (DataRow Row in mainGrid.SelectedRows)
      {
        // Only the text of each selected row's first cell is collected; rows whose first cell is
        // empty are skipped.
        if (string.IsNullOrEmpty(Row[0].ValueAsString))
        {
        }
        else
        {
          this.ViewModel.SelectedAssays.Add(Row[0].ValueAsString);
        }
      }
    }

    private void CreateAssayButton_Click(object sender, RoutedEventArgs e)
    {
      // The previous override cursor is saved and put back in the finally block, so the early
      // returns after a failed check still clear the wait cursor.
      var currentCursor = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Wait;

      try
      {
        if (this.ViewModel.BlendName == @"")
        {
          MessageBox.Show(VALVARIAShellResource.Message_BlendNameNeeded, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
          return;
        }
        // Where the run mode hides the PIMS code box (upstream), no PIMS code is asked for.
        if (TextboxPIMSCode.Visibility == System.Windows.Visibility.Visible && string.IsNullOrEmpty(this.ViewModel.PimsCode))
        {
          MessageBox.Show(VALVARIABasicScreensResource.Message_PimsCodeNeeded, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);

          return;
        }
        // With no source assays nothing is created and no message is shown.
        if (this.ViewModel.BlendSourceAssays.Count > 0)
          this.ViewModel.CreateBlendAssay();
      }
      finally
      {
        Mouse.OverrideCursor = currentCursor;
      }
    }
    private void AddAssayButton_Click(object sender, RoutedEventArgs e)
    {

      // Leaves silently when there is no document or no current case.
      IValvariaDocument valvariaDocument = _container.Resolve<IValvariaDocument>();
      if (valvariaDocument == null)
        return;

      IValvariaCase valvariaCase = valvariaDocument.GetCurrentCase();
      if (valvariaCase == null)
        return;

      // Collects the ids to offer in the dialog: characterized assays of the current case that are
      // not already in the blend.
      List<Guid> allAssayGuidInCase = new List<Guid>();
      // Snapshot of the blend's assays taken before the dialog opens; both loops compare against
      // it by uuid.
      List<IValvariaAssay> AssaysInBlend = _ScreenViewModel.BlendSourceAssays.Keys.ToList();
      foreach (IValvariaAssay assay in valvariaCase.Assays)
      {
        if (assay == null)
          continue;
        if (assay.Description.Status != ValvariaAssayStatus.ValvariaAssayCharacterized)
          continue;
        // True when the assay is not yet in the blend, so it may be offered. Example: the case has
        // characterized A, B and C and the blend holds A, so the dialog offers B and C.
        bool canBeOffered = true;
        foreach (IValvariaAssay AssayInBlend in AssaysInBlend)
        {
          if (assay.uuid == AssayInBlend.uuid)
            canBeOffered = false;
        }
        if (canBeOffered)
          allAssayGuidInCase.Add(assay.uuid);
      }

      // Every characterized assay is already in the blend, or the case has none, so there is nothing
      // to offer.
      if (allAssayGuidInCase.Count == 0)
      {
        MessageBox.Show(VALVARIAShellResource.Message_AssayCannotBeAdded, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }

      else
      {
        // Passing the event aggregator lets this list follow recharacterization events.
        _BlendSelectAssayVM = new VALVARIABlendSelectAssayVM(valvariaCase, false, allAssayGuidInCase, _container.Resolve<IEventAggregator>());
        VALVARIABlendSelectAssayDialog SelectAssayDialog = new VALVARIABlendSelectAssayDialog(_BlendSelectAssayVM);

        SelectAssayDialog.ShowDialog();

        if (SelectAssayDialog.IsButtonOKClicked)
        {
          // Builds the new blend set in case order from the assays already in the blend plus those
          // ticked, for example blend A, ticked C and case order A, B, C give [A, C]; an assay in
          // the blend that is no longer characterized is dropped.
          List<Guid> assayUUIDList = new List<Guid>();
          foreach (IValvariaAssay assay in valvariaCase.Assays)
          {
            if (assay == null)
              continue;
            if (assay.Description.Status != ValvariaAssayStatus.ValvariaAssayCharacterized)
              continue;
            bool goesInBlend = false;
            foreach (IValvariaAssay AssayInBlend in AssaysInBlend)
            {
              if (assay.uuid == AssayInBlend.uuid)
                goesInBlend = true;
            }
            foreach (Guid guid in _BlendSelectAssayVM.SelectedAssayGuidList)
            {
              if (assay.uuid == guid)
                goesInBlend = true;
            }
            if (goesInBlend)
              assayUUIDList.Add(assay.uuid);
          }

          // AssayGuidListInput receives the ids that were offered in the dialog, not the final
          // blend set held in assayUUIDList.
          _ScreenViewModel.AssayGuidListInput = allAssayGuidInCase;
          // The blend is refilled from the new set, then the grid data and its summary are rebuilt
          // from it.
          _ScreenViewModel.InitializeBlendData(assayUUIDList, true);
          _ScreenViewModel.BuildData();
          _ScreenViewModel.BuildDataSummary();
          CreateAssayBtn.IsEnabled = true;
        }
        // Runs whether or not OK was clicked and overrides the enable just above, so Create stays
        // disabled while the fractions differ from 1.0 by more than TOL.
        if (System.Math.Abs(_ScreenViewModel.SumFraction - 1.0) > VALVARIAPreDefineValue.TOL)
          CreateAssayBtn.IsEnabled = false;
      }
    }

    private void NormalizeButton_Click(object sender, RoutedEventArgs e)
    {
      // Returns when there are no source assays or the sum is not positive; the second check also
      // keeps the division below from dividing by zero.
      if (this.ViewModel.BlendSourceAssays.Count == 0)
        return;
      double SumFraction = this.ViewModel.SumFraction;
      if (SumFraction <= 0)
        return;
      // Loops over a copy of the keys so the dictionary is not enumerated while its values are
      // written. Example: fractions 0.3 and 0.5 sum to 0.8 and become 0.375 and 0.625.
      List<IValvariaAssay> AssayList = this.ViewModel.BlendSourceAssays.Keys.ToList();
      foreach (IValvariaAssay Assay in AssayList)
      {
        double NewFraction = this.ViewModel.BlendSourceAssays[Assay] / SumFraction;
        this.ViewModel.BlendSourceAssays[Assay] = NewFraction;
      }
      // The view model then refreshes the grid fractions and the summary from the new values.
      this.ViewModel.UpdateNormalizeFraction();
      this.ViewModel.UpdateNormalizeFractionSummary();
      // The fractions now sum to one, so Create is enabled again as in the constructor.
      CreateAssayBtn.IsEnabled = this.ViewModel.BlendName != null && System.Math.Abs(this.ViewModel.SumFraction - 1.0) < VALVARIAPreDefineValue.TOL;
    }
    #endregion Event Handling
  }
}
