/*
 * Builds the clamp kind choice list from five named values, each wrapped by CreateNewItem into an
 * item with text and icons.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

#nullable enable

namespace Phx.Components.ViewModelFactory.StaticRepositories.ClampKind;

public class ClampKindViewModel : StaticRepository<IClampKindItemViewModel, Data.PatternData.Tables.ClampKind>, IClampKindViewModel
{
    public ClampKindViewModel()
    {
        // This order sets what users see: Automatic, ClampImmediately, ClampEndPattern,
        // ClampOnStartEnd, then NotClamp. It is not taken from the enum, so a new clamp kind
        // appears only if it is added here.
        InternalItems = new AsyncObservableCollection<IClampKindItemViewModel>()
        {
            CreateNewItem(Data.PatternData.Tables.ClampKind.Automatic),
            CreateNewItem(Data.PatternData.Tables.ClampKind.ClampImmediately),
            CreateNewItem(Data.PatternData.Tables.ClampKind.ClampEndPattern),
            CreateNewItem(Data.PatternData.Tables.ClampKind.ClampOnStartEnd),
            CreateNewItem(Data.PatternData.Tables.ClampKind.NotClamp)
        };
    }

    /// <summary>
    /// This factory is the only place the constructor creates items, so it fixes the concrete item
    /// type.
    /// </summary>
    internal sealed override IClampKindItemViewModel CreateNewItem(Data.PatternData.Tables.ClampKind value)
        => new ClampKindItemViewModel(value);

    protected override void SetBaseInformation()
    { }
}
