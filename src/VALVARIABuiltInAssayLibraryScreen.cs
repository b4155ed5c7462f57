/*
 * Hosts the built-in assay library as a shell screen. InitializeScreen takes the view model from
 * the screen subject, marks it open, and wraps it in a new library control that becomes the
 * screen's Content. It also subscribes to global unit-set changes, and each change is forwarded to
 * the view model as a named rebuild command. On closing, the control's main grid is told first;
 * OnClosed then clears the open flag and drops the subscription. Loading and unloading switch the
 * screen type, and export is hidden while the screen is loaded.
 */
using AAMGridControls;
using BelneLia.TorroRex.Properties;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonImages;
using BelneLia.Visualisation.CommonShell;
using BelneLia.Visualisation.CommonShell.Infrastructure.Wpf.MVVM;
using BelneLia.Visualisation.CommonShell.Resources;
using BelneLia.Visualisation.CommonShell.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelneLia.TorroRex.BasicScreens
{
	public class VALVARIABuiltInAssayLibraryScreen : VALVARIABasicScreen
	{
		public static string FactoryKey => "VALVARIA.BuiltInAssayLibraryScreenFactory";

		/// <summary>
		/// Must run before any member that reads ViewModel, since that property is assigned here.
		/// The subject is expected to be a VALVARIAScreenSubject carrying a
		/// VALVARIABuiltInAssayLibraryViewModel.
		/// </summary>
		public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
		{
			base.InitializeScreen(container, screenSubjectOpaque, screenState);
			InitializeCommands();
			var screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
			// A null or empty key leaves the group key from the base initialization in place.
			if (!string.IsNullOrEmpty(screenSubjectOpaque.NavigationGroupKey))
				base.NavigationGroupKey = screenSubjectOpaque.NavigationGroupKey;
			ViewModel = screenSubject.ViewModel as VALVARIABuiltInAssayLibraryViewModel;
			ViewModel.ScreenOpened = true;
			Header = ViewModel.NodeConfig.NodeDisplayText;
			VALVARIABuiltInAssayLibraryControl control = new VALVARIABuiltInAssayLibraryControl();
			control.ViewModel = ViewModel;
			Content = control;
			VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
			Focusable = false;
			// Paired with the Unsubscribe in OnClosed, so a closed screen stops receiving unit-set
			// changes.
			EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Subscribe(OnGlobalUnitSetChanged);
		}

		private void OnGlobalUnitSetChanged(VALVARIAGlobalUnitSetChangedEventArgs args)
		{
			// The view model handles the change by command name; no arguments are passed.
			ViewModel.RunCommand("BuildDataForGlobalUnitSetChanged", null);
		}

		protected override void OnClosing(CancelEventArgs args)
		{
			VALVARIABuiltInAssayLibraryControl screen = Content as VALVARIABuiltInAssayLibraryControl;
			screen.MainGrid.Closing();
		}

		protected override void OnClosed(EventArgs args)
		{
			ViewModel.ScreenOpened = false;
			base.OnClosed(args);
			EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(OnGlobalUnitSetChanged);
		}

		public VALVARIABuiltInAssayLibraryViewModel ViewModel { get; set; }

		// Commands
		private void InitializeCommands()
		{
			// The command is created with a can-execute check that always returns true.
			FlipGridCommand = new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(ExecuteFlipGridCommand, CanExecuteFlipGridCommand);
		}

		public ICommand FlipGridCommand { get; private set; }

		private bool CanExecuteFlipGridCommand(object args)
		{
			return true;
		}

		private void ExecuteFlipGridCommand(object args)
		{
		}

		public override void VALVARIAScreen_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			ScreenType = VALVARIAScreenType.VALVARIAContentControl;
			// Overrides the dependency property's default of true once the screen is loaded.
			ExportVisible = false;
		}

		public override void VALVARIAScreen_Unloaded(object sender, System.Windows.RoutedEventArgs e)
		{
			ScreenType = VALVARIAScreenType.None;
		}

		public static readonly DependencyProperty ExportVisibleProperty = DependencyProperty.Register("ExportVisible",typeof(bool),typeof(VALVARIABuiltInAssayLibraryScreen),new UIPropertyMetadata(true));
		public bool ExportVisible
		{
			get
			{
				return (bool)GetValue(ExportVisibleProperty);
			}
			set
			{
				SetValue(ExportVisibleProperty, value);
			}
		}
	}
}
