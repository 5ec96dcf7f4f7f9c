using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType
{
  /// <summary>
  /// Repository item for a tooltip type that carries its value.
  /// </summary>
  public interface IToolTipRepositoryItem<out TValue> :
    IToolTipRepositoryItem,
    IStaticRepositoryItem<TValue>
  {
  }
}
