/*
 * Exercises the assay library screens against a user library created in a unique temporary folder
 * and holding three assays, each with Country set, plus a case that already holds an assay named
 * Crude A. The constructor creates and loads that library through the manager and registers the
 * manager, the aggregator, a document whose current case is that case, and the library view model
 * types in a Unity container. It also adds the library's config to the static
 * VALVARIALibraryConfiguration.Libraries list, and Dispose takes it out again. The class is in the
 * Library configuration collection, so xUnit does not run it in parallel with other classes in
 * that collection.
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
    /// The assay libraries (sending to a case, deleting, shared column options), the library node
    /// and the property match setting, on stand-in libraries and cases.
    /// </summary>
    [Collection("Library configuration")]
    public class AssayLibraryTests : IDisposable
    {
        /// <summary>
        /// A new folder name per test instance, so libraries of different tests never share files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "i14-" + Guid.NewGuid().ToString("N"));
        private readonly LibraryConfig _config;
        private readonly VALVARIAAssayLibraryManager _manager = new VALVARIAAssayLibraryManager();
        private readonly VALVARIACase _case = new VALVARIACase();
        private readonly EventAggregator _aggregator = new EventAggregator();
        private readonly UnityContainer _container = new UnityContainer();
        private readonly IValvariaAssayLibrary _library;

        public AssayLibraryTests()
        {
            // The manager's UserLibraries is looked up by this config's FilePath once the library
            // is created and loaded under the same folder and name.
            _config = new LibraryConfig { Name = "Lib" + Guid.NewGuid().ToString("N"), Folder = _folder, IsLoaded = true };
            _manager.CreateUserLibrary(_folder, _config.Name);
            _manager.LoadUserLibrary(_folder, _config.Name);
            _library = _manager.UserLibraries[_config.FilePath];
            // Country is set on each assay so that copies can be checked to carry the description.
            foreach (string name in new[] { "Crude A", "Crude B", "Crude C" })
            {
                VALVARIAAssay assay = new VALVARIAAssay(name);
                ((VALVARIAAssayDescription)assay.Description).Country = "Norway";
                _library.AddToLibrary(assay);
            }

            // The case already has Crude A, so sending Crude A from the library has to pick a free
            // name.
            _case.CreateAssay("Crude A");
            _container.RegisterInstance<IEventAggregator>(_aggregator);
            _container.RegisterInstance<IValvariaDocument>(new VALVARIADocument { CurrentCase = _case });
            _container.RegisterInstance<IValvariaAssayLibraryManager>(_manager);
            _container.RegisterType<IValvariaViewModel, VALVARIAUserAssayLibraryViewModel>("VALVARIAUserAssayLibraryViewModel");
            _container.RegisterType<IValvariaViewModel, VALVARIAAssayLibrarySummaryViewModel>("VALVARIAAssayLibrarySummaryViewModel");
            _container.RegisterType<IValvariaViewModel, VALVARIAPropertyManagerViewModel>("VALVARIAPropertyManagerViewModel");
            _container.RegisterType<IValvariaViewModel, VALVARIAComponentManagerViewModel>("VALVARIAComponentManagerViewModel");
            // The view models find libraries through this static list; Dispose removes the entry.
            VALVARIALibraryConfiguration.Libraries.Add(_config);
        }

        public void Dispose()
        {
            VALVARIALibraryConfiguration.Libraries.Remove(_config);
        }

        /// <summary>
        /// Binds a user library view model to the config and preselects assay names; send, copy and
        /// remove act on that selection.
        /// </summary>
        private VALVARIAUserAssayLibraryViewModel NewLibraryViewModel(params string[] selected)
        {
            VALVARIAUserAssayLibraryViewModel vm = new VALVARIAUserAssayLibraryViewModel(_container, _aggregator);
            vm.SetDataObject(_config);
            vm.SelectedAssays.AddRange(selected);
            return vm;
        }

        [Fact]
        public void SendLibraryAssaysToCase_CopiesUnderFreeNamesAndReportsThem()
        {
            List<Guid> reported = null;
            _aggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(a => reported = a.AssaysID);

            List<IValvariaAssay> added = NewLibraryViewModel("Crude A", "Crude B").SendLibraryAssaysToCase();

            // Crude A is taken, so its copy becomes Crude A (1); Crude B is free and keeps its
            // name. The existing assay comes first, then the added ones.
            Assert.Equal(new[] { "Crude A", "Crude A (1)", "Crude B" }, _case.Assays.Select(a => a.Name));
            Assert.Equal("Norway", _case.FindAssay("Crude A (1)").Description.Country);
            // The published event lists the ids of the returned copies in the same order.
            Assert.Equal(added.Select(a => a.uuid), reported);
        }

        [Fact]
        public void CopyAssaysToLibrary_CopiesUnderFreeNamesAndReloadsTheLibraries()
        {
            // A second library in the same folder with its own Crude A, added to the static list
            // so CopyAssaysToLibrary can find it by name.
            LibraryConfig targetConfig = new LibraryConfig { Name = "Lib" + Guid.NewGuid().ToString("N"), Folder = _folder, IsLoaded = true };
            _manager.CreateUserLibrary(_folder, targetConfig.Name);
            _manager.LoadUserLibrary(_folder, targetConfig.Name);
            IValvariaAssayLibrary target = _manager.UserLibraries[targetConfig.FilePath];
            target.AddToLibrary(new VALVARIAAssay("Crude A"));
            VALVARIALibraryConfiguration.Libraries.Add(targetConfig);
            try
            {
                string reloaded = null;
                _aggregator.GetEvent<VALVARIACustomLibraryReloadEvent>().Subscribe(a => reloaded = a.LibraryName);

                // Returns 2 copied: Crude A lands as Crude A (1) because the target already has
                // one, and Crude C keeps its name.
                Assert.Equal(2, NewLibraryViewModel("Crude A", "Crude C").CopyAssaysToLibrary(targetConfig.Name));

                Assert.Equal(new[] { "Crude A", "Crude A (1)", "Crude C" }, target.AssayNames);
                Assert.Equal("Norway", target["Crude A (1)"].Description.Country);
                Assert.Equal(targetConfig.Name, reloaded);
            }
            finally
            {
                // Removed in finally so that a failing assertion cannot leave the entry in the
                // shared list.
                VALVARIALibraryConfiguration.Libraries.Remove(targetConfig);
            }
        }

        [Fact]
        public void RemoveSelectedAssays_DeletesOnlyTheSelectedFromAChangeableLibrary()
        {
            VALVARIAUserAssayLibraryViewModel vm = NewLibraryViewModel("Crude B");

            // Returns the number removed (1), keeps the unselected assays and clears the
            // selection.
            Assert.Equal(1, vm.RemoveSelectedAssays());
            Assert.Equal(new[] { "Crude A", "Crude C" }, _library.AssayNames);
            Assert.Empty(vm.SelectedAssays);
        }

        [Fact]
        public void RemoveSelectedAssays_LeavesAReadOnlyLibraryAlone()
        {
            // Only the config flag changes; the test expects a count of 0 and all three assays
            // kept.
            _config.IsReadOnly = true;

            Assert.Equal(0, NewLibraryViewModel("Crude B").RemoveSelectedAssays());
            Assert.Equal(3, _library.AssayCount);
        }

        [Fact]
        public void SavedColumnOptions_AreLoadedBySiblingLibraries()
        {
            // Density gets two units so that the saved column can record the non-default one,
            // g/cm3.
            VALVARIAProperty density = new VALVARIAProperty("Density") { UnitDimension = new VALVARIAUnitDimension("Density", new VALVARIAUnitValue("kg/m3"), new VALVARIAUnitValue("g/cm3", 1000.0)) };
            _container.RegisterInstance<IValvariaPropertyList>(new VALVARIAPropertyList(density));
            VALVARIAAssayLibrarySummaryViewModel summary = new VALVARIAAssayLibrarySummaryViewModel(_container, _aggregator);
            VALVARIABuiltInAssayLibraryViewModel first = (VALVARIABuiltInAssayLibraryViewModel)summary.Children.Single(c => c.GetDataObject() == _config);
            // The default columns come first; the added Density column follows them, which the
            // sibling shows at index 3, with the assay name column at index 0.
            first.CreateDefaultColumns();
            VALVARIALimitedCutPropertyVM column = first.CreateNewCutPropertyVM();
            Assert.True(column.ParseJsonString("{\"Property\":\"Density\",\"Unit\":\"g/cm3\"}"));
            first.AddedCutProperty.Add(column);
            first.SaveCutPropertyOptions();

            VALVARIAUserAssayLibraryViewModel sibling = NewLibraryViewModel();
            // Parent is set to the summary that the first view model sits under, so loading reads
            // the options saved through it.
            sibling.Parent = summary;
            sibling.LoadCutPropertyOptions();

            Assert.Equal(first.AddedCutProperty.Select(first.GetColumnHeaderDisplayName), sibling.AddedCutProperty.Select(sibling.GetColumnHeaderDisplayName));
            Assert.Equal("g/cm3", sibling.GetCutPropVM(3).CutProperty.Property.UnitValue.Name);
            Assert.True(sibling.GetCutPropVM(0).IsAssayName);
        }

        [Fact]
        public void LibraryNode_HoldsTheThreeLibrariesAndIsDisabledForUsers()
        {
            VALVARIAOptions options = new VALVARIAOptions { RunMode = VALVARIARunMode.User };
            _container.RegisterInstance<IValvariaOptions>(options);

            VALVARIALibraryViewModel node = new VALVARIALibraryViewModel(_container, _aggregator);

            // The node holds exactly these three children in this order, each with the node as
            // Parent.
            Assert.Equal(new[] { "VALVARIAAssayLibrarySummaryViewModel", "VALVARIAPropertyManagerViewModel", "VALVARIAComponentManagerViewModel" }, node.Children.Select(c => c.Type));
            Assert.All(node.Children, c => Assert.Same(node, c.Parent));
            Assert.Contains(node.Children[0].Children, c => c.GetDataObject() == _config);
            // IsEnable follows RunMode at each read: false in User mode, then true after switching
            // to Standalone, without rebuilding the node.
            Assert.False(node.IsEnable);
            options.RunMode = VALVARIARunMode.Standalone;
            Assert.True(node.IsEnable);
        }

        [Fact]
        public void PropertyManager_RemovesOnlyAUserFormulaProperty()
        {
            // Density is a plain property and MyIndex has IsFormula set; only the formula property
            // may be removed.
            _container.RegisterInstance<IValvariaPropertyList>(new VALVARIAPropertyList(new VALVARIAProperty("Density"), new VALVARIAProperty("MyIndex") { IsFormula = true }));
            VALVARIAPropertyManagerViewModel vm = new VALVARIAPropertyManagerViewModel(_container, _aggregator);
            vm.ReloadPropertyData();

            // RemoveProperty then rebuilds the grid, whose columns are WPF types: one step in.
            Assert.False(vm.RemovePropertyDefinition(vm.Properties[0]));
            Assert.True(vm.RemovePropertyDefinition(vm.Properties[1]));
            // Reloaded so that Properties reflects the removal.
            vm.ReloadPropertyData();

            Assert.Equal(new[] { "Density" }, vm.Properties.Select(p => p.Name));
        }

        [Fact]
        public void PropertyManager_ResetPutsTheInitialDataBackAndEachChangeIsToldWithThePropertysName()
        {
            _container.RegisterInstance<IValvariaPropertyList>(new VALVARIAPropertyList(new VALVARIAProperty("Density") { PIMSTag = "DEN" }));
            List<string> told = new List<string>();
            _aggregator.GetEvent<VALVARIAPropertyDetailChangedEvent>().Subscribe(a => told.Add(a.PropertyName));
            VALVARIAPropertyManagerViewModel vm = new VALVARIAPropertyManagerViewModel(_container, _aggregator);
            vm.ReloadPropertyData();
            // The first call lacks SaveChange and returns false, as a cancel. With SaveChange set,
            // the new PIMSTag and Precision are kept. ResetProperty then puts back the list's tag
            // DEN, clears Precision and the flag. One event is published per accepted change, so
            // Density is reported twice.
            VALVARIAPropertyData density = vm.Properties[0];

            // The detail dialog's answer, one step in (the dialog is a WPF window); Cancel first.
            Assert.False(vm.TakePropertyDetail(density));
            density.PIMSTag = "DENS";
            density.Precision = "3";
            density.SaveChange = true;
            Assert.True(vm.TakePropertyDetail(density));
            Assert.Equal("DENS", density.PIMSTag);
            density.ResetProperty = true;
            Assert.True(vm.TakePropertyDetail(density));

            Assert.Equal("DEN", density.PIMSTag);
            Assert.Null(density.Precision);
            Assert.False(density.ResetProperty);
            Assert.Equal(new[] { "Density", "Density" }, told);
        }

        [Fact]
        public void PropertyMatchSetting_WritesTheChosenOptionToTheAssay()
        {
            VALVARIAAssay assay = new VALVARIAAssay("A");
            ((VALVARIAPropertyBulkOptions)assay.PropertyBulkOptions).SetOption("Sulfur", BulkOption.Cut);
            VALVARIABasicViewModel assayNode = new VALVARIABasicViewModel();
            assayNode.SetDataObject(assay);
            VALVARIAPropertyMatchSettingViewModel vm = new VALVARIAPropertyMatchSettingViewModel { Parent = new VALVARIABasicViewModel { Parent = assayNode } };
            // UpdatePropertyOptions is non-public and reached through reflection; its arguments
            // are the property name and the option text.
            MethodInfo update = typeof(VALVARIAPropertyMatchSettingViewModel).GetMethod("UpdatePropertyOptions", BindingFlags.NonPublic | BindingFlags.Instance);

            // Bulk replaces Cut for Sulfur, Neither is expected to leave Bulk in place, and the
            // unknown Moon Dust is not added.
            update.Invoke(vm, new object[] { "Sulfur", "Bulk" });
            update.Invoke(vm, new object[] { "Sulfur", "Neither" });
            update.Invoke(vm, new object[] { "Moon Dust", "Both" });

            Assert.Equal(BulkOption.Bulk, assay.PropertyBulkOptions.PropertyOptions["Sulfur"]);
            Assert.False(assay.PropertyBulkOptions.PropertyOptions.ContainsKey("Moon Dust"));
        }
    }
}
