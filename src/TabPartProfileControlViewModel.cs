/*
 * Holds the profile name shown for the assay and does the work behind a profile pick: a non-empty
 * value written to ProfileDataSource opens either a search dialog over built-in profiles or an
 * open-file dialog for a .prof file. The chosen profile goes to the resolved
 * IValvariaCalculateAssay for Assay; only if it accepts does ProfileName change and an
 * input-changed event go out, otherwise a message box is shown. SaveProfileCommand writes the
 * assay's current profile to a file picked in a save dialog. BuildData seeds ProfileName from the
 * assay once and refreshes the command's enabled state.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelneLia.TorroRex.BasicScreens
{
    public class TabPartProfileControlViewModel : TabPartViewModelBasis
    {
        /// <summary>
        /// Null until the first BuildData or profile pick; BuildData treats null as not yet loaded
        /// from the assay.
        /// </summary>
        public string _ProfileName = null;
        private string _ProfileDataSource = string.Empty;

        public TabPartProfileControlViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            // Enabled state comes from CanExecuteSaveProfileCommand, which BuildData asks WPF to
            // re-evaluate.
            SaveProfileCommand = new DelegateCommand<object>(this.ExecuteSaveProfileCommand, this.CanExecuteSaveProfileCommand);
        }

        public override void BuildData()
        {
            // Read from the assay only while ProfileName is still null; after that a name set by a
            // pick survives rebuilds and is only re-announced. If the assay's name is itself null,
            // the next BuildData reads it again.
            if (ProfileName == null)
                ProfileName = Assay.Description.ProfileName;
            else
                OnPropertyChanged("ProfileName");
            var command = this.SaveProfileCommand as DelegateCommand<object>;
            if (command != null)
            {
                // RaiseCanExecuteChanged notifies controls bound to this command, and
                // InvalidateRequerySuggested asks the CommandManager to requery all commands, so
                // the save button follows changes in Assay.
                command.RaiseCanExecuteChanged();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public string ProfileName
        {
            get { return _ProfileName; }
            set
            {
                _ProfileName = value;
                OnPropertyChanged("ProfileName");
            }
        }

        public string ProfileDataSource
        {
            get { return _ProfileDataSource; }
            set
            {
                // An empty value is stored without change notification and without a dialog; the
                // control writes empty before every real pick, so repeating the same pick still
                // arrives as a new value.
                if (value == string.Empty)
                {
                    _ProfileDataSource = string.Empty;
                    return;
                }
                _ProfileDataSource = value;
                OnPropertyChanged("ProfileDataSource");

                // A value counts as built-in when its library UI text is recognised by the
                // configuration; every other non-empty value opens the file dialog.
                if (VALVARIALibraryConfiguration.IsLibraryUIText(VALVARIALibraryConfiguration.GetUITextByLibraryName(value)))
                    SelectBuiltinProfile();
                else
                    SelectProfileFromUserFile();
            }
        }

        /// <summary>
        /// Sets up the search dialog with the filter view model's display units, a reset filter,
        /// the assay's region and country with an API value of 0, and single-row selection, then
        /// shows it modally. The selection reaches the engine only if bUseProfile is set
        /// afterwards, and is passed with true where the file path passes false.
        /// </summary>
        private void SelectBuiltinProfile()
        {
            ProfileSearchViewModel psvm = UnityContainer.Resolve<IValvariaViewModel>("ProfileSearchViewModel") as ProfileSearchViewModel;
            SearchProfileControl searchProfileControl = new SearchProfileControl();
            searchProfileControl.FilterViewModel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAPropertyFilterViewModel");
            psvm.DisplayUnits = (searchProfileControl.FilterViewModel as VALVARIAPropertyFilterViewModel).GetFilterUnits();
            searchProfileControl.ViewModel = psvm;
            searchProfileControl.ResetFilter(psvm);
            double dAPI = 0;
            searchProfileControl.SetFilter(Assay.Description.Region, Assay.Description.Country, dAPI);
            searchProfileControl.SetSelectionMode(System.Windows.Controls.DataGridSelectionMode.Single);
            searchProfileControl.ShowDialog();
            if (psvm.bUseProfile)
            {
                IValvariaCalculateAssay valvariaCalculateAssayObj = UnityContainer.Resolve<IValvariaCalculateAssay>();
                // ProfileName and the input-changed event change only when the engine accepts the
                // profile; a rejected one leaves the previous name in place.
                if (valvariaCalculateAssayObj.SetSelectedMolecularProfile(Assay, searchProfileControl.SelectedProfile, true))
                {
                    ProfileName = searchProfileControl.SelectedProfile;
                    RaiseInputChangedEvent(null);
                }
                else
                {
                    MessageBox.Show("This profile file can't be accept by engine!", "Profile Workbench", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }
        private void SelectProfileFromUserFile()
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                Filter = "Profile Files(*.prof)|*.prof",
                AddExtension = true,
                DefaultExt = "prof",
            };
            
            // ShowDialog returns a nullable bool whose Value is false on cancel, in which case
            // nothing happens.
            if (dlg.ShowDialog().Value)
            {
                IValvariaCalculateAssay valvariaCalculateAssayObj = UnityContainer.Resolve<IValvariaCalculateAssay>();
                if (valvariaCalculateAssayObj.SetSelectedMolecularProfile(Assay, dlg.FileName, false))
                {
                    // Keeps the text after the last backslash, so a full path ending in crude.prof
                    // gives "crude.prof"; with no backslash LastIndexOf is -1, the start index is
                    // 0 and the whole name is kept.
                    ProfileName = dlg.FileName.Substring(dlg.FileName.LastIndexOf("\\") + 1);
                    RaiseInputChangedEvent(null);
                }
                else
                {
                    MessageBox.Show("This profile file can't be accept by engine!", "Profile Workbench", 
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }


        public ICommand SaveProfileCommand { get; private set; }
        public ICommand LoadExcelCommand { get; private set; }

        private void ExecuteSaveProfileCommand(object args)
        {

            // AddExtension with DefaultExt appends .prof when the typed name has no extension.
            SaveFileDialog saveDlg = new SaveFileDialog
            {
                Filter = "Profile Files(*.prof)|*.prof",
                AddExtension = true,
                DefaultExt = "prof",
            };

            if (saveDlg.ShowDialog().Value)
            {
                IValvariaCalculateAssay valvariaCalculateAssayObj = UnityContainer.Resolve<IValvariaCalculateAssay>();
                valvariaCalculateAssayObj.SaveSelectedMolecularProfile(Assay, saveDlg.FileName);
            }
        }

        /// <summary>
        /// Saving needs an assay with molecular characterization switched on and MolChar data
        /// present; any missing piece disables the command.
        /// </summary>
        private bool CanExecuteSaveProfileCommand(object args)
        {
            if (Assay == null) return false;
            if (!Assay.MolecularCharacterization) return false;
            if (Assay.MolChar == null) return false;
            return true;
        }
    }
}
