// Stand-in for the namespaces that the first commit's using lines name and in which no type lives.
// A namespace without types does not cross from one assembly to another, so each compilation
// that needs them compiles this file.
namespace Microsoft.Practices.Unity
{
}

namespace Microsoft.Practices.Composite.Logging
{
}

namespace Microsoft.Practices.Composite.Presentation.Regions
{
}

namespace BelneLia.TorroRex.TabularData
{
}

namespace BelneLia.TorroRex.UI.Infrastructure.Authentication
{
}

namespace BelneLia.TorroRex.BasicScreens.Viewmodel.Delegate
{
}

namespace BelneLia.TorroRex.Applications
{
}

namespace BelneLia.TorroRex.Object
{
}

namespace BelneLia.TorroRex.UI.Proxies
{
}

namespace BelneLia.TorroRex.UI.Services
{
}

namespace BelneLia.TorroRex.UI.Utilities
{
}

namespace BelneLia.TorroRex.GridControls.View
{
}

namespace Infragistics.Windows.DataPresenter
{
}

namespace Infragistics.Windows.DataPresenter.Events
{
}

namespace BelneLia.TorroRex.Utility.ValvariaBelneLiaFormat
{
}

namespace BelneLia.TorroRex.Datalayer
{
}

namespace BelneLia.TorroRex.AssayCalculator
{
}

namespace BelneLia.TorroRex.CommonUI.Themes
{
}

namespace AAMGridControls
{
}

namespace BelneLia.TorroRex.Properties
{
}

namespace BelneLia.Visualisation.CommonShell.Infrastructure.Wpf.MVVM
{
}

namespace BelneLia.Visualisation.CommonShell.Resources
{
}

namespace BelneLia.Visualisation.CommonShell.ViewModels
{
}

namespace BelneLia.TorroRex.Analytics
{
}

namespace BelneLia.TorroRex.ServiceLayer
{
}

namespace BelneLia.TorroRex.UIExtend
{
}

namespace BelneLia.TorroRex.Data
{
}

namespace BelneLia.TorroRex.GridControls.RecordExtend
{
}

namespace Infragistics.Windows.Editors
{
}

namespace Infragistics.Windows.Grids
{
}

namespace Infragistics.Controls.Grids
{
}

namespace VALVARIA.UI.ViewModels
{
}

namespace VALVARIA.Utility
{
}

namespace BelneLia.TorroRex.PropertyBlending
{
}

namespace BelneLia.TorroRex.BlendModel
{
}

namespace BelneLia.TorroRex.BlendModel.BaseUnits
{
}

namespace BelneLia.TorroRex.Behavior
{
}

namespace BelneLia.TorroRex.Services
{
}

namespace BelneLia.TorroRex.Interface
{
}

namespace BelneLia.TorroRex.Controller
{
}

namespace BelneLia.TorroRex.UI.Infrastructure.Contracts
{
}

namespace BelneLia.TorroRex.CommonModule
{
}

namespace AAM.GridControls
{
}

namespace BelneLia.TorroRex.Microsim
{
}

namespace BelneLia.TorroRex.Microsim.Services
{
}

namespace BelneLia.TorroRex.DesignPatterns
{
}

namespace BelneLia.TorroRex.UI.Infrastructure.LocalCommunication
{
}

namespace BelneLia.TorroRex.DistillationCalulator
{
}

namespace BelneLia.TorroRex.UI.Ribbon
{
}

namespace BelneLia.TorroRex.UI.Infrastructure.Commands
{
}

namespace BelneLia.TorroRex.UI.Infrastructure.Extended
{
}

namespace BelneLia.TorroRex.GridControls.Interface
{
}

namespace BelneLia.TorroRex.Infrastructure.Commands
{
}

namespace BelneLia.Visualisation.CommonShell.Infrastructure.Wpf
{
}

namespace AAMGridControl.Common
{
}

namespace AAMGridControl.Views
{
}

namespace BelneLia.Modeling.Unit
{
}

namespace Infragistics.Windows.Toolbars
{
}

namespace BelneLia.Visualisation.CommonShell.Contracts
{
}

namespace Infragistics.Windows.Ribbon.Events
{
}

namespace BelneLia.TorroRex.GridControls.Views
{
}

namespace BelneLia.TorroRex.UI.Infrastructure.Utility
{
}

namespace BelneLia.TorroRex.GridControls.Events
{
}

namespace BelneLia.TorroRex.GridControls.Columns
{
}

namespace BelneLia.TorroRex.Helper
{
}

namespace BelneLia.TorroRex.BasicScreens.ViewModel
{
}

namespace BelneLia.TorroRex.Utility.AppDialogForm
{
}

namespace BelneLia.TorroRex.UI.Infrastructure.Core
{
}

namespace BelneLia.TorroRex.Utility.Enumerations
{
}

namespace BelneLia.Infrastructure
{
}

namespace BelneLia.TorroRex.Infrastructure.Input
{
}

namespace BelneLia.TorroRex.Utility.AssayIO
{
}

namespace BelneLia.TorroRex.Utility.Constants
{
}

namespace BelneLia.TorroRex.Utility.ExtensionMethods
{
}

namespace BelneLia.TorroRex.UI.Infrastructure.Layout.StatusBar
{
}

namespace BelneLia.TorroRex.Assay
{
}

namespace BelneLia.TorroRex.Unit
{
}

namespace Infragistics.Controls.Editors
{
}

namespace Infragistics.Windows.DockManager
{
}

namespace AAM.GridControls.Serialization
{
}

namespace BelneLia.TorroRex.UI.ModelControl
{
}

namespace BelneLia.TorroRex.UI.ScreensViewModels
{
}

namespace BelneLia.TorroRex.Utility.DataFileConvert
{
}

namespace BelneLia.TorroRex.VisualData
{
}

namespace BelneLia.TorroRex.VisualData.DeltaBase
{
}

namespace BelneLia.TorroRex.VisualData.EOS
{
}
