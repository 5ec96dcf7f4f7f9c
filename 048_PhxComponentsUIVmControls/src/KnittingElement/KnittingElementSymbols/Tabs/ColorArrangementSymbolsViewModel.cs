/*
 * Builds the symbol lists for a color-arrangement symbol panel and keeps some of those symbols in
 * step with numeric settings. The constructor fills fixed collections of symbol wrappers. Each
 * wrapper pairs a symbol view model from GetSymbolViewModel with the parent's SelectSymbolCommand,
 * except the warp rotation list, which uses SelectWarpRotationCommand. It also prepares a warp
 * yarn-carrier color selector. The alternative excess width, the reference-row flag, the layer L0
 * and L1 flags and the reference-number offset each decide symbol IDs: their setters store the
 * value, notify, compute new IDs and swap the wrappers' symbols. A wrapper that is selected has
 * its select command run again. Every collection must exist before the constructor assigns these
 * values, because the setters index into them.
 */
namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols.Tabs;

using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.VmControls.Common.ColorSelection.ColorSelectionParts.Placeholder;
using Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using System.Collections.ObjectModel;

/// <summary>
/// Represents features of the tab "Color-Arrangement" in KnittingElementSymbols.
/// </summary>
public class ColorArrangementSymbolsViewModel : SymbolsViewModel
{
    /// <summary>
    /// Backing field for IsWarpSupported; it stays false unless the parent's state data implements
    /// IColorArrangementStateData and its color arrangement reports warp support.
    /// </summary>
    private bool isWarpSupported;
    /// <summary>
    /// Backing field for AlternativeExcessWidth; the constructor sets it to 21, which points the
    /// wrapper at symbol ID 2721.
    /// </summary>
    private ushort alternativeExcessWidth;
    /// <summary>
    /// Starts true, and the constructor leaves it true even in the KW state.
    /// </summary>
    private bool isLayerUndefinedActive = true;
    /// <summary>
    /// Starts true, so the first SetSymbolId run inside the constructor adds 4000 to the
    /// reference-number IDs and 30 to the increment IDs; the KW branch of the constructor clears
    /// it.
    /// </summary>
    private bool isReferenceRowActive = true;
    /// <summary>
    /// Initially false; when set it adds 2000 to the reference-number layer offset and 10 to the
    /// increment offset in SetSymbolId.
    /// </summary>
    private bool isLayerL0Active;
    /// <summary>
    /// Initially false; when set it adds 3000 to the layer offset and 20 to the increment offset in
    /// SetSymbolId.
    /// </summary>
    private bool isLayerL1Active;
    /// <summary>
    /// Starts at 0, so the constructor's assignment of 21 counts as a change and runs SetSymbolId;
    /// the value is added to the layer base only for the RefNumberNSymbol ID.
    /// </summary>
    private ushort refNumberOffset;

