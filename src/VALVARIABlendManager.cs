/*
 * Opens the blend screen for a set of assays by publishing a show-screen request instead of
 * building the screen itself. GenerateBlendManager resolves the blend view model by its
 * registration name, wraps it with the source assay ids in a screen subject, and publishes a
 * ShowScreenEvent keyed to the blend screen factory. The options ask for a new tab in the Blend
 * pane and for an existing screen to be reused when its subject is equal.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.BasicScreens
{
  public class VALVARIABlendManager : IAFAMBlendManager
  {
    #region Constructor
    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="container">IoC container</param>
    /// <param name="eventAggregator">IEventAggregator instance</param>
    public VALVARIABlendManager(IUnityContainer container, IEventAggregator eventAggregator)
    {
      _container = container;
      _eventAggregator = eventAggregator;
    }
    #endregion
    #region Private Properties
    IUnityContainer _container { get; set; }
    IEventAggregator _eventAggregator { get; set; }
    #endregion
    #region Public Method
    public void GenerateBlendManager(List<Guid> assayIDs)
    {
      // Resolved by its registration name on each call; whether this returns a new instance
      // depends on how that name is registered.
      IValvariaViewModel blendVm = _container.Resolve<IValvariaViewModel>("VALVARIABlendsViewModel");
      VALVARIABlendManagerScreenSubject subject = new VALVARIABlendManagerScreenSubject
                                              {
                                                ViewModel = blendVm
                                              };
      // The ids are passed on as given; a null or empty list is not checked here.
      subject.SourceAssaysID = assayIDs;

      ShowScreenEventArgs eventArgs = new ShowScreenEventArgs
                                      {
                                        ScreenFactoryKey = VALVARIAScreenFactoryKeys.BlendScreenFactory,
                                        ScreenSubject = subject
                                      };
      ShowScreenOptions options = new ShowScreenOptions
                                  {
                                    CreateNewTab = true,
                                    PaneName = VALVARIABasicViewModel.MakeLegalPaneName("Blend"),
                                    ReuseExisting = ShowScreenReuseOptions.ForEqualSubjectSingleton
                                  };
      eventArgs.ApplyShowScreenOptions(options);
      // Publishing is the only effect of this method; the screen is created, or an existing one
      // reused, by whatever handles ShowScreenEvent.
      _eventAggregator.GetEvent<ShowScreenEvent>().Publish(eventArgs);
    }
    #endregion
  }
}
