/*
 * Opens the molecular characterization screen in a new tab for the first assay selected in the
 * current case. The view model registered under a fixed name is resolved and given that assay's
 * view model as its parent. It is then wrapped in a screen subject and published on
 * ShowScreenEvent with new-tab options. Nothing is published when no case model or no selected
 * assay is found.
 */
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;
using BelneLia.Visualisation.CommonShell.Infrastructure.Wpf;
using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.BasicScreens
{
    class VALVARIAMolecularCharacterizationEntrance : IValvariaMolecularCharacterizationEntrance
    {
        IUnityContainer _container;
        IEventAggregator _eventAggregator;

        public VALVARIAMolecularCharacterizationEntrance(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _container = container;
            _eventAggregator = eventAggregator;
        }

        public void ShowMolecularCharacterizationScreen()
        {
            // Resolved by name on each call, so whether a new or a shared instance comes back
            // depends on how the container registered it.
            var activeVM = _container.Resolve<IValvariaViewModel>("VALVARIAMolecularCharacterizationViewModel");
            // The screen reads the assay and its title from the view model's parent: the node of
            // the first assay selected in the current case's assays list. With none, no screen.
            IValvariaDocument document = _container.Resolve<IValvariaDocument>();
            IValvariaViewModel caseModel = document.GetCurrentCaseModel();
            var selected = caseModel == null ? null : _container.Resolve<IValvariaAssaySummary>().GetAllSelectedAssays(caseModel.GetChildByType("VALVARIAAssaysViewModel"));
            activeVM.Parent = selected == null || selected.Count == 0 ? null : document.GetAssayViewModelByUUID(selected[0].uuid);
            if (activeVM.Parent == null)
            {
                return;
            }

            VALVARIAScreenSubject screenSubject = new VALVARIAScreenSubject() { ViewModel = activeVM };

            var showArgs = new ShowScreenEventArgs
            {
                ScreenFactoryKey = "VALVARIAMolecularCharacterizationScreen",
                ScreenSubject = screenSubject
            };
            // CreateNewTab and NewTabMode ask for a new tab, and the pane name is first passed
            // through MakeLegalPaneName.
            ShowScreenOptions options = new ShowScreenOptions()
            {
                CreateNewTab = true,
                PaneName = VALVARIABasicViewModel.MakeLegalPaneName("Molecular Characterization"),
                ReuseExisting = ShowScreenReuseOptions.NewTabMode
            };

            showArgs.ApplyShowScreenOptions(options);

            // Publishing hands the request to whatever subscribes to ShowScreenEvent, which builds
            // the screen from the factory key and the subject.
            _eventAggregator.GetEvent<ShowScreenEvent>().Publish(showArgs);
        }
    }
    
}
