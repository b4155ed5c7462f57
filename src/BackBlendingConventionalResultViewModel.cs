/*
 * A result node view model for a back-blending assay's conventional characterization. The
 * constructor resolves five child view models by registration name from the Unity container, sets
 * this as their parent and adds them in order. Enabling, the status bar and navigation read the
 * assay from the parent's data object. The SID and plot data read the Assay given to
 * SetDataObject. String commands arrive through RunCommand: the two characterization commands are
 * forwarded to the parent under localized menu names, "SetAssay" is passed on to children and
 * view-model contents, and selected properties gather in a list that the plot interface hands out.
 */
namespace BelneLia.TorroRex.BasicScreens
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Input;
	using System.Xml;
	using Infragistics.Windows.Ribbon;
	using Microsoft.Practices.Composite.Presentation.Commands;
	using Microsoft.Practices.Composite.Events;
	using Microsoft.Practices.Unity;
	using Infrastructure;
	using UI.Infrastructure;
	using Utility;
	public class BackBlendingConventionalResultViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IValvariaContentManager, IValvariaPlotData
	{	
		private IEventAggregator _eventAggregator;
		private List<IValvariaUIContent> _additionalContents = new List<IValvariaUIContent>();
		private List<VALVARIADataTag> _SelectedProperties = new List<VALVARIADataTag>();
		private string _statusMessage = null;
		private System.Windows.Media.Brush _statusColor;
		private DelegateCommand<object> _commandNavigateToInput;
		/// <summary>
		/// Assigning EventAggregator goes through its setter, so registration runs here. The
		/// [Dependency] attribute lets Unity set it again later, and the reference check turns a
		/// repeat of the same instance into a no-op. Each child gets Parent before it is added to
		/// Children.
		/// </summary>
		public BackBlendingConventionalResultViewModel(IUnityContainer container, IEventAggregator eventAggregator)
		{
			this.EventAggregator = eventAggregator;
			this.UnityContainer = container;
			Type = "BackBlendingConventionalResultViewModel";
			
			{
				var vm = UnityContainer.Resolve<IValvariaViewModel>("LightStreamsConventionalResultViewModel");
				vm.Parent = this;
				Children.Add(vm);
			}
			{
				var vm = UnityContainer.Resolve<IValvariaViewModel>("LightAndHeavyStreamResultViewModel");
				vm.Parent = this;
				Children.Add(vm);
			}
			{
				var vm = UnityContainer.Resolve<IValvariaViewModel>("BackBlendingOptionConventionalResultViewModel");
				vm.Parent = this;
				Children.Add(vm);
			}
			
			{
				var vm = UnityContainer.Resolve<IValvariaViewModel>("VALVARIACharacterizationValidationViewModel");
				vm.Parent = this;
				Children.Add(vm);
			}
			{
				// The heavy stream results, shown on their own tab.
				var vm = UnityContainer.Resolve<IValvariaViewModel>("HeavyStreamsConventionalResultViewModel");
				vm.Parent = this;
				Children.Add(vm);
			}
		}

		/// <summary>
		/// This node always reports itself as not enabled for this feature, whatever the assay
		/// state.
		/// </summary>
		public override bool IsMcEnable
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Holds only what SetDataObject was given. IsEnable, UpdateAssayStatusBar and navigation
		/// read the parent's data object instead, so the two assays can differ.
		/// </summary>
		IValvariaAssay Assay { get; set; }
			
		/// <summary>
		/// Any object that isn't an IValvariaAssay leaves Assay null, so GetPlotItems returns null
		/// and SID omits ObjectId.
		/// </summary>
		public override void SetDataObject(object data)
		{
			this.Assay = data as IValvariaAssay;
		}

		public override object GetDataObject()
		{
			return Assay;
		}

		/// <summary>
		/// A new config is built on every read, with its main subject pointing back at this view
		/// model; the setter discards any value.
		/// </summary>
		public override VALVARIANodeConfig NodeConfig { get { return new VALVARIANodeConfig() 
            { 
				MainFactoryKey = "BackBlendingConventionalResultScreenFactory", 
                MainSubject = new VALVARIAScreenSubject(){ViewModel = this},
				NodeDisplayText = Localization.VALVARIABasicScreensResource.TextCharacterization
            }; }
			set { }
		}
		
		[Dependency]
		public IEventAggregator EventAggregator
		{
			get
			{
				return _eventAggregator;
			}
			// Detaches the old aggregator before attaching the new one; null is accepted on either
			// side and simply skips that step.
			set
			{
				if(!ReferenceEquals(_eventAggregator, value))
				{
					if(_eventAggregator != null)
						UnregisterEvents(_eventAggregator);
					_eventAggregator = value;
					if(_eventAggregator != null)
						RegisterEvents(_eventAggregator);
				}
			}
		}
		/// <summary>
		/// Both hooks are empty, so swapping aggregators moves no subscriptions.
		/// </summary>
		void UnregisterEvents(IEventAggregator aggregator)
		{
		}
		void RegisterEvents(IEventAggregator aggregator)
		{
		}

	    public override bool IsEnable
	    {
            get
            {		
						// Status is read from the parent's assay, not from the Assay set on this
						// view model. The view is enabled unless there is no assay yet or the
						// calculation failed or has not run yet.
						var assay = this.Parent.GetDataObject() as IValvariaAssay;
						// Parent must be set before this property is read, since it is
						// dereferenced directly.
						if (assay == null || assay.Description.Status == ValvariaAssayStatus.CalculateFailed || assay.Description.Status == ValvariaAssayStatus.CalculateNotYet)
							return false;
						else
							return true;		    }
	    }

		public event PropertyChangedEventHandler PropertyChanged;
	
		protected void OnPropertyChanged(string property)
		{
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(property));
		}
		#region IValvariaContentManager Members

		/// <summary>
		/// Exposes the live list. InsertUIItem allows duplicates, and RemoveUIItem removes only the
		/// first match and does nothing if the item is absent.
		/// </summary>
		public IEnumerable<IValvariaUIContent> AdditionalContents
		{
			get { return _additionalContents; }
		}

		public void InsertUIItem(IValvariaUIContent content)
		{
			_additionalContents.Add(content);
		}

		public void RemoveUIItem(IValvariaUIContent content)
		{
			_additionalContents.Remove(content);
		}

		#endregion


				/// <summary>
				/// Builds a ViewModel element carrying ObjectId (the assay uuid, only when the data
				/// object is an assay) and then Type, and returns it as an XML string.
				/// </summary>
				public override string SID
				{
					get
					{
            VALVARIAXmlDataHelper sidHelper = new VALVARIAXmlDataHelper();
						XmlElement idElement = sidHelper.CreateElement("ViewModel");

						if(GetDataObject() is IValvariaAssay)
						{
							Guid uuid = (GetDataObject() as IValvariaAssay).uuid;
							idElement.SetAttribute("ObjectId", uuid.ToString());
						}
						idElement.SetAttribute("Type", Type);
						return idElement.OuterXml;
					}
				}


		public List<VALVARIADataTag> SelectedProperties
        {
            get { return _SelectedProperties; }
            // Replaces the list reference itself, so GetPlotDataObject and GetPlotAttachedData
            // return whatever list is current here.
            set
            {
                _SelectedProperties = value;
            }
        }
        #region IValvariaPlotData Members
        public object GetPlotDataObject()
        {
          return _SelectedProperties;
        }

        public System.Collections.ObjectModel.ObservableCollection<GalleryItem> GetPlotItems()
        {
          var assay = this.GetDataObject() as IValvariaAssay;
          if (assay == null) return null;
          // Only an assay in Understand status yields plot items, so the status test repeated
          // below is always true at that point.
          if (assay.Description.Status != ValvariaAssayStatus.Understand) return null;

	      // True only when molecular characterization is on, MolChar exists and its RegStatusFlag
	      // equals 1; for example, MolecularCharacterization false passes false whatever MolChar
	      // holds.
	      var bSimpleConventionalResult = 
			  assay.MolecularCharacterization 
			  && assay.Description.Status == ValvariaAssayStatus.Understand 
			  && assay.MolChar != null 
			  && assay.MolChar.RegStatusFlag == 1;

		  return VALVARIAUtility.ConventionalCharacterizationForAssayNodeOrItsSubNodeGroup(false, bSimpleConventionalResult);
        }
        
        /// <summary>
        /// Returns two entries in fixed order: a list of assay ids, empty when Assay is null and
        /// holding one uuid otherwise, then the selected property list.
        /// </summary>
        public IEnumerable<object> GetPlotAttachedData()
        {
          List<object> result = new List<object>();
          List<System.Guid> assayIDList = new List<System.Guid>();
          if (Assay != null) assayIDList.Add(Assay.uuid);

          List<VALVARIADataTag> selectedList = this.GetPlotDataObject() as List<VALVARIADataTag>;
          result.Add(assayIDList);
          result.Add(selectedList);
          return result;
        }
        #endregion
	    #region assay Status bar Properties
        /// <summary>
        /// Raises StatusMessage only when the string value changes, so repeated status updates do
        /// not notify the view again.
        /// </summary>
        public string StatusMessage 
		{
			get { return _statusMessage; }
			set
			{
				if(_statusMessage != value) 
				{
					_statusMessage = value;
					OnPropertyChanged("StatusMessage");
				}
			}
		}

		public System.Windows.Media.Brush StatusColor
		{
			get { return _statusColor; }
			set
			{
				// Compares by reference, so only a different brush instance raises StatusColor.
				if(!ReferenceEquals(_statusColor, value)) 
				{
					_statusColor = value;
					OnPropertyChanged("StatusColor");
				}
			}
		}

		/// <summary>
		/// Maps the parent's assay status to a colour and message. A null assay, or a status not
		/// listed below, leaves both as they were.
		/// </summary>
		public void UpdateAssayStatusBar()
		{
			var assay = this.Parent.GetDataObject() as IValvariaAssay;

			if (assay != null)
			{
				switch (assay.Description.Status)
				{
					case ValvariaAssayStatus.Understand:
						this.StatusColor = System.Windows.Media.Brushes.Green;
						this.StatusMessage = Localization.VALVARIABasicScreensResource.ContentOKButton;
						break;
					case ValvariaAssayStatus.RegressFailed:
						this.StatusColor = System.Windows.Media.Brushes.Red;
						this.StatusMessage = "Characterization Failed";
						break;
					case ValvariaAssayStatus.CalculateFailed:
					case ValvariaAssayStatus.CalculateNotYet:
						// Checked in order: incomplete cut yield first, then a missing valid Fp,
						// and only when both pass is the assay shown yellow as not yet
						// characterized.
						if(!VALVARIAUtility.IsCutYieldCompleted(this.UnityContainer, assay))
						{
							this.StatusColor = System.Windows.Media.Brushes.Red;
							// Shows the first error tagged "Error@ ", with the tag removed; without one
							// the previous message stays.
							this.StatusMessage =
								assay.Errors.Where(x => x.StartsWith("Error@ "))
												  .Select(x => x.Replace("Error@ ", "")).FirstOrDefault() ?? this.StatusMessage;
						}
						else if (!VALVARIAUtility.IsWithValidFp(this.UnityContainer, assay))
						{
							this.StatusColor = System.Windows.Media.Brushes.Red;
							this.StatusMessage = Localization.VALVARIABasicScreensResource.StatusBarMsgValidFp;
						}
						else
						{
							this.StatusColor = System.Windows.Media.Brushes.Yellow;
							this.StatusMessage = Localization.VALVARIABasicScreensResource.StatusBarMsgUnChara;
						}
						break;
				}
			}
		}

		public ICommand CommandNavigateToInput
		{
			get
			{
				// Created lazily once with no can-execute handler, so the command always reports
				// itself executable.
				if (_commandNavigateToInput == null)
					_commandNavigateToInput = new DelegateCommand<object>(this.ExecuteCommandNavigateToInput);
				return _commandNavigateToInput;
			}
		}

		/// <summary>
		/// Needs the parent's assay and a sibling of Type "BackBlendingViewModel"; without either
		/// it returns silently. The sibling is required in both branches, though only the navigator
		/// path uses its DataId.
		/// </summary>
		protected void ExecuteCommandNavigateToInput(object arg)
		{
			var assay = this.Parent.GetDataObject() as IValvariaAssay;
			if (assay == null) return;

			var vm = this.Parent.Children.FirstOrDefault(v => v.Type.Equals("BackBlendingViewModel"));
			if(vm == null) return;
			if (assay.IsRefSYSSimEnv)
			{
				var inputViewArgs = new UI.Infrastructure.Events.VALVARIAInputViewEventArgs()
				{
					AssayId = assay.uuid,
				};
				this.EventAggregator.GetEvent<UI.Infrastructure.Events.VALVARIAInputViewEvent>().Publish(inputViewArgs);
			}
			else
			{
				var args = new UI.Infrastructure.VALVARIANavigatorToEventArgs();
				args.Path.Add(vm.DataId.ToString());
				this.EventAggregator.GetEvent<UI.Infrastructure.VALVARIANavigatorToEvent>().Publish(args);
			}
		}
        #endregion
        /// <summary>
        /// Parent must be one of the two listed types with a non-Intermediate assay. A
        /// non-back-blend assay with molecular characterization defers to the first molecular
        /// characterization sibling. Without such a sibling it falls through to the cut yield and
        /// Fp checks.
        /// </summary>
        private bool ValidateAssayViewModelForCharacterizing()
        {
            if (this.Parent.Type != "VALVARIAAssayViewModel" && this.Parent.Type != "HysysBackBlendingAssayViewModel") return false;
			var assay = this.Parent.GetDataObject() as IValvariaAssay;
			if (assay == null) return false;

            if(assay.AssayType == ValvariaAssayType.Intermediate) return false;

			if (!assay.IsBackBlend && assay.MolecularCharacterization)
			{
				foreach (var item in this.Parent.Children)
				{
					if (item.Type == "VALVARIAMolecularCharacterizationViewModel")
					{
                        return item.CanRunCommand("ExecuteRegressOrEvaluationCommand", null);
					}
				}
			}
		
			return VALVARIAUtility.IsCutYieldCompleted(this.UnityContainer, assay) &&
				VALVARIAUtility.IsWithValidFp(this.UnityContainer, assay);
        }

	    /// <summary>
	    /// Empty or unrecognized command names are allowed; only the two characterization commands
	    /// are validated.
	    /// </summary>
	    public override bool CanRunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname)) return true;
            switch (commandname)
            {
                case "CharacterMatchCut":
                case "CharacterMatchWholeCrude":
                    return ValidateAssayViewModelForCharacterizing();
            }
            return true;
        }

		public override void RunCommand(string commandname, object args)
		{
            if (string.IsNullOrEmpty(commandname)) return; 
			switch (commandname)
			{
                case "CharacterMatchCut":
					this.Parent.RunCommand(Localization.VALVARIABasicScreensResource.MenuItem_CharacterizeAllAssaysCutProperties, args);
					break;
                case "CharacterMatchWholeCrude":
                    this.Parent.RunCommand(Localization.VALVARIABasicScreensResource.MenuItem_CharacterizeAllAssaysBulkProperties, args);
					break;

                case "SetAssay":
                    // The option child is skipped by its CLR type, not by its Type string. Every
                    // other child receives the same args.
                    foreach (IValvariaViewModel vm in Children)
                    {
                        if(vm is BackBlendingOptionConventionalResultViewModel)
                            continue;
                        vm.RunCommand("SetAssay", args);
                    }
                    // Additional contents that are not view models are skipped.
                    foreach (IValvariaUIContent content in AdditionalContents)
                    {
                        IValvariaViewModel vm = content as IValvariaViewModel;
                        if (vm == null)
                            continue;
                        vm.RunCommand("SetAssay", args);
                    }
                    break;

                case "SelectProperty":
                    // A null or non-tag argument is ignored. The same tag can be added more than
                    // once.
                    VALVARIADataTag tag = args as VALVARIADataTag;
                    if (tag != null) 
                        SelectedProperties.Add(tag);                    
                    break;

                case "ClearSelectProperty":
                    SelectedProperties.Clear();
                    break;
			}
		}
		/// <summary>
		/// A null or unknown command name reaches the default branch and returns an empty string.
		/// </summary>
		public override string GetCommandString(string commandname)
		{
			switch (commandname)
			{
                case "CharacterMatchCut":
					return BelneLia.TorroRex.Localization.VALVARIAShellResource.Shell_ButtonCharacterizeAssay;
                case "CharacterMatchWholeCrude":
					return BelneLia.TorroRex.Localization.VALVARIAShellResource.Shell_ButtonCharacterizeAssayWithoutAdjusting;
				default:
					return string.Empty;
			}
		}

	}

	/// <summary>
	/// Differs from its base only by its Type string. RunCommand's "SetAssay" loop recognizes it by
	/// this class.
	/// </summary>
	public class BackBlendingOptionConventionalResultViewModel : BackBlendingOptionViewModel
	{
		public BackBlendingOptionConventionalResultViewModel(IUnityContainer container, IEventAggregator eventAggregator)
			: base(container, eventAggregator)
		{
			Type = "BackBlendingOptionConventionalResultViewModel";
		}
	}

}
