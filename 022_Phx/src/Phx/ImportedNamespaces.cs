// The namespaces of other versions of the program that the main application's App still imports
// (using lines). No file declares a type in them, and the empty declarations of the core do not
// reach this assembly. They are declared here empty, so the using lines name namespaces that exist
// and import nothing.

namespace Phx.Components.Infrastructure.Extensions { }
namespace Phx.Components.UI.BasicControls.UserControls.Actipro { }
namespace Phx.Components.UI.Dialogs.Common.StartPage { }
namespace Phx.Components.UI.UserControls.ErrorMessageControl { }
namespace Phx.Components.UI.UserControls.Tree { }
namespace Phx.VmControls.Common { }
namespace Phx.Components.Infrastructure.ScImportManager { }
