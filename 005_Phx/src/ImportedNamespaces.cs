// The namespaces of other versions of the program that UploadToPatternShop's files still import
// (using lines). No file declares a type in them, and the empty declarations of the core do not
// reach this assembly. They are declared here empty, so the using lines name namespaces that exist
// and import nothing.

namespace Actipro.WPF.Controls.Ribbon { }
namespace Phx.Styles { }
