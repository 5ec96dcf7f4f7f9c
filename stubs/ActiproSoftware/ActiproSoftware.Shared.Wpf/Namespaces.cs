// Stand-in for namespaces of the Actipro WPF controls that the first commit's files import but take
// no type from (Animation, Data, Input, Primitives, and the Navigation, Grids, PropertyGrid and
// DataGrid products). An internal type in each makes the namespace exist; nothing public is added.
namespace ActiproSoftware.Windows.Media.Animation { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Data { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Input { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Controls.Primitives { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Controls.Navigation { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Controls.Navigation.Primitives { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Controls.Grids { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Controls.PropertyGrid.Editors { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Controls.DataGrid { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Controls.DataGrid.Models { internal static class NamespaceMarker { } }

// Namespaces under ActiproSoftware that single files import without taking a type from them.
namespace ActiproSoftware.Shared { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Shared.DragDrop { internal static class NamespaceMarker { } }
namespace ActiproSoftware.ProductSuite.Foundation { internal static class NamespaceMarker { } }
namespace ActiproSoftware.ProductSuite.ObjectModel { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Utilities { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Extensions.Media.Imaging { internal static class NamespaceMarker { } }
