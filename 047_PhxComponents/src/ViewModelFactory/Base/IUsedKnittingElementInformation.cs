namespace Phx.Components.ViewModelFactory.Base;

using System.Collections.ObjectModel;

using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

/// <summary>
/// Used knitting element information container definition.
/// </summary>
public interface IUsedKnittingElementInformation
{
  /// <summary>
  /// Gets the used knitting element collection.
  /// </summary>
  /// <value>The used knitting element collection.</value>
  ReadOnlyObservableCollection<IModuleLocalViewModel> UsedKnittingElementCollection { get; }

  /// <summary>
  /// Gets the used color arrangement collection.
  /// </summary>
  /// <value>The used color arrangement collection.</value>
  ReadOnlyObservableCollection<IColorArrangementLocalViewModel> UsedColorArrangementCollection { get; }

  /// <summary>
  /// Gets the used module arrangement collection.
  /// </summary>
  /// <value>The used module arrangement collection.</value>
  ReadOnlyObservableCollection<IModuleArrangementLocalViewModel> UsedModuleArrangementCollection { get; }
}
