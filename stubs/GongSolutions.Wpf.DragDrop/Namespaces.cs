// Stand-in for a namespace of GongSolutions.Wpf.DragDrop that a first-commit file imports but takes
// no type from. An internal type makes the namespace exist; nothing public is added.
namespace GongSolutions.Wpf.DragDrop.Behaviors { internal static class NamespaceMarker { } }
