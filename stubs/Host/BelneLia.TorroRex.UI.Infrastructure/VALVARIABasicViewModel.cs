// Stand-in for the host's base of view models: holds the object the view model works on and
// leaves building data and running commands to the view model. Free of WPF types, so that view
// models deriving from it can be tested without WPF.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The base of the screens' view models.
    /// </summary>
    public class VALVARIABasicViewModel : IValvariaViewModel
    {
        private object _dataObject;

        /// <summary>
        /// Builds the data the view shows; the base has none.
        /// </summary>
        public virtual void BuildData()
        {
        }

        /// <summary>
        /// Rebuilds the view models of its children; the base has none.
        /// </summary>
        public virtual void UpdateChildren()
        {
        }

        /// <summary>
        /// Runs the named command with its arguments; the base knows no command.
        /// </summary>
        public virtual void RunCommand(string commandname, object args)
        {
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
        public IUnityContainer UnityContainer { get; set; }
    }
}
