// Stand-in for namespaces of DevExpress that the first commit's files import but take no type from
// (printing, preview, data access to Excel and SQL, the designer wizards, MVVM). An internal type in
// each makes the namespace exist; nothing public is added.
namespace DevExpress.Xpf.Printing { internal static class NamespaceMarker { } }
namespace DevExpress.Xpf.Printing.Native { internal static class NamespaceMarker { } }
namespace DevExpress.XtraPrinting { internal static class NamespaceMarker { } }
namespace DevExpress.XtraPrinting.Preview { internal static class NamespaceMarker { } }
namespace DevExpress.DataAccess.Excel { internal static class NamespaceMarker { } }
namespace DevExpress.DataAccess.Sql { internal static class NamespaceMarker { } }
namespace DevExpress.Xpf.Reports.UserDesigner.Wizards { internal static class NamespaceMarker { } }
namespace DevExpress.Mvvm { internal static class NamespaceMarker { } }
