/*
 * Builds a case view model over a case held per test, takes its assays child and checks how that
 * list of nodes and its row table follow assay edits, filters, copying, deletion, export,
 * regression, library sending and the licence check. Each test runs on a fresh class instance with
 * its own Unity container, event aggregator and case, so registrations and events do not carry
 * over between tests. The constructor registers the node view models the tree resolves by key and
 * subscribes three lists to the change, add-node and delete-node events; assertions read what was
 * published from those lists. Helpers add assays to the case before the case node is built, so the
 * tree starts from them; a test that changes the case afterwards calls UpdateChildren or
 * RebuildRawData to bring the view up to date.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.BasicScreens.Tests
{
    /// <summary>
    /// The case node's tree and the assays list of a stand-in case: the case's assays as rows,
    /// names and fluid packages typed into them, copying and deleting them, the region and
    /// country filters, the table export, and the characterize commands behind the licence check.
    /// </summary>
    [Collection("Library configuration")]
    public class AssaysListTests
    {
        /// <summary>
        /// Stands for the nodes of other areas (the assay and blend nodes): holds its data object.
        /// </summary>
        public class NodeViewModel : VALVARIABasicViewModel
        {
            /// <summary>
            /// "Rename" renames the assay, as the assay node does (its class loads WPF types).
            /// </summary>
            public override void RunCommand(string commandname, object args)
            {
                // The cast to IValvariaAssay means this node type may only hold assays: a Rename
                // on any other data object would throw here.
                if (commandname == "Rename")
                {
                    ((IValvariaAssay)GetDataObject()).Name = (string)args;
                }
                // The base handler runs for every command, Rename included, after the assay's name
                // has been set.
                base.RunCommand(commandname, args);
            }
        }

        /// <summary>
        /// xUnit makes a new instance per test, so this container and the fields below start empty
        /// for each test.
        /// </summary>
        private readonly UnityContainer _container = new UnityContainer();
        private readonly EventAggregator _events = new EventAggregator();
        private readonly VALVARIACase _case = new VALVARIACase();
        /// <summary>
        /// Filled by the subscriptions in the constructor; tests use Single and Empty on these
        /// lists, so one extra published event fails them.
        /// </summary>
        private readonly List<VALVARIAAssayChangeEventArgs> _changes = new List<VALVARIAAssayChangeEventArgs>();
        private readonly List<VALVARIAAddNodeEventArgs> _added = new List<VALVARIAAddNodeEventArgs>();
        private readonly List<VALVARIADeleteNodeEventArgs> _deleted = new List<VALVARIADeleteNodeEventArgs>();

        public AssaysListTests()
        {
            // Registered so that view models built from the container publish on the same
            // aggregator the lists below listen to.
            _container.RegisterInstance<IEventAggregator>(_events);
            // The regress test registers options again with a TempPath; the later registration is
            // the one resolved after that.
            _container.RegisterInstance<IValvariaOptions>(new VALVARIAOptions { RunMode = VALVARIARunMode.Addin });
            // Made by a factory: the container would otherwise read the view model's properties,
            // whose WPF types do not load here.
            _container.RegisterFactory<IValvariaViewModel>("VALVARIAAssaysViewModel", c => new VALVARIAAssaysViewModel(_container, _events));
            // Assay nodes resolve as the nested NodeViewModel, which is how a name typed into a
            // row or a copy's rename reaches the assay.
            _container.RegisterType<IValvariaViewModel, NodeViewModel>("VALVARIAAssayViewModel");
            // Blends resolve as the real blend node; the row-edit test expects its
            // characterization child's name to follow the blend's name.
            _container.RegisterType<IValvariaViewModel, VALVARIABlendAssayViewModel>("VALVARIABlendAssayViewModel");
            // The characterization view model's stand-in carries its Type, as the real one sets it.
            _container.RegisterFactory<IValvariaViewModel>("ValvariaCharacterizationViewModel", c => new VALVARIABasicViewModel { Type = "ValvariaCharacterizationViewModel" });
            // The list's Add method is the handler, so events are kept in the order they were
            // published.
            _events.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(_changes.Add);
            _events.GetEvent<VALVARIAAddNodeEvent>().Subscribe(_added.Add);
            _events.GetEvent<VALVARIADeleteNodeEvent>().Subscribe(_deleted.Add);
        }

        /// <summary>
        /// Creates the assay in the case, so case order is creation order; the tree test relies on
        /// that order for its names and its index 2.
        /// </summary>
        private IValvariaAssay Assay(string name, string region, string country, ValvariaAssayType type = ValvariaAssayType.Hypothetical)
        {
            IValvariaAssay assay = _case.CreateAssay(name);
            assay.AssayType = type;
            assay.Description.Name = name;
            assay.Description.Region = region;
            assay.Description.Country = country;
            return assay;
        }

        /// <summary>
        /// Each call builds a new node tree from the assays in the case at that moment.
        /// </summary>
        private VALVARIACaseViewModel CaseNode()
        {
            VALVARIACaseViewModel caseNode = new VALVARIACaseViewModel(_container, _events);
            caseNode.SetDataObject(_case);
            return caseNode;
        }

        /// <summary>
        /// Single throws unless exactly one child of the case node has this Type, so the tests also
        /// check the tree holds one assays node.
        /// </summary>
        private static VALVARIAAssaysViewModel AssaysNode(VALVARIACaseViewModel caseNode)
        {
            return (VALVARIAAssaysViewModel)caseNode.Children.Single(c => c.Type == "VALVARIAAssaysViewModel");
        }

        [Fact]
        public void CaseNodeHoldsTheAssaysNodeWithANodePerAssayAndBlend()
        {
            // A hypothetical assay, a blend and a composite: each is expected to get a node, in
            // case order.
            Assay("Crude A", "Asia", "China");
            Assay("Blend 1", "Asia", "China", ValvariaAssayType.Blend);
            Assay("Composite", "Asia", "Japan", ValvariaAssayType.Composite_Assay);

            VALVARIAAssaysViewModel assays = AssaysNode(CaseNode());

            Assert.Equal(new[] { "Crude A", "Blend 1", "Composite" }, assays.Children.Select(c => c.Name));
            Assert.All(assays.Children, c => Assert.Same(assays, c.Parent));
            // Index 2 is "Composite": its node is expected to hold the very assay object, not a
            // copy.
            Assert.Same(_case.Assays[2], assays.Children[2].GetDataObject());
        }

        [Fact]
        public void UpdateChildrenAddsNewAssaysAndDropsDeletedOnes()
        {
            IValvariaAssay first = Assay("Crude A", "Asia", "China");
            // The node tree is built while only "Crude A" exists; the removal and addition below
            // leave it stale until UpdateChildren.
            VALVARIACaseViewModel caseNode = CaseNode();
            VALVARIAAssaysViewModel assays = AssaysNode(caseNode);
            _case.RemoveAssay(first);
            Assay("Crude B", "Europe", "Norway");

            caseNode.UpdateChildren();

            Assert.Equal(new[] { "Crude B" }, assays.Children.Select(c => c.Name));
            // One add-node event carrying the new node and one delete-node event carrying the
            // removed assay's node are expected.
            Assert.Equal("Crude B", _added.Single().SubModels.Single().Name);
            Assert.Same(first, _deleted.Single().SubModels.Single().GetDataObject());
        }

        [Fact]
        public void RowsFollowTheRegionAndCountryFilters()
        {
            Assay("Crude A", "Asia", "China");
            Assay("Crude B", "Asia", "Japan");
            Assay("Crude C", "Europe", "Norway");
            VALVARIAAssaysViewModel assays = AssaysNode(CaseNode());
            // Builds the region and country lists from the assays' descriptions.
            assays.SetRegionAndCountryInfo();

            // "All Regions" comes first, then each distinct region once: Asia appears for two
            // assays but is listed once.
            Assert.Equal(new[] { "All Regions", "Asia", "Europe" }, assays.Regions);
            // Under "All Regions" every country is listed, after "All Countries".
            Assert.Equal(new[] { "All Countries", "China", "Japan", "Norway" }, assays._RegionsAndCountries["All Regions"]);
            assays.CountryFilterItem = "Norway";
            // Norway is not in Asia, so choosing Asia is expected to reset the country filter to
            // "All Countries" and narrow the countries to Asia's.
            assays.RegionFilterItem = "Asia";
            Assert.Equal("All Countries", assays.CountryFilterItem);
            Assert.Equal(new[] { "All Countries", "China", "Japan" }, assays.Countries);
            assays.CountryFilterItem = "Japan";
            // With Asia and Japan chosen, only Crude B's row is expected after the table is
            // rebuilt.
            assays.RebuildRawData();

            // The name column's index is read from its column view model rather than assumed to be
            // zero.
            int nameColumn = assays.GetAssayNameCutPropVM().BindColumnIndex;
            Assert.Equal(new object[] { "Crude B" }, assays.RawData.DataRecords.Select(r => r.DataColumns[nameColumn]));
        }

        [Fact]
        public void PropertyColumnShowsTheWholeCrudeValueOfCharacterizedAssaysOnly()
        {
            VALVARIAProperty sulfur = new VALVARIAProperty("SulfurByWt");
            foreach (string name in new[] { "Crude A", "Crude B" })
            {
                IValvariaAssay assay = Assay(name, "Asia", "China");
                ((VALVARIAAssayDescription)assay.Description).SetDetailBulkValue(new VALVARIAPropertyInstance(sulfur), new VALVARIAPropertyValue(1.5));
            }
            // Both assays carry sulfur 1.5, but only Crude A is marked characterized.
            _case.Assays[0].Description.Status = ValvariaAssayStatus.ValvariaAssayCharacterized;
            VALVARIAAssaysViewModel assays = AssaysNode(CaseNode());
            // Rebuilt once before the column is added and again after, so the added column gets
            // its bind index in the second build.
            assays.RebuildRawData();
            VALVARIACutPropertyVM column = new VALVARIACutPropertyVM(null, null, null, false, 0, null);
            // WholeCrude true asks for the assay's whole-crude value of sulfur, and Description
            // becomes the column header.
            column.CutProperty = new VALVARIACutProperty { Property = new VALVARIAPropertyInstance(sulfur), WholeCrude = true, Description = "Sulfur" };
            assays.AddedCutProperty.Add(column);

            assays.RebuildRawData();

            // Crude A shows 1.5; Crude B shows null although it holds a value, because it is not
            // characterized.
            Assert.Equal(new object[] { 1.5, null }, assays.RawData.DataRecords.Select(r => r.DataColumns[column.BindColumnIndex]));
            Assert.Equal("Sulfur", assays.DataFields[column.BindColumnIndex].Header);
        }

        [Fact]
        public void NameAndFluidPackageTypedIntoARowReachTheAssayOrBlend()
        {
            // Both fluid packages are in the case, so "SRK" typed as text can be matched to a
            // package object by name.
            VALVARIAAssayRefsys pr = new VALVARIAAssayRefsys { FluidPackageName = "PR" };
            VALVARIAAssayRefsys srk = new VALVARIAAssayRefsys { FluidPackageName = "SRK" };
            _case.FluidPackages.Add(pr);
            _case.FluidPackages.Add(srk);
            IValvariaAssay assay = Assay("Arab Light - 1", "Asia", "Saudi Arabia");
            assay.RefsysFluidPkg = pr;
            IValvariaAssay blend = Assay("Blend 1", "Asia", "China", ValvariaAssayType.Blend);
            VALVARIAAssaysViewModel assays = AssaysNode(CaseNode());
            assays.RebuildRawData();
            VALVARIADataRecord row = assays.RawData.DataRecords[0];
            int nameColumn = assays.GetAssayNameCutPropVM().BindColumnIndex;
            // The fluid-package column is found as the one added column flagged
            // IsAssayFluidPackage.
            int fluidPackageColumn = assays.AddedCutProperty.Single(c => c.IsAssayFluidPackage).BindColumnIndex;

            // Writing through the row's indexer is expected to push the value into the assay the
            // row stands for.
            row[nameColumn] = "Arab Light Export";
            row[fluidPackageColumn] = "SRK";
            // A blend's row renames the blend, to a name no other assay has.
            assays.RawData.DataRecords[1][nameColumn] = "Arab Light Export";

            Assert.Equal("Arab Light Export", assay.Name);
            Assert.Same(srk, assay.RefsysFluidPkg);
            VALVARIAAssayChangeEventArgs change = _changes.Single(c => c.ChangedType == VALVARIAAssayChangedType.FluidPackageChanged);
            // The fluid-package change event names only the assay whose package changed.
            Assert.Equal(new[] { assay.uuid }, change.AssaysID);
            // "Arab Light Export" is already the first assay's name, so the blend is expected to
            // get " - 1" appended: "Arab Light Export - 1".
            Assert.Equal("Arab Light Export - 1", blend.Name);
            Assert.Equal("Arab Light Export - 1", assays.Children[1].Name);
            // The characterization child's name is the blend's name with " - Characterization"
            // appended, and is expected to follow the rename.
            Assert.Equal("Arab Light Export - 1 - Characterization", assays.Children[1].Children.Single().Name);
            Assert.Equal("Arab Light Export - 1", assays.RawData.DataRecords[1][nameColumn]);
            // An Assay_Add event carrying the blend's id is expected from the blend's rename.
            Assert.Equal(new[] { blend.uuid }, _changes.Single(c => c.ChangedType == VALVARIAAssayChangedType.Assay_Add).AssaysID);
        }

        [Fact]
        public void RegressingAnAssayWithABlendKeepsBothInTheCaseInTheirOrder()
        {
            Assay("Crude A", "Asia", "China");
            Assay("Blend 1", "Asia", "China", ValvariaAssayType.Blend);
            VALVARIACaseViewModel caseNode = CaseNode();
            // A unique temp folder, ending in a separator, so each run writes to its own folder;
            // it is deleted recursively at the end.
            string temp = Path.Combine(Path.GetTempPath(), "regress" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            _container.RegisterInstance<IValvariaOptions>(new VALVARIAOptions { RunMode = VALVARIARunMode.Addin, TempPath = temp });
            _container.RegisterInstance<IValvariaCaseManager>(new VALVARIACaseManager());
            // The document points at this case and at the case node built above, so the regression
            // works on the same objects the test checks.
            _container.RegisterInstance<IValvariaDocument>(new VALVARIADocument { CurrentCase = _case, CurrentCaseModel = caseNode, Container = _container });
            _container.RegisterInstance<IValvariaCalculateAssay>(new VALVARIACalculateAssay());
            _container.RegisterInstance<IValvariaCharaterization>(new VALVARIACharacterization(_container, _events));
            VALVARIAAssaysViewModel assays = AssaysNode(caseNode);
            // Both the assay and the blend are selected, so both go through the regression.
            foreach (IValvariaAssay assay in _case.Assays)
            {
                assays.SelectedAssays.Add(assay);
            }

            // The step after the command's progress window, which is a WPF window.
            typeof(VALVARIAAssaysViewModel).GetMethod("RegressAssaysInParallel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(assays, null);

            // Both assays are expected to be still in the case and in their first order.
            Assert.Equal(new[] { "Crude A", "Blend 1" }, _case.Assays.Select(a => a.Name));
            Directory.Delete(temp, true);
        }

        [Fact]
        public void TableExportHoldsAColumnPerFieldAndARowPerAssay()
        {
            Assay("Crude A", "Asia", "China").Description.PIMSTag = "CRA";
            Assay("Blend 1", "Asia", "China", ValvariaAssayType.Blend);
            VALVARIAAssaysViewModel assays = AssaysNode(CaseNode());
            // The command writes its table into this result object, which is read back below.
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();

            assays.RunCommand("ExportTableModel", result);

            TableModel model = (TableModel)result.Result;
            // The blank column is left out; the hidden id column comes last.
            Assert.Equal(assays.DataFields.Count, model.Columns.Count);
            // The first column is the assay name.
            Assert.Equal("AssayName", model.Columns[0].Field);
            Assert.Equal(model.Columns.Count, model.Rows[0].RowData.Count);
            Assert.Equal("Crude A", model.Rows[0].RowData[0]);
            // The last cell of a row is the node's DataId as a string.
            Assert.Equal(assays.Children[0].DataId.ToString(), model.Rows[0].RowData.Last());
            // Each row carries an IsBlend tag as text: "False" for the assay, "True" for the
            // blend.
            Assert.Equal(new[] { "False", "True" }, model.Rows.Select(r => r.RowTag.TagDatas.Single(t => t.Name == "IsBlend").DataValue));
            string json = model.ExportToJsonString();
            // The description's PIMSTag "CRA" is expected in the JSON under the key "PimsCode".
            Assert.Contains("\"PimsCode\"", json);
            Assert.Contains("\"CRA\"", json);
        }

        [Fact]
        public void CopyAddsRenamedAssaysAndPublishesThem()
        {
            IValvariaAssay source = Assay("Crude A", "Asia", "China");
            IValvariaPropertyInstance sulfur = new VALVARIAPropertyInstance(new VALVARIAProperty("SulfurByWt"));
            ((VALVARIAAssayDescription)source.Description).SetDetailBulkValue(sulfur, new VALVARIAPropertyValue(1.97));
            source.Description.FromSource = "Lab report 7";
            // "Crude A - 1" is taken, so the copy is expected to be named "Crude A - 2".
            Assay("Crude A - 1", "Asia", "China");
            VALVARIAAssaysViewModel assays = AssaysNode(CaseNode());
            assays.SelectedAssays.Add(source);

            assays.CopyAssays();

            IValvariaAssay copy = _case.FindAssay("Crude A - 2");
            Assert.NotNull(copy);
            Assert.Equal("Asia", copy.Description.Region);
            Assert.Equal("Lab report 7", copy.Description.FromSource);
            // The copy keeps the single sulfur property with its value 1.97.
            Assert.Equal(1.97, copy.Description.DetailBulkValue(Assert.Single(copy.Description.DetailProperties.PropertyInstances)).ValueSI);
            // NotSame: the copy's value is its own object, so editing one assay's value leaves the
            // other's alone.
            Assert.NotSame(source.Description.DetailBulkValue(sulfur), copy.Description.DetailBulkValue(sulfur));
            Assert.Contains(assays.Children, c => c.GetDataObject() == copy);
            // Exactly one change event, AddNewAssays, naming only the copy.
            VALVARIAAssayChangeEventArgs change = _changes.Single();
            Assert.Equal(VALVARIAAssayChangedType.AddNewAssays, change.ChangedType);
            Assert.Equal(new[] { copy.uuid }, change.AssaysID);
        }

        [Fact]
        public void DeleteRemovesTheSelectedAssaysAndTheirNodes()
        {
            IValvariaAssay gone = Assay("Crude A", "Asia", "China");
            Assay("Crude B", "Asia", "China");
            VALVARIAAssaysViewModel assays = AssaysNode(CaseNode());
            assays.SelectedAssays.Add(gone);

            // Removes the selected assays from the case, clears the selection and drops their
            // nodes.
            assays.RemoveSelectedAssays();

            Assert.Null(_case.FindAssay("Crude A"));
            Assert.Empty(assays.SelectedAssays);
            Assert.Equal(new[] { "Crude B" }, assays.Children.Select(c => c.Name));
            VALVARIAAssayChangeEventArgs change = _changes.Single();
            // Exactly one DeleteAssays event is expected, naming only the removed assay.
            Assert.Equal(VALVARIAAssayChangedType.DeleteAssays, change.ChangedType);
            Assert.Equal(new[] { gone.uuid }, change.AssaysID);
        }

        [Fact]
        public void CharacterizeCommandsAreRefusedWithoutTheLicence()
        {
            IValvariaAssay assay = Assay("Crude A", "Asia", "China");
            VALVARIAAssaysViewModel assays = AssaysNode(CaseNode());
            assays.SelectedAssays.Add(assay);
            // Counts the licence-check events published by the calls below.
            int asked = 0;
            _events.GetEvent<VALVARIACheckLicenseEvent>().Subscribe(e => asked++);

            // Both characterize commands are expected to report they cannot run.
            Assert.False(assays.CanRunCommand("CharacterMatchCut", null));
            Assert.False(assays.CanRunCommand("CharacterMatchWholeCrude", null));
            assays.ExecuteCharacterizeAllCommand(null);
            assays.ExecuteCharacterizeAllAdjustBulkPropertyCommand(null);

            // Four calls, four licence checks: one for each of the two CanRunCommand calls and one
            // for each of the two characterize-all calls.
            Assert.Equal(4, asked);
            // With the licence refused nothing is characterized, so no change event is expected.
            Assert.Empty(_changes);
        }

        [Fact]
        public void SendToLibraryAddsTheCharacterizedSelectedAssaysToTheChosenLibrary()
        {
            VALVARIAAssayLibraryManager manager = new VALVARIAAssayLibraryManager();
            _container.RegisterInstance<IValvariaAssayLibraryManager>(manager);
            // A unique library name so runs do not clash with libraries left from earlier runs.
            LibraryConfig config = new LibraryConfig { Name = "Lib" + Guid.NewGuid().ToString("N"), Folder = "libs", IsLoaded = true };
            manager.CreateUserLibrary(config.Folder, config.Name);
            manager.LoadUserLibrary(config.Folder, config.Name);
            // Libraries is static and shared; the finally removes this entry even when an
            // assertion fails, and the class's xUnit collection keeps tests using it from running
            // in parallel.
            VALVARIALibraryConfiguration.Libraries.Add(config);
            try
            {
                IValvariaAssay characterized = Assay("Crude A", "Asia", "China");
                // Status TBP is expected to count as characterized; Crude B keeps its default
                // status and is not sent.
                characterized.Description.Status = ValvariaAssayStatus.TBP;
                VALVARIAAssaysViewModel assays = AssaysNode(CaseNode());
                assays.SelectedAssays.Add(characterized);
                assays.SelectedAssays.Add(Assay("Crude B", "Asia", "China"));
                string reloaded = null;
                _events.GetEvent<VALVARIACustomLibraryReloadEvent>().Subscribe(e => reloaded = e.LibraryName);

                // Returns the number of assays sent: one of the two selected.
                Assert.Equal(1, assays.SendAssayToLibrary(config.Name));
                // The user library is found by its file path, and it holds only the characterized
                // assay.
                Assert.Equal(new[] { "Crude A" }, manager.UserLibraries[config.FilePath].AssayNames);
                Assert.Equal(config.Name, reloaded);
            }
            finally
            {
                VALVARIALibraryConfiguration.Libraries.Remove(config);
            }
        }
    }
}
