// The namespaces of other versions of the program that the UserTemplateEditor still imports (using
// lines). No file declares a type in them, and the empty declarations of the core do not reach this
// assembly. They are declared here empty, so the using lines name namespaces that exist and import
// nothing.

namespace Phx.Components.UI.Dialogs.Common.SaveYesNo { }
namespace Phx.Components.UI.Dialogs.ExceptionReport { }
