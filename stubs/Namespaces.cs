// Stand-in: namespaces that the first commit's using lines name and in which no type lives.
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
