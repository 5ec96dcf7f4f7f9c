using Phx.Components.Business;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;

/// <summary>
/// The contract of ModuleArrangementLocalTemporaryViewModel, as its callers use it.
/// </summary>
public interface IModuleArrangementLocalTemporaryViewModel : IModuleArrangementLocalViewModel
{
}
