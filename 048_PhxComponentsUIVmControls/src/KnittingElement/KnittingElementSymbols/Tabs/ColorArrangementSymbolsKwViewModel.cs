/*
 * Holds the selectable symbols for two rows, L0 and L1: ten numbered wrappers per row, two
 * increment wrappers per row and one N wrapper per row. Changing the reference-row flag or either
 * row's offset calls SetSymbolId, which computes new ids from base numbers and offsets and puts
 * the matching symbol into each existing wrapper through the inherited GetSymbolViewModel. The
 * constructor builds the wrappers first and then assigns the offsets and the flag, so the setters
 * produce the symbols shown at startup. Every wrapper uses the parent's SelectSymbolCommand, and
 * SetSymbolId ends by running it again for any wrapper that is selected.
 */
using System.Collections.ObjectModel;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.VmControls.Common.ColorSelection.ColorSelectionParts.Placeholder;
using Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols.Tabs;

public class ColorArrangementSymbolsKwViewModel : ColorArrangementSymbolsViewModel
{
    private ushort refNumberOffsetL0;
    private ushort refNumberOffsetL1;
    /// <summary>
    /// Starts as true so that the constructor's assignment of false gets past the setter's change
    /// check and runs SetSymbolId a final time with the inactive state.
    /// </summary>
    private bool isReferenceRowActive = true;

