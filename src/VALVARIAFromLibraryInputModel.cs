/*
 * A view model for assay input taken from a library. It lazily builds pure-component and
 * distillation child view models from the Unity container, reports its table as read-only and
 * derives isInputReadOnly from the parent's assay flags. Its EnableEdit command swaps this node in
 * the parent's Children for a regular input model with the same DataId, opens that model's
 * screens, clears this node and publishes an event carrying the assay uuid. GetViewModelControl
 * resolves the matching library input control by registration name.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAFromLibraryInputModel : VALVARIAInputModel
    {
        /// <summary>
        /// The getter overwrites this field on every read, so a value given to the setter lasts
        /// only until the next get.
        /// </summary>
        private bool _isInputReadOnly = false;
        /// <summary>
        /// The two child models are created on the first read of PureComponent or DistillationData
        /// and stay null until then; Clear passes whatever is set to ClearChildren.
        /// </summary>
        private IValvariaViewModel _pureComponent = null;
        private IValvariaViewModel _DistillationData = null;
        public VALVARIAFromLibraryInputModel(IUnityContainer container, IEventAggregator eventAggregator) : base(container, eventAggregator)
        {
        }
        /// <summary>
        /// Formats the table font first, then starts at column 1, so the cells in the first column
        /// keep their existing read-only flag; for example, with 4 columns, columns 1 to 3 of every
        /// row are locked.
        /// </summary>
        public override void SetGridReadOnlyProperty()
        {
            FormatTableFontStyle(this.Table);
            for (int i = 1; i < Table.Columns.Count; i++)
            {
                foreach (BelneLia.TorroRex.GridControls.DataRow row in Table.Rows)
                {
                    row[Table.Columns[i]].IsReadOnly = true;             
                }
            }
        }

        public bool isInputReadOnly
        {
            // The result is true exactly when IsFromLibrary is true and IsEditInput is false; any
            // other pair gives false. The getter raises no change notification.
            get
            {
                if (this.Assay.IsFromLibrary && !this.Assay.IsEditInput)
                    _isInputReadOnly = true;
                else
                    _isInputReadOnly = false;
                return _isInputReadOnly;
            }
            set
            {
                if (!value.Equals(_isInputReadOnly))
                {
                    _isInputReadOnly = value;
                    OnPropertyChanged("isInputReadOnly");
                }
            }
        }

        /// <summary>
        /// This is read from Parent's data object on every access. It is null when that object is
        /// not an IValvariaAssay.
        /// </summary>
        public BelneLia.TorroRex.Infrastructure.IValvariaAssay Assay
        {
            get
            {
                return this.Parent.GetDataObject() as BelneLia.TorroRex.Infrastructure.IValvariaAssay;
            }
        }

        public override IValvariaViewModel PureComponent
        {
            get
            {
                // The child is built once and copies ScreenOpened as it is at that moment; the
                // registration name must resolve to a VALVARIAFromLibraryPureComponentViewModel,
                // or vm is null and the next line throws.
                if (_pureComponent == null)
                {
                    _pureComponent = _container.Resolve<IValvariaViewModel>("VALVARIAFromLibraryPureComponentViewModel");
                    VALVARIAFromLibraryPureComponentViewModel vm = _pureComponent as VALVARIAFromLibraryPureComponentViewModel;
                    vm.ScreenOpened = ScreenOpened;
                    vm.Case = Case;
                    vm.Assay = this.Parent.GetDataObject() as BelneLia.TorroRex.Infrastructure.IValvariaAssay;
                    vm.Parent = this.Parent;
                }
                return _pureComponent;
            }
            set
            {
                // Setting replaces the child without the ScreenOpened, Case, Assay and Parent
                // setup that the getter does; setting null makes the next read build a new child.
                _pureComponent = value;
                OnPropertyChanged("PureComponent");
            }
        }
        public override IValvariaViewModel DistillationData
        {
            get
            {
                // Uses the same lazy pattern as PureComponent, resolved under the distillation
                // registration name.
                if (_DistillationData == null)
                {
                    _DistillationData = _container.Resolve<IValvariaViewModel>("VALVARIAFromLibraryDistillationViewModel");
                    VALVARIAFromLibraryDistillationViewModel vm = _DistillationData as VALVARIAFromLibraryDistillationViewModel;
                    vm.ScreenOpened = ScreenOpened;
                    vm.Case = Case;
                    vm.Assay = this.Parent.GetDataObject() as BelneLia.TorroRex.Infrastructure.IValvariaAssay;
                    vm.Parent = this.Parent;
                }
                return _DistillationData;
            }
            set
            {
                _DistillationData = value;
                OnPropertyChanged("DistillationData");
            }
        }
        /// <summary>
        /// Drops the table and this node's own children's data (the base clears only its own).
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            ClearChildren(_pureComponent, _DistillationData);
        }
        /// <summary>
        /// Always true for this model, whatever isInputReadOnly returns.
        /// </summary>
        public override bool TableIsReadonly()
        {
            return true;
        }
        public override IValvariaCommonControl GetViewModelControl()
        {
            return UnityContainer.Resolve<IValvariaCommonControl>("VALVARIAFromLibraryAssayInputControl");
        }

        /// <summary>
        /// The base command runs first for every command name; only EnableEdit adds the steps
        /// below.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            base.RunCommand(commandname, args);
            if (string.Equals("EnableEdit", commandname))
            {
                // Update IsEditInput
                var currentAssay = this.Parent.GetDataObject() as BelneLia.TorroRex.Infrastructure.IValvariaAssay;
                // Setting IsEditInput makes isInputReadOnly false for this assay from now on.
                if (currentAssay != null)
                    currentAssay.IsEditInput = true;

                // Remove from library input vm node
                this.Parent.Children.Remove(this);
                // Each change to the parent's Children is followed by RaiseStatusChanged on the
                // parent, and afterwards every remaining child refreshes its own status.
                this.Parent.RaiseStatusChanged();

                // Add new input vm node
                IValvariaViewModel newInputVM = UnityContainer.Resolve<IValvariaViewModel>("ValvariaInputModel");
                newInputVM.Parent = this.Parent;
                newInputVM.Name = "Input";
                // The new node takes this node's DataId and is inserted at index 0, ahead of its
                // siblings.
                newInputVM.DataId = this.DataId;
                this.Parent.Children.Insert(0, newInputVM);
                this.Parent.RaiseStatusChanged();

                // Refresh sibling nodes status
                foreach (IValvariaViewModel vm in this.Parent.Children)
                {
                    vm.RaiseStatusChanged();
                }

                // Clear runs after the swap, dropping this model's table and both of its child
                // models.
                this.Clear();

                // Open the new input screens
                VALVARIAInputModel vmInput = newInputVM as VALVARIAInputModel;
                // newInputVM must resolve to a VALVARIAInputModel, and its children to the
                // non-library types cast here, or these lines throw.
                vmInput.ScreenOpened = true;
                (vmInput.PureComponent as VALVARIAPureComponentViewModel).ScreenOpened = true;
                (vmInput.DistillationData as VALVARIADistillationViewModel).ScreenOpened = true;

                // Publish assay edit enable event
                this.EventAggregator.GetEvent<VALVARIALibraryAssayEnableEditEvent>().Publish(new VALVARIALibraryAssayEnableEditEventArgs() { AssayID = this.Assay.uuid });

                // The molecular characterization node is re-initialized with this assay only when
                // a child with that Type string exists and the assay's MolecularCharacterization
                // flag is true.
                var vmMolecularComposition = this.Parent.Children.FirstOrDefault(v => string.Equals(v.Type, "VALVARIAMolecularCharacterizationViewModel"));

                if (vmMolecularComposition != null && this.Assay.MolecularCharacterization)
                    vmMolecularComposition.RunCommand("InitializeChildViewModel", this.Assay);
            }
        }
    }
}
