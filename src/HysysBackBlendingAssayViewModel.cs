using System;
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The case tree's node of a back-blend assay. Its children are the back-blend input
    /// ("BackBlendingViewModel") and the back-blend result ("BackBlendingConventionalResultViewModel");
    /// both work on the node's assay. The children's characterize commands end here.
    /// </summary>
    public class HysysBackBlendingAssayViewModel : VALVARIABasicViewModel
    {
        private IValvariaAssay _assay;

        /// <summary>
        /// The node with its two children, resolved by their registered names.
        /// </summary>
        public HysysBackBlendingAssayViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = "HysysBackBlendingAssayViewModel";

            IValvariaViewModel input = container.Resolve<IValvariaViewModel>("BackBlendingViewModel");
            input.Parent = this;
            Children.Add(input);

            IValvariaViewModel result = container.Resolve<IValvariaViewModel>("BackBlendingConventionalResultViewModel");
            result.Parent = this;
            Children.Add(result);
        }

        /// <summary>
        /// The back-blend assay of the node.
        /// </summary>
        public IValvariaAssay Assay
        {
            get { return _assay; }
        }

        /// <summary>
        /// Sets the node's assay and hands it to both children.
        /// </summary>
        public override void SetDataObject(object data)
        {
            _assay = data as IValvariaAssay;
            foreach (IValvariaViewModel child in Children)
                child.SetDataObject(_assay);
        }

        public override object GetDataObject()
        {
            return _assay;
        }

        /// <summary>
        /// The node shows the assay's name and opens the back-blend assay screen.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = "HysysBackBlendingAssayScreenFactory",
                    MainSubject = new VALVARIAScreenSubject() { ViewModel = this },
                    NodeDisplayText = _assay == null ? Name : _assay.Name
                };
            }
            set
            {
            }
        }

        /// <summary>
        /// The node offers no molecular characterization.
        /// </summary>
        public override bool IsMcEnable
        {
            get { return false; }
        }

        /// <summary>
        /// The characterize commands need the licence and a back-blend assay.
        /// </summary>
        public override bool CanRunCommand(string commandname, object args)
        {
            if (IsCharacterizeCommand(commandname))
                return _assay != null && _assay.IsBackBlend && CheckLicense();
            return base.CanRunCommand(commandname, args);
        }

        /// <summary>
        /// The characterize commands (as the children send them, under the menu items' names, or
        /// under the ribbon's) characterize the back-blend assay when the licence allows it:
        /// both streams are cut again from the assay (the host's recut), the children rebuild
        /// and the program is told. A refused licence is reported and changes nothing. "Rename"
        /// (a name typed on the assay's row of the assays list) renames the assay.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.Equals(commandname, "Rename"))
            {
                VALVARIAAssaysViewModel.RenameNodeAssay(this, _assay, args as string, EventAggregator);
                return;
            }
            if (!IsCharacterizeCommand(commandname))
            {
                base.RunCommand(commandname, args);
                return;
            }
            if (_assay == null || !_assay.IsBackBlend)
                return;
            if (!CheckLicense())
            {
                VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.MessageWithoutRefsysLicense);
                return;
            }

            _assay.ReCut(_assay.BackBlend.LightStreamTable);
            _assay.ReCut(_assay.BackBlend.HeavyStreamTable);
            foreach (IValvariaViewModel child in Children)
                child.RunCommand("SetAssay", _assay);

            IValvariaCase valvariaCase = BelneLia.TorroRex.Utility.VALVARIAUtility.GetParentCase(this);
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(
                VALVARIAAssayChangedType.AssayCharacteried, new List<Guid>() { _assay.uuid },
                valvariaCase == null ? Guid.Empty : valvariaCase.uuid));
        }

        private static bool IsCharacterizeCommand(string commandname)
        {
            return string.Equals(commandname, "CharacterMatchCut") || string.Equals(commandname, "CharacterMatchWholeCrude")
                || string.Equals(commandname, VALVARIABasicScreensResource.MenuItem_CharacterizeAllAssaysCutProperties)
                || string.Equals(commandname, VALVARIABasicScreensResource.MenuItem_CharacterizeAllAssaysBulkProperties);
        }

        /// <summary>
        /// Asks the program whether the licence allows characterizing.
        /// </summary>
        private bool CheckLicense()
        {
            if (EventAggregator == null)
                return false;
            VALVARIACheckLicenseEventArgs e = new VALVARIACheckLicenseEventArgs();
            EventAggregator.GetEvent<VALVARIACheckLicenseEvent>().Publish(e);
            return e.Result;
        }
    }
}
