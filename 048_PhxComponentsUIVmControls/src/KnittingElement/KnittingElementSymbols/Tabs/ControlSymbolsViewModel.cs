/*
 * Supplies the symbols offered on a control-symbols tab. Several lists of symbol wrappers are
 * filled once in the constructor, and seven single wrappers have their symbol recomputed from an
 * offset, a pair of layer flags, or both. Every wrapper shares the parent's SelectSymbolCommand
 * and gets its symbol view model from GetSymbolViewModel, using an integer cast to SymbolId. When
 * an offset or flag changes, the matching wrapper's SymbolViewModel is replaced; if that wrapper
 * is selected, the command runs again with it. Translated labels are looked up on every read, and
 * ChangeLanguage re-announces them.
 */
using System.Collections.ObjectModel;
using Phx.Components.UI.VmControls.ColorSelection;
using Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;
using Phx.Translation;
using Phx.ViewModels.CounterAndLooseEnds;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols.Tabs;

/// <summary>
/// Extends SymbolsViewModel, which provides GetSymbolViewModel, KnittingElementSymbolsViewModel,
/// the property-change helpers and the base ChangeLanguage this class relies on.
/// </summary>
public class ControlSymbolsViewModel : SymbolsViewModel
{
    #region private fields

    /// <summary>
    /// Backing field for NarrowingAboveOffset. It starts at 0, so the constructor's assignment of 1
    /// counts as a change and triggers the first symbol update.
    /// </summary>
    private ushort narrowingAboveOffset;
    /// <summary>
    /// Backing field for NarrowingUnderneathOffset. Like the other offsets it starts at 0 and is
    /// set to 1 in the constructor.
    /// </summary>
    private ushort narrowingUnderneathOffset;
    /// <summary>
    /// Backing field for ProcessingOrderOffset, added to base ID 2470 to choose
    /// ProcessingOrderSymbol's symbol.
    /// </summary>
    private ushort processingOrderOffset;
    /// <summary>
    /// Backing field for ProcessingWidthOffset, added to base ID 2480 to choose
    /// ProcessingWidthSymbol's symbol.
    /// </summary>
    private ushort processingWidthOffset;
    /// <summary>
    /// Backing field for RepetitionWidthOffset, added to base ID 2600 to choose
    /// RepetitionWidthSymbol's symbol.
    /// </summary>
    private ushort repetitionWidthOffset;

    /// <summary>
    /// The two underneath-narrowing layer flags are kept mutually exclusive by their setters. Both
    /// may be false, which selects the base range starting at 2444.
    /// </summary>
    private bool isNarrowingUnderneathLayer0Active;
    private bool isNarrowingUnderneathLayer1Active;

    /// <summary>
    /// The above-narrowing layer flags follow the same exclusion rule. With both false,
    /// UpdateNarrowingAboveSymbol uses the range starting at 2451.
    /// </summary>
    private bool isNarrowingAboveLayer0Active;
    private bool isNarrowingAboveLayer1Active;

    /// <summary>
    /// The widening layer flags are also exclusive. They choose which pair of IDs
    /// UpdateWideningSymbol puts on Widening1Symbol and Widening2Symbol.
    /// </summary>
    private bool isWideningLayer0Active;
    private bool isWideningLayer1Active;

    #endregion

    #region c'tor

