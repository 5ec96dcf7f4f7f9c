namespace Phx.Components.ViewModelFactory.Base.State;

/// <summary>
/// State view model of a knitting element that reports technical rows apart from design rows.
/// </summary>
public interface IKnittingElementStateViewModel : IStateBaseViewModel
{
  /// <summary>
  /// Gets the technical rows.
  /// </summary>
  /// <value>The technical rows.</value>
  int TechnicalRows { get; }

  /// <summary>
  /// Gets the design rows.
  /// </summary>
  /// <value>The design rows.</value>
  int DesignRows { get; }
}
