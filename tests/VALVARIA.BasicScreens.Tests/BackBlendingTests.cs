/*
 * Tests the back-blend assay's view models on a fixture that xUnit builds anew for each test. The
 * constructor registers the services and every child view model under the name its parent
 * resolves. It also subscribes to the assay-change and licence events, so a test can see what was
 * published. Each test makes an assay with BackBlendAssay and then works on it in one of two ways:
 * it resolves the whole node with Node, or it builds a single stream grid under two plain nodes
 * with StreamGrid. Afterwards it checks the assay's back-blend tables or the recorded events.
 * Edits whose last step rebuilds WPF grid columns run through RunUpToWpf, so the assertions still
 * see the stream changes made before that step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.BasicScreens.Tests
{
    /// <summary>
    /// Back blending: the back-blend assay's node and its children, the characterize command's
    /// checks and its licence path, and the stream edits landing in the assay's back-blend streams.
    /// </summary>
    public class BackBlendingTests
    {
        /// <summary>
        /// Resolves view models by name, the way the back-blend nodes ask for them; the document
        /// registered in it points back to this same container.
        /// </summary>
        private readonly UnityContainer _container = new UnityContainer();
        private readonly EventAggregator _events = new EventAggregator();
        /// <summary>
        /// The case that every assay is created in; it is also the data object of _caseNode.
        /// </summary>
        private readonly VALVARIACase _case = new VALVARIACase();
        /// <summary>
        /// Root of every node and grid built here: Node and StreamGrid hang their nodes under it,
        /// so the case is always reachable by walking up.
        /// </summary>
        private readonly VALVARIABasicViewModel _caseNode = new VALVARIABasicViewModel() { Type = "VALVARIACaseViewModel" };
        /// <summary>
        /// Every VALVARIAAssayChangeEvent published during the test, in order; tests assert on
        /// ChangedType and AssaysID.
        /// </summary>
        private readonly List<VALVARIAAssayChangeEventArgs> _changes = new List<VALVARIAAssayChangeEventArgs>();
        /// <summary>
        /// Counts VALVARIACheckLicenseEvent publications; the characterize test expects exactly
        /// one.
        /// </summary>
        private int _licenceRequests;

        public BackBlendingTests()
        {
            _container.RegisterInstance<IEventAggregator>(_events);
            _container.RegisterInstance<IValvariaUnitTable>(new VALVARIAUnitTable());
            // The document carries both the case and the container, so code that reaches the
            // document finds the same case the tests create assays in.
            _container.RegisterInstance<IValvariaDocument>(new VALVARIADocument { CurrentCase = _case, Container = _container });
            // Each registration name matches the Type a parent asks for; the first test checks the
            // children by these names and in this order.
            _container.RegisterType<IValvariaViewModel, HysysBackBlendingAssayViewModel>("HysysBackBlendingAssayViewModel");
            // Built by hand: Unity's scan of their properties would load the status bar's brush type.
            _container.RegisterFactory<IValvariaViewModel>("BackBlendingViewModel", c => new BackBlendingViewModel(c, _events));
            _container.RegisterFactory<IValvariaViewModel>("BackBlendingConventionalResultViewModel", c => new BackBlendingConventionalResultViewModel(c, _events));
            // The four children of the input node, followed by their result-side counterparts.
            _container.RegisterType<IValvariaViewModel, LightStreamsViewModel>("LightStreamsViewModel");
            _container.RegisterType<IValvariaViewModel, LightAndHeavyStreamViewModel>("LightAndHeavyStreamViewModel");
            _container.RegisterType<IValvariaViewModel, BackBlendingOptionViewModel>("BackBlendingOptionViewModel");
            _container.RegisterType<IValvariaViewModel, HeavyStreamsViewModel>("HeavyStreamsViewModel");
            _container.RegisterType<IValvariaViewModel, HeavyStreamsConventionalResultViewModel>("HeavyStreamsConventionalResultViewModel");
            _container.RegisterType<IValvariaViewModel, LightStreamsConventionalResultViewModel>("LightStreamsConventionalResultViewModel");
            _container.RegisterType<IValvariaViewModel, LightAndHeavyStreamResultViewModel>("LightAndHeavyStreamResultViewModel");
            _container.RegisterType<IValvariaViewModel, BackBlendingOptionConventionalResultViewModel>("BackBlendingOptionConventionalResultViewModel");
            // The messages grid's view model is the characterization area's; a plain one stands for it.
            _container.RegisterType<IValvariaViewModel, VALVARIABasicViewModel>("VALVARIACharacterizationValidationViewModel");
            // The root node needs its case before any node is parented to it.
            _caseNode.SetDataObject(_case);
            // _changes.Add as the handler records each change exactly as published, with no
            // filtering.
            _events.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(_changes.Add);
            // Nothing grants the licence: the check is only counted.
            _events.GetEvent<VALVARIACheckLicenseEvent>().Subscribe(e => _licenceRequests++);
        }

        /// <summary>
        /// A back-blend assay with one input cut, so its cut yields count as complete.
        /// </summary>
        private IValvariaAssay BackBlendAssay()
        {
            // CreateAssay puts the assay into _case, where the nodes find it.
            IValvariaAssay assay = _case.CreateAssay("BB");
            // Hypothetical is the type that the characterize check accepts; the second test
            // switches to CrudeOil to see the command refused.
            assay.AssayType = ValvariaAssayType.Hypothetical;
            assay.IsBackBlend = true;
            // One cut in the "Input" table makes the assay complete; the second test removes it to
            // see the command refused.
            assay.namedRawDataCuts["Input"].Cuts.CreateCut().Name = "Cut 1";
            return assay;
        }

        /// <summary>
        /// Resolved the way the host resolves it, then parented under the case node before it gets
        /// the assay; the tests read its Children right after this call.
        /// </summary>
        private HysysBackBlendingAssayViewModel Node(IValvariaAssay assay)
        {
            // The cast holds because the name was registered to HysysBackBlendingAssayViewModel.
            HysysBackBlendingAssayViewModel node = (HysysBackBlendingAssayViewModel)_container.Resolve<IValvariaViewModel>("HysysBackBlendingAssayViewModel");
            node.Parent = _caseNode;
            node.SetDataObject(assay);
            return node;
        }

        /// <summary>
        /// The stream grid below a plain input node of the assay, as the back-blend screen has it,
        /// without the status bar's brushes.
        /// </summary>
        private LightAndHeavyStreamViewModel StreamGrid<T>(IValvariaAssay assay) where T : LightAndHeavyStreamViewModel
        {
            // Node above the input node, carrying the assay like the real back-blend node does.
            VALVARIABasicViewModel node = new VALVARIABasicViewModel() { Parent = _caseNode };
            node.SetDataObject(assay);
            VALVARIABasicViewModel input = new VALVARIABasicViewModel() { Parent = node };
            input.SetDataObject(assay);
            // Built through Activator with the container and aggregator rather than resolved, so T
            // can be any grid class that has that constructor.
            T grid = (T)Activator.CreateInstance(typeof(T), _container, (IEventAggregator)_events);
            // Parented after construction; the grid reaches the assay and the case through input
            // and node.
            grid.Parent = input;
            return grid;
        }

        /// <summary>
        /// Runs an edit that ends in rebuilding the grid: on a machine without WPF the rebuild
        /// (grid columns are WPF objects) stops the edit there, after its change to the streams.
        /// </summary>
        private static void RunUpToWpf(Action edit)
        {
            // Only a FileNotFoundException for one of the three WPF assemblies is swallowed; any
            // other exception, including a failing assertion inside edit, still fails the test.
            try
            {
                edit();
            }
            catch (System.IO.FileNotFoundException e) when (e.FileName.StartsWith("WindowsBase") || e.FileName.StartsWith("PresentationCore") || e.FileName.StartsWith("PresentationFramework"))
            {
            }
        }

        [Fact]
        public void BackBlendNode_HandsItsAssayToTheInputAndTheResult()
        {
            IValvariaAssay assay = BackBlendAssay();
            HysysBackBlendingAssayViewModel node = Node(assay);

            // Assert.Equal compares element by element, so the order matters: input first, then
            // result.
            Assert.Equal(new[] { "BackBlendingViewModel", "BackBlendingConventionalResultViewModel" }, node.Children.Select(c => c.Type));
            Assert.All(node.Children, c => Assert.Same(assay, c.GetDataObject()));
            // The input node's children, in order: light, light-and-heavy, option, heavy.
            Assert.Equal(new[] { "LightStreamsViewModel", "LightAndHeavyStreamViewModel", "BackBlendingOptionViewModel", "HeavyStreamsViewModel" },
                node.Children[0].Children.Select(c => c.Type));
            Assert.Equal("HysysBackBlendingAssayScreenFactory", node.NodeConfig.MainFactoryKey);
        }

        [Fact]
        public void Characterize_IsAllowedOnlyUnderTheNodeForCompleteAssaysWithAValidFluidPackage()
        {
            IValvariaAssay assay = BackBlendAssay();
            // Children[0] is the input node, as the first test shows.
            IValvariaViewModel input = Node(assay).Children[0];
            Assert.True(input.CanRunCommand("CharacterMatchCut", null));

            // Each block breaks one condition and restores it before the next, so each False comes
            // from that condition alone; an invalid fluid package refuses the command.
            assay.RefsysFluidPkg = new FluidPackage() { IsValid = false };
            Assert.False(input.CanRunCommand("CharacterMatchCut", null));
            assay.RefsysFluidPkg = null;

            assay.AssayType = ValvariaAssayType.CrudeOil;
            Assert.False(input.CanRunCommand("CharacterMatchCut", null));
            assay.AssayType = ValvariaAssayType.Hypothetical;

            // With the input's only cut removed the assay is incomplete, and the whole-crude
            // command is refused as well.
            assay.namedRawDataCuts["Input"].Cuts.RemoveCutAt(0);
            Assert.False(input.CanRunCommand("CharacterMatchWholeCrude", null));
            assay.namedRawDataCuts["Input"].Cuts.CreateCut();

            // The new parent holds the same assay and only its Type differs, so this refusal comes
            // from the parent node alone.
            input.Parent = new VALVARIABasicViewModel() { Type = "VALVARIABlendAssayViewModel" };
            input.Parent.SetDataObject(assay);
            Assert.False(input.CanRunCommand("CharacterMatchCut", null));
        }

        [Fact]
        public void Characterize_WithoutTheLicence_AsksForItAndCharacterizesNothing()
        {
            IValvariaAssay assay = BackBlendAssay();
            BackBlendingViewModel input = (BackBlendingViewModel)Node(assay).Children[0];

            // No handler grants the licence, so the command stops after asking for it: one
            // request, and no AssayCharacteried change.
            input.CommandCalculateAssay.Execute(null);

            Assert.Equal(1, _licenceRequests);
            Assert.DoesNotContain(_changes, c => c.ChangedType == VALVARIAAssayChangedType.AssayCharacteried);
        }

        [Fact]
        public void Result_WithNoAssayAboveIt_IsDisabledAndLetsAssayChangesPass()
        {
            // Resolved on its own under a parent that has no data object, so no assay lies above
            // it.
            IValvariaViewModel result = _container.Resolve<IValvariaViewModel>("BackBlendingConventionalResultViewModel");
            result.Parent = new VALVARIABasicViewModel();

            Assert.False(result.IsEnable);
            // Assert.Single shows the disabled result neither swallows nor republishes the change:
            // it arrives in _changes exactly once.
            _events.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.UPDATECUTS, new List<Guid>(), Guid.Empty));
            Assert.Single(_changes);
        }

        [Fact]
        public void AddAndRemoveCut_LandInTheStreamsOfTheirKind()
        {
            IValvariaAssay assay = BackBlendAssay();
            LightAndHeavyStreamViewModel grid = StreamGrid<LightAndHeavyStreamViewModel>(assay);
            // Two grids on the same assay: the base grid adds to the heavy stream, while the
            // light-streams subclass adds to the light stream.
            LightAndHeavyStreamViewModel lightGrid = StreamGrid<LightStreamsViewModel>(assay);

            RunUpToWpf(() => grid.AddNewCut("Resid"));
            RunUpToWpf(() => lightGrid.AddNewCut("C1-C4"));

            // Single also proves each add went into one table only.
            IValvariaCutDescription heavy = assay.BackBlend.HeavyStreamRaw.Cuts.Cuts.Single();
            IValvariaCutDescription light = assay.BackBlend.LightStreamRaw.Cuts.Cuts.Single();
            Assert.Equal("Resid", heavy.Name);
            Assert.Equal(ValvariaStreamType.valvariaStreamType_Heavy, heavy.StreamType);
            Assert.Equal("C1-C4", light.Name);
            Assert.True(grid.IsLightStream(light));
            // The adds publish InputChangedAssay naming this assay's uuid.
            Assert.Contains(_changes, c => c.ChangedType == VALVARIAAssayChangedType.InputChangedAssay && c.AssaysID.Contains(assay.uuid));

            // A heavy cut's copy in the light stream (which holds its components) goes with it.
            IValvariaCutDescription copy = assay.BackBlend.LightStreamRaw.Cuts.CreateCut();
            copy.Name = "Resid";
            // Removing the heavy Resid cut also removes the light cut named Resid, leaving only
            // C1-C4 in the light stream.
            RunUpToWpf(() => grid.RemoveCut(heavy));
            Assert.Empty(assay.BackBlend.HeavyStreamRaw.Cuts.Cuts);
            Assert.Equal(new[] { light }, assay.BackBlend.LightStreamRaw.Cuts.Cuts);
        }

        [Fact]
        public void RemoveDistillationPercent_DropsTheHeavyStreamsPointsAtThatPercentOnly()
        {
            IValvariaAssay assay = BackBlendAssay();
            // The heavy stream gets one cut and two TBP points: mass at 50 and volume at 90.
            IValvariaPropertiesForCutsTable heavy = assay.BackBlend.HeavyStreamRaw;
            heavy.Cuts.CreateCut().Name = "Resid";
            IValvariaPropertyInstance at50 = heavy.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
            at50.Method = "TBP";
            at50.Parameter.ValueInCurrentUnits = 50;
            IValvariaPropertyInstance at90 = heavy.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
            at90.Method = "TBP";
            at90.Parameter.ValueInCurrentUnits = 90;
            LightAndHeavyStreamViewModel grid = StreamGrid<LightAndHeavyStreamViewModel>(assay);
            grid.SynchronizeLightAndHeavyStreams();

            // The text "50 %" matches only the 50 point; the 90 point, of another property at
            // another percent, stays.
            RunUpToWpf(() => grid.RemoveDistillationYield("50 %"));

            Assert.Equal(new[] { at90 }, heavy.Properties.PropertyInstances);
        }

        [Fact]
        public void Recut_FillsTheCharacterizedHeavyStreamFromTheAssay()
        {
            IValvariaAssay assay = BackBlendAssay();
            // The result grid works on the characterized HeavyStreamTable, not on HeavyStreamRaw.
            LightAndHeavyStreamViewModel result = StreamGrid<LightAndHeavyStreamResultViewModel>(assay);
            // The heavy cut and the characterization cut share only their bounds, 640 to 800 SI,
            // and the SulfurByWt property.
            IValvariaCutDescription cut = assay.BackBlend.HeavyStreamTable.Cuts.CreateCut();
            IValvariaPropertyInstance sulfur = assay.BackBlend.HeavyStreamTable.Properties.CreatePropertyInstance("SulfurByWt");
            IValvariaCutDescription characterized = assay.Characterization.Cuts.CreateCut();
            characterized.LowerTemperature.ValueSI = cut.LowerTemperature.ValueSI = 640;
            characterized.UpperTemperature.ValueSI = cut.UpperTemperature.ValueSI = 800;
            // The characterization holds 2.5 for sulfur on its matching cut; the heavy table has
            // no value yet.
            assay.Characterization.CreateAt(characterized, assay.Characterization.Properties.CreatePropertyInstance("SulfurByWt")).ValueSI = 2.5;

            // Recut fills the heavy cell with the characterized 2.5, found through the matching
            // cut and property.
            result.RunCommand("Recut", true);

            Assert.Equal(2.5, assay.BackBlend.HeavyStreamTable[cut, sulfur].ValueSI);
        }

        [Fact]
        public void AvailableProperties_OfferTheUserDefinedGroupThatTheInputsFilterDoesNotList()
        {
            // Registered in this test's container only; the grid built below reads its property
            // list from there.
            _container.RegisterInstance<IValvariaPropertyList>(new UserDefinedProperties());

            // Built directly, with no parent or assay.
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> available = new LightAndHeavyStreamViewModel(_container, _events).GetAvailableProperties();

            // One group holding one property: MyProp from the User Defined group.
            Assert.Equal("MyProp", Assert.Single(Assert.Single(available).Value).Name);
        }

        /// <summary>
        /// A property list of one "User Defined" group holding one plain (not formula) property.
        /// </summary>
        private sealed class UserDefinedProperties : IValvariaPropertyList
        {
            /// <summary>
            /// The single group serves both as GroupList and as the source of Properties; Find and
            /// RemoveProperty always fail.
            /// </summary>
            private readonly VALVARIAPropertyGroup _group = new VALVARIAPropertyGroup("User Defined", new[] { new VALVARIAProperty("MyProp") });
            public IValvariaProperty Find(string name) { return null; }
            public IValvariaPropertyGroupList GroupList { get { return _group; } }
            public bool RemoveProperty(IValvariaProperty property) { return false; }
            public IEnumerable<IValvariaProperty> Properties { get { return _group.Properties; } }
        }

        /// <summary>
        /// A fluid package whose validity the test sets.
        /// </summary>
        private sealed class FluidPackage : IRefsysFluidPackage
        {
            /// <summary>
            /// Components starts empty, and LastHypo returns null.
            /// </summary>
            public IList<IRefsysComponent> Components { get; } = new List<IRefsysComponent>();
            public IRefsysComponent LastHypo() { return null; }
            public string FluidPackageName { get; set; }
            public bool IsValid { get; set; }
        }
    }
}