    /// <summary>
    /// Builds every list and single wrapper before any offset is assigned. The offset setters write
    /// into the single wrappers, so those wrappers must already exist when the setters run at the
    /// end.
    /// </summary>
    public ControlSymbolsViewModel(
        KnittingElementSymbolsViewModel knittingElementSymbolsViewModel,
        DefinitionColorControlViewModel definitionColorControlViewModel)
        : base(knittingElementSymbolsViewModel)
    {
        // Stored as passed and exposed unchanged through a get-only property; nothing else in this
        // class reads it.
        DefinitionColorControlViewModel = definitionColorControlViewModel;


        // Each entry pairs the shared SelectSymbolCommand with the symbol view model for one ID.
        // Collection keeps insertion order, so the order written here is the order of the list.
        RowDefinitionForFunctionColumnSymbols = new Collection<SymbolWrapperViewModel>
        {
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2534)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2535)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2536)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2575)), 
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2563)), 
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2547)), 
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2522)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2531)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2520)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2530))
        };

        // This list holds a single wrapper but is still a collection, so it can be consumed the
        // same way as the other lists.
        RowDefinitionForEndColumnSymbols = new Collection<SymbolWrapperViewModel>
        {
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)1542)),
        };

        // The IDs are listed in a deliberate order rather than numerically; for example 2502 comes
        // before 2501. Entries appear in exactly this order.
        ColumnDefinitionForRepetitionRowSymbols = new Collection<SymbolWrapperViewModel>
        {
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2500)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2502)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2501)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2523)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2512)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2514)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2521)),
        };

        // These IDs are spread over several ranges, and the blank lines split them into groups. An
        // ID in this list gets its own wrapper, separate from any single wrapper built from the
        // same ID below.
        SearchRowSymbols = new Collection<SymbolWrapperViewModel>
        {
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2532)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2533)),

            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2567)),

            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2451)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2458)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2459)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2460)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2537)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2538)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2539)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2540)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2541)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2542)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2543)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2544)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2545)),

            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2561)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2562)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2552))
        };

        // The largest list. The IDs run mostly in ascending blocks, but 2335 and 2336 sit between
        // 2313 and 2314, and 2480 and the 2414 to 2417 block appear out of numeric order. Entry
        // order is exactly as written.
        PropertiesRowSymbols = new Collection<SymbolWrapperViewModel>
        {
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2300)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2301)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2302)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2303)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2304)),

            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2305)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2306)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2307)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2308)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2309)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2310)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2311)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2312)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2313)), 
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2335)), 
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2336)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2314)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2315)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2316)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2317)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2318)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2319)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2320)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2337)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2411)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2412)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2418)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2419)),

            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2564)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2565)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2566)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2568)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2569)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2570)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2571)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2572)),

            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2576)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2573)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2580)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2581)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2582)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2583)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2480)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2586)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2587)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2414)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2415)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2416)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2417)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2588)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2589)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2595)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2593)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2594)),
            new(
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2592))
        };

        // Each entry here is a new wrapper instance. An ID that appears in another list, or twice
        // in this one, still yields separate wrapper objects.
        NeedleSymbolsInExecuteRow = new Collection<SymbolWrapperViewModel>
        {
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2420)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2422)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2548)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2549)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2550)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2551)),
            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2552)),
             new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2574)),

            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2577)),

            new (
                KnittingElementSymbolsViewModel.SelectSymbolCommand,
                GetSymbolViewModel((Data.PatternData.State.SymbolId)2552))
        };

        // Created with base ID 2444 only so the property is never null when the offset setters
        // run. NarrowingUnderneathOffset = 1 below immediately replaces the symbol with 2444 + 1 =
        // 2445.
        NarrowingUnderneathSymbol = new SymbolWrapperViewModel(
            KnittingElementSymbolsViewModel.SelectSymbolCommand,
            GetSymbolViewModel((Data.PatternData.State.SymbolId)2444));

        // Starts at 2451 and is replaced by 2452 when NarrowingAboveOffset is set to 1, because
        // neither above layer is active yet.
        NarrowingAboveSymbol = new SymbolWrapperViewModel(
            KnittingElementSymbolsViewModel.SelectSymbolCommand,
            GetSymbolViewModel((Data.PatternData.State.SymbolId)2451));

        // Replaced by 2470 + 1 = 2471 as soon as ProcessingOrderOffset is set to 1 below.
        ProcessingOrderSymbol = new SymbolWrapperViewModel(
            KnittingElementSymbolsViewModel.SelectSymbolCommand,
            GetSymbolViewModel((Data.PatternData.State.SymbolId)2470));

        // Replaced by 2480 + 1 = 2481 once ProcessingWidthOffset is set to 1.
        ProcessingWidthSymbol = new SymbolWrapperViewModel(
            KnittingElementSymbolsViewModel.SelectSymbolCommand,
            GetSymbolViewModel((Data.PatternData.State.SymbolId)2480));

        // Replaced by 2600 + 1 = 2601 once RepetitionWidthOffset is set to 1.
        RepetitionWidthSymbol = new SymbolWrapperViewModel(
            KnittingElementSymbolsViewModel.SelectSymbolCommand,
            GetSymbolViewModel((Data.PatternData.State.SymbolId)2600));

        // No setter runs for the widening pair during construction. These starting IDs, 2458 and
        // 2459, match what UpdateWideningSymbol picks when neither widening layer is active, so
        // the pair stays consistent.
        Widening1Symbol = new SymbolWrapperViewModel(
            KnittingElementSymbolsViewModel.SelectSymbolCommand,
            GetSymbolViewModel((Data.PatternData.State.SymbolId)2458));

        Widening2Symbol = new SymbolWrapperViewModel(
            KnittingElementSymbolsViewModel.SelectSymbolCommand,
            GetSymbolViewModel((Data.PatternData.State.SymbolId)2459));

        // These assignments go through the property setters, not the fields. Because each field is
        // 0, every one of them counts as a change: the computed symbol is applied and a change
        // notification is raised.
        NarrowingUnderneathOffset = 1;
        NarrowingAboveOffset = 1;
        ProcessingOrderOffset = 1;
        ProcessingWidthOffset = 1;
        RepetitionWidthOffset = 1;
    }

    #endregion

    #region public properties

    /// <summary>
    /// The color-definition view model received in the constructor. It is get-only and never
    /// replaced.
    /// </summary>
    public DefinitionColorControlViewModel DefinitionColorControlViewModel { get; }

    /// <summary>
    /// Selects RepetitionWidthSymbol's symbol as ID 2600 plus this value; for example, an offset of
    /// 4 shows ID 2604.
    /// </summary>
    public ushort RepetitionWidthOffset
    {
        get => repetitionWidthOffset;
        set
        {
            // Returning early when the value is unchanged avoids replacing the symbol and
            // re-running the selection command for nothing.
            if (RepetitionWidthOffset == value)
            {
                return;
            }

            repetitionWidthOffset = value;
            // The notification is raised before the symbol is swapped. Listeners therefore see the
            // new offset while the wrapper still holds the old symbol. The narrowing setters use
            // the opposite order.
            OnAutoPropertyChanged();

            // The sum is computed as int and then cast. A ushort offset cannot go below 0, so the
            // ID is never below 2600.
            RepetitionWidthSymbol.SymbolViewModel = GetSymbolViewModel((Data.PatternData.State.SymbolId)(2600 + value));

            // Only a selected wrapper is re-submitted. The command then runs with the wrapper that
            // now carries the new symbol view model; unselected wrappers just show the new symbol.
            if (RepetitionWidthSymbol.IsSelected)
            {
                RepetitionWidthSymbol.SelectSymbolCommand.Execute(RepetitionWidthSymbol);
            }
        }
    }

    /// <summary>
    /// Same pattern as RepetitionWidthOffset with base ID 2470. An offset of 3 selects ID 2473, and
    /// a selected ProcessingOrderSymbol is re-submitted through the command.
    /// </summary>
    public ushort ProcessingOrderOffset
    {
        get => processingOrderOffset;
        set
        {
            if (ProcessingOrderOffset == value)
            {
                return;
            }

            processingOrderOffset = value;
            OnAutoPropertyChanged();

            // The ID is derived fresh from the base each time, so offsets are absolute and do not
            // accumulate. Moving from 3 to 5 yields 2475, not 2478.
            ProcessingOrderSymbol.SymbolViewModel = GetSymbolViewModel((Data.PatternData.State.SymbolId)(2470 + value));

            if (ProcessingOrderSymbol.IsSelected)
            {
                ProcessingOrderSymbol.SelectSymbolCommand.Execute(ProcessingOrderSymbol);
            }
        }
    }


    /// <summary>
    /// Same pattern with base ID 2480. The constructor's value of 1 gives 2481, and 0 would give
    /// the base ID 2480 itself.
    /// </summary>
    public ushort ProcessingWidthOffset
    {
        get => processingWidthOffset;
        set
        {
            if (ProcessingWidthOffset == value)
            {
                return;
            }

            processingWidthOffset = value;
            OnAutoPropertyChanged();

            // The sum is computed as int before the cast, so large ushort values are not truncated
            // here before reaching GetSymbolViewModel.
            ProcessingWidthSymbol.SymbolViewModel = GetSymbolViewModel((Data.PatternData.State.SymbolId)(2480 + value));

            if (ProcessingWidthSymbol.IsSelected)
            {
                ProcessingWidthSymbol.SelectSymbolCommand.Execute(ProcessingWidthSymbol);
            }
        }
    }


    /// <summary>
    /// This wrapper stays the same object for the whole lifetime of the view model. Only its
    /// SymbolViewModel is replaced by the RepetitionWidthOffset setter.
    /// </summary>
    public SymbolWrapperViewModel RepetitionWidthSymbol { get; }

    public SymbolWrapperViewModel ProcessingOrderSymbol { get; }

    public SymbolWrapperViewModel ProcessingWidthSymbol { get; }

    /// <summary>
    /// Paired with Widening1Symbol. Both are updated together by UpdateWideningSymbol, and neither
    /// has an offset.
    /// </summary>
    public SymbolWrapperViewModel Widening2Symbol { get; }

    public SymbolWrapperViewModel Widening1Symbol { get; }

    /// <summary>
    /// Together with the underneath layer flags, this chooses NarrowingUnderneathSymbol's ID. The
    /// calculation lives in UpdateNarrowingUnderneathSymbol so the offset setter and both flag
    /// setters share it.
    /// </summary>
    public ushort NarrowingUnderneathOffset
    {
        get => narrowingUnderneathOffset;
        set
        {
            if (NarrowingUnderneathOffset == value)
            {
                return;
            }

            narrowingUnderneathOffset = value;
            // The symbol is updated before the change notification is raised, so listeners
            // reacting to the offset already see the new symbol.
            UpdateNarrowingUnderneathSymbol();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Turning this on clears layer 1. Turning it off leaves layer 1 as it is, which can fall back
    /// to the base range when both are off.
    /// </summary>
    public bool IsNarrowingUnderneathLayer0Active
    {
        get => isNarrowingUnderneathLayer0Active;
        set
        {
            if (value == isNarrowingUnderneathLayer0Active)
            {
                return;
            }

            isNarrowingUnderneathLayer0Active = value;

            // The other flag is cleared through its field rather than its setter. This keeps the
            // other setter from running its own update and notification; the notification is
            // raised by hand instead.
            if (value)
            {
                // Writing the field directly means UpdateNarrowingUnderneathSymbol runs only once,
                // below, after both flags hold their final values.
                isNarrowingUnderneathLayer1Active = false;
                OnPropertyChanged(() => IsNarrowingUnderneathLayer1Active);
            }

            // Runs after both flags are settled, so the else-if chain in the update sees at most
            // one active layer.
            UpdateNarrowingUnderneathSymbol();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Mirror of IsNarrowingUnderneathLayer0Active. When turned on it clears layer 0 the same way
    /// and then recomputes the same wrapper.
    /// </summary>
    public bool IsNarrowingUnderneathLayer1Active
    {
        get => isNarrowingUnderneathLayer1Active;
        set
        {
            if (value == isNarrowingUnderneathLayer1Active)
            {
                return;
            }

            isNarrowingUnderneathLayer1Active = value;

            if (value)
            {
                isNarrowingUnderneathLayer0Active = false;
                OnPropertyChanged(() => IsNarrowingUnderneathLayer0Active);
            }

            UpdateNarrowingUnderneathSymbol();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Exclusive with IsNarrowingAboveLayer1Active by the same field-write-plus-notification
    /// pattern. When on, the symbol comes from the 2376 range.
    /// </summary>
    public bool IsNarrowingAboveLayer0Active
    {
        get => isNarrowingAboveLayer0Active;
        set
        {
            if (value == isNarrowingAboveLayer0Active)
            {
                return;
            }

            isNarrowingAboveLayer0Active = value;

            if (value)
            {
                isNarrowingAboveLayer1Active = false;
                OnPropertyChanged(() => IsNarrowingAboveLayer1Active);
            }

            UpdateNarrowingAboveSymbol();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Mirror of IsNarrowingAboveLayer0Active. When on, the symbol comes from the 2388 range
    /// instead of 2451.
    /// </summary>
    public bool IsNarrowingAboveLayer1Active
    {
        get => isNarrowingAboveLayer1Active;
        set
        {
            if (value == isNarrowingAboveLayer1Active)
            {
                return;
            }

            isNarrowingAboveLayer1Active = value;

            if (value)
            {
                isNarrowingAboveLayer0Active = false;
                OnPropertyChanged(() => IsNarrowingAboveLayer0Active);
            }

            UpdateNarrowingAboveSymbol();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Exclusive with IsWideningLayer1Active. When on, the widening pair becomes IDs 2394 and 2395.
    /// </summary>
    public bool IsWideningLayer0Active
    {
        get => isWideningLayer0Active;
        set
        {
            if (value == isWideningLayer0Active)
            {
                return;
            }

            isWideningLayer0Active = value;

            if (value)
            {
                isWideningLayer1Active = false;
                OnPropertyChanged(() => IsWideningLayer1Active);
            }

            UpdateWideningSymbol();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Mirror of IsWideningLayer0Active. When on, the widening pair becomes IDs 2396 and 2397.
    /// </summary>
    public bool IsWideningLayer1Active
    {
        get => isWideningLayer1Active;
        set
        {
            if (value == isWideningLayer1Active)
            {
                return;
            }

            isWideningLayer1Active = value;

            if (value)
            {
                isWideningLayer0Active = false;
                OnPropertyChanged(() => IsWideningLayer0Active);
            }

            UpdateWideningSymbol();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Together with the above layer flags, this chooses NarrowingAboveSymbol's ID through
    /// UpdateNarrowingAboveSymbol, which reads both the property and the flags.
    /// </summary>
    public ushort NarrowingAboveOffset
    {
        get => narrowingAboveOffset;
        set
        {
            if (NarrowingAboveOffset == value)
            {
                return;
            }

            narrowingAboveOffset = value;
            UpdateNarrowingAboveSymbol();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Same object for the view model's lifetime. Its symbol is replaced by
    /// UpdateNarrowingAboveSymbol.
    /// </summary>
    public SymbolWrapperViewModel NarrowingAboveSymbol { get; }

    /// <summary>
    /// Same object for the view model's lifetime. Its symbol is replaced by
    /// UpdateNarrowingUnderneathSymbol.
    /// </summary>
    public SymbolWrapperViewModel NarrowingUnderneathSymbol { get; }

    /// <summary>
    /// Filled once in the constructor. Each entry is a separate wrapper, even where IDs repeat.
    /// </summary>
    public Collection<SymbolWrapperViewModel> NeedleSymbolsInExecuteRow { get; }

    public Collection<SymbolWrapperViewModel> PropertiesRowSymbols { get; }

    public Collection<SymbolWrapperViewModel> SearchRowSymbols { get; }

    public Collection<SymbolWrapperViewModel> RowDefinitionForEndColumnSymbols { get; }

    public Collection<SymbolWrapperViewModel> RowDefinitionForFunctionColumnSymbols { get; }

    public Collection<SymbolWrapperViewModel> ColumnDefinitionForRepetitionRowSymbols { get; }

    #endregion

    #region names

    /// <summary>
    /// Each label is looked up on every get instead of being cached. A binding that re-reads it
    /// after ChangeLanguage therefore gets the text for the current language.
    /// </summary>
    public string FirstName => TranslationManager.GetTextByGID("gid:{5d528d5f-2fce-4566-84a4-690df26a9253}");

    public string SecondName => TranslationManager.GetTextByGID("gid:{aa7e62c1-6440-4f55-b6f8-03260ec57cf2}");

    public string ThirdName => TranslationManager.GetTextByGID("gid:{1ec2f405-6135-4f06-b6bb-0e78a9378a2c}");

    public string FourthName => TranslationManager.GetTextByGID("gid:{8a428291-3f86-4037-8d8b-57728c36ac87}");

    public string FifthName => TranslationManager.GetTextByGID("gid:{aa5c4ab7-5d00-4046-8aa4-5baaff83b01b}");

    public string SixthName => TranslationManager.GetTextByGID("gid:{33989aa5-d355-45cf-ae28-3696feefa143}");

    public string SeventhName => TranslationManager.GetTextByGID("gid:{bb310193-65f9-4dd2-94c9-e422de7ce23f}");

    public string EighthName => TranslationManager.GetTextByGID("gid:{d1bdf714-3d93-4ccd-a1fb-3996cdf03317}");

    public string NinthName => TranslationManager.GetTextByGID("gid:{F954E614-911C-4D92-A73F-BA12AA1663EE}");

    public string TenthName => TranslationManager.GetTextByGID("gid:{8B6D5C17-69DD-4D87-B903-89A9C06C601C}");

    public string EleventhName => TranslationManager.GetTextByGID("gid:{6a1e972d-e1ad-4a7a-8eb7-cc6241fd387a}");

    public string TwelfthName => TranslationManager.GetTextByGID("gid:{faf54db8-676c-4e6f-9d39-fe7f7fa886cc}");

    public string ThirteenthName => TranslationManager.GetTextByGID("gid:{372e85a2-e840-4d54-bec8-e307287eba86}");

    public string FourteenthName => TranslationManager.GetTextByGID("gid:{6a8826dd-aaef-4a62-800b-ed4a0c1707e8}");

    public string FifteenthName => TranslationManager.GetTextByGID("gid:{c63d44df-56dc-45ff-9f70-aaef748f7844}");

    public string SixteenthName => TranslationManager.GetTextByGID("gid:{a37f1066-8160-4af8-a6f1-8b4e1b2bb8f4}");

    public string SeventeenthName => TranslationManager.GetTextByGID("gid:{FAF54DB8-676C-4E6F-9D39-FE7F7FA886CC}");

    /// <summary>
    /// Runs the base language change first, then raises a notification for each label property so
    /// bindings re-read them through TranslationManager.
    /// </summary>
    public override void ChangeLanguage()
    {
        // The base call comes first so whatever it updates is in place before the labels here are
        // re-announced.
        base.ChangeLanguage();

        // A property added to the names region must also be listed here. Without that, it keeps
        // its old text after a language switch until something else makes the binding read it
        // again.
        OnPropertyChanged(() => FirstName);
        OnPropertyChanged(() => SecondName);
        OnPropertyChanged(() => ThirdName);
        OnPropertyChanged(() => FourthName);
        OnPropertyChanged(() => FifthName);
        OnPropertyChanged(() => SixthName);
        OnPropertyChanged(() => SeventhName);
        OnPropertyChanged(() => EighthName);
        OnPropertyChanged(() => NinthName);
        OnPropertyChanged(() => TenthName);
        OnPropertyChanged(() => EleventhName);
        OnPropertyChanged(() => TwelfthName);
        OnPropertyChanged(() => ThirteenthName);
        OnPropertyChanged(() => FourteenthName);
        OnPropertyChanged(() => FifteenthName);
        OnPropertyChanged(() => SixteenthName);
        OnPropertyChanged(() => SeventeenthName);
    }

    #endregion

    #region private methods

    /// <summary>
    /// Chooses the base ID from the active underneath layer, or 2444 when neither is on, then adds
    /// the offset. With a layer active, one is subtracted first: offset 1 on layer 0 gives 2370,
    /// and offset 3 on layer 1 gives 2382 + 2 = 2384.
    /// </summary>
    private void UpdateNarrowingUnderneathSymbol()
    {
        var symbolId = (Data.PatternData.State.SymbolId)2444;
        // A local copy of the offset is adjusted so the stored property value is never changed by
        // this calculation.
        var val = NarrowingUnderneathOffset;

        // Layer 0 is checked first. The setters keep the flags exclusive, so at most one branch
        // can apply.
        if (IsNarrowingUnderneathLayer0Active)
        {
            symbolId = (Data.PatternData.State.SymbolId)2370;
            // For the layer ranges the decrement makes offset 1 map to the range's base ID,
            // whereas the no-layer case uses base plus offset. With offset 1, the no-layer case
            // gives 2445, but layer 0 gives 2370.
            val--;
        }
        else if (IsNarrowingUnderneathLayer1Active)
        {
            symbolId = (Data.PatternData.State.SymbolId)2382;
            val--;
        }

        // The SymbolId is cast to int before adding, so the sum is computed as an int before being
        // cast back to SymbolId.
        NarrowingUnderneathSymbol.SymbolViewModel = GetSymbolViewModel((Data.PatternData.State.SymbolId)((int)symbolId + val));

        // As in the offset setters, only a selected wrapper is re-submitted through the command,
        // with its new symbol already in place.
        if (NarrowingUnderneathSymbol.IsSelected)
        {
            NarrowingUnderneathSymbol.SelectSymbolCommand.Execute(NarrowingUnderneathSymbol);
        }
    }

    /// <summary>
    /// Same calculation as the underneath variant with bases 2451, 2376 and 2388. For example,
    /// offset 2 gives 2453 with no layer, 2377 on layer 0 and 2389 on layer 1.
    /// </summary>
    private void UpdateNarrowingAboveSymbol()
    {
        var symbolId = (Data.PatternData.State.SymbolId)2451;
        var val = NarrowingAboveOffset;

        if (IsNarrowingAboveLayer0Active)
        {
            symbolId = (Data.PatternData.State.SymbolId)2376;
            val--;
        }
        else if (IsNarrowingAboveLayer1Active)
        {
            symbolId = (Data.PatternData.State.SymbolId)2388;
            val--;
        }

        NarrowingAboveSymbol.SymbolViewModel = GetSymbolViewModel((Data.PatternData.State.SymbolId)((int)symbolId + val));

        if (NarrowingAboveSymbol.IsSelected)
        {
            NarrowingAboveSymbol.SelectSymbolCommand.Execute(NarrowingAboveSymbol);
        }
    }

    /// <summary>
    /// Unlike the narrowing updates, no offset is involved. Each layer state maps to a fixed pair
    /// of IDs: 2458 and 2459 with no layer, 2394 and 2395 on layer 0, and 2396 and 2397 on layer 1.
    /// </summary>
    private void UpdateWideningSymbol()
    {
        // The defaults match the IDs given to the two widening wrappers in the constructor, so
        // turning both layers off restores their initial symbols.
        var symbol1Id = (Data.PatternData.State.SymbolId)2458;
        var symbol2Id = (Data.PatternData.State.SymbolId)2459;

        // The flags are exclusive, so the else-if order matters only as a safeguard. Layer 0 wins
        // if both were ever true.
        if (IsWideningLayer0Active)
        {
            symbol1Id = (Data.PatternData.State.SymbolId)2394;
            symbol2Id = (Data.PatternData.State.SymbolId)2395;
        }
        else if (IsWideningLayer1Active)
        {
            symbol1Id = (Data.PatternData.State.SymbolId)2396;
            symbol2Id = (Data.PatternData.State.SymbolId)2397;
        }

        // Both wrappers are updated before either selection is re-submitted, so the command never
        // runs while the pair shows symbols from different layers.
        Widening1Symbol.SymbolViewModel = GetSymbolViewModel(symbol1Id);
        Widening2Symbol.SymbolViewModel = GetSymbolViewModel(symbol2Id);

        // Each wrapper is checked separately. If both were selected, the command would run twice,
        // first for Widening1Symbol and then for Widening2Symbol.
        if (Widening1Symbol.IsSelected)
        {
            Widening1Symbol.SelectSymbolCommand.Execute(Widening1Symbol);
        }

        if (Widening2Symbol.IsSelected)
        {
            Widening2Symbol.SelectSymbolCommand.Execute(Widening2Symbol);
        }
    }

    #endregion
}
