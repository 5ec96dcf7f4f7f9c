// The namespaces of other versions of the program that SinglePatternSelection's files still import
// (using lines). No file declares a type in them, and the empty declarations of the core (043's
// ImportedNamespaces.cs) do not reach this assembly. They are declared here empty, so the using
// lines name namespaces that exist and import nothing.

namespace Phx.Components.UI.BasicControls.Buttons { }
namespace Phx.Components.UI.BasicControls.Collections { }
