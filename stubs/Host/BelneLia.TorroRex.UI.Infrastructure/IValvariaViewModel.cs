// Stand-in for the host's view model interface: the members the module calls.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A view model that runs named commands.
    /// </summary>
    public interface IValvariaViewModel
    {
        /// <summary>
        /// Runs the named command with its arguments (none when left out).
        /// </summary>
        void RunCommand(string commandname, object args = null);

        /// <summary>
        /// Whether the named command can run with these arguments.
        /// </summary>
        bool CanRunCommand(string commandname, object args);

        /// <summary>
        /// Builds the data its view shows.
        /// </summary>
        void BuildData();

        /// <summary>
        /// Rebuilds the view models of its children, such as the case tree's assays.
        /// </summary>
        void UpdateChildren();

        /// <summary>
        /// The object the view model works on, such as an assay.
        /// </summary>
        object GetDataObject();

        /// <summary>
        /// The view model's kind, as a name.
        /// </summary>
        string Type { get; set; }

        /// <summary>
        /// The view model's display name, such as "Input".
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The id of the view model's node.
        /// </summary>
        System.Guid DataId { get; set; }

        /// <summary>
        /// The view model above this one in the tree, such as the assay of an input.
        /// </summary>
        IValvariaViewModel Parent { get; set; }

        /// <summary>
        /// The view models below this one in the tree.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<IValvariaViewModel> Children { get; set; }

        /// <summary>
        /// Sets the object the view model works on.
        /// </summary>
        void SetDataObject(object data);

        /// <summary>
        /// The first child whose Type is <paramref name="type"/>, or null.
        /// </summary>
        IValvariaViewModel GetChildByType(string type);

        /// <summary>
        /// Tells the tree that the node's status (name, icon, enabled) changed.
        /// </summary>
        void RaiseStatusChanged();

        /// <summary>
        /// Whether the view model holds edits its view has not shown yet.
        /// </summary>
        bool IsDirty { get; set; }

        /// <summary>
        /// Lets go of the view model and its children before it is dropped.
        /// </summary>
        void Clear();

        /// <summary>
        /// Drops the data built for the view when its screen closes.
        /// </summary>
        void ClearData();

        /// <summary>
        /// Whether the view model's data was loaded for its node.
        /// </summary>
        bool IsLoaded { get; set; }

        /// <summary>
        /// The view model's data as text for the given setting.
        /// </summary>
        string GetDataString(object datasetting);

        /// <summary>
        /// Whether the view model's navigation node is enabled.
        /// </summary>
        bool IsEnable { get; }
    }
}
