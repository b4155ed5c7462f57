// Stand-in for the host's document: the open document holds the case the user works on and the
// case's view model (the case tree) when one is given; the host builds that tree itself.
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A plain document holding its current case.
    /// </summary>
    public class VALVARIADocument : IValvariaDocument
    {
        /// <summary>
        /// The case the user works on, or null.
        /// </summary>
        public IValvariaCase CurrentCase { get; set; }

        /// <summary>
        /// The current case, or null.
        /// </summary>
        public IValvariaCase GetCurrentCase()
        {
            return CurrentCase;
        }

        /// <summary>
        /// The view model of the current case (the case tree), or null.
        /// </summary>
        public IValvariaViewModel CurrentCaseModel { get; set; }

        /// <summary>
        /// The view model of the current case, or null.
        /// </summary>
        public IValvariaViewModel GetCurrentCaseModel()
        {
            return CurrentCaseModel;
        }

        private readonly System.Collections.Generic.List<IValvariaViewModel> _assayViewModels = new System.Collections.Generic.List<IValvariaViewModel>();

        /// <summary>
        /// The container the document resolves the view models of new assay nodes from.
        /// </summary>
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Resolves the named view model from Container, sets it on the current case's assay of
        /// that name and keeps it as the assay's node, added to the given parent's children; without
        /// a parent, to those of the current case's assays node (the case tree's), as the host's
        /// tree puts it.
        /// </summary>
        public IValvariaViewModel AddEmptyAssay(string assayName, string viewModelName, IValvariaViewModel parent)
        {
            IValvariaAssay assay = CurrentCase == null ? null : CurrentCase.FindAssay(assayName);
            if (assay == null || Container == null)
            {
                return null;
            }
            if (parent == null && CurrentCaseModel != null)
            {
                parent = CurrentCaseModel.GetChildByType("VALVARIAAssaysViewModel");
            }
            IValvariaViewModel viewModel = Container.Resolve<IValvariaViewModel>(viewModelName);
            viewModel.Name = assayName;
            viewModel.Parent = parent;
            viewModel.SetDataObject(assay);
            if (parent != null)
            {
                parent.Children.Add(viewModel);
            }
            _assayViewModels.Add(viewModel);
            return viewModel;
        }

        /// <summary>
        /// The kept node of the assay of that id, else the case tree's node of it (the nearest to
        /// the case), or null.
        /// </summary>
        public IValvariaViewModel GetAssayViewModelByUUID(System.Guid assayId)
        {
            System.Collections.Generic.List<IValvariaViewModel> nodes = new System.Collections.Generic.List<IValvariaViewModel>(_assayViewModels);
            if (CurrentCaseModel != null)
            {
                nodes.Add(CurrentCaseModel);
            }
            for (int i = 0; i < nodes.Count; i++)
            {
                IValvariaViewModel viewModel = nodes[i];
                if (i >= _assayViewModels.Count && viewModel.Children != null)
                {
                    nodes.AddRange(viewModel.Children);
                }
                IValvariaAssay assay = viewModel.GetDataObject() as IValvariaAssay;
                if (assay != null && assay.uuid == assayId)
                {
                    return viewModel;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs a document command. "CreateFluidPackageWhenNoDefaultFP" and
        /// "CheckFluidPackageWhenAddAssays" answer whether assays can be added to the current case:
        /// the stand-in case needs no fluid package set up, so the answer is whether a case is open.
        /// </summary>
        public void RunCommand(string commandName, object args)
        {
            // The characterize commands run on the view model given, when that view model lets
            // them (its checks ask for the licence); a refusal is reported.
            if (commandName == "CharacterMatchCut" || commandName == "CharacterMatchWholeCrude")
            {
                IValvariaViewModel viewModel = args as IValvariaViewModel;
                if (viewModel == null)
                {
                    return;
                }
                if (viewModel.CanRunCommand(commandName, null))
                {
                    viewModel.RunCommand(commandName, null);
                }
                else
                {
                    VALVARIAMessageService.HandleMessage("The assay cannot be characterized now: " + commandName + " was refused.");
                }
                return;
            }

            VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
            if (result == null)
            {
                return;
            }

            if (commandName == "CreateFluidPackageWhenNoDefaultFP" || commandName == "CheckFluidPackageWhenAddAssays")
            {
                result.Result = CurrentCase != null;
            }
        }

        /// <summary>
        /// The stand-in shell has no ribbon.
        /// </summary>
        Infragistics.Windows.Ribbon.XamRibbon IValvariaDocument.PropertyManageRibbon
        {
            get { return null; }
        }

        /// <summary>
        /// Makes a new empty case the current one.
        /// </summary>
        public bool CreateNewCase(string caseName)
        {
            CurrentCase = new VALVARIACase();
            return true;
        }
    }
}
