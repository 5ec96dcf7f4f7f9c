namespace Phx.Components.ViewModelFactory.Base.Table.Node;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

/// <summary>
/// The node item ViewModel definition.
/// </summary>
public interface ITableItemNodeBaseViewModel : IRepositoryBindingBase
{
  /// <summary>
  /// Gets the single pattern key.
  /// </summary>
  /// <value>The single pattern key.</value>
  Key16 SinglePatternKey { get; }

  /// <summary>
  /// Gets a value indicating whether this instance is a sub node.
  /// </summary>
  /// <value><c>true</c> if this instance is a sub node; otherwise, <c>false</c>.</value>
  bool IsSubNode { get; }

  /// <summary>
  /// Gets a value indicating whether this instance is a main node.
  /// </summary>
  /// <value><c>true</c> if this instance is a main node; otherwise, <c>false</c>.</value>
  bool IsMainNode { get; }

  /// <summary>
  /// Gets or sets the description of this rasterization.
  /// </summary>
  /// <value>The description.</value>
  string Description { [NotNull] get; set; }

  /// <summary>
  /// Gets the single pattern data ViewModel.
  /// </summary>
  /// <value>The single pattern data ViewModel.</value>
  /// <exception cref="NullReferenceException">No pattern found for this data element.</exception>
  ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

  /// <summary>
  /// Gets the pattern project data ViewModel.
  /// </summary>
  /// <value>The project data ViewModel.</value>
  IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
}
