// The example host: builds the Unity container with the host stand-ins' services, starts the
// module through Module.Initialize, and does the shell's part that the module relies on: the
// host's tree (the case and library nodes, each opening its NodeConfig screen), the host's menu
// entries that start the module's screens, the module's messages and questions in message boxes,
// the screens the module asks for (ShowScreenEvent) and the nodes it navigates to
// (VALVARIANavigatorToEvent).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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
        private static IScreenFactoryCatalog _catalog;
        private static TreeView _tree;

        [STAThread]
        public static void Main()
        {
            IUnityContainer container = new UnityContainer();
            RegisterHostServices(container);
            VALVARIAMessageService.AskUser = AskUser;

            Module module = container.Resolve<Module>();
            module.Initialize();

            // The case node builds the assays node of the document's case.
            IValvariaDocument document = container.Resolve<IValvariaDocument>();
            IValvariaViewModel caseViewModel = container.Resolve<IValvariaViewModel>("VALVARIACaseViewModel");
            caseViewModel.SetDataObject(document.GetCurrentCase());
            ((VALVARIADocument)document).CurrentCaseModel = caseViewModel;
            IValvariaViewModel assaysViewModel = caseViewModel.Children.First(child => child.Type == "VALVARIAAssaysViewModel");
            IValvariaViewModel libraryViewModel = container.Resolve<IValvariaViewModel>("VALVARIALibraryViewModel");

            _catalog = container.Resolve<IScreenFactoryCatalog>();
            IScreen screen = _catalog.CreateScreen(VALVARIAAssaysScreen.FactoryKey, new VALVARIAScreenSubject { ViewModel = assaysViewModel }, new ScreenState());

            // The shell's part, for the program's lifetime (strong subscriptions): a screen the
            // module asks for is built from the catalog and shown; a node it navigates to is
            // selected in the tree and opened.
            IEventAggregator events = container.Resolve<IEventAggregator>();
            events.GetEvent<ShowScreenEvent>().Subscribe(args => ShowScreen(args.ScreenFactoryKey, args.ScreenSubject), true);
            events.GetEvent<VALVARIANavigatorToEvent>().Subscribe(args => SelectNode(args.Path.LastOrDefault()), true);

            // The host's tree: the case node and the library node with their children.
            HierarchicalDataTemplate nodeTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding("Children") };
            FrameworkElementFactory nodeText = new FrameworkElementFactory(typeof(TextBlock));
            nodeText.SetBinding(TextBlock.TextProperty, new Binding { Converter = new NodeTextConverter() });
            nodeTemplate.VisualTree = nodeText;
            _tree = new TreeView { Width = 250, ItemTemplate = nodeTemplate, ItemsSource = new[] { caseViewModel, libraryViewModel } };
            _tree.SelectedItemChanged += (sender, e) => OpenNode(e.NewValue as IValvariaViewModel);

            // The host's menu entries that start the module's screens.
            Menu menu = new Menu();
            AddMenuItem(menu, "Import Assays", () => ShowScreen(VALVARIAScreenFactoryKeys.ImportAssayScreenFactory, new VALVARIAScreenSubject { ViewModel = assaysViewModel }));
            AddMenuItem(menu, "Molecular Characterization", () => container.Resolve<IValvariaMolecularCharacterizationEntrance>().ShowMolecularCharacterizationScreen());
            AddMenuItem(menu, "New Blend", () => container.Resolve<IAFAMBlendManager>().GenerateBlendManager(
                container.Resolve<IValvariaAssaySummary>().GetAllSelectedAssays(assaysViewModel).Select(assay => assay.uuid).ToList()));
            AddMenuItem(menu, "Assay Report", () => container.Resolve<IValvariaViewModel>("VALVARIAGenerateAssayReportViewModel").RunCommand("ShowWizard", null));

            DockPanel page = new DockPanel();
            DockPanel.SetDock(menu, Dock.Top);
            DockPanel.SetDock(_tree, Dock.Left);
            page.Children.Add(menu);
            page.Children.Add(_tree);
            page.Children.Add((UIElement)screen);
            Window window = new Window { Title = "VALVARIA.BasicScreens", Width = 1250, Height = 700, Content = page };
            new Application().Run(window);
        }

        /// <summary>
        /// Shows the module's message in a message box with its buttons and image, and gives the
        /// user's answer.
        /// </summary>
        private static int AskUser(string message, VALVARIAMessageBoxWindowButton button, VALVARIAMessageBoxWindowImage image)
        {
            MessageBoxButton buttons = button == VALVARIAMessageBoxWindowButton.YesNo ? MessageBoxButton.YesNo
                : button == VALVARIAMessageBoxWindowButton.OKButton ? MessageBoxButton.OKCancel : MessageBoxButton.OK;
            MessageBoxImage icon = image == VALVARIAMessageBoxWindowImage.Error ? MessageBoxImage.Error
                : image == VALVARIAMessageBoxWindowImage.QuestionMark ? MessageBoxImage.Question : MessageBoxImage.Information;
            return (int)MessageBox.Show(message, "VALVARIA.BasicScreens", buttons, icon);
        }

        /// <summary>
        /// Builds the screen from the catalog and shows it in a window of its own.
        /// </summary>
        private static void ShowScreen(string screenFactoryKey, ScreenSubject subject)
        {
            new Window { Title = screenFactoryKey, Width = 1000, Height = 700, Content = _catalog.CreateScreen(screenFactoryKey, subject, new ScreenState()) }.Show();
        }

        /// <summary>
        /// Opens the node's screen as its NodeConfig names it; a node without one opens nothing.
        /// </summary>
        private static void OpenNode(IValvariaViewModel node)
        {
            VALVARIABasicViewModel basicNode = node as VALVARIABasicViewModel;
            VALVARIANodeConfig config = basicNode == null ? null : basicNode.NodeConfig;
            if (config != null && !string.IsNullOrEmpty(config.MainFactoryKey))
            {
                ShowScreen(config.MainFactoryKey, config.MainSubject);
            }
        }

        /// <summary>
        /// Selects the node of that DataId in the tree, expanding the nodes above it, and opens it.
        /// </summary>
        private static void SelectNode(string dataId)
        {
            List<IValvariaViewModel> path = new List<IValvariaViewModel>();
            if (!_tree.Items.Cast<IValvariaViewModel>().Any(root => FindPath(root, dataId, path)))
            {
                return;
            }
            ItemsControl parent = _tree;
            TreeViewItem item = null;
            foreach (IValvariaViewModel node in path)
            {
                item = parent.ItemContainerGenerator.ContainerFromItem(node) as TreeViewItem;
                if (item == null)
                {
                    break;
                }
                item.IsExpanded = true;
                item.UpdateLayout();
                parent = item;
            }
            if (item != null && !item.IsSelected)
            {
                item.IsSelected = true;
            }
            else
            {
                OpenNode(path.Last());
            }
        }

        /// <summary>
        /// Whether the node of that DataId lies under the node; if so, the path to it is added.
        /// </summary>
        private static bool FindPath(IValvariaViewModel node, string dataId, List<IValvariaViewModel> path)
        {
            path.Add(node);
            if (node.DataId.ToString() == dataId || node.Children.Any(child => FindPath(child, dataId, path)))
            {
                return true;
            }
            path.RemoveAt(path.Count - 1);
            return false;
        }

        private static void AddMenuItem(Menu menu, string header, Action start)
        {
            MenuItem item = new MenuItem { Header = header };
            item.Click += (sender, e) => start();
            menu.Items.Add(item);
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
    /// A tree node's text: its NodeConfig's text, else its name.
    /// </summary>
    public class NodeTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IValvariaViewModel node = value as IValvariaViewModel;
            VALVARIABasicViewModel basicNode = node as VALVARIABasicViewModel;
            VALVARIANodeConfig config = basicNode == null ? null : basicNode.NodeConfig;
            return config != null && !string.IsNullOrEmpty(config.NodeDisplayText) ? config.NodeDisplayText : (node == null ? string.Empty : node.Name);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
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
