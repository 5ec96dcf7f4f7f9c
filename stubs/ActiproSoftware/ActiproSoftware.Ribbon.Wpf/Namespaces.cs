// Stand-in for namespaces of the Actipro ribbon that the first commit's files import but take no
// type from. An internal type in each makes the namespace exist; nothing public is added.
namespace ActiproSoftware.Ribbon { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Ribbon.Wpf { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Controls.Ribbon.Data { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Controls.Ribbon.Headless.Services { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Controls.Ribbon.CommandProviders { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Controls.Ribbon.Controls.Custom { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Controls.Ribbon.Input.Commands { internal static class NamespaceMarker { } }
