/*
 * Two plain data holders for property mapping rows. DataForMapProperty pairs an
 * IValvariaPropertyInstance with a tag, a HysysName, a unit and an export flag.
 * DataForMapPropertyForExport carries the same four values without the property instance, and
 * TemplateContainer.HysysNameProp stores a list of it. Every property is a bare get/set with no
 * validation or change notification.
 */
namespace BelneLia.TorroRex.BasicScreens
{
  using BelneLia.TorroRex.Infrastructure;

  public class DataForMapProperty
  {
    /// <summary>
    /// Starts as null, and stays null until PropIns is set; the strings also start null and the
    /// flag starts false.
    /// </summary>
    private IValvariaPropertyInstance _property;
    private string _tag;
    private string _hysysName;
    private string _unit;
    private bool _isExported;

    public DataForMapProperty()
    {
    }

    public IValvariaPropertyInstance PropIns
    {
      get
      {
        return this._property;
      }

      set
      {
        this._property = value;
      }
    }

    public string Tag
    {
      get
      {
        return this._tag;
      }

      set
      {
        this._tag = value;
      }
    }

    public string HysysName
    {
      get
      {
        return this._hysysName;
      }

      set
      {
        this._hysysName = value;
      }
    }

    public string Unit
    {
      get
      {
        return this._unit;
      }

      set
      {
        this._unit = value;
      }
    }

    public bool IsExported
    {
      get
      {
        return this._isExported;
      }

      set
      {
        this._isExported = value;
      }
    }
  }

  /// <summary>
  /// Holds the same values as DataForMapProperty minus PropIns, so only strings and a flag remain
  /// in a TemplateContainer.
  /// </summary>
  public class DataForMapPropertyForExport
  {
    private string _tag;
    private string _hysysName;
    private string _unit;
    private bool _isExported;

    public DataForMapPropertyForExport()
    {
    }

    public string Tag
    {
      get
      {
        return this._tag;
      }

      set
      {
        this._tag = value;
      }
    }

    public string HysysName
    {
      get
      {
        return this._hysysName;
      }

      set
      {
        this._hysysName = value;
      }
    }

    public string Unit
    {
      get
      {
        return this._unit;
      }

      set
      {
        this._unit = value;
      }
    }

    public bool IsExported
    {
      get
      {
        return this._isExported;
      }

      set
      {
        this._isExported = value;
      }
    }
  }
}
