/*
 * Joins a static repository item with an icon indicator and adds a short display text.
 */
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType
{
  public interface IToolTipRepositoryItem :
    IStaticRepositoryItem,
    IIndicatorWithIconResourceViewModel
  {
    String ShortDisplayText { get; }

  }
}
