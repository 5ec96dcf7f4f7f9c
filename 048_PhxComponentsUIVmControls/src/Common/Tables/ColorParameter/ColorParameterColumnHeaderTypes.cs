namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter
{
    // Column header markers of the colour parameter table (declared nowhere): the table names its
    // columns' header tool tips by type (TableColorParameterControlViewModel.GetColumnNameTranslationKey);
    // columns whose value has no type of its own are named by these.
    internal sealed class KnitInKe { }
    internal sealed class RowPlacementKnitIn { }
    internal sealed class BindingColorFieldBeginKe { }
    internal sealed class KnitOutKe { }
    internal sealed class RowPlacementKnitOut { }
    internal sealed class BindingColorFieldEndKe { }
    internal sealed class LeftBindingType { }
    internal sealed class RightBindingType { }
    internal sealed class LeftBindingDirection { }
    internal sealed class RightBindingDirection { }
    internal sealed class LeftBindingKe { }
    internal sealed class RightBindingKe { }
    internal sealed class LeftBorderCorrectingKe { }
    internal sealed class RightBorderCorrectingKe { }
    internal sealed class PriorityKnitOut { }
    internal sealed class PriorityKnitIn { }
    internal sealed class KnotColumnOffsetKnitIn { }
    internal sealed class KnotColumnOffsetKnitOut { }
    internal sealed class LeftBorderStep { }
    internal sealed class RightBorderStep { }
    internal sealed class ColumnCountForKnitIn { }
    internal sealed class CountRowsNotUsedForKnitOut { }
}
