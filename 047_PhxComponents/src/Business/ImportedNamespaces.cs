// The namespaces of another version of the program that the Business group's files still import
// (using lines). No file declares a type in them: the types those files use stand in the Phx.*
// namespaces. They are declared here empty, so the using lines name namespaces that exist and
// import nothing. Left out on purpose: names that would hide a type or namespace of the same
// name in the files around them.

namespace SpacedRaglanInjectionPattern.Components.Business.Base { }
namespace SpacedRaglanInjectionPattern.Components.Render { }
namespace Phx.Components.UI.Dialogs.Recolor { }
namespace Phx.Components.UI.Dialogs.Recolor.Models { }
namespace Phx.Components.UI.WorkArea.Patterns { }
namespace Phx.Components.UI.WorkArea.Patterns.Dialogs { }
namespace Phx.Components.UI.WorkArea.Patterns.Document { }
namespace Phx.Components.UI.WorkArea.Patterns.Enum { }
namespace Phx.Components.UI.WorkArea.Patterns.Events { }
namespace Phx.Components.UI.WorkArea.Patterns.LayerManager.AutomaticTransfer { }
namespace Phx.Components.UI.WorkArea.Patterns.LayerManager.ConsistencyChecker { }
namespace Phx.Components.UI.WorkArea.Patterns.Model { }
namespace Phx.Components.UI.WorkArea.Patterns.Parameters { }
namespace Phx.Components.UI.WorkArea.Patterns.ReX.Commands { }
namespace Phx.Components.UI.WorkArea.Patterns.ReX.Commands.Patterns { }
namespace Phx.Components.UI.WorkArea.Patterns.ReX.Events { }
namespace Phx.Components.UI.CommandService { }
namespace Phx.Components.UI.SelectionStrategyEngine { }
namespace Phx.Components.UI.GraphicalKnittingStructureRenderer { }
namespace Phx.Components.UI.AI.Util.MessageBox { }
namespace Phx.Components.UI.Docking.RailControl { }
namespace Qmt.Framework.Logging { }
namespace SkiaSharp { }
