/*
 * Base view model for the assay-export wizard steps. It provides change-notifying title and
 * introduction text, access to the current case and component list, and the assays ticked in the
 * wizard's data object. Two helpers round it out: GetProperNameForMapping picks the label used for
 * a property, and GetHypoCut matches a component to an assay cut by temperature.
 */
namespace BelneLia.TorroRex.BasicScreens
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using BelneLia.TorroRex.Infrastructure;
  using BelneLia.TorroRex.UI.Infrastructure;
  using BelneLia.TorroRex.Utility;

  using Microsoft.Practices.Unity;

  public class VALVARIAToPIMSCSVFileBaseViewModel : VALVARIAWizardWorkspaceBaseViewModel
  {
    private string _textStepTitle = string.Empty;
    private string _wizardIntroduction = string.Empty;
    private IValvariaCase _valvariaCase = null;

    public VALVARIAToPIMSCSVFileBaseViewModel()
      : base()
    {
    }

    public string TextStepTitle
    {
      get
      {
        return this._textStepTitle;
      }

      set
      {
        this._textStepTitle = value;
        this.OnPropertyChanged("TextStepTitle");
      }
    }

    public string WizardIntroduction
    {
      get
      {
        return this._wizardIntroduction;
      }

      set
      {
        this._wizardIntroduction = value;
        this.OnPropertyChanged("WizardIntroduction");
      }
    }

    /// <summary>
    /// Re-reads the current case on every get and caches it. When the document cannot be resolved,
    /// the last cached case is returned instead.
    /// </summary>
    public IValvariaCase VALVARIACase
    {
      get
      {
        IValvariaDocument doc = this.UnityContainer.Resolve<IValvariaDocument>();
        if (null == doc)
        {
          return this._valvariaCase;
        }

        this._valvariaCase = doc.GetCurrentCase();
        return this._valvariaCase;
      }
    }

    /// <summary>
    /// The wizard's assays and their ticks (the wizard's data object), or null.
    /// </summary>
    protected Dictionary<string, bool> WizardAssays
    {
      get
      {
        return this.Parent == null ? null : this.Parent.GetDataObject() as Dictionary<string, bool>;
      }
    }

    /// <summary>
    /// The names of the wizard's ticked assays, in the wizard's order (raw-CSV assays were dropped
    /// before).
    /// </summary>
    protected IEnumerable<string> CheckedAssayNames
    {
      get
      {
        Dictionary<string, bool> assays = this.WizardAssays;
        return assays == null ? Enumerable.Empty<string>() : assays.Where(a => a.Value).Select(a => a.Key).ToList();
      }
    }

    public IValvariaComponentList VALVARIAComplist
    {
      get
      {
        return this.UnityContainer.Resolve<IValvariaComponentList>();
      }
    }

    /// <summary>
    /// Tries three sources in order. First,
    /// FindHYSYSPropertyIDAndLabelForExportingAssayToPIMSCSVFile fills aliasName through ref.
    /// Second, the first key in HysysPropAndAAMPropMapDic whose value equals the property name.
    /// Third, the property name itself. Four fixed renames are then applied to whichever name was
    /// chosen; for example, "CutYieldByWt" becomes "Composition(Mass)".
    /// </summary>
    public string GetProperNameForMapping(IValvariaAssay assay, HYSYSPropertyTableData propTableData, IValvariaPropertyInstance propIns)
    {
      string aliasName = string.Empty;
      propTableData.FindHYSYSPropertyIDAndLabelForExportingAssayToPIMSCSVFile(propIns, assay, ref aliasName);
      if (string.IsNullOrEmpty(aliasName))
      {
        foreach (KeyValuePair<string, string> entry in HysysPropAndAAMPropMap.HysysPropAndAAMPropMapDic)
        {
          if (string.Equals(propIns.Property.Name, entry.Value))
          {
            aliasName = entry.Key;
            break;
          }
        }
      }

      if (string.IsNullOrEmpty(aliasName))
      {
        aliasName = propIns.Property.Name;
      }

      if (string.Equals(aliasName, "CutYieldByWt"))
      {
        aliasName = "Composition(Mass)";
      }
      else if (string.Equals(aliasName, "CutYieldByVol"))
      {
        aliasName = "Composition(Volume)";
      }
      else if (string.Equals(aliasName, "isoParaffinsByVol"))
      {
        aliasName = "Pi Vol Pct";
      }
      else if (string.Equals(aliasName, "isoParaffinsByWt"))
      {
        aliasName = "Pi Wt Pct";
      }

      return aliasName;
    }

    /// <summary>
    /// Returns the first RefSYS cut whose UpperTemperature.ValueSI is within TOL of the component's
    /// FBP. If there is none and the component is the fluid package's last hypo, it returns the
    /// last cut when that cut's lower temperature is within 0.001 of the component's IBP. Otherwise
    /// the result is null.
    /// </summary>
    public IValvariaCutDescription GetHypoCut(IValvariaAssay assay, IRefsysComponent refsysComp)
    {
      IValvariaPropertiesForCutsTable refSYSTable = assay.RefSYSPropertyTable;
      IValvariaCutDescription cut = refSYSTable.Cuts.Cuts.FirstOrDefault(p =>
      {
        if (Math.Abs(refsysComp.FBP - p.UpperTemperature.ValueSI) > VALVARIAPreDefineValue.TOL)
        {
          return false;
        }

        return true;
      });

      if (null == cut)
      {
        if (refsysComp == assay.RefsysFluidPkg.LastHypo())
        {
          IValvariaCutDescription refsysLast = refSYSTable.Cuts.Cuts.Last();
          if (Math.Abs(refsysComp.IBP - refsysLast.LowerTemperature.ValueSI) < 0.001)
          {
            cut = refsysLast;
          }
        }
      }

      return cut;
    }
  }
}
