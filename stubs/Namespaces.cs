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
