/*
 * Registers this module's view models, services, controls and plug-ins with the Unity container,
 * and its screens with the screen factory catalog, when the module system calls Initialize. The
 * container and catalog arrive through the constructor and are kept in fields because registration
 * happens later, in Initialize. Most view models are mapped to IValvariaViewModel under a string
 * name, so a view model is obtained by resolving that interface with that name. Screens are keyed
 * by each screen type's FactoryKey. Registration only records mappings, and no view model is
 * constructed here.
 */
using AAM.GridControls.Serialization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.ModelControl;
using BelneLia.TorroRex.UI.ScreensViewModels;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Utility.DataFileConvert;
using BelneLia.TorroRex.VisualData;
using BelneLia.TorroRex.VisualData.DeltaBase;
using BelneLia.TorroRex.VisualData.EOS;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Unity;
using System.Windows.Threading;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The ModuleName is the identity the module catalog uses for this module, so any configuration
    /// or dependency that refers to it must use this exact string.
    /// </summary>
    [Module(ModuleName = "VALVARIA.BasicScreens")]
    public class Module : IModule
    {
        /// <summary>
        /// Target of every RegisterType call in Initialize. A registration made on it can be
        /// resolved by any code that resolves from the same container.
        /// </summary>
        private IUnityContainer _container;
        /// <summary>
        /// Receives the screen registrations, each pairing a screen key with a screen type or a
        /// creator delegate.
        /// </summary>
        private IScreenFactoryCatalog _screenFactoryCatalog;
        private ICommonShellViewRegistry _viewRegistry;

        /// <summary>
        /// Unity supplies these arguments when it resolves the module, so each interface must
        /// already be registered in the container before this module is loaded.
        /// </summary>
        public Module(IUnityContainer container, IScreenFactoryCatalog screenFactoryCatalog, ICommonShellViewRegistry viewRegistry)
        {
            _container = container;
            _screenFactoryCatalog = screenFactoryCatalog;
            _viewRegistry = viewRegistry;
        }

        #region IModule Members

        /// <summary>
        /// Registrations made here without a lifetime manager are transient: every resolve creates
        /// a new instance. If the same interface and name are registered again, Unity keeps the
        /// later mapping.
        /// </summary>
        public void Initialize()
        {
            // Every view model in this method is registered under a name. Resolving
            // IValvariaViewModel with no name therefore finds none of them, because Unity cannot
            // build an interface that has no default mapping.
            _container.RegisterType<IValvariaViewModel, VALVARIAAssaysViewModel>("VALVARIAAssaysViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIACaseViewModel>("VALVARIACaseViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIAAssayViewModel>("VALVARIAAssayViewModel");

            // The name differs in casing from the type name. Unity matches names exactly, so
            // callers must pass "ValvariaInputModel" as written.
            _container.RegisterType<IValvariaViewModel, VALVARIAInputModel>("ValvariaInputModel");

            // ContainerControlledLifetimeManager keeps one instance per container. The first
            // resolve of this name creates it, and every later resolve returns the same object, so
            // state set on it through one screen is seen wherever else it is resolved.
            _container.RegisterType<IValvariaViewModel, VALVARIAComponentManagerViewModel>("VALVARIAComponentManagerViewModel", new ContainerControlledLifetimeManager());

            // Also shared per container. This and the component manager view model above are the
            // only registrations in this method given a lifetime manager.
            _container.RegisterType<IValvariaViewModel, VALVARIAPropertyManagerViewModel>("VALVARIAPropertyManagerViewModel", new ContainerControlledLifetimeManager());

            _container.RegisterType<IValvariaViewModel, VALVARIAPureComponentViewModel>("VALVARIAPureComponentViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIADistillationViewModel>("VALVARIADistillationViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIABlendsViewModel>("VALVARIABlendsViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIACharacterizationValidationViewModel>("VALVARIACharacterizationValidationViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIACharacterizationGCDataViewModel>("VALVARIACharacterizationGCDataViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIACharacterizationDistillationViewModel>("VALVARIACharacterizationDistillationViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIAFromLibraryInputModel>("VALVARIAFromLibraryInputModel");

            _container.RegisterType<IValvariaViewModel, VALVARIAFromLibraryPureComponentViewModel>("VALVARIAFromLibraryPureComponentViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIAFromLibraryDistillationViewModel>("VALVARIAFromLibraryDistillationViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIAAdvancedAnalyticalDataViewModel>("VALVARIAAdvancedAnalyticalDataViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIAPropertyMatchSettingViewModel>("VALVARIAPropertyMatchSettingViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIAMolecularCharacterizationViewModel>("VALVARIAMolecularCharacterizationViewModel");

            // Grid, tab-part and settings view models use the same IValvariaViewModel mapping as
            // whole-screen view models, so they are resolved by name in the same way.
            _container.RegisterType<IValvariaViewModel, MolecularSpecificationDetailGridControlViewModel>("MolecularSpecificationDetailGridControlViewModel");

            _container.RegisterType<IValvariaViewModel, MolecularSpecificationSummaryGridControlViewModel>("MolecularSpecificationSummaryGridControlViewModel");

            _container.RegisterType<IValvariaViewModel, MCMolDistSegSettingViewModel>("MCMolDistSegSettingViewModel");

            _container.RegisterType<IValvariaViewModel, ViscosityGridControlViewModel>("ViscosityGridControlViewModel");

            _container.RegisterType<IValvariaViewModel, TabPartProfileControlViewModel>("TabPartProfileControlViewModel");

            _container.RegisterType<IValvariaViewModel, ProfileSearchViewModel>("ProfileSearchViewModel");

            _container.RegisterType<IValvariaViewModel, ResidualAndSummaryGridControlViewModel>("ResidualAndSummaryGridControlViewModel");

            _container.RegisterType<IValvariaViewModel, TabPartSummaryViewModel>("TabPartSummaryViewModel");

            _container.RegisterType<IValvariaViewModel, RegressionGridViewModel>("RegressionGridViewModel");

            _container.RegisterType<IValvariaViewModel, TabPartAlgorithmViewModel>("TabPartAlgorithmViewModel");

            _container.RegisterType<IValvariaViewModel, ResultsGridViewModel>("ResultsGridViewModel");

            _container.RegisterType<IValvariaViewModel, MCMolDistSegSettingViewModel>("MCMolDistSegSettingViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIABlendAssayViewModel>("VALVARIABlendAssayViewModel");

            // The key comes from the screen type's static FactoryKey rather than from a string
            // literal, so the key used to open a screen and the key registered here cannot drift
            // apart.
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIABlendAssayScreen.FactoryKey, typeof(VALVARIABlendAssayScreen));

            // The registration name starts "Valvaria", unlike the type name. The characterization
            // control below is registered under this name plus "Control".
            _container.RegisterType<IValvariaViewModel, VALVARIACharacterizationViewModel>("ValvariaCharacterizationViewModel");


            // The key the characterization screen exposes is distinct from the container name used
            // for its view model. A screen is opened through the catalog key, while its view model
            // is resolved through the container name.
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIACharacterizationDataScreen.FactoryKey, typeof(VALVARIACharacterizationDataScreen));

            _screenFactoryCatalog.RegisterScreenFactory(VALVARIACaseScreen.FactoryKey, typeof(VALVARIACaseScreen));

            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAInputSummaryScreen.FactoryKey, typeof(VALVARIAInputSummaryScreen));

            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAImportAssayScreen.FactoryKey, typeof(VALVARIAImportAssayScreen));

            // This screen is produced by a creator delegate rather than by constructing a type, so
            // any setup it needs lives in VALVARIAScreenCreator.CreateAssayScreen.
            _screenFactoryCatalog.RegisterScreenFactory(new DelegateScreenFactory(VALVARIAAssayScreen.FactoryKey, VALVARIAScreenCreator.CreateAssayScreen));

            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAAssaysScreen.FactoryKey, typeof(VALVARIAAssaysScreen));

            _screenFactoryCatalog.RegisterScreenFactory(VALVARIABlendsScreen.FactoryKey, typeof(VALVARIABlendsScreen));

            //------assay library

            _container.RegisterType<IValvariaGetAssaysFromExcel, VALVARIAGetAssaysFromExcel>();

            // The services in this group are registered without a name, so each is the default
            // mapping for its interface. Resolving the interface with no name, including by
            // constructor injection into another type, returns a new instance of the concrete
            // type.
            _container.RegisterType<IValvariaBuildAssaysFromDataSet, VALVARIABuildAssaysFromDataSet>();

            _container.RegisterType<IValvariaDisplayBuiltCase, VALVARIADisplayBuiltCase>();

            _container.RegisterType<IValvariaGetAssayFromCRUFile, VALVARIAGetAssayFromCRUFile>();

            _container.RegisterType<IValvariaCharaterization, VALVARIACharacterization>();

            _container.RegisterType<IValvariaAssaySummary, VALVARIAAssaysSummary>();

            // The assay library view models below follow the named, transient pattern. Each one
            // that has a screen gets that screen registered further down by its FactoryKey.
            _container.RegisterType<IValvariaViewModel, VALVARIAAssayLibrarySummaryViewModel>("VALVARIAAssayLibrarySummaryViewModel");

            _container.RegisterType<IValvariaViewModel, AFAMOGJ2013AssayLibraryViewModel>("AFAMOGJ2013AssayLibraryViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIABuiltInAssayLibraryViewModel>("VALVARIABuiltInAssayLibraryViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIAUserAssayLibraryViewModel>("VALVARIAUserAssayLibraryViewModel");

            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAAssayLibrarySummaryScreen.FactoryKey, typeof(VALVARIAAssayLibrarySummaryScreen));

            _screenFactoryCatalog.RegisterScreenFactory(VALVARIABuiltInAssayLibraryScreen.FactoryKey, typeof(VALVARIABuiltInAssayLibraryScreen));

            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAUserAssayLibraryScreen.FactoryKey, typeof(VALVARIAUserAssayLibraryScreen));

            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAComponentManagerScreen.FactoryKey, typeof(VALVARIAComponentManagerScreen));

            // This is a default, unnamed mapping like the assay services above. Each resolve of
            // IAFAMBlendManager builds a new VALVARIABlendManager, so blend manager state is not
            // shared between the objects that resolve it.
            _container.RegisterType<IAFAMBlendManager, VALVARIABlendManager>();

            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAPropertyManagerScreen.FactoryKey, typeof(VALVARIAPropertyManagerScreen));

            _screenFactoryCatalog.RegisterScreenFactory(VALVARIAMolecularCharacterizationScreen.FactoryKey, typeof(VALVARIAMolecularCharacterizationScreen));

            // This is the default mapping for the molecular characterization entry interface. It
            // is registered after its screen, but Unity resolves lazily, so the order of these two
            // lines does not matter.
            _container.RegisterType<IValvariaMolecularCharacterizationEntrance, VALVARIAMolecularCharacterizationEntrance>();

            //reaction library
            _container.RegisterType<IValvariaViewModel, VALVARIALibraryViewModel>("VALVARIALibraryViewModel");
            // Registering the library view model and then its screen follows the same pairing used
            // for the other screens in this method.
            _screenFactoryCatalog.RegisterScreenFactory(VALVARIALibraryScreen.FactoryKey, typeof(VALVARIALibraryScreen));

            //Assay control
            _container.RegisterType<IValvariaCommonControl, VALVARIAAssayInputControl>("VALVARIAInputViewModelControl");

            //Characterization data control
            _container.RegisterType<IValvariaCommonControl, VALVARIACharacterizationDataControl>("ValvariaCharacterizationViewModelControl");

            //Molecular Characterization control
            _container.RegisterType<IValvariaCommonControl, VALVARIAMolecularCharacterizationControl>("VALVARIAMolecularCharacterizationViewModelControl");

            //BackBlending  control
            _container.RegisterType<IValvariaCommonControl, BackBlendingControl>("BackBlendingViewModelControl");

            //BackBlending Result control
            _container.RegisterType<IValvariaCommonControl, BackBlendingConventionalResultControl>("BackBlendingConventionalResultViewModelControl");

            //AssayFromLibrary  control
            _container.RegisterType<IValvariaCommonControl, VALVARIAFromLibraryAssayInputControl>("VALVARIAFromLibraryAssayInputControl");

            //----------- new backBlending
            _container.RegisterType<IValvariaViewModel, BackBlendingViewModel>("BackBlendingViewModel");

            // Names for IValvariaCommonControl registrations above are built as the view model's
            // registration name plus "Control". BackBlendingViewModel pairs with
            // "BackBlendingViewModelControl" in this way, so renaming either string breaks that
            // pairing.
            _screenFactoryCatalog.RegisterScreenFactory(BackBlendingScreen.FactoryKey, typeof(BackBlendingScreen));

            _container.RegisterType<IValvariaViewModel, HysysBackBlendingAssayViewModel>("HysysBackBlendingAssayViewModel");

            _screenFactoryCatalog.RegisterScreenFactory(HysysBackBlendingAssayScreen.FactoryKey, typeof(HysysBackBlendingAssayScreen));

            _container.RegisterType<IValvariaViewModel, BackBlendingConventionalResultViewModel>("BackBlendingConventionalResultViewModel");

            // The conventional result view model above matches the
            // "BackBlendingConventionalResultViewModelControl" control name in the same way.
            _screenFactoryCatalog.RegisterScreenFactory(BackBlendingConventionalResultScreen.FactoryKey, typeof(BackBlendingConventionalResultScreen));

            // The stream and option view models from here to the report section have no screen
            // factory registered in this method. They can only be reached by resolving
            // IValvariaViewModel with their exact names.
            _container.RegisterType<IValvariaViewModel, LightStreamsViewModel>("LightStreamsViewModel");

            _container.RegisterType<IValvariaViewModel, HeavyStreamsViewModel>("HeavyStreamsViewModel");

            _container.RegisterType<IValvariaViewModel, LightAndHeavyStreamViewModel>("LightAndHeavyStreamViewModel");

            _container.RegisterType<IValvariaViewModel, BackBlendingOptionViewModel>("BackBlendingOptionViewModel");

            _container.RegisterType<IValvariaViewModel, LightStreamsConventionalResultViewModel>("LightStreamsConventionalResultViewModel");

            _container.RegisterType<IValvariaViewModel, HeavyStreamsConventionalResultViewModel>("HeavyStreamsConventionalResultViewModel");

            _container.RegisterType<IValvariaViewModel, LightAndHeavyStreamResultViewModel>("LightAndHeavyStreamResultViewModel");

            _container.RegisterType<IValvariaViewModel, BackBlendingOptionConventionalResultViewModel>("BackBlendingOptionConventionalResultViewModel");

            //Generate Assay Report
            _container.RegisterType<IValvariaViewModel, VALVARIAGenerateAssayReportViewModel>("VALVARIAGenerateAssayReportViewModel");

            // Registers the concrete type itself under the same name, separate from the interface
            // mapping just above. Resolving VALVARIAGenerateAssayReportViewModel by this name
            // returns a new instance that is not shared with one resolved through
            // IValvariaViewModel, since both registrations are transient.
            _container.RegisterType<VALVARIAGenerateAssayReportViewModel>("VALVARIAGenerateAssayReportViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIADefineCutPropertyMapViewModel>("VALVARIADefineCutPropertyMapViewModel");

            _container.RegisterType<IValvariaViewModel, VALVARIAToPlusInpFileViewModel>("VALVARIAToPlusInpFileViewModel");

            // Same pattern as the report view model: the concrete type is resolvable by name,
            // separately from the IValvariaViewModel mapping.
            _container.RegisterType<VALVARIADefineCutPropertyMapViewModel>("VALVARIADefineCutPropertyMapViewModel");

            // Like the other file-output view models here, this one is registered by name only,
            // with no screen factory in this method.
            _container.RegisterType<IValvariaViewModel, VALVARIAGeneratePIMSCSVFileViewModel>("VALVARIAGeneratePIMSCSVFileViewModel");

            //register plugin
            _container.RegisterType<IValvariaPlugIn, VALVARIATestAddIn>("VALVARIATestAddIn");
            // Plug-ins are mapped to IValvariaPlugIn under distinct names. Unity's ResolveAll for
            // an interface returns one instance for each named registration, so adding a line here
            // adds a plug-in to any list built that way.
            _container.RegisterType<IValvariaPlugIn, ChevronDataConverterPlugIn>("ChevronDataConverterPlugIn");
        }
        #endregion
    }
}