    /// <summary>
    /// Initializes a new instance of the <see cref="ColorArrangementSymbolsViewModel"/> class.
    /// </summary>
    /// <param name="knittingElementSymbolsViewModel">Instance of <see cref="KnittingElementSymbolsViewModel"></see>.</param>
    /// <param name="definitionColorControlViewModel">Instance of <see cref="DefinitionColorControlViewModel"></see>.</param>
    /// <param name="placeholderColorControlViewModel">Instance of <see cref="PlaceholderColorControlViewModel"></see>.</param>
    public ColorArrangementSymbolsViewModel(
        KnittingElementSymbolsViewModel knittingElementSymbolsViewModel,
        DefinitionColorControlViewModel definitionColorControlViewModel,
        PlaceholderColorControlViewModel placeholderColorControlViewModel)
        : base(knittingElementSymbolsViewModel)
    {
        // Both color control view models are only stored and exposed through properties; no other
        // member of this class reads them.
        this.DefinitionColorControlViewModel = definitionColorControlViewModel;
        this.PlaceholderColorControlViewModel = placeholderColorControlViewModel;

        // If StateData does not implement IColorArrangementStateData, IsWarpSupported keeps its
        // default false and no notification is raised.
        if (knittingElementSymbolsViewModel.StateData is IColorArrangementStateData colorArrangementStateData)
        {
            // Goes through the property setter, so a true value raises a change notification
            // during construction, while false equals the default and returns early.
            this.IsWarpSupported = colorArrangementStateData.ColorArrangement.IsWarpSupported;
        }

        // Each wrapper pairs the parent's shared SelectSymbolCommand with a symbol view model
        // looked up once by ID; no member of this class replaces the symbols of this list later.
        this.RowAndColumnSymbols = new Collection<SymbolWrapperViewModel>
        {
            new (
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CFAFF)),
            new (
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CTCFF)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CTCFF1)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CTCFFR)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CTCFFC)),
        };

        // Fixed list of area-definition symbols; the order given here is the order in which the
        // collection exposes them.
        this.CaAreaDefinitionSymbols = new Collection<SymbolWrapperViewModel>
        {
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CAAFF4)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CAAFF3)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CAAFF5)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CAAFF51)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CAAFF52)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CAAFFW)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CTCAFFW)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CAAFF61)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CAAFF62)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CAAFFR)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CTCAFFR)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CAAFFC)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CTCAFFC)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CTCAFFC1)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FFNN)),
        };

        // Fixed racking-parameter symbols, built the same way and never re-pointed by this class.
        this.RackingParameterSymbols = new Collection<SymbolWrapperViewModel>
        {
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CA3V1)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.K2YC)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.KKZC)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CA3V2)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.K2YC1)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.KKZC1)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CA3V3)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.K2YCR)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.KKZCR)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CA3VA)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.CTCFFA)),
        };

        // Twenty fixed row-repetition symbols; none of them depend on the layer or offset
        // settings.
        this.RowRepetitionSymbols = new Collection<SymbolWrapperViewModel>
        {
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSEM)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSLL)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSLLR)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSLLC)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSMM)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSWW)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSGG)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSOO)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSAA)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSVV)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSUU)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSCC)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSBB)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSDD)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSHH)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSNN)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSFF)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSTT)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSKK)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSSS)),
        };

        // RNSZ also appears in WarpRotationSymbols, but here it is paired with
        // SelectSymbolCommand, so picking it from this list and from the warp list goes to
        // different commands.
        this.NeedleRepetitionSymbols = new Collection<SymbolWrapperViewModel>
        {
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RNSL)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RNSLR)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RNSLC)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RNSMS)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RNSZ)),
        };

        // The only list wired to the parent's SelectWarpRotationCommand instead of
        // SelectSymbolCommand.
        this.WarpRotationSymbols = new Collection<SymbolWrapperViewModel>
        {
            new(
                this.KnittingElementSymbolsViewModel.SelectWarpRotationCommand,
                this.GetSymbolViewModel(SymbolId.FAC)),
            new(
                this.KnittingElementSymbolsViewModel.SelectWarpRotationCommand,
                this.GetSymbolViewModel(SymbolId.FAC1)),
            new(
                this.KnittingElementSymbolsViewModel.SelectWarpRotationCommand,
                this.GetSymbolViewModel(SymbolId.FAC2)),
            new(
                this.KnittingElementSymbolsViewModel.SelectWarpRotationCommand,
                this.GetSymbolViewModel(SymbolId.FAC3)),
            new(
                this.KnittingElementSymbolsViewModel.SelectWarpRotationCommand,
                this.GetSymbolViewModel(SymbolId.RNSZ)),
        };

        // SetSymbolId addresses these three wrappers by index 0 to 2 and gives them IDs 8000, 8001
        // and 8002 plus the increment offset, so their count and order must match that method; the
        // symbols chosen here are replaced when the constructor assigns RefNumberOffset.
        this.RefNumberIncrementSymbols = new Collection<SymbolWrapperViewModel>
        {
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSPKTNN)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSPKTNN0)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.RSPKTNN1)),
        };

        // SetSymbolId addresses these twenty wrappers by index 0 to 19 and gives entry i the ID
        // 3001 + i plus the layer offset; the PKTN symbols set here are overwritten by that call
        // during construction.
        this.RefNumberSymbols = new Collection<SymbolWrapperViewModel>
        {
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN1)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN2)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN3)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN4)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN5)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN6)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN7)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN8)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN9)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN10)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN11)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN12)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN13)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN14)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN15)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN16)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN17)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN18)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN19)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.PKTN20)),
        };

        // Thirty-one fixed form-piece symbols, never re-pointed by this class.
        this.CaFormPieceSymbols = new Collection<SymbolWrapperViewModel>
        {
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP1)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP2)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP3)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP4)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP5)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP6)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP7)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP8)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP9)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP10)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP11)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP12)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP13)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP14)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP15)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP16)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP17)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP18)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP19)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP20)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP21)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP22)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP23)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP24)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP25)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP26)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP27)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP28)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP29)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP30)),
            new(
                this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
                this.GetSymbolViewModel(SymbolId.FREP31)),
        };

        // Starts on RSPKT but is re-pointed to 3000 + layer offset + RefNumberOffset as soon as
        // the offset assignment below runs SetSymbolId.
        this.RefNumberNSymbol = new SymbolWrapperViewModel(
            this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
            this.GetSymbolViewModel(SymbolId.RSPKT));

        // Must come after RefNumberNSymbol, RefNumberSymbols and RefNumberIncrementSymbols are
        // created, because the setter's SetSymbolId call dereferences all of them. With the
        // reference row on and no layers this gives 3000 + 4000 + 21 = 7021 for RefNumberNSymbol,
        // 7001 to 7020 for the reference numbers and 8030 to 8032 for the increments.
        this.RefNumberOffset = 21;

        // The RSN symbol is only an initial value; the width assignment below replaces it.
        this.AlternativeExcessWidthSymbol = new SymbolWrapperViewModel(
            this.KnittingElementSymbolsViewModel.SelectSymbolCommand,
            this.GetSymbolViewModel(SymbolId.RSN));

        // The setter needs AlternativeExcessWidthSymbol to exist; 0 to 21 is a change, so the
        // wrapper switches to symbol 2700 + 21 = 2721.
        this.AlternativeExcessWidth = 21;

        // The object initializer sets every display flag before Init is called. The selector shows
        // yarn-carrier colors with their show-all check box and palette commands, hides the other
        // color kinds, and is bound to the WarpYcColor drawing attribute of the global status.
        this.WarpYcColorSelectionViewModel = new ColorSelectionViewModel
        {
            UseExpandedInfosFromGlobalSettings = false,
            ShowOpenMultiSystemColorToolWindow = false,
            ShowOpenPlatingColorToolWindow = false,
            IsWithGlobalStatusSynchronized = true,
            ShowEmptyColor = false,
            ShowYarnColor = false,
            ShowMagazineColor = false,
            ShowTechnicalColor = false,
            ShowYarnCarrierColor = true,
            ShowYarnCarrierShowAllCheckBox = true,
            ShowColorPaletteCommands = true,
            CanCreateSubColors = false,
            DrawingAttributeKindInGlobalStatus = DrawingAttributeKind.WarpYcColor,
        };

        // Init receives the parent's pattern project data after the flags above are already in
        // place.
        this.WarpYcColorSelectionViewModel.Init(knittingElementSymbolsViewModel.PatternProjectDataViewModel);

        // Both assignments in this block go through setters that rerun SetSymbolId, so the IDs are
        // recomputed twice. The first pass, with no offsets, gives 3001 to 3020, 3021 and 8000 to
        // 8002; the second applies L0.
        if (this.KnittingElementSymbolsViewModel.StateData.IsStateKw)
        {
            // RZ (reference row of form piece cell areas) not available in base KW.
            this.IsReferenceRowActive = false;
            // With only L0 on, the layer offset is 2000 and the increment offset 10, giving 5001
            // to 5020, RefNumberNSymbol 5021 and increments 8010 to 8012.
            this.IsLayerL0Active = true;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether warp is supported.
    /// </summary>
    public bool IsWarpSupported
    {
        get => this.isWarpSupported;
        set
        {
            // Equal values return early, so redundant assignments raise no notification.
            if (this.isWarpSupported == value)
            {
                return;
            }

            this.isWarpSupported = value;
            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the alternative excess width value.
    /// </summary>
    public ushort AlternativeExcessWidth
    {
        get => this.alternativeExcessWidth;
        set
        {
            // Unchanged values are skipped, so the symbol lookup and the re-selection below run
            // only on a real change.
            if (this.AlternativeExcessWidth != value)
            {
                this.alternativeExcessWidth = value;
                this.OnAutoPropertyChanged();
                // The ID is 2700 plus the width; the int sum is cast to ushort, so it wraps modulo
                // 65536 for widths above 62835, while 21 gives 2721.
                this.AlternativeExcessWidthSymbol.SymbolViewModel = this.GetSymbolViewModel(
                    (SymbolId)(ushort)(2700 + value));

                // The command runs again only for a selected wrapper, with the wrapper itself as
                // argument, so the command is invoked with the symbol just assigned; an unselected
                // wrapper only receives the new symbol.
                if (this.AlternativeExcessWidthSymbol.IsSelected)
                {
                    this.AlternativeExcessWidthSymbol.SelectSymbolCommand.Execute(
                        this.AlternativeExcessWidthSymbol);
                }
            }
        }
    }

    /// <summary>
    /// Gets the alternative excess width symbol.
    /// </summary>
    public SymbolWrapperViewModel AlternativeExcessWidthSymbol { get; }

    /// <summary>
    /// Gets a collection of <see cref="SymbolWrapperViewModel"/> for area definitions.
    /// </summary>
    public Collection<SymbolWrapperViewModel> CaAreaDefinitionSymbols { get; }

    /// <summary>
    /// Gets the definition color control view model.
    /// </summary>
    public DefinitionColorControlViewModel DefinitionColorControlViewModel { get; }

    /// <summary>
    /// Gets the placeholder color control view model.
    /// </summary>
    public PlaceholderColorControlViewModel PlaceholderColorControlViewModel { get; }

    /// <summary>
    /// Gets or sets a value indicating whether layer L0 is active.
    /// </summary>
    public bool IsLayerL0Active
    {
        get => this.isLayerL0Active;
        set
        {
            // On change the setter notifies first and then recomputes all reference-number and
            // increment symbols, where L0 contributes 2000 and 10.
            if (this.IsLayerL0Active != value)
            {
                this.isLayerL0Active = value;
                this.OnAutoPropertyChanged();
                this.SetSymbolId();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether layer L1 is active.
    /// </summary>
    public bool IsLayerL1Active
    {
        get => this.isLayerL1Active;
        set
        {
            // Same pattern as L0; L1 contributes 3000 to the layer offset and 20 to the increment
            // offset.
            if (this.IsLayerL1Active != value)
            {
                this.isLayerL1Active = value;
                this.OnAutoPropertyChanged();
                this.SetSymbolId();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether layer undefined is active
    /// </summary>
    public bool IsLayerUndefinedActive
    {
        get => this.isLayerUndefinedActive;
        set
        {
            // A change here also reruns SetSymbolId, which runs the select command again for any
            // selected reference-number or increment wrapper.
            if (this.IsLayerUndefinedActive != value)
            {
                this.isLayerUndefinedActive = value;
                this.OnAutoPropertyChanged();
                this.SetSymbolId();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether reference row is active.
    /// </summary>
    public bool IsReferenceRowActive
    {
        get => this.isReferenceRowActive;
        set
        {
            // The reference row contributes 4000 and 30; the KW branch of the constructor clears
            // this flag through this setter.
            if (this.IsReferenceRowActive != value)
            {
                this.isReferenceRowActive = value;
                this.OnAutoPropertyChanged();
                this.SetSymbolId();
            }
        }
    }

    /// <summary>
    /// Gets a collection of <see cref="SymbolWrapperViewModel"/> for needle repetition symbols.
    /// </summary>
    public Collection<SymbolWrapperViewModel> NeedleRepetitionSymbols { get; }

    /// <summary>
    /// Gets a collection of <see cref="SymbolWrapperViewModel"/> for racking parameters.
    /// </summary>
    public Collection<SymbolWrapperViewModel> RackingParameterSymbols { get; }

    /// <summary>
    /// Gets a collection of <see cref="SymbolWrapperViewModel"/> for reference number increments.
    /// </summary>
    public Collection<SymbolWrapperViewModel> RefNumberIncrementSymbols { get; }

    /// <summary>
    /// Gets the reference number N symbol.
    /// </summary>
    public SymbolWrapperViewModel RefNumberNSymbol { get; }

    /// <summary>
    /// Gets or sets the reference number offset.
    /// </summary>
    public ushort RefNumberOffset
    {
        get => this.refNumberOffset;
        set
        {
            // The offset only enters the RefNumberNSymbol ID, but the setter reruns all of
            // SetSymbolId, so all twenty-four dependent wrappers are reassigned.
            if (this.RefNumberOffset != value)
            {
                this.refNumberOffset = value;
                this.OnAutoPropertyChanged();
                this.SetSymbolId();
            }
        }
    }

    /// <summary>
    /// Gets a collection of <see cref="SymbolWrapperViewModel"/> for reference number.
    /// </summary>
    public Collection<SymbolWrapperViewModel> RefNumberSymbols { get; }

    /// <summary>
    /// Gets a collection of <see cref="SymbolWrapperViewModel"/> for row and column symbols.
    /// </summary>
    public Collection<SymbolWrapperViewModel> RowAndColumnSymbols { get; }

    /// <summary>
    /// Gets a collection of <see cref="SymbolWrapperViewModel"/> for row repetition symbols.
    /// </summary>
    public Collection<SymbolWrapperViewModel> RowRepetitionSymbols { get; }

    /// <summary>
    /// Gets a collection of <see cref="SymbolWrapperViewModel"/> for warp rotation symbols.
    /// </summary>
    public Collection<SymbolWrapperViewModel> WarpRotationSymbols { get; }

    /// <summary>
    /// Gets the warp info yc color selection view model.
    /// </summary>
    public ColorSelectionViewModel WarpYcColorSelectionViewModel { get; }

    /// <summary>
    /// Gets a collection of <see cref="SymbolWrapperViewModel"/> for cell area form piece symbols.
    /// </summary>
    public Collection<SymbolWrapperViewModel> CaFormPieceSymbols { get; }

    /// <summary>
    /// Recomputes the symbols of RefNumberNSymbol, the twenty RefNumberSymbols and the three
    /// RefNumberIncrementSymbols from the reference-row, L0 and L1 flags and RefNumberOffset. It
    /// then runs the select command again for each of those wrappers that is selected. It relies on
    /// the list sizes set in the constructor and does not touch AlternativeExcessWidthSymbol.
    /// </summary>
    private void SetSymbolId()
    {
        // Layer contributions add up: reference row 4000, L0 2000, L1 3000, so the layer offset
        // ranges from 0 to 9000.
        ushort layerOffset = 0;
        // Increment contributions add up the same way, 30, 10 and 20, so this offset ranges from 0
        // to 60.
        ushort refNumberIncrementOffset = 0;

        // Plain assignment instead of addition gives the same result here, because both locals are
        // still zero.
        if (this.IsReferenceRowActive)
        {
            layerOffset = 4000;
            refNumberIncrementOffset = 30;
        }

        // For example, reference row plus L0 gives a layer offset of 6000 and an increment offset
        // of 40.
        if (this.IsLayerL0Active)
        {
            layerOffset += 2000;
            refNumberIncrementOffset += 10;
        }

        // All three flags give 9000 and 60; L0 with L1 and the reference row off gives 5000 and
        // 30.
        if (this.IsLayerL1Active)
        {
            layerOffset += 3000;
            refNumberIncrementOffset += 20;
        }

        // 3000 plus the layer offset plus RefNumberOffset is cast to ushort and so wraps modulo
        // 65536; with offset 21 the reference row alone gives 7021, and all three flags give
        // 12021.
        this.RefNumberNSymbol.SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(ushort)((ushort)(3000 + layerOffset) + this.RefNumberOffset));

        // Entry i receives 3001 + i + layerOffset, so each flag combination maps to one block of
        // twenty consecutive IDs, such as 10001 to 10020 for reference row with L1.
        this.RefNumberSymbols[0].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3001 + layerOffset));
        this.RefNumberSymbols[1].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3002 + layerOffset));
        this.RefNumberSymbols[2].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3003 + layerOffset));
        this.RefNumberSymbols[3].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3004 + layerOffset));
        this.RefNumberSymbols[4].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3005 + layerOffset));
        this.RefNumberSymbols[5].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3006 + layerOffset));
        this.RefNumberSymbols[6].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3007 + layerOffset));
        this.RefNumberSymbols[7].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3008 + layerOffset));
        this.RefNumberSymbols[8].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3009 + layerOffset));
        this.RefNumberSymbols[9].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3010 + layerOffset));
        this.RefNumberSymbols[10].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3011 + layerOffset));
        this.RefNumberSymbols[11].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3012 + layerOffset));
        this.RefNumberSymbols[12].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3013 + layerOffset));
        this.RefNumberSymbols[13].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3014 + layerOffset));
        this.RefNumberSymbols[14].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3015 + layerOffset));
        this.RefNumberSymbols[15].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3016 + layerOffset));
        this.RefNumberSymbols[16].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3017 + layerOffset));
        this.RefNumberSymbols[17].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3018 + layerOffset));
        this.RefNumberSymbols[18].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3019 + layerOffset));
        this.RefNumberSymbols[19].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(3020 + layerOffset));

        // Three consecutive increment IDs start at 8000 plus the increment offset, such as 8040 to
        // 8042 for reference row with L0.
        this.RefNumberIncrementSymbols[0].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(8000 + refNumberIncrementOffset));
        this.RefNumberIncrementSymbols[1].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(8001 + refNumberIncrementOffset));
        this.RefNumberIncrementSymbols[2].SymbolViewModel = this.GetSymbolViewModel(
            (SymbolId)(8002 + refNumberIncrementOffset));

        // Re-selection starts only after every symbol has been replaced, so each re-executed
        // command receives a wrapper already carrying its new symbol; the order is the N symbol,
        // then reference numbers 0 to 19, then increments 0 to 2.
        if (this.RefNumberNSymbol.IsSelected)
        {
            this.RefNumberNSymbol.SelectSymbolCommand.Execute(this.RefNumberNSymbol);
        }

        // Each reference-number wrapper is checked on its own, so several selected wrappers each
        // cause a separate command execution.
        if (this.RefNumberSymbols[0].IsSelected)
        {
            this.RefNumberSymbols[0].SelectSymbolCommand.Execute(this.RefNumberSymbols[0]);
        }

        if (this.RefNumberSymbols[1].IsSelected)
        {
            this.RefNumberSymbols[1].SelectSymbolCommand.Execute(this.RefNumberSymbols[1]);
        }

        if (this.RefNumberSymbols[2].IsSelected)
        {
            this.RefNumberSymbols[2].SelectSymbolCommand.Execute(this.RefNumberSymbols[2]);
        }

        if (this.RefNumberSymbols[3].IsSelected)
        {
            this.RefNumberSymbols[3].SelectSymbolCommand.Execute(this.RefNumberSymbols[3]);
        }

        if (this.RefNumberSymbols[4].IsSelected)
        {
            this.RefNumberSymbols[4].SelectSymbolCommand.Execute(this.RefNumberSymbols[4]);
        }

        if (this.RefNumberSymbols[5].IsSelected)
        {
            this.RefNumberSymbols[5].SelectSymbolCommand.Execute(this.RefNumberSymbols[5]);
        }

        if (this.RefNumberSymbols[6].IsSelected)
        {
            this.RefNumberSymbols[6].SelectSymbolCommand.Execute(this.RefNumberSymbols[6]);
        }

        if (this.RefNumberSymbols[7].IsSelected)
        {
            this.RefNumberSymbols[7].SelectSymbolCommand.Execute(this.RefNumberSymbols[7]);
        }

        if (this.RefNumberSymbols[8].IsSelected)
        {
            this.RefNumberSymbols[8].SelectSymbolCommand.Execute(this.RefNumberSymbols[8]);
        }

        if (this.RefNumberSymbols[9].IsSelected)
        {
            this.RefNumberSymbols[9].SelectSymbolCommand.Execute(this.RefNumberSymbols[9]);
        }

        if (this.RefNumberSymbols[10].IsSelected)
        {
            this.RefNumberSymbols[10].SelectSymbolCommand.Execute(this.RefNumberSymbols[10]);
        }

        if (this.RefNumberSymbols[11].IsSelected)
        {
            this.RefNumberSymbols[11].SelectSymbolCommand.Execute(this.RefNumberSymbols[11]);
        }

        if (this.RefNumberSymbols[12].IsSelected)
        {
            this.RefNumberSymbols[12].SelectSymbolCommand.Execute(this.RefNumberSymbols[12]);
        }

        if (this.RefNumberSymbols[13].IsSelected)
        {
            this.RefNumberSymbols[13].SelectSymbolCommand.Execute(this.RefNumberSymbols[13]);
        }

        if (this.RefNumberSymbols[14].IsSelected)
        {
            this.RefNumberSymbols[14].SelectSymbolCommand.Execute(this.RefNumberSymbols[14]);
        }

        if (this.RefNumberSymbols[15].IsSelected)
        {
            this.RefNumberSymbols[15].SelectSymbolCommand.Execute(this.RefNumberSymbols[15]);
        }

        if (this.RefNumberSymbols[16].IsSelected)
        {
            this.RefNumberSymbols[16].SelectSymbolCommand.Execute(this.RefNumberSymbols[16]);
        }

        if (this.RefNumberSymbols[17].IsSelected)
        {
            this.RefNumberSymbols[17].SelectSymbolCommand.Execute(this.RefNumberSymbols[17]);
        }

        if (this.RefNumberSymbols[18].IsSelected)
        {
            this.RefNumberSymbols[18].SelectSymbolCommand.Execute(this.RefNumberSymbols[18]);
        }

        if (this.RefNumberSymbols[19].IsSelected)
        {
            this.RefNumberSymbols[19].SelectSymbolCommand.Execute(this.RefNumberSymbols[19]);
        }

        // The increment wrappers are handled last, with the same check.
        if (this.RefNumberIncrementSymbols[0].IsSelected)
        {
            this.RefNumberIncrementSymbols[0].SelectSymbolCommand.Execute(this.RefNumberIncrementSymbols[0]);
        }

        if (this.RefNumberIncrementSymbols[1].IsSelected)
        {
            this.RefNumberIncrementSymbols[1].SelectSymbolCommand.Execute(this.RefNumberIncrementSymbols[1]);
        }

        if (this.RefNumberIncrementSymbols[2].IsSelected)
        {
            this.RefNumberIncrementSymbols[2].SelectSymbolCommand.Execute(this.RefNumberIncrementSymbols[2]);
        }
    }
}
