using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;
using System.Diagnostics;

namespace Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;

/// <summary>
/// The contract of ColorArrangementLocalTemporaryViewModel, as its callers use it.
/// </summary>
public interface IColorArrangementLocalTemporaryViewModel : IColorArrangementLocalViewModel
{
}
