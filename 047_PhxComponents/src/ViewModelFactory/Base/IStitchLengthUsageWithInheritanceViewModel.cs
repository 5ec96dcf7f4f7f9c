namespace Phx.Components.ViewModelFactory.Base;

using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

/// <summary>
/// The stitch length with inheritance ViewModel definition.
/// </summary>
public interface IStitchLengthUsageWithInheritanceViewModel : IRepositoryBindingBase
{
  /// <summary>
  /// Gets the default stitch length.
  /// </summary>
  /// <value>The stitch length default.</value>
  ITableItemStitchLengthViewModel DefaultStitchLengthViewModel { get; }

  /// <summary>
  /// Gets a value indicating whether this instance is not set.
  /// </summary>
  /// <value><c>true</c> if this instance is not set; otherwise, <c>false</c>.</value>
  bool IsNull { get; }

  /// <summary>
  /// Gets a value indicating whether this instance is set empty.
  /// </summary>
  /// <value><c>true</c> if this instance is set empty; otherwise, <c>false</c>.</value>
  bool IsEmpty { get; }

  /// <summary>
  /// Gets the stitch length.
  /// </summary>
  /// <value>The stitch length.</value>
  ITableItemStitchLengthViewModel StitchLengthViewModel { get; }

  /// <summary>
  /// Gets a value indicating whether this instance is default stitch length empty.
  /// </summary>
  /// <value><c>true</c> if this instance is default stitch length empty; otherwise, <c>false</c>.</value>
  bool IsDefaultEmpty { get; }

  /// <summary>
  /// Gets the stitch length key.
  /// </summary>
  /// <value>The stitch length key.</value>
  Key16? StitchLengthKey { get; }

  /// <summary>
  /// Gets the default stitch length key.
  /// </summary>
  /// <value>The inherited stitch length key.</value>
  Key16 DefaultStitchLengthKey { get; }
}
