/*
 * View model for one case in a navigation tree. It wraps an IValvariaCase and builds an assays
 * summary child that holds one view model per assay, then keeps those children in step with the
 * case. Tree changes go out through the event aggregator as add-node and delete-node events.
 * Rename events come in through a subscription made in the constructor and dropped in Clear.
 * SetDataObject must supply the case before UpdateChildren or SID is used, since both read Case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using BelneLia.Visualisation.CommonShell.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIACaseViewModel : VALVARIABasicViewModel
    {
        private IEventAggregator _eventAggregator;
        private IValvariaOptions _valvariaOptions = null;

        public VALVARIACaseViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this._eventAggregator = eventAggregator;
            _container = container;
            Type = "VALVARIACaseViewModel";
            Name = "New Case";
            InitializeCommand();
            eventAggregator.GetEvent<VALVARIARenameCaseNodeEvent>().Subscribe(RenameCaseNodeName);

        }
        public IValvariaCase Case { get; set; }

        private IValvariaOptions ValvariaOptions
        {
            get
            {
                // Resolved once and cached; while UnityContainer is null the getter returns null
                // and tries again on the next read.
                if (_valvariaOptions == null)
                {
                    if (UnityContainer != null)
                    {
                        _valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();
                    }
                }

                return _valvariaOptions;
            }
        }

        public override void SetDataObject(object data)
        {
            Case = data as IValvariaCase;
            // The display name comes from the case name only when that name is an existing file
            // path, e.g. a path ending in crude.xml gives crude; otherwise the default "New Case"
            // or an earlier name stays.
            if (Case != null && File.Exists(Case.Name))
            {
                Name = Path.GetFileNameWithoutExtension(Case.Name);
            }

            // Clearing first makes a new data object rebuild the assays subtree from scratch, so
            // CreateAssaysViewModel finds no summary and resolves a fresh one.
            this.Children.Clear();
            CreateAssaysViewModel();
        }

        /// <summary>
        /// Adds the table child only in the two run modes tested here; in any other mode nothing is
        /// added and null is returned.
        /// </summary>
        public IValvariaViewModel CreatePimsViewModel()
        {
            var options = UnityContainer.Resolve<IValvariaOptions>();
            if (options.RunMode == VALVARIARunMode.Standalone || options.RunMode == VALVARIARunMode.AspenMode)
            {
                var pimsviewmodel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAPimsTableViewModel");
                pimsviewmodel.Parent = this;
                this.Children.Add(pimsviewmodel);
                return pimsviewmodel;
            }
            return null;
        }

        public IValvariaViewModel CreateAssaysViewModel()
        {
            // Reuses a summary child found by its Type string, or else resolves a new one from the
            // container with loading deferred.
            var assaysModel = Children.FirstOrDefault(a => string.Equals(a.Type, "VALVARIAAssaysViewModel"));
            if (assaysModel == null)
            {
                assaysModel = _container.Resolve<IValvariaViewModel>("VALVARIAAssaysViewModel");
                assaysModel.Name = VALVARIABasicScreensResource.TextAssaysSummary;
                assaysModel.IsLoaded = false;
                assaysModel.Parent = this;
            }

            this.Children.Add(assaysModel);
            // With no case the summary is still added to Children but stays empty, and the caller
            // gets null.
            if (Case != null)
            {
                foreach (var item in this.Case.Assays)
                {
                    CreateAssayViewModel(item, assaysModel);
                }
                return assaysModel;
            }
            return null;
        }

        /// <summary>
        /// A hypothetical assay gets the back-blending or plain assay view model depending on
        /// IsBackBlend. A Blend assay gets the blend view model, any other the plain one.
        /// </summary>
        private IValvariaViewModel CreateAssayViewModel(IValvariaAssay assay, IValvariaViewModel parent)
        {
            IValvariaViewModel assayModel = null;
            if (assay.AssayType == ValvariaAssayType.Hypothetical)
            {
                if (assay.IsBackBlend)
                    assayModel = _container.Resolve<IValvariaViewModel>("HysysBackBlendingAssayViewModel");
                else
                    assayModel = _container.Resolve<IValvariaViewModel>("VALVARIAAssayViewModel");

            }
            else if (assay.AssayType == ValvariaAssayType.Blend)
                assayModel = _container.Resolve<IValvariaViewModel>("VALVARIABlendAssayViewModel");
            // Every other kind of assay gets the plain assay view model.
            if (assayModel == null)
                assayModel = _container.Resolve<IValvariaViewModel>("VALVARIAAssayViewModel");

            assayModel.Name = assay.Name;
            assayModel.IsLoaded = false;
            assayModel.Parent = parent;
            assayModel.SetDataObject(assay);
            // The model is already attached to parent.Children when returned, so UpdateChildren
            // only collects it for the add-node event.
            parent.Children.Add(assayModel);
            return assayModel;
        }

        public override object GetDataObject()
        {
            return Case;
        }

        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                // A new config is built on each read, and its subject points back at this view
                // model, which is how the case screen receives it. In the two run modes tested
                // below, the node label is the options' model display name instead of the case
                // name.
                var config = new VALVARIANodeConfig()
                {
                    MainFactoryKey = VALVARIAScreenFactoryKeys.CaseScreenFactory,
                    MainSubject = new CaseScreenSubject()
                    {
                        CaseName = Name,
                        ViewModel = this
                    }
                };
                if (ValvariaOptions.RunMode == VALVARIARunMode.Standalone || ValvariaOptions.RunMode == VALVARIARunMode.AspenMode)
                {
                    config.NodeDisplayText = ValvariaOptions.PIMSModelDisplayName;
                }
                else
                {
                    config.NodeDisplayText = Name;
                }
                return config;
            }
        }

        /// <summary>
        /// When the case name is an existing file path, resets Name to the file's base name and
        /// publishes an add-node event for this node with an empty sub-model list.
        /// </summary>
        private void RenameCaseNodeName(EventArgs arg)
        {
            if (Case != null && File.Exists(Case.Name))
            {
                Name = Path.GetFileNameWithoutExtension(Case.Name);
                _eventAggregator.GetEvent<VALVARIAAddNodeEvent>().Publish(new VALVARIAAddNodeEventArgs
                {
                    Updatenode = this,
                    SubModels = new List<IValvariaViewModel>()
                });
            }
        }

        /// <summary>
        /// Shows the rename dialog modally, owned by the shell's active window. Name changes only
        /// when the dialog returns true, but the add-node update is published either way.
        /// </summary>
        private void ExecuteRenameCommand(object args)
        {
            IShellApplication shell = _container.Resolve<IShellApplication>();
            RenameWnd wnd = new RenameWnd();
            var options= UnityContainer.Resolve<IValvariaOptions>();
            wnd.ShowInTaskbar = options.IsShowDialogOnTaskBar;
            wnd.Owner = shell.ActiveWindow as System.Windows.Window;
            var result=wnd.ShowDialog();
            if(result==true)
            {
                this.Name = wnd.NameString;
            }
            _eventAggregator.GetEvent<VALVARIAAddNodeEvent>().Publish(new VALVARIAAddNodeEventArgs
            {
                Updatenode = this,
                SubModels = new List<IValvariaViewModel>()
            });
        }

        private bool CanExecuteRenameCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Matches the summary's children to Case.Assays by uuid. Example: children exist for A and
        /// B and the case holds B and C; extassays starts as [B, C], B is matched and removed, and
        /// A has no match, so it goes to deletedModels and C gets a new child. New children are
        /// announced before stale ones are removed and announced.
        /// </summary>
        public override void UpdateChildren()
        {
            var assaysmodel = Children.FirstOrDefault(a => a.Type.Equals("VALVARIAAssaysViewModel"));
            if (assaysmodel == null)
            {
                assaysmodel = CreateAssaysViewModel();
            }
            var currentCase = Case;
            List<IValvariaViewModel> deletedModels = new List<IValvariaViewModel>();
            // A copy, so removing matched assays leaves the case's own collection untouched.
            List<IValvariaAssay> extassays = currentCase.Assays.ToList();
            foreach (IValvariaViewModel child in assaysmodel.Children)
            {
                IValvariaAssay extassay = child.GetDataObject() as IValvariaAssay;
                IValvariaAssay match = currentCase.Assays.FirstOrDefault(a => a.uuid.Equals(extassay.uuid));
                if (match == null)
                {
                    deletedModels.Add(child);
                    continue;
                }
                extassays.Remove(match);
            }

            List<IValvariaViewModel> newmodels = new List<IValvariaViewModel>();
            if (extassays.Count > 0 && assaysmodel != null)
            {
                foreach (var item in extassays)
                {
                    newmodels.Add(CreateAssayViewModel(item, assaysmodel));
                }
            }

            _eventAggregator.GetEvent<VALVARIAAddNodeEvent>().Publish(new VALVARIAAddNodeEventArgs
            {
                Updatenode = assaysmodel,
                SubModels = newmodels
            });

            // Removal runs only after the foreach over assaysmodel.Children has finished, because
            // changing the collection during that loop would invalidate its enumerator.
            deletedModels.ForEach(v => assaysmodel.Children.Remove(v));
            _eventAggregator.GetEvent<VALVARIADeleteNodeEvent>()
                    .Publish(new VALVARIADeleteNodeEventArgs { Updatenode = assaysmodel, SubModels = deletedModels });

        }
        
        #region Command
        private void InitializeCommand()
        {
            var testcmd = new KeyValuePair<string, ICommand>("Test", new DelegateCommand<object>(ExecuteCaseCommand, CanExecuteCaseCommand));
            RenameCommand = new DelegateCommand<object>(ExecuteRenameCommand, CanExecuteRenameCommand);
        }

        /// <summary>
        /// Renames the case node through the rename dialog.
        /// </summary>
        public ICommand RenameCommand { get; private set; }

        private void ExecuteCaseCommand(object args)
        {
        }

        private Boolean CanExecuteCaseCommand(object args)
        {
            return true;
        }
        #endregion

        public override string SID
        {
            get
            {
                // The identity is a ViewModel XML element holding the case uuid as ObjectId plus
                // the Type string, so two view models over the same case and type yield the same
                // SID.
                var helper = new VALVARIAXmlDataHelper();
                var element = helper.CreateElement("ViewModel");
                Guid objectid = (this.GetDataObject() as IValvariaCase).uuid;
                element.SetAttribute("ObjectId", objectid.ToString());
                element.SetAttribute("Type", this.Type);
                return element.OuterXml;
            }
        }

        public override void Clear()
        {
            // Drops the rename subscription made in the constructor, then asks each child to clear
            // itself; the Children list itself is left as it is.
            _eventAggregator.GetEvent<VALVARIARenameCaseNodeEvent>().Unsubscribe(RenameCaseNodeName);

            foreach (IValvariaViewModel viewmodel in Children)
            {
                viewmodel.Clear();
            }
        }


    }
}
