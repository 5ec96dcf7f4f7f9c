// The namespaces of another version of the program that the Business group's files still import
// (using lines). No file declares a type in them: the types those files use stand in the Phx.*
// namespaces. They are declared here empty, so the using lines name namespaces that exist and
// import nothing.

namespace SpacedRaglanInjectionPattern.Components.Business.Base { }
namespace SpacedRaglanInjectionPattern.Components.Render { }
