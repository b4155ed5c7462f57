/*
 * Holds the list of assays offered in the blend selection dialog and which of them are ticked. The
 * constructor fills the list from the case's characterized assays. Given an event aggregator, it
 * also subscribes to assay change events, so a recharacterization rebuilds the list and keeps the
 * ticks. The dialog calls Backup when it opens and Restore on cancel, and the caller reads
 * SelectedAssayGuidList afterwards. Entries are BlendSelectAssay objects matched by uuid, kept in
 * case order with duplicates dropped.
 */
using BelneLia.TorroRex.Infrastructure;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;

using BelneLia.TorroRex.Localization;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
  public class VALVARIABlendSelectAssayVM : INotifyPropertyChanged
  {
    #region Private properties
    private IUnityContainer _Container { get; set; }
    private IEventAggregator _EventAggregator { get; set; }
    private IValvariaCase _IValvariaCase { get; set; }

    private Dictionary<Guid, IValvariaAssay> _AssaysDictionary = new Dictionary<Guid, IValvariaAssay>();
    #endregion Private properties

    #region Public event
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region Construction
    /// <summary>
    /// When SelectAllByDefault is true, every characterized assay is listed and ticked. When
    /// false, only characterized assays in DefaultList are listed, unticked. A null DefaultList
    /// gives an empty list. Given an event aggregator, the list follows recharacterizations.
    /// </summary>
    public VALVARIABlendSelectAssayVM(IValvariaCase Case, bool SelectAllByDefault, IList<Guid> DefaultList, IEventAggregator eventAggregator = null)
    {
      _IValvariaCase = Case;
      this.InitializeCurrentAssayList(SelectAllByDefault, DefaultList);
      _EventAggregator = eventAggregator;
      if (_EventAggregator != null)
        _EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(this.VALVARIAAssayChangeEventHandler);
    }
    #endregion Construction

    #region CurrentAssayList

    /// <summary>
    /// Backing list bound by the dialog; the methods here change it in place, so only assigning the
    /// property raises a change notification.
    /// </summary>
    private List<BlendSelectAssay> _CurrentAssayList = new List<BlendSelectAssay>();
    private List<BlendSelectAssay> _tempCurrentAssayList = new List<BlendSelectAssay>();
    /// <summary>
    /// Copies of the entries made by Backup, read by Restore and IsCurrentAssayListUpdated.
    /// </summary>
    private List<BlendSelectAssay> _bkpCurrentAssayList = new List<BlendSelectAssay>();


    public List<BlendSelectAssay> CurrentAssayList
    {
      get { return _CurrentAssayList; }
      set
      {
        _CurrentAssayList = value;
        OnPropertyChanged("CurrentAssayList");
      }
    }

    /// <summary>
    /// Copies each entry into a new object, so ticks changed later on the current entries do not
    /// reach the backup.
    /// </summary>
    public void Backup()
    {
      _bkpCurrentAssayList.Clear();
      foreach (BlendSelectAssay selectAssay in this.CurrentAssayList)
      {
        BlendSelectAssay assay = new BlendSelectAssay(selectAssay.Name, selectAssay.IsChecked, selectAssay.uuid);
        _bkpCurrentAssayList.Add(assay);
      }
    }

    /// <summary>
    /// Refills the same list object with fresh copies, so later edits leave the backup intact; the
    /// CurrentAssayList setter, and with it the change notification, is not used.
    /// </summary>
    public void Restore()
    {
      this.CurrentAssayList.Clear();
      foreach (BlendSelectAssay selectAssay in _bkpCurrentAssayList)
      {
        BlendSelectAssay assay = new BlendSelectAssay(selectAssay.Name, selectAssay.IsChecked, selectAssay.uuid);
        this.CurrentAssayList.Add(assay);
      }
      
    }

    /// <summary>
    /// Set by the dialog's Cancel handler and cleared after the restore when the window closes.
    /// </summary>
    public bool NeedToRestore = false;

    public bool  NeedToSyncSelectedAssayToPlotScreen { get;set; }

    /// <summary>
    /// Entries follow case order and a repeated uuid is dropped by the Exists check; DefaultList
    /// decides which assays appear but not their order. Example: characterized A, B, C with
    /// DefaultList [C, A] lists A then C, both unticked.
    /// </summary>
    void InitializeCurrentAssayList(bool IsSelectAll, IList<Guid> DefaultList)
    {
      CurrentAssayList.Clear();

      if (IsSelectAll)
      {
        //get the data source of assays
        foreach (IValvariaAssay assay in _IValvariaCase.Assays)
        {
          if(assay.Description.Status == ValvariaAssayStatus.ValvariaAssayCharacterized)
          {
            BlendSelectAssay blendAssay = new BlendSelectAssay(assay.Name, true, assay.uuid);
            if (!CurrentAssayList.Exists(a => a.uuid == blendAssay.uuid))
            CurrentAssayList.Add(blendAssay);
          }
        }
      }
      else
      {
        foreach (IValvariaAssay assay in _IValvariaCase.Assays)
        {
         if(assay.Description.Status == ValvariaAssayStatus.ValvariaAssayCharacterized)
          {
            BlendSelectAssay blendAssay = new BlendSelectAssay(assay.Name, false, assay.uuid);
            if (DefaultList != null && DefaultList.Contains(assay.uuid))
            {
              if (!CurrentAssayList.Exists(a => a.uuid == blendAssay.uuid))
                CurrentAssayList.Add(blendAssay);
            }
          }
      
        }
      }

    }
    #endregion CurrentAssayList

    #region Private Method


    /// <summary>
    /// Linear search that returns the first assay with that uuid, or null.
    /// </summary>
    private IValvariaAssay GetAssayByUuid(Guid uuid)
    {
      foreach (IValvariaAssay assay in _IValvariaCase.Assays)
      {
        if (assay.uuid == uuid)
        {
          return assay;
        }
      }
      return null;
    }
    #endregion Private Method

    #region Sync with characterize change
    /// <summary>
    /// Rebuilds the assay list from the case, keeping the previously checked assays checked
    /// </summary>
    private void SyncWithCharacterizeChange()
    {
      this.NeedToSyncSelectedAssayToPlotScreen = false;
      // Copies of the checked entries are kept first because the list is cleared before being
      // rebuilt. Example: with A and B ticked, B no longer characterized and D newly
      // characterized, the result is A ticked and D unticked, with B gone.
      List<BlendSelectAssay> assays = new List<BlendSelectAssay>();
      foreach (BlendSelectAssay assay in CurrentAssayList)
      {
        if (assay.IsChecked)
        {
          BlendSelectAssay newassay = new BlendSelectAssay(assay.Name, assay.IsChecked, assay.uuid);
          assays.Add(newassay);
        }
      }
      CurrentAssayList.Clear();
      foreach (IValvariaAssay assay in _IValvariaCase.Assays)
      {
        if (assay.Description.Status == ValvariaAssayStatus.ValvariaAssayCharacterized)
        {
          BlendSelectAssay blendAssay = new BlendSelectAssay(assay.Name, false, assay.uuid);
          if (!CurrentAssayList.Exists(a => a.uuid == blendAssay.uuid)) 
          CurrentAssayList.Add(blendAssay);
        }
      }
      foreach (BlendSelectAssay newassay in assays)
      {
        foreach (BlendSelectAssay oldassay in CurrentAssayList)
        {
          if (oldassay.uuid == newassay.uuid)
          {
            oldassay.IsChecked = true;
            break;
          }
        }
      }
    }
    /// <summary>
    /// Handle assay change notifications
    /// </summary>
    private void VALVARIAAssayChangeEventHandler(VALVARIAAssayChangeEventArgs args)
    {
      // Only a characterization sync changes the list; every other change type is ignored.
      switch (args.ChangedType)
      {
        case VALVARIAAssayChangedType.Select:
          break;
        case VALVARIAAssayChangedType.SynCharacterize:
          this.SyncWithCharacterizeChange();
          break;
        case VALVARIAAssayChangedType.SyncBlend:
          break;
        case VALVARIAAssayChangedType.SyncGenerateBlend:
          break;
        case VALVARIAAssayChangedType.BlendOutput:
          break;         
        case VALVARIAAssayChangedType.PPAConversion:
          break;
      }
    }
    #endregion Sync with characterize change
    #region Output property

    public bool IsCurrentAssayListUpdated
    {
      get
      {
        bool isUpdated = false;
        // Compares the ticks position by position with the backup and returns true if any differ.
        for (int i = 0; i < this.CurrentAssayList.Count; i++)
        {
          if (this.CurrentAssayList[i].IsChecked != _bkpCurrentAssayList[i].IsChecked)
          {
            isUpdated = true;
          }
        }
        return isUpdated;
      }
    }

    public List<Guid> SelectedAssayGuidList
    {
      get
      {
        // Builds a new list on each read, in list order, adding each checked id once.
        List<Guid> result = new List<Guid>();
        foreach (BlendSelectAssay assay in CurrentAssayList)
        {
          if (assay.IsChecked)
          {
            Guid guid = assay.uuid;
            if (!result.Contains(guid))
              result.Add(guid);
          }
        }
        return result;
      }
    }

    #endregion Output property

    #region Private methods

    private void OnPropertyChanged(string property)
    {
      // With no subscribers the event is null and nothing is raised.
      if (this.PropertyChanged != null)
        this.PropertyChanged(this,
            new PropertyChangedEventArgs(property));
    }


    #endregion

  }
}