    public ColorArrangementSymbolsKwViewModel(KnittingElementSymbolsViewModel knittingElementSymbolsViewModel, DefinitionColorControlViewModel definitionColorControlViewModel, PlaceholderColorControlViewModel placeholderColorControlViewModel) : base(knittingElementSymbolsViewModel, definitionColorControlViewModel, placeholderColorControlViewModel)
    {
        // The ten L0 wrappers start with the RefNumber0L0 to RefNumber9L0 symbols, which
        // SetSymbolId later replaces. List order matters because SetSymbolId writes to indexes 0
        // to 9.
        RefNumberSymbolsL0 = new Collection<SymbolWrapperViewModel>
        {
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber0L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber1L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber2L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber3L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber4L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber5L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber6L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber7L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber8L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber9L0))
        };

        // The L1 wrappers are also created with the L0 symbols. They only get their own ids when
        // SetSymbolId adds the L1 row offset of 3000.
        RefNumberSymbolsL1 = new Collection<SymbolWrapperViewModel>
        {
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber0L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber1L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber2L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber3L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber4L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber5L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber6L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber7L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber8L0)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumber9L0))
        };

        // Each increment set holds exactly two wrappers, because SetSymbolId writes to indexes 0
        // and 1 without checking the count.
        RefNumberIncrementKwL0Symbols = new Collection<SymbolWrapperViewModel>
        {
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumberIncrementKwL0Reset)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumberIncrementKwL0Default))
        };

        RefNumberIncrementKwL1Symbols = new Collection<SymbolWrapperViewModel>
        {
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumberIncrementKwL0Reset)),
            new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumberIncrementKwL1Default))
        };

        // Both N wrappers start with RefNumberNL0. SetSymbolId swaps in ids that include the row
        // offsets.
        RefNumberNSymbolL0 = new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumberNL0));
        RefNumberNSymbolL1 = new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.RefNumberNL0));

        // The collections have to exist before these assignments, because each setter calls
        // SetSymbolId and SetSymbolId indexes into them. Each offset goes from 0 to 11, so
        // SetSymbolId runs here while the flag is still true.
        RefNumberOffsetL0 = 11 - 0;
        RefNumberOffsetL1 = 11 - 0;
        // This flips the flag from its initial true. That triggers the third and last SetSymbolId
        // call of the constructor, so the starting symbols reflect the inactive state with both
        // offsets at 11.
        IsReferenceRowActive = false;
    }

    /// <summary>
    /// These are plain collections that SetSymbolId updates by changing the wrappers in place, not
    /// by replacing items. That is why their counts must stay fixed.
    /// </summary>
    public Collection<SymbolWrapperViewModel> RefNumberIncrementKwL0Symbols { get; }
    public Collection<SymbolWrapperViewModel> RefNumberIncrementKwL1Symbols { get; }
    public Collection<SymbolWrapperViewModel> RefNumberSymbolsL0 { get; }
    public Collection<SymbolWrapperViewModel> RefNumberSymbolsL1 { get; }

    public bool IsReferenceRowActive
    {
        get => isReferenceRowActive;
        // Only a real change stores the value, raises the notification and recomputes. The field
        // is written before SetSymbolId because SetSymbolId reads the property.
        set
        {
            if (IsReferenceRowActive != value)
            {
                isReferenceRowActive = value;
                OnAutoPropertyChanged();
                SetSymbolId();
            }
        }
    }

    /// <summary>
    /// This offset only goes into the L0 N symbol id. The numbered and increment wrappers don't use
    /// it.
    /// </summary>
    public ushort RefNumberOffsetL0
    {
        get => refNumberOffsetL0;
        set
        {
            if (RefNumberOffsetL0 != value)
            {
                refNumberOffsetL0 = value;
                OnAutoPropertyChanged();
                SetSymbolId();
            }
        }
    }

    /// <summary>
    /// This offset only goes into the L1 N symbol id, added the same way as the L0 offset.
    /// </summary>
    public ushort RefNumberOffsetL1
    {
        get => refNumberOffsetL1;
        set
        {
            if (RefNumberOffsetL1 != value)
            {
                refNumberOffsetL1 = value;
                OnAutoPropertyChanged();
                SetSymbolId();
            }
        }
    }

    public SymbolWrapperViewModel RefNumberNSymbolL0 { get; }
    public SymbolWrapperViewModel RefNumberNSymbolL1 { get; }

    /// <summary>
    /// Recomputes every wrapper's symbol from three inputs: the flag and the two offsets. It then
    /// runs the select command again for each selected wrapper, so the selection picks up the
    /// replaced symbol.
    /// </summary>
    private void SetSymbolId()
    {
        ushort refKwSymbolOffset = 0;
        ushort refIncKwSymbolOffset = 0;

        // An active reference row adds 4000 to every N and numbered id and 30 to every increment
        // id. An inactive row adds nothing.
        if (IsReferenceRowActive)
        {
            refKwSymbolOffset = 4000;
            refIncKwSymbolOffset = 30;
        }

        ushort refKwSymbolOffsetL0 = refKwSymbolOffset;

        // The L0 row adds 2000 and the L1 row 3000 on top of the shared offset. This gives 2000
        // and 3000 when inactive, and 6000 and 7000 when active.
        refKwSymbolOffsetL0 += 2000;

        ushort refKwSymbolOffsetL1 = refKwSymbolOffset;

        refKwSymbolOffsetL1 += 3000;

        ushort refIncKwSymbolOffsetL0 = refIncKwSymbolOffset;
        // The increment offsets are 10 for L0 and 20 for L1, plus 30 when active, so 10 or 40 for
        // L0 and 20 or 50 for L1.
        refIncKwSymbolOffsetL0 += 10 - 0;

        ushort refIncKwSymbolOffsetL1 = refIncKwSymbolOffset;
        refIncKwSymbolOffsetL1 += 20 - 0;

        // The sum is computed as int and then cast to ushort, so it wraps if it goes past 65535.
        // Example: inactive, offset 11 gives 3000 + 2000 + 11 = 5011, and active gives 3000 + 6000
        // + 11 = 9011. For L1 the results are 6011 and 10011.
        RefNumberNSymbolL0.SymbolViewModel = GetSymbolViewModel((SymbolId)(ushort)(3000 + refKwSymbolOffsetL0 + RefNumberOffsetL0)); //update RefNumberN symbol
        RefNumberNSymbolL1.SymbolViewModel = GetSymbolViewModel((SymbolId)(ushort)(3000 + refKwSymbolOffsetL1 + RefNumberOffsetL1)); //update RefNumberN symbol

        // Wrapper i gets 3001 + i plus the row offset. For L0 that is 5001 to 5010 when inactive
        // and 9001 to 9010 when active.
        RefNumberSymbolsL0[0].SymbolViewModel = GetSymbolViewModel((SymbolId)(3001 + refKwSymbolOffsetL0)); //update symbol selection
        RefNumberSymbolsL0[1].SymbolViewModel = GetSymbolViewModel((SymbolId)(3002 + refKwSymbolOffsetL0)); //update symbol selection
        RefNumberSymbolsL0[2].SymbolViewModel = GetSymbolViewModel((SymbolId)(3003 + refKwSymbolOffsetL0)); //update symbol selection
        RefNumberSymbolsL0[3].SymbolViewModel = GetSymbolViewModel((SymbolId)(3004 + refKwSymbolOffsetL0)); //update symbol selection
        RefNumberSymbolsL0[4].SymbolViewModel = GetSymbolViewModel((SymbolId)(3005 + refKwSymbolOffsetL0)); //update symbol selection
        RefNumberSymbolsL0[5].SymbolViewModel = GetSymbolViewModel((SymbolId)(3006 + refKwSymbolOffsetL0)); //update symbol selection
        RefNumberSymbolsL0[6].SymbolViewModel = GetSymbolViewModel((SymbolId)(3007 + refKwSymbolOffsetL0)); //update symbol selection
        RefNumberSymbolsL0[7].SymbolViewModel = GetSymbolViewModel((SymbolId)(3008 + refKwSymbolOffsetL0)); //update symbol selection
        RefNumberSymbolsL0[8].SymbolViewModel = GetSymbolViewModel((SymbolId)(3009 + refKwSymbolOffsetL0)); //update symbol selection
        RefNumberSymbolsL0[9].SymbolViewModel = GetSymbolViewModel((SymbolId)(3010 + refKwSymbolOffsetL0)); //update symbol selection

        // For L1 the same formula gives 6001 to 6010 when inactive and 10001 to 10010 when active.
        RefNumberSymbolsL1[0].SymbolViewModel = GetSymbolViewModel((SymbolId)(3001 + refKwSymbolOffsetL1)); //update symbol selection
        RefNumberSymbolsL1[1].SymbolViewModel = GetSymbolViewModel((SymbolId)(3002 + refKwSymbolOffsetL1)); //update symbol selection
        RefNumberSymbolsL1[2].SymbolViewModel = GetSymbolViewModel((SymbolId)(3003 + refKwSymbolOffsetL1)); //update symbol selection
        RefNumberSymbolsL1[3].SymbolViewModel = GetSymbolViewModel((SymbolId)(3004 + refKwSymbolOffsetL1)); //update symbol selection
        RefNumberSymbolsL1[4].SymbolViewModel = GetSymbolViewModel((SymbolId)(3005 + refKwSymbolOffsetL1)); //update symbol selection
        RefNumberSymbolsL1[5].SymbolViewModel = GetSymbolViewModel((SymbolId)(3006 + refKwSymbolOffsetL1)); //update symbol selection
        RefNumberSymbolsL1[6].SymbolViewModel = GetSymbolViewModel((SymbolId)(3007 + refKwSymbolOffsetL1)); //update symbol selection
        RefNumberSymbolsL1[7].SymbolViewModel = GetSymbolViewModel((SymbolId)(3008 + refKwSymbolOffsetL1)); //update symbol selection
        RefNumberSymbolsL1[8].SymbolViewModel = GetSymbolViewModel((SymbolId)(3009 + refKwSymbolOffsetL1)); //update symbol selection
        RefNumberSymbolsL1[9].SymbolViewModel = GetSymbolViewModel((SymbolId)(3010 + refKwSymbolOffsetL1)); //update symbol selection

        // Index 0 uses the row-specific increment offset: 8010, or 8040 when active. Index 1 uses
        // only the shared offset: 8013, or 8043 when active.
        RefNumberIncrementKwL0Symbols[0].SymbolViewModel = GetSymbolViewModel((SymbolId)(8000 + refIncKwSymbolOffsetL0)); //update symbol selection
        RefNumberIncrementKwL0Symbols[1].SymbolViewModel = GetSymbolViewModel((SymbolId)(8013 + refIncKwSymbolOffset)); //update symbol selection

        // For L1, index 0 gives 8020 or 8050, and index 1 gives 8023 or 8053.
        RefNumberIncrementKwL1Symbols[0].SymbolViewModel = GetSymbolViewModel((SymbolId)(8000 + refIncKwSymbolOffsetL1)); //update symbol selection
        RefNumberIncrementKwL1Symbols[1].SymbolViewModel = GetSymbolViewModel((SymbolId)(8023 + refIncKwSymbolOffset)); //update symbol selection

        // Runs only after all symbols have been replaced, and passes the wrapper whose symbol just
        // changed.
        if (RefNumberNSymbolL0.IsSelected)
            RefNumberNSymbolL0.SelectSymbolCommand.Execute(RefNumberNSymbolL0);

        if (RefNumberNSymbolL1.IsSelected)
            RefNumberNSymbolL1.SelectSymbolCommand.Execute(RefNumberNSymbolL1);

        // Each check is independent of the others, so the command runs once for every wrapper
        // whose IsSelected is true, in list order.
        if (RefNumberSymbolsL0[0].IsSelected)
            RefNumberSymbolsL0[0].SelectSymbolCommand.Execute(RefNumberSymbolsL0[0]);

        if (RefNumberSymbolsL0[1].IsSelected)
            RefNumberSymbolsL0[1].SelectSymbolCommand.Execute(RefNumberSymbolsL0[1]);

        if (RefNumberSymbolsL0[2].IsSelected)
            RefNumberSymbolsL0[2].SelectSymbolCommand.Execute(RefNumberSymbolsL0[2]);

        if (RefNumberSymbolsL0[3].IsSelected)
            RefNumberSymbolsL0[3].SelectSymbolCommand.Execute(RefNumberSymbolsL0[3]);

        if (RefNumberSymbolsL0[4].IsSelected)
            RefNumberSymbolsL0[4].SelectSymbolCommand.Execute(RefNumberSymbolsL0[4]);

        if (RefNumberSymbolsL0[5].IsSelected)
            RefNumberSymbolsL0[5].SelectSymbolCommand.Execute(RefNumberSymbolsL0[5]);

        if (RefNumberSymbolsL0[6].IsSelected)
            RefNumberSymbolsL0[6].SelectSymbolCommand.Execute(RefNumberSymbolsL0[6]);

        if (RefNumberSymbolsL0[7].IsSelected)
            RefNumberSymbolsL0[7].SelectSymbolCommand.Execute(RefNumberSymbolsL0[7]);

        if (RefNumberSymbolsL0[8].IsSelected)
            RefNumberSymbolsL0[8].SelectSymbolCommand.Execute(RefNumberSymbolsL0[8]);

        if (RefNumberSymbolsL0[9].IsSelected)
            RefNumberSymbolsL0[9].SelectSymbolCommand.Execute(RefNumberSymbolsL0[9]);

        if (RefNumberSymbolsL1[0].IsSelected)
            RefNumberSymbolsL1[0].SelectSymbolCommand.Execute(RefNumberSymbolsL1[0]);

        if (RefNumberSymbolsL1[1].IsSelected)
            RefNumberSymbolsL1[1].SelectSymbolCommand.Execute(RefNumberSymbolsL1[1]);

        if (RefNumberSymbolsL1[2].IsSelected)
            RefNumberSymbolsL1[2].SelectSymbolCommand.Execute(RefNumberSymbolsL1[2]);

        if (RefNumberSymbolsL1[3].IsSelected)
            RefNumberSymbolsL1[3].SelectSymbolCommand.Execute(RefNumberSymbolsL1[3]);

        if (RefNumberSymbolsL1[4].IsSelected)
            RefNumberSymbolsL1[4].SelectSymbolCommand.Execute(RefNumberSymbolsL1[4]);

        if (RefNumberSymbolsL1[5].IsSelected)
            RefNumberSymbolsL1[5].SelectSymbolCommand.Execute(RefNumberSymbolsL1[5]);

        if (RefNumberSymbolsL1[6].IsSelected)
            RefNumberSymbolsL1[6].SelectSymbolCommand.Execute(RefNumberSymbolsL1[6]);

        if (RefNumberSymbolsL1[7].IsSelected)
            RefNumberSymbolsL1[7].SelectSymbolCommand.Execute(RefNumberSymbolsL1[7]);

        if (RefNumberSymbolsL1[8].IsSelected)
            RefNumberSymbolsL1[8].SelectSymbolCommand.Execute(RefNumberSymbolsL1[8]);

        if (RefNumberSymbolsL1[9].IsSelected)
            RefNumberSymbolsL1[9].SelectSymbolCommand.Execute(RefNumberSymbolsL1[9]);

        // The increment wrappers are checked last and handled the same way as the numbered ones.
        if (RefNumberIncrementKwL0Symbols[0].IsSelected)
            RefNumberIncrementKwL0Symbols[0].SelectSymbolCommand.Execute(RefNumberIncrementKwL0Symbols[0]);

        if (RefNumberIncrementKwL0Symbols[1].IsSelected)
            RefNumberIncrementKwL0Symbols[1].SelectSymbolCommand.Execute(RefNumberIncrementKwL0Symbols[1]);

        if (RefNumberIncrementKwL1Symbols[0].IsSelected)
            RefNumberIncrementKwL1Symbols[0].SelectSymbolCommand.Execute(RefNumberIncrementKwL1Symbols[0]);

        if (RefNumberIncrementKwL1Symbols[1].IsSelected)
            RefNumberIncrementKwL1Symbols[1].SelectSymbolCommand.Execute(RefNumberIncrementKwL1Symbols[1]);
    }
}
