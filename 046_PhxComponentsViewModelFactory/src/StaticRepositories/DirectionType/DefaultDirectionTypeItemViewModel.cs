/*
 * Carries a nullable DirectionType table value as a freely settable property on top of the default
 * static repository item; nothing here derives display text from that value.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.DefaultItems;

namespace Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;

/// <summary>
/// Default item ViewModel for a <see cref="Data.PatternData.Tables.DirectionType"/>.
/// </summary>
public class DefaultDirectionTypeItemViewModel :
    DefaultStaticRepositoryItemViewModel,
    IDirectionTypeItemViewModel
{
    public Data.PatternData.Tables.DirectionType? Value { get; set; }
}
