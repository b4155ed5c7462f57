// Stand-in for the host's base of view models: holds the object the view model works on and
// leaves building data and running commands to the view model, save "NavigatorToSelf", which
// publishes the navigation event for the node. Free of WPF types, so that view models deriving
// from it can be tested without WPF.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The base of the screens' view models.
    /// </summary>
    public class VALVARIABasicViewModel : IValvariaViewModel, System.ComponentModel.INotifyPropertyChanged
    {
        private object _dataObject;
        private System.Collections.ObjectModel.ObservableCollection<IValvariaViewModel> _children =
            new System.Collections.ObjectModel.ObservableCollection<IValvariaViewModel>();

        /// <summary>
        /// Builds the data the view shows; the base has none.
        /// </summary>
        public virtual void BuildData()
        {
        }

        /// <summary>
        /// Whether a change from the given source (such as a sibling's InputChangedArgs) should
        /// rebuild this view model's data; the base rebuilds on every change.
        /// </summary>
        public virtual bool CanBuildData(object changesource)
        {
            return true;
        }

        /// <summary>
        /// Rebuilds the view models of its children; the base has none.
        /// </summary>
        public virtual void UpdateChildren()
        {
        }

        /// <summary>
        /// Runs the named command with its arguments; the base knows only "NavigatorToSelf", which
        /// asks the navigator to select this node (the path holds its DataId).
        /// </summary>
        public virtual void RunCommand(string commandname, object args)
        {
            if (string.Equals(commandname, "NavigatorToSelf") && EventAggregator != null)
            {
                VALVARIANavigatorToEventArgs navigation = new VALVARIANavigatorToEventArgs();
                navigation.Path.Add(DataId.ToString());
                EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(navigation);
            }
        }

        /// <summary>
        /// Whether the named command can run with these arguments; the base lets every command run.
        /// </summary>
        public virtual bool CanRunCommand(string commandname, object args)
        {
            return true;
        }

        /// <summary>
        /// Sets the object the view model works on, such as an assay.
        /// </summary>
        public virtual void SetDataObject(object data)
        {
            _dataObject = data;
        }

        /// <summary>
        /// The object the view model works on.
        /// </summary>
        public virtual object GetDataObject()
        {
            return _dataObject;
        }

        /// <summary>
        /// The view model's kind, as a name.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// The container the view model was resolved from; it resolves the host's services.
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer
        {
            get { return _container; }
            set { _container = value; }
        }

        /// <summary>
        /// The container behind UnityContainer.
        /// </summary>
        protected IUnityContainer _container;

        /// <summary>
        /// The view model's display name, such as "Input".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The id of the view model's node; a new id for each view model.
        /// </summary>
        public System.Guid DataId { get; set; } = System.Guid.NewGuid();

        /// <summary>
        /// The view model above this one in the tree.
        /// </summary>
        public virtual IValvariaViewModel Parent { get; set; }

        /// <summary>
        /// The view models below this one in the tree.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IValvariaViewModel> Children
        {
            get { return _children; }
            set { _children = value; }
        }

        /// <summary>
        /// The first child whose Type is <paramref name="type"/>, or null.
        /// </summary>
        public virtual IValvariaViewModel GetChildByType(string type)
        {
            if (_children == null)
            {
                return null;
            }
            foreach (IValvariaViewModel child in _children)
            {
                if (child != null && string.Equals(child.Type, type))
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Raised when a property the view binds to changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Tells the view that the named property changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The event aggregator the view model publishes on.
        /// </summary>
        [Dependency]
        public Microsoft.Practices.Composite.Events.IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Whether the view model holds edits its view has not shown yet.
        /// </summary>
        public virtual bool IsDirty { get; set; }

        /// <summary>
        /// The view model's data as text for the given setting (JSON for the web views); the base
        /// has none.
        /// </summary>
        public virtual string GetDataString(object datasetting)
        {
            return string.Empty;
        }

        /// <summary>
        /// The grid's column widths by column index, kept across rebuilds of the grid.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, double> ColumnWidthSetting { get; set; }

        /// <summary>
        /// Raised when the node's status changed.
        /// </summary>
        public event System.EventHandler StatusChanged;

        /// <summary>
        /// Tells the tree that the node's status changed.
        /// </summary>
        public virtual void RaiseStatusChanged()
        {
            System.EventHandler handler = StatusChanged;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Whether the view model's screen is open; screens set it when they open and close.
        /// </summary>
        public bool ScreenOpened { get; set; }

        /// <summary>
        /// The name made fit for a shell pane: letters, digits and underscores only, each other
        /// character replaced by an underscore, and an underscore put first when the name begins
        /// with a digit.
        /// </summary>
        public static string MakeLegalPaneName(string name)
        {
            System.Text.StringBuilder legal = new System.Text.StringBuilder();
            foreach (char c in name ?? string.Empty)
            {
                legal.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
            }
            if (legal.Length == 0 || char.IsDigit(legal[0]))
            {
                legal.Insert(0, '_');
            }
            return legal.ToString();
        }

        /// <summary>
        /// The navigation node of the view model: its text and the screen it opens.
        /// </summary>
        public virtual VALVARIANodeConfig NodeConfig { get; set; }

        /// <summary>
        /// Whether the node offers molecular characterization; the base does.
        /// </summary>
        public virtual bool IsMcEnable
        {
            get { return true; }
        }

        /// <summary>
        /// Whether the view model's navigation node is enabled.
        /// </summary>
        public virtual bool IsEnable
        {
            get { return true; }
        }

        /// <summary>
        /// The program's pure components, as the container holds them.
        /// </summary>
        public virtual BelneLia.TorroRex.Infrastructure.IValvariaComponentList GetComponentList()
        {
            return UnityContainer.Resolve<BelneLia.TorroRex.Infrastructure.IValvariaComponentList>();
        }

        /// <summary>
        /// The text that identifies the view model's screen to the shell, kept with the layout;
        /// the base gives its Type.
        /// </summary>
        public virtual string SID
        {
            get { return Type; }
        }

        /// <summary>
        /// Whether a kept identity text belongs to this view model; the base compares it with SID.
        /// </summary>
        public virtual bool IsMatchSID(string sid)
        {
            return string.Equals(sid, SID);
        }

        /// <summary>
        /// Lets go of the view model and its children before it is dropped.
        /// </summary>
        public virtual void Clear()
        {
            foreach (IValvariaViewModel child in Children)
            {
                child.Clear();
            }
        }

        /// <summary>
        /// Drops the data built for the view when its screen closes; the base holds none.
        /// </summary>
        public virtual void ClearData()
        {
        }

        /// <summary>
        /// The text the shell shows for the named command; the base has none.
        /// </summary>
        public virtual string GetCommandString(string commandname)
        {
            return string.Empty;
        }

        /// <summary>
        /// Replaces the named command with one the shell supplies; the base knows no command.
        /// </summary>
        public virtual bool ResetCommand(string commandname, System.Windows.Input.ICommand cmd)
        {
            return false;
        }

        /// <summary>
        /// Whether the view model's data was loaded for its node.
        /// </summary>
        public bool IsLoaded { get; set; }

        /// <summary>
        /// The current unit set of the case up the view model tree; null without a case.
        /// </summary>
        public virtual BelneLia.TorroRex.Infrastructure.IValvariaUnitSet GetCurrentUnitSet()
        {
            BelneLia.TorroRex.Infrastructure.IValvariaCase valvariaCase = BelneLia.TorroRex.Utility.VALVARIAUtility.GetParentCase(this);
            return valvariaCase == null ? null : valvariaCase.CurrentUnits;
        }
    }
}
