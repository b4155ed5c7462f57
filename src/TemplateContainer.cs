namespace BelneLia.TorroRex.BasicScreens
{
  using System.Collections.Generic;

  /// <summary>
  /// A mapping template. Both collections stay null until assigned, so readers must check before
  /// use.
  /// </summary>
  public class TemplateContainer
  {
    private Dictionary<string, string> _cutNameTag;
    private List<DataForMapPropertyForExport> _hysysNameProp;

    /// <summary>
    /// Gets or sets cut name and tag map.
    /// </summary>
    public Dictionary<string, string> CutNameTag
    {
      get
      {
        return this._cutNameTag;
      }

      set
      {
        this._cutNameTag = value;
      }
    }

    /// <summary>
    /// Gets or sets assay's property alias and hysys name map.
    /// </summary>
    public List<DataForMapPropertyForExport> HysysNameProp
    {
      get
      {
        return this._hysysNameProp;
      }

      set
      {
        this._hysysNameProp = value;
      }
    }
  }
}
