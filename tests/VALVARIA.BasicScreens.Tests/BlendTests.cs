/*
 * Drives the blend tab view model through its commands ("AddAssayFraction", "SetFractionType",
 * "CreateBlendAssay"), the blend manager that asks for a blend screen, a blend node's update and
 * the select-assay dialog's view model. Each test gets its own container, aggregator and case; the
 * document registered in the container points at that case, so the blend is added there and can be
 * looked up through it. Source assays carry only whole-crude sulfur, so a blend's sulfur is the
 * fraction-weighted sum: 0.25·1.0 + 0.75·3.0 = 2.5. Commands that may touch WPF go through
 * RunUpToWpf, so the checks on the case hold whether or not WPF loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.BasicScreens.Tests
{
    /// <summary>
    /// Blending assays into a new assay through the blend tab's automation commands, and the
    /// select-assay dialog's view model.
    /// </summary>
    public class BlendTests
    {
        private readonly UnityContainer _container = new UnityContainer();
        private readonly EventAggregator _events = new EventAggregator();
        private readonly VALVARIACase _case = new VALVARIACase();
        private readonly List<VALVARIAAssayChangeEventArgs> _changes = new List<VALVARIAAssayChangeEventArgs>();

        public BlendTests()
        {
            _container.RegisterInstance<IEventAggregator>(_events);
            // CurrentCaseModel is left unset; blend nodes are found through the document by assay
            // id.
            _container.RegisterInstance<IValvariaDocument>(new VALVARIADocument { CurrentCase = _case, Container = _container });
            _container.RegisterType<IValvariaViewModel, VALVARIABlendAssayViewModel>("VALVARIABlendAssayViewModel");
            // The characterization node below the blend node is another area's; a plain view
            // model stands for it.
            _container.RegisterType<IValvariaViewModel, VALVARIABasicViewModel>("ValvariaCharacterizationViewModel");
            // Every change event is kept; tests that expect none or one check this list with Empty
            // or Single.
            _events.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(_changes.Add);
        }

        /// <summary>
        /// A characterized assay whose whole crude sulfur is given.
        /// </summary>
        private IValvariaAssay Source(string name, double sulfur)
        {
            // Marked characterized, so it counts as a blend source; the dialog test expects the
            // uncharacterized "Raw" to be left out.
            IValvariaAssay assay = _case.CreateAssay(name);
            assay.Description.Status = ValvariaAssayStatus.ValvariaAssayCharacterized;
            ((VALVARIAAssayDescription)assay.Description).SetDetailBulkValue(
                new VALVARIAPropertyInstance(new VALVARIAProperty("SulfurByWt")), new VALVARIAPropertyValue(sulfur));
            return assay;
        }

        /// <summary>
        /// Packs the command's arguments: the source assay first, then its fraction.
        /// </summary>
        private static VALVARIACommandComplexResult Fraction(IValvariaAssay assay, double fraction)
        {
            VALVARIACommandComplexResult args = new VALVARIACommandComplexResult();
            args.Parameters.Add(assay);
            args.Parameters.Add(fraction);
            return args;
        }

        /// <summary>
        /// Sources A (sulfur 1.0) and B (sulfur 3.0) with the fractions as given; nothing here
        /// makes them sum to one, so 0.5 and 0.4 stay 0.9.
        /// </summary>
        private VALVARIABlendsViewModel Blend(double fractionA, double fractionB)
        {
            VALVARIABlendsViewModel viewModel = new VALVARIABlendsViewModel(_container, _events);
            viewModel.RunCommand("AddAssayFraction", Fraction(Source("A", 1.0), fractionA));
            viewModel.RunCommand("AddAssayFraction", Fraction(Source("B", 3.0), fractionB));
            return viewModel;
        }

        /// <summary>
        /// Runs a command of the blend tab. On a machine without WPF, a step that loads a WPF type
        /// (the blend grid's columns on a change of basis, the status text's brush after the blend
        /// is created) stops the command there, after everything before it has run: false then.
        /// </summary>
        private static bool RunUpToWpf(VALVARIABlendsViewModel viewModel, string command, object args)
        {
            // Steps before the WPF step have already changed the case when the exception arrives,
            // which is why the tests can still check it.
            try
            {
                viewModel.RunCommand(command, args);
                return true;
            }
            catch (System.IO.FileNotFoundException e) when (e.FileName.StartsWith("WindowsBase") || e.FileName.StartsWith("PresentationCore"))
            {
                return false;
            }
        }

        /// <summary>
        /// Expects the command to leave a JSON string in Result; Parse throws if it is not valid
        /// JSON.
        /// </summary>
        private static JsonElement Create(VALVARIABlendsViewModel viewModel, string name)
        {
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult { Parameter = name };
            viewModel.RunCommand("CreateBlendAssay", result);
            return JsonDocument.Parse((string)result.Result).RootElement;
        }

        [Fact]
        public void GenerateBlendManager_AsksForOneBlendTabPerSetOfSourcesStartingWithEqualShares()
        {
            // Registered so the manager can resolve the blend tab view model by this key.
            _container.RegisterType<IValvariaViewModel, VALVARIABlendsViewModel>("VALVARIABlendsViewModel");
            List<ShowScreenEventArgs> shown = new List<ShowScreenEventArgs>();
            _events.GetEvent<ShowScreenEvent>().Subscribe(shown.Add);
            IValvariaAssay a = Source("A", 1.0);
            IValvariaAssay b = Source("B", 3.0);
            IAFAMBlendManager manager = new VALVARIABlendManager(_container, _events);

            manager.GenerateBlendManager(new List<Guid> { a.uuid, b.uuid });
            // The same two sources in the other order: the subject is expected to be equal, so the
            // order of ids does not give another tab.
            manager.GenerateBlendManager(new List<Guid> { b.uuid, a.uuid });

            Assert.Equal(2, shown.Count);
            Assert.Equal(VALVARIAScreenFactoryKeys.BlendScreenFactory, shown[0].ScreenFactoryKey);
            Assert.Equal(ShowScreenReuseOptions.ForEqualSubjectSingleton, shown[0].Options.ReuseExisting);
            Assert.Equal(shown[0].ScreenSubject, shown[1].ScreenSubject);
            VALVARIABlendManagerScreenSubject subject = Assert.IsType<VALVARIABlendManagerScreenSubject>(shown[0].ScreenSubject);
            // The blend screen's first step on its subject.
            VALVARIABlendsViewModel viewModel = Assert.IsType<VALVARIABlendsViewModel>(subject.ViewModel);
            // With two sources and no fractions given, each starts at an equal share: 1/2 = 0.5.
            viewModel.InitializeBlendData(subject.SourceAssaysID, false);
            Assert.Equal(new[] { 0.5, 0.5 }, viewModel.BlendSourceAssays.Values);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CreateBlendAssay_BlendsTheSourcesIntoANewAssayOfTheCase(bool byWeight)
        {
            VALVARIABlendsViewModel viewModel = Blend(0.25, 0.75);
            // The basis is expected to be set before any WPF step can stop the command, so the
            // check below holds either way.
            RunUpToWpf(viewModel, "SetFractionType", byWeight);
            Assert.Equal(byWeight, viewModel.BlendBasisIsWeight);

            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult { Parameter = "AB" };
            // False when the status-text step stopped the command; the blend is expected to exist
            // in the case in both cases.
            bool completed = RunUpToWpf(viewModel, "CreateBlendAssay", result);

            IValvariaBlend blend = Assert.IsAssignableFrom<IValvariaBlend>(_case.FindAssay("AB"));
            Assert.Equal(byWeight, blend.IsByWeight);
            Assert.Equal(ValvariaAssayType.Blend, blend.AssayType);
            IValvariaPropertyInstance sulfur = Assert.Single(blend.Description.DetailProperties.PropertyInstances);
            // 0.25·1.0 + 0.75·3.0 = 2.5, compared to nine decimal places.
            Assert.Equal(0.25 * 1.0 + 0.75 * 3.0, blend.Description.DetailBulkValue(sulfur).ValueSI, 9);
            // The new blend's node, with the characterization node below it to navigate to.
            IValvariaViewModel node = _container.Resolve<IValvariaDocument>().GetAssayViewModelByUUID(blend.uuid);
            Assert.IsType<VALVARIABlendAssayViewModel>(node);
            Assert.Single(node.Children);
            // One Charactered event naming the blend is expected, not an add event.
            VALVARIAAssayChangeEventArgs change = Assert.Single(_changes);
            Assert.Equal(VALVARIAAssayChangedType.Charactered, change.ChangedType);
            Assert.Equal(new List<Guid> { blend.uuid }, change.AssaysID);
            // Result is only read when the command ran to the end; its Message carries the new
            // node's DataId.
            if (completed)
            {
                JsonElement json = JsonDocument.Parse((string)result.Result).RootElement;
                Assert.True(json.GetProperty("Result").GetBoolean());
                Assert.Equal(node.DataId.ToString(), json.GetProperty("Message").GetString());
            }
        }

        [Fact]
        public void CreateBlendAssay_RefusesFractionsNotSummingToOne()
        {
            // 0.5 + 0.4 = 0.9, not one, so the blend is expected to be refused.
            VALVARIABlendsViewModel viewModel = Blend(0.5, 0.4);

            JsonElement result = Create(viewModel, "AB");

            Assert.False(result.GetProperty("Result").GetBoolean());
            Assert.Null(_case.FindAssay("AB"));
            Assert.Empty(_changes);
        }

        [Fact]
        public void CreateBlendAssay_RefusesANameAlreadyUsed()
        {
            // The fractions sum to one, but "A" is a source's name, so the only fault is the name.
            VALVARIABlendsViewModel viewModel = Blend(0.5, 0.5);

            JsonElement result = Create(viewModel, "A");

            Assert.False(result.GetProperty("Result").GetBoolean());
            // Still only the two sources: nothing was added.
            Assert.Equal(2, _case.Assays.Count);
            Assert.Empty(_changes);
        }

        [Fact]
        public void FractionWriteBack_OfTheFractionShown_RaisesNoFurtherEdit()
        {
            // UpdateNormalizeFraction writes each stored fraction back into the source's record;
            // a change there reaches RawData_PropertyChanged (WPF: its message box), which writes
            // them back again. The record as BuildBindingData makes it (grid table: WPF), one
            // step in.
            VALVARIABlendsViewModel viewModel = Blend(0.4, 0.6);
            IValvariaAssay a = _case.FindAssay("A");
            // A record laid out like the blend grid's: the name, the fraction, then an empty
            // column, tagged with the source assay.
            VALVARIADataRecord record = new VALVARIADataRecord { Tag = a };
            record.DataColumns.Add("A");
            record.DataColumns.Add(0.4);
            record.DataColumns.Add(null);
            viewModel.RawData.DataRecords.Add(record);

            // Writes back the same fraction the record already shows, as the write-back from the
            // normalize step does.
            record[1] = viewModel.BlendSourceAssays[a];

            // The stored fraction is expected to stay 0.4, with no further edit made.
            Assert.Equal(0.4, viewModel.BlendSourceAssays[a]);
        }

        [Fact]
        public void UpdateBlendAssay_BlendsAgainWithTheFractionsOfTheInformationList()
        {
            // Whether or not the command reached its end, the blend is already in the case.
            RunUpToWpf(Blend(0.25, 0.75), "CreateBlendAssay", new VALVARIACommandGeneralResult { Parameter = "AB" });
            IValvariaAssay blend = _case.FindAssay("AB");
            VALVARIABlendAssayViewModel node = (VALVARIABlendAssayViewModel)_container.Resolve<IValvariaDocument>().GetAssayViewModelByUUID(blend.uuid);
            // The information grid's fractions are keyed by source name.
            Assert.Equal(0.75, node.AssaysListOnInfoGrid["B"]);
            // Cleared so the Single below sees only the update's event.
            _changes.Clear();

            // A source added keeping the fractions starts at 0, so the sum is still one.
            Source("C", 5.0);
            // True keeps the existing fractions: C starts at 0, so A 0.25 + B 0.75 + C 0 still
            // sums to one.
            node.AddNewSelectedAssayInBlend(new List<string> { "A", "B", "C" }, true);
            node.AssaysListOnInfoGrid["A"] = 0.5;
            // A 0.5 + B 0.75 + C 0 = 1.25, not one, so the update is expected to be refused.
            Assert.False(node.UpdateBlendAssay());
            node.AssaysListOnInfoGrid["B"] = 0.25;
            node.AssaysListOnInfoGrid["C"] = 0.25;

            // 0.5 + 0.25 + 0.25 = 1, so this update is expected to blend again.
            Assert.True(node.UpdateBlendAssay());

            IValvariaPropertyInstance sulfur = Assert.Single(blend.Description.DetailProperties.PropertyInstances);
            // 0.5·1.0 + 0.25·3.0 + 0.25·5.0 = 2.5.
            Assert.Equal(0.5 * 1.0 + 0.25 * 3.0 + 0.25 * 5.0, blend.Description.DetailBulkValue(sulfur).ValueSI, 9);
            Assert.Equal(VALVARIAAssayChangedType.Charactered, Assert.Single(_changes).ChangedType);
        }

        [Fact]
        public void SelectAssayVM_ListsCharacterizedAssaysOnceAndRestoresTheTicks()
        {
            IValvariaAssay a = Source("A", 1.0);
            IValvariaAssay b = Source("B", 3.0);
            IValvariaAssay raw = _case.CreateAssay("Raw");
            // A is now in the case's list twice, but the dialog is expected to list it once.
            _case.Assays.Add(a);
            VALVARIABlendSelectAssayVM viewModel = new VALVARIABlendSelectAssayVM(_case, false, new List<Guid> { a.uuid, b.uuid, raw.uuid });
            // Raw is not characterized, so only A and B are listed even though Raw's id was
            // passed.
            Assert.Equal(new[] { "A", "B" }, viewModel.CurrentAssayList.Select(s => s.Name));

            // Backup keeps the current ticks so that Restore can bring them back.
            viewModel.Backup();
            viewModel.CurrentAssayList[1].IsChecked = true;
            Assert.True(viewModel.IsCurrentAssayListUpdated);
            // Only B is ticked after the tick, so A and B were not ticked before it although their
            // ids were passed.
            Assert.Equal(new List<Guid> { b.uuid }, viewModel.SelectedAssayGuidList);

            viewModel.Restore();
            // Restore brings back the ticks saved by Backup: none.
            Assert.Empty(viewModel.SelectedAssayGuidList);
        }

        [Fact]
        public void SelectAssayVM_FollowsARecharacterizationKeepingTheTicks()
        {
            Source("A", 1.0);
            Source("B", 3.0);
            IValvariaAssay c = _case.CreateAssay("C");
            // Built with the aggregator, so it hears change events published afterwards.
            VALVARIABlendSelectAssayVM viewModel = new VALVARIABlendSelectAssayVM(_case, true, null, _events);
            viewModel.CurrentAssayList[1].IsChecked = false;

            // C is only marked characterized here, after the dialog was built, so it is not listed
            // until the event below.
            c.Description.Status = ValvariaAssayStatus.ValvariaAssayCharacterized;
            // The SynCharacterize event names C, so the list is expected to take C in.
            _events.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.SynCharacterize, new List<Guid> { c.uuid }, _case.uuid));

            Assert.Equal(new[] { "A", "B", "C" }, viewModel.CurrentAssayList.Select(s => s.Name));
            // A keeps its tick, B keeps the untick made above and the newly listed C comes in
            // unticked.
            Assert.Equal(new[] { true, false, false }, viewModel.CurrentAssayList.Select(s => s.IsChecked));
        }
    }
}
