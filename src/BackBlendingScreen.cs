/*
 * A dockable screen for a back-blending view model. InitializeScreen takes the view model from the
 * screen subject and titles the header from its parent's name. When that view model is a
 * BackBlendingViewModel, it marks the children opened, hosts a BackBlendingControl and refreshes
 * the status bar. Initialization subscribes to assay change and property customization events, and
 * OnClosed unsubscribes and marks the children closed. Exceptions inside the try blocks of
 * initialization and loading are shown in a message box with message and stack trace instead of
 * being rethrown.
 */
namespace BelneLia.TorroRex.BasicScreens
{
	using Microsoft.Practices.Unity;
	using Microsoft.Practices.Composite.Events;
	using System.Windows.Controls;
	using System.Windows.Input;
	using Microsoft.Practices.Composite.Presentation.Commands;
	using Infrastructure;
	using System;
	using UI.Infrastructure;
	using Localization;
	using System.Text;
	using System.Windows;
	public class BackBlendingScreen : VALVARIABasicScreen
	{
		public static string FactoryKey
		{
		    get { return "BackBlendingScreenFactory"; }
		}

		public override void InitializeScreen(IUnityContainer container, BelneLia.Visualisation.CommonShell.ScreenSubject screenSubjectOpaque, BelneLia.Visualisation.CommonShell.ScreenState screenState)
		{
			base.InitializeScreen(container, screenSubjectOpaque, screenState);
			InitializeCommands();

			var subject = screenSubjectOpaque as VALVARIAScreenSubject;
			
			// A missing view model throws before the try block, so this exception reaches the
			// caller instead of the message box.
			if(subject.ViewModel == null) throw new Exception();
			try
			{
				this.Header = subject.ViewModel.Parent.Name + " - BackBlending";
				
				SetContextRibbon();
				var vm = subject.ViewModel as BackBlendingViewModel;
			    // Set even when the view model is not a BackBlendingViewModel. In that case no
			    // control is built and Content stays unset.
			    ViewModel = subject.ViewModel;
				if(vm != null)
				{
				    if (vm.Children != null && vm.Children.Count > 0)
				    {
				        foreach (var item in vm.Children)
				        {
				            (item as VALVARIABasicViewModel).ScreenOpened = true;
				        }
				    }
					var control = new BackBlendingControl();
					// The control gets its Unity dependencies before its ViewModel is set; the
					// grid binding is applied only after it becomes Content.
					UnityContainer.BuildUp(control);
					control.ViewModel = vm;
					this.ViewModel = vm;
					this.Content = control;
					vm.UpdateAssayStatusBar();
					control.HeavyStreamGrid.SetGridBinding("ViewModel.Table");

				}
		
				VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
				this.Focusable = false;
				
				
				AllowDocking = true;
				AllowFloating = true;
				
				// handle event
				EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnHandleAssayChangedEvent);
				EventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Subscribe(OnHandlePropertyCustomerizationEvent);
				
			}
			catch (Exception ex)
			{
                StringBuilder info = new StringBuilder();
                info.Append(ex.Message);
                info.Append(Environment.NewLine);
                info.Append(ex.StackTrace);
                if (ex.InnerException != null)
                {
                    info.Append(Environment.NewLine);
                    info.Append(ex.InnerException.Message);
                    info.Append(ex.InnerException.StackTrace);
                }
				MessageBox.Show(info.ToString(), VALVARIAShellResource.Shell_ProductName);
			}
			
		}


		void OnHandleAssayChangedEvent(VALVARIAAssayChangeEventArgs args)
		{
			// Ignores events whose id list lacks this view model's assay; only a rename updates
			// the header, using the same format as InitializeScreen.
			if (ViewModel == null || !args.AssaysID.Contains((ViewModel as BackBlendingViewModel).Assay.uuid)) return;

			if (args.ChangedType == VALVARIAAssayChangedType.Rename)
			{
				this.Header = ViewModel.Parent.Name + " - BackBlending";
			}
		}

        public override void VALVARIAScreen_Loaded(object sender, RoutedEventArgs e)
		{
			base.VALVARIAScreen_Loaded(sender, e);
			try
			{
				if (this.ViewModel != null)
				{
					// Data is rebuilt on load only when the view model is dirty, while the
					// characterize button refresh is published on every load.
					if(this.ViewModel.IsDirty)
					{
						this.ViewModel.BuildData();
					}
					EventAggregator.GetEvent<VALVARIARefreshCharacterizeButtonEvent>().Publish(
						new VALVARIARefreshCharacterizeButtonEventArgs()
						{
							AttachObject = this.ViewModel
						});
				}
				
			}
			catch (Exception ex)
			{
                StringBuilder info = new StringBuilder();
                info.Append(ex.Message);
                info.Append(Environment.NewLine);
                info.Append(ex.StackTrace);
                if (ex.InnerException != null)
                {
                    info.Append(Environment.NewLine);
                    info.Append(ex.InnerException.Message);
                    info.Append(ex.InnerException.StackTrace);
                }
                MessageBox.Show(info.ToString(), VALVARIAShellResource.Shell_ProductName);
			}
		}

		public IValvariaViewModel ViewModel { get; set; }
  
		void InitializeCommands()
		{
			// The can-execute handler always returns true and the execute handler does nothing.
			this.FlipGridCommand = new DelegateCommand<object>(this.ExecuteFlipGridCommand, this.CanExecuteFlipGridCommand);
		}

		public ICommand FlipGridCommand { get; private set; }

		private bool CanExecuteFlipGridCommand(object args)
		{
			return true;
		}

		private void ExecuteFlipGridCommand(object args)
		{
		}

		/// <summary>
		/// Forwards zoom changes to the heavy stream grid only when Content is a
		/// BackBlendingControl with a grid.
		/// </summary>
		protected override void OnZoomChanged(double oldValue, double newValue)
		{
			base.OnZoomChanged(oldValue, newValue);
			var control = this.Content as BackBlendingControl;
            if (control != null)
            {
                if (control.HeavyStreamGrid != null)
                    control.HeavyStreamGrid.OnZoomChanged(oldValue, newValue);
            }
		}

		protected override void OnClosed(EventArgs args)
		{
			// Unsubscribing comes before the null check, so it runs even for a screen that never
			// got a view model.
			EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnHandleAssayChangedEvent);
			EventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Unsubscribe(OnHandlePropertyCustomerizationEvent);
		    if (this.ViewModel == null) return;
            if ((this.ViewModel as BackBlendingViewModel).Children != null && (this.ViewModel as BackBlendingViewModel).Children.Count > 0)
            {
                foreach (var item in (this.ViewModel as BackBlendingViewModel).Children)
                {
                    (item as VALVARIABasicViewModel).ScreenOpened = false;
                }
            }
        
		}

		/// <summary>
		/// Reacts only to First and Delete changes. The refresh is queued with BeginInvoke on the
		/// dispatcher instead of running inside the event callback.
		/// </summary>
		private void OnHandlePropertyCustomerizationEvent(VALVARIAPropertyCustomizationEventArgs args)
		{
			if (
					args.ChangeType == VALVARIAPropertyCustomerizationType.First ||
					args.ChangeType == VALVARIAPropertyCustomerizationType.Delete)
			{
				this.Dispatcher.BeginInvoke(
				   new Action(() =>
						{
							var control = this.Content as BackBlendingControl;
							control.UpdatePropertySource();
                        }
						));
			}
		}
	}
}
