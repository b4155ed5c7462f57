// The example host: builds the Unity container with the host stand-ins' services, starts the
// module through Module.Initialize, and opens the assays screen of an empty case in a window.
using System;
using System.Linq;
using System.Windows;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.BasicScreens.Example
{
    /// <summary>
    /// The example's start.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            IUnityContainer container = new UnityContainer();
            RegisterHostServices(container);

            Module module = container.Resolve<Module>();
            module.Initialize();

            // The case node builds the assays node of the document's case.
            IValvariaDocument document = container.Resolve<IValvariaDocument>();
            IValvariaViewModel caseViewModel = container.Resolve<IValvariaViewModel>("VALVARIACaseViewModel");
            caseViewModel.SetDataObject(document.GetCurrentCase());
            ((VALVARIADocument)document).CurrentCaseModel = caseViewModel;
            IValvariaViewModel assaysViewModel = caseViewModel.Children.First(child => child.Type == "VALVARIAAssaysViewModel");

            IScreenFactoryCatalog catalog = container.Resolve<IScreenFactoryCatalog>();
            IScreen screen = catalog.CreateScreen(VALVARIAAssaysScreen.FactoryKey, new VALVARIAScreenSubject { ViewModel = assaysViewModel }, new ScreenState());

            // The shell's part, for the program's lifetime (a strong subscription): a screen the module
            // asks for is built from the catalog and shown.
            container.Resolve<IEventAggregator>().GetEvent<ShowScreenEvent>().Subscribe(args =>
                new Window { Title = args.ScreenFactoryKey, Width = 1000, Height = 700, Content = catalog.CreateScreen(args.ScreenFactoryKey, args.ScreenSubject, new ScreenState()) }.Show(), true);

            Window window = new Window { Title = "VALVARIA.BasicScreens", Width = 1000, Height = 700, Content = screen };
            new Application().Run(window);
        }

        /// <summary>
        /// The host's services that the module resolves: the event aggregator, the screen catalog
        /// and view registry, options with a run mode, the document with one empty case, the unit,
        /// property and component lists, the case and library managers, the calculation engine,
        /// the shell application and the wizard.
        /// </summary>
        private static void RegisterHostServices(IUnityContainer container)
        {
            container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            container.RegisterInstance<IScreenFactoryCatalog>(new ScreenFactoryCatalog(container));
            container.RegisterType<ICommonShellViewRegistry, CommonShellViewRegistry>(new ContainerControlledLifetimeManager());
            container.RegisterInstance<IValvariaOptions>(new VALVARIAOptions { RunMode = VALVARIARunMode.Standalone });

            VALVARIADocument document = new VALVARIADocument { Container = container };
            document.CreateNewCase("New Case");
            container.RegisterInstance<IValvariaDocument>(document);

            container.RegisterInstance<IValvariaUnitTable>(new VALVARIAUnitTable());
            container.RegisterInstance<IValvariaPropertyList>(new VALVARIAPropertyList());
            container.RegisterInstance<IValvariaComponentList>(new VALVARIAComponentList());
            container.RegisterType<IValvariaCaseManager, VALVARIACaseManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<IValvariaAssayLibraryManager, VALVARIAAssayLibraryManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<IValvariaCalculateAssay, VALVARIACalculateAssay>(new ContainerControlledLifetimeManager());
            container.RegisterInstance<IShellApplication>(new ExampleShell());
            container.RegisterType<IValvariaViewModel, VALVARIAWizardViewModel>("VALVARIAWizardViewModel");
            container.RegisterType<IValvariaViewModel, VALVARIAPropertyFilterViewModel>("VALVARIAPropertyFilterViewModel");
            VALVARIAGlobalObjectAccessor.Instance.UnityContainer = container;
        }
    }

    /// <summary>
    /// The shell application the module asks for its active window.
    /// </summary>
    public class ExampleShell : IShellApplication
    {
        public object ActiveWindow
        {
            get { return Application.Current == null ? null : Application.Current.MainWindow; }
        }
    }
}
