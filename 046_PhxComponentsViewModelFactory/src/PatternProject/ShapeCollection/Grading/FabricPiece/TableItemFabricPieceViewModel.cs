#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.FabricPiece;

/// <summary>
/// Table item view model for <see cref="ITableItemRefFabricPiece"/>.
/// </summary>
[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemFabricPieceViewModel : TableItemRefBaseViewModel<TableFabricPieceViewModel, ITableItemRefFabricPiece>, ITableItemFabricPieceViewModel
{
    private readonly UiWeakEvent _itemChangedUiWeakEvent = new("TableItemFabricPiece - ItemChange");

    private ITableItemGradingPointViewModel? _originGradingPointViewModel;

    private StartDataRefViewModel? _startDataRefViewModel;

    private ITableItemStitchDensityViewModel? _stitchDensityPatternViewModel;

    private ITableItemStitchDensityViewModel? _stitchDensityStartViewModel;

    private KnittingActionIdentifierViewModel? _fillingKnittingActionIdentifierViewModel;

    private ITableItemColorViewModel? _patternColorViewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemFabricPieceViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">Parent view model of this item.</param>
    /// <param name="tableDataItem">Table data item that is represented by this item.</param>
    public TableItemFabricPieceViewModel(TableFabricPieceViewModel parentViewModel, ITableItemRefFabricPiece tableDataItem)
        : base(parentViewModel, tableDataItem)
    {
        // Paired with the unsubscribe in Cleanup. Without that, the data item would keep this view
        // model reachable.
        DataItem.TableItemChanged += OnTableItemChanged;
    }

    /// <summary>
    /// Sets highlight mouse over value of view model.
    /// </summary>
    /// <param name="value"><see langword="true"/> if highlighting should be visible; otherwise, <see langword="false"/>.</param>
    public override void SetHighlightMouseOver(bool value)
    {
        base.SetHighlightMouseOver(value);
        // Propagates the hover highlight to every related view model. Lookups that found nothing
        // are skipped through the null-conditional calls.
        FillingKnittingActionIdentifierViewModel.KnittingActionViewModel?.SetHighlightMouseOver(value);
        StartDataRefViewModel.DoublingKnittingActionIdentifierViewModel.KnittingActionViewModel?.SetHighlightMouseOver(value);
        StartDataRefViewModel.DoublingKnittingActionIdentifierViewModel.KnittingActionViewModel?.SetHighlightMouseOver(value);
        StartDataRefViewModel.InverseDoublingKnittingActionIdentifierViewModel.KnittingActionViewModel?.SetHighlightMouseOver(value);
        StartDataRefViewModel.StartKnittingActionIdentifierViewModel.KnittingActionViewModel?.SetHighlightMouseOver(value);
        StitchDensityPatternViewModel?.SetHighlightMouseOver(value);
        StitchDensityStartViewModel?.SetHighlightMouseOver(value);
        PatternColorViewModel?.SetHighlightMouseOver(value);
    }

    /// <summary>
    /// Gets string for debugging purpose.
    /// </summary>
    public string DebuggerDisplay => $"{nameof(TableItemFabricPieceViewModel)} {nameof(Name)} : {Name}";

    /// <summary>
    /// Gets or sets number of pieces to knit;
    /// </summary>
    public ushort CountOfPiecesToKnit
    {
        get => DataItem.CountOfPiecesToKnit;
        set
        {
            // Writing only on an actual change keeps no-op edits out of the undo history. Most
            // setters below follow the same guard.
            if (CountOfPiecesToKnit != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.CountOfPiecesToKnit = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets name of the table item.
    /// </summary>
    public string Name
    {
        // The stored name is a GID resolved through the translation manager. The setter's
        // comparison therefore runs against the translated text of the current language.
        get => TranslationManager.GetTextByGID(DataItem.Name);
        set
        {
            // Empty or whitespace-only input is ignored silently. No transaction is opened and the
            // stored name keeps its old value.
            if (Name != value
                && !string.IsNullOrWhiteSpace(value))
            {
                // Name changes use the DefaultInsert transaction id, not DefaultChangeValue like
                // most other setters.
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultInsert, () => DataItem.Name = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets description of the table item.
    /// </summary>
    public string Description
    {
        get => DataItem.Description;
        set
        {
            if (Description != value)
            {
                // Description changes use the DefaultExecute transaction id.
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultExecute, () => DataItem.Description = value);
            }
        }
    }

    /// <summary>
    /// Gets validator that checks the <see cref="ITableItemRefFabricPiece.Name"/>.
    /// Uniqueness and empty check.
    /// </summary>
    public Validator NameValidation
    {
        get
        {
            // A new validator is built on each get. Raising PropertyChanged for NameValidation is
            // enough to make the UI pick up a fresh denied-name list.
            Validator validator = new();
            validator.AddRule(new DenyEmptyValueRule());
            // This list bans '_' but the one in EmptyNameValidation does not. Otherwise the two
            // sets match.
            BannedStringRule bannedStringRule = new()
            {
                BannedChars = "*/%&()[]={}!(\"§$`´@<>|;:._~^°",
            };
            validator.AddRule(bannedStringRule);
            DenyValuesRule denyValues = new();
            // Compares translated display names, the same form the Name getter returns, not the
            // raw stored values.
            List<string> names = ParentViewModel.Items.Select(itm => itm.Name).ToList();
            // Removes this item's own name so it does not clash with itself. List.Remove drops
            // only the first match. With names [A, B, A] and own name A, the denied list becomes
            // [B, A], so a shared duplicate name stays denied.
            names.Remove(Name);
            denyValues.DeniedValues = names;
            validator.AddRule(denyValues);
            return validator;
        }
    }

    /// <summary>
    /// Gets validator that checks the <see cref="ITableItemRefFabricPiece.Name"/> for empty values only.
    /// </summary>
    public Validator EmptyNameValidation
    {
        get
        {
            Validator validator = new();
            validator.AddRule(new DenyEmptyValueRule());
            BannedStringRule bannedStringRule = new()
            {
                BannedChars = "*/%&()[]={}!(\"§$`´@<>|;:.~^°",
            };
            validator.AddRule(bannedStringRule);
            return validator;
        }
    }

    /// <summary>
    /// Gets or sets DistanceOfShapePartsInNeedles from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public ushort DistanceLeftRight
    {
        get => DataItem.DistanceOfShapePartsInNeedles;
        set
        {
            if (DistanceLeftRight != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.DistanceOfShapePartsInNeedles = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets FillKnittingElementOrNeedleAction from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public UnionKeKeyOrId FillKnittingElementOrNeedleAction
    {
        get => DataItem.FillKnittingElementOrNeedleAction;
        set
        {
            if (FillKnittingElementOrNeedleAction != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.FillKnittingElementOrNeedleAction = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets <see cref="UnionKeyOrId"/> for the fill pattern by the fabric piece.
    /// </summary>
    public UnionKeyOrId FillPatternElement
    {
        get => DataItem.FillPatternElement;
        set
        {
            if (FillPatternElement != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.FillPatternElement = value);
            }
        }
    }

    /// <summary>
    /// Gets a <see cref="IKnittingActionIdentifierViewModel"/>, which is defined by the FillKnittingElementOrNeedleAction or by the FillPatternElement.
    /// </summary>
    public IKnittingActionIdentifierViewModel FillingKnittingActionIdentifierViewModel
    {
        get
        {
            // Created lazily on first access. After that it is updated in place by
            // UpdateFillingKnittingAction rather than replaced.
            if (_fillingKnittingActionIdentifierViewModel is null)
            {
                // The needle action takes precedence. The pattern element is used only when the
                // needle action is empty, and then isPatternElement tells the identifier which
                // kind it holds.
                UnionKeKeyOrId unionKeKeyOrId = FillKnittingElementOrNeedleAction;
                bool isPatternElement = false;
                if (unionKeKeyOrId.IsEmpty)
                {
                    unionKeKeyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(FillPatternElement);
                    isPatternElement = true;
                }

                // The repository collection is reached four parent levels up from this item.
                _fillingKnittingActionIdentifierViewModel = new KnittingActionIdentifierViewModel(ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.RepositoryCollectionViewModel, unionKeKeyOrId, isPatternElement, false);
            }

            return _fillingKnittingActionIdentifierViewModel;
        }
    }

    /// <summary>
    /// Re-derives the filling identifier with the same precedence as the getter. If the identifier
    /// has never been created, nothing happens, and the getter later builds it from the current
    /// values.
    /// </summary>
    private void UpdateFillingKnittingAction()
    {
        UnionKeKeyOrId unionKeKeyOrId = FillKnittingElementOrNeedleAction;
        bool isPatternElement = false;
        if (unionKeKeyOrId.IsEmpty)
        {
            unionKeKeyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(FillPatternElement);
            isPatternElement = true;
        }

        // The existing instance is mutated so that bindings holding it stay attached.
        if (_fillingKnittingActionIdentifierViewModel is not null)
        {
            _fillingKnittingActionIdentifierViewModel.IsPatternElement = isPatternElement;
            _fillingKnittingActionIdentifierViewModel.UnionKeKeyOrId = unionKeKeyOrId;
        }
    }

    /// <summary>
    /// Gets or sets gauge id from <see cref="ITableItemRefFabricPiece"/>
    /// </summary>
    public byte GaugeId
    {
        get => DataItem.GaugeId;
        set
        {
            if (GaugeId != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.GaugeId = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets IsPrintShape from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public bool IsPrintShape
    {
        get => DataItem.IsPrintShape;
        set
        {
            if (IsPrintShape != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.IsPrintShape = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets IsShapeWithSeparation from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public bool IsShapeWithSeparation
    {
        get => DataItem.IsShapeWithSeparation;
        set
        {
            if (IsShapeWithSeparation != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.IsShapeWithSeparation = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets IsShowAndUseShape from <see cref="ITableItemRefFabricPiece"/>;
    /// </summary>
    public bool IsShowAndUseShape
    {
        get => DataItem.IsShowAndUseShape;
        set
        {
            if (IsShowAndUseShape != value)
            {
                // This is the only setter here that records a HardChange transaction.
                TransactionManagerHelper.UseTransaction(TransactionId.HardChange, () => DataItem.IsShowAndUseShape = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets ItemColor from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public DataColor ItemColor
    {
        get => DataItem.ItemColor;
        set
        {
            if (ItemColor != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.ItemColor = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets KnittingTechnology from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public KnittingTechnology KnittingTechnology
    {
        get => DataItem.KnittingTechnology;
        set
        {
            if (KnittingTechnology != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.KnittingTechnology = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets <see cref="LinkingRowPositionKind"/> from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public LinkingRowPositionKind LinkingRowPosition
    {
        get => DataItem.LinkingRowPosition;
        set
        {
            if (LinkingRowPosition != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.LinkingRowPosition = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets LinkingRowStitchLengthKey from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public Key16 LinkingRowStitchLengthKey
    {
        get => DataItem.LinkingRowStitchLengthKey;
        set
        {
            if (!LinkingRowStitchLengthKey.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.LinkingRowStitchLengthKey = value);
            }
        }
    }

    /// <summary>
    /// Gets origin grading point of the item to be edited.
    /// </summary>
    public ITableItemGradingPointViewModel? OriginGradingPointViewModel
    {
        // A found result is cached until the Key changes or Cleanup runs. While no match exists,
        // ??= leaves the field null, so each access searches again.
        get => _originGradingPointViewModel ??= ParentViewModel.ParentViewModel.TableGradingPointViewModel.Items.FirstOrDefault(itm => itm.FabricPieceKey.Equals(Key) && false /* itm.OriginKind == OriginKind.StitchDensity: other version */);
    }

    /// <summary>
    /// Gets <see cref="IProtectionRowsRef"/> of the item to be edited.
    /// </summary>
    public IProtectionRowsRef ProtectionRowsRef
    {
        get => DataItem.ProtectionRowsRef;
    }

    /// <summary>
    /// Gets or sets RotationAngle from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public int RotationAngle
    {
        get => DataItem.RotationAngle;
        set
        {
            if (RotationAngle != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.RotationAngle = value);
            }
        }
    }

    /// <summary>
    /// Gets <see cref="IShapeCollectionViewModel"/> of the item to be edited.
    /// </summary>
    public IShapeCollectionViewModel ShapeCollectionViewModel
    {
        // The shape collection is three parent levels up from this item.
        get => ParentViewModel.ParentViewModel.ParentViewModel;
    }

    /// <summary>
    /// Gets or sets <see cref="SingleShapeKind"/> from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public SingleShapeKind ShapeKind
    {
        get => DataItem.ShapeKind;
        set
        {
            if (ShapeKind != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.ShapeKind = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets PositionAtBody from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public SingleShapePositionAtBody PositionAtBody
    {
        get => DataItem.PositionAtBody;
        set
        {
            if (PositionAtBody != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.PositionAtBody = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets <see cref="Guid"/> from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public Guid ShapeTypeControlId
    {
        get => DataItem.ShapeTypeControlId;
        set
        {
            if (ShapeTypeControlId != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.ShapeTypeControlId = value);
            }
        }
    }

    /// <summary>
    /// Gets <see cref="StartData"/> of the item to be edited.
    /// </summary>
    public IStartData StartData
    {
        get => DataItem.StartData;
    }

    /// <summary>
    /// Gets <see cref="IStartDataRefViewModel"/> of the item to be edited.
    /// </summary>
    public IStartDataRefViewModel StartDataRefViewModel
    {
        // Created lazily over the current StartData. Cleanup disposes it through its own Cleanup.
        get => _startDataRefViewModel ??= new StartDataRefViewModel(ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel, StartData);
    }

    /// <summary>
    /// Gets or sets StitchDensityPatternKey from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public Key16 StitchDensityPatternKey
    {
        get => DataItem.StitchDensityPatternKey;
        set
        {
            if (!StitchDensityPatternKey.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.StitchDensityPatternKey = value);
            }
        }
    }

    /// <summary>
    /// Gets <see cref="ITableItemStitchDensityViewModel"/> of the StitchDensityPatternKey.
    /// </summary>
    public ITableItemStitchDensityViewModel? StitchDensityPatternViewModel
    {
        // Cached once found and reset only when StitchDensityPatternKey changes or on Cleanup.
        // While null, each access repeats the search.
        get => _stitchDensityPatternViewModel ??= ParentViewModel.ParentViewModel.TableStitchDensityViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(StitchDensityPatternKey));
    }

    /// <summary>
    /// Gets or sets StitchDensityStartKey from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public Key16 StitchDensityStartKey
    {
        get => DataItem.StitchDensityStartKey;
        set
        {
            if (!StitchDensityStartKey.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.StitchDensityStartKey = value);
            }
        }
    }

    /// <summary>
    /// Gets <see cref="ITableItemStitchDensityViewModel"/> of the StitchDensityStartKey.
    /// </summary>
    public ITableItemStitchDensityViewModel? StitchDensityStartViewModel
    {
        // Cached once found and reset only when StitchDensityStartKey changes or on Cleanup. While
        // null, each access repeats the search.
        get => _stitchDensityStartViewModel ??= ParentViewModel.ParentViewModel.TableStitchDensityViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(StitchDensityStartKey));
    }

    /// <summary>
    /// Gets <see cref="ITableFabricPieceViewModel"/> of the item to be edited.
    /// </summary>
    public ITableFabricPieceViewModel TableFabricPieceViewModel
    {
        get => ParentViewModel;
    }

    /// <summary>
    /// Gets or sets indicator for uneven width from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public bool IsUnevenNumberedWidth
    {
        get => DataItem.IsUnevenNumberedWidth;
        set
        {
            if (IsUnevenNumberedWidth != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.IsUnevenNumberedWidth = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets indicator for uneven width calculation from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public bool IsUnevenWidthAvailable
    {
        get => DataItem.IsUnevenWidthAvailable;
        set
        {
            if (IsUnevenWidthAvailable != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.IsUnevenWidthAvailable = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets the feature for uneven width 1x1
    /// </summary>
    public bool IsUnevenFor1x1
    {
        get => DataItem.IsUnevenFor1x1;
        set
        {
            if (IsUnevenFor1x1 != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.IsUnevenFor1x1 = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets VerticalReferenceGradingPointKey from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public Key16 VerticalReferenceGradingPointKey
    {
        get => DataItem.VerticalReferenceGradingPointKey;
        set
        {
            if (!VerticalReferenceGradingPointKey.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.VerticalReferenceGradingPointKey = value);
            }
        }
    }

    /// <summary>
    /// Gets <see cref="ITableItemGradingPointViewModel"/> of the VerticalReferenceGradingPointKey.
    /// </summary>
    public ITableItemGradingPointViewModel? VerticalReferenceGradingPointViewModel
    {
        // Not cached, so every access searches the grading point table for the current key.
        get => ParentViewModel.ParentViewModel.TableGradingPointViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(VerticalReferenceGradingPointKey));
    }

    /// <summary>
    /// Gets or sets PatternColorKey from <see cref="ITableItemRefFabricPiece"/>.
    /// </summary>
    public Key16 PatternColorKey
    {
        get => DataItem.PatternColorKey;
        set
        {
            if (!PatternColorKey.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.PatternColorKey = value);
            }
        }
    }

    /// <summary>
    /// Gets <see cref="ITableItemColorViewModel"/> of the PatternColorKey.
    /// </summary>
    public ITableItemColorViewModel? PatternColorViewModel
    {
        // Cached once found and reset only when PatternColorKey changes or on Cleanup. The colour
        // table is reached three parent levels up.
        get => _patternColorViewModel ??= ParentViewModel.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(PatternColorKey));
    }

    /// <inheritdoc/>
    public event EventHandler<EventArgs<TableItemRefFabricPieceProperties>> ItemChanged
    {
        add => _itemChangedUiWeakEvent.Add(value);
        remove => _itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// This method is executed, when the LanguageController change the language.
    /// </summary>
    public override void ChangeLanguage()
    {
        // The displayed name depends on the active language, so it is re-raised even though the
        // stored GID did not change.
        OnPropertyChanged(() => Name);
        ((StartDataRefViewModel)StartDataRefViewModel).ChangeLanguage();
        base.ChangeLanguage();
    }

    /// <summary>
    /// Get all <see cref="ISingleShapeDataViewModel"/> for this fabric piece.
    /// This method is needed for preview drawer and single shape interactions.
    /// </summary>
    /// <returns>A list of <see cref="ISingleShapeDataViewModel"/>.</returns>
    public IEnumerable<ISingleShapeDataViewModel> GetSingleShapeViewModels()
    {
        List<ISingleShapeDataViewModel> singleShapeViewModels = [];
        // Collects at most one single shape per shape size, taking the first match for this
        // piece's key. Sizes without this piece are skipped, and the result follows the order of
        // ShapeSizeCollection.
        foreach (IShapeSizeDataViewModel shapeSizeDataViewModel in ParentViewModel.ParentViewModel.ParentViewModel.ShapeSizeCollection)
        {
            ISingleShapeDataViewModel? singleShapeViewModel = shapeSizeDataViewModel.SingleShapeCollection.FirstOrDefault(singleShapeViewModel => singleShapeViewModel.FabricPieceKey.Equals(Key));
            if (singleShapeViewModel is not null)
            {
                singleShapeViewModels.Add(singleShapeViewModel);
            }
        }

        return singleShapeViewModels;
    }

    /// <summary>
    /// Gets the <see cref="ISingleShapeDataViewModel"/> of the specified <see cref="IShapeSizeDataViewModel"/> and this fabric piece.
    /// This method is needed for the <see cref="Grading.MultipleShape.UniformSideSeamViewModel"/> and <see cref="Grading.MultipleShape.VScheme.PresetHRowViewModel"/>.
    /// </summary>
    /// <param name="shapeSizeDataViewModel">The shape size view model.</param>
    /// <returns>The corresponding singleShapeViewModel.</returns>
    public ISingleShapeDataViewModel? GetSingleShapeViewModel(IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        // Returns null when the given shape size holds no single shape for this piece.
        return shapeSizeDataViewModel.SingleShapeCollection.FirstOrDefault(itm => itm.FabricPieceKey.Equals(Key));
    }

    /// <summary>
    /// Gets the <see cref="GradingPoint.ITableItemGradingPointViewModel"/> items that belong to this table item.
    /// </summary>
    public IEnumerable<ITableItemGradingPointViewModel> GetGradingPoints()
    {
        // The result is a lazy query. It is re-evaluated on each enumeration against the current
        // grading point table.
        return ParentViewModel.ParentViewModel.TableGradingPointViewModel.Items.Where(itm => itm.FabricPieceKey.Equals(Key));
    }

    /// <inheritdoc/>
    public override void Cleanup()
    {
        // Unsubscribes first, so no data change can reach the handler while the cached view models
        // are being dropped.
        DataItem.TableItemChanged -= OnTableItemChanged;
        // The start data view model gets its own Cleanup before the reference is released.
        _startDataRefViewModel?.Cleanup();
        _originGradingPointViewModel = null;
        _startDataRefViewModel = null;
        _stitchDensityPatternViewModel = null;
        _stitchDensityStartViewModel = null;
        _fillingKnittingActionIdentifierViewModel = null;
        _patternColorViewModel = null;
        // Drops all ItemChanged subscribers so that none are called after cleanup.
        _itemChangedUiWeakEvent.Clear();
    }

    /// <inheritdoc/>
    public override string ToString()
    {
        return DebuggerDisplay;
    }

    private void OnTableItemChanged(object? sender, EventArgs<TableItemRefFabricPieceProperties> eventArgs)
    {
        switch (eventArgs.Argument)
        {
            case TableItemRefFabricPieceProperties.Key:
                // A new key invalidates the origin grading point lookup, which matches on
                // FabricPieceKey. The cache is reset before the property is re-raised so bindings
                // re-query it.
                OnPropertyChanged(() => Key);
                _originGradingPointViewModel = null;
                OnPropertyChanged(() => OriginGradingPointViewModel);
                break;
            case TableItemRefFabricPieceProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                break;
            case TableItemRefFabricPieceProperties.Name:
                OnPropertyChanged(() => Name);
                // Name uniqueness depends on every sibling's name. A rename can create or clear a
                // clash in any other item, so all siblings rebuild their NameValidation, not just
                // this one.
                ParentViewModel.InternalItems.OfType<TableItemFabricPieceViewModel>().ForEach(itm => itm.UpdateValidation());
                break;
            case TableItemRefFabricPieceProperties.Description:
                OnPropertyChanged(() => Description);
                break;
            case TableItemRefFabricPieceProperties.ShapeKind:
                OnPropertyChanged(() => ShapeKind);
                break;
            case TableItemRefFabricPieceProperties.PositionAtBody:
                OnPropertyChanged(() => PositionAtBody);
                break;
            case TableItemRefFabricPieceProperties.FillKnittingElementOrNeedleAction:
                OnPropertyChanged(() => FillKnittingElementOrNeedleAction);
                // Either source can change which identifier the filling action resolves to, so
                // both cases re-derive it.
                UpdateFillingKnittingAction();
                break;
            case TableItemRefFabricPieceProperties.FillPatternElement:
                OnPropertyChanged(() => FillPatternElement);
                UpdateFillingKnittingAction();
                break;
            case TableItemRefFabricPieceProperties.PatternColorKey:
                OnPropertyChanged(() => PatternColorKey);
                // The cache is cleared before the notification so that bindings read the lookup
                // for the new key.
                _patternColorViewModel = null;
                OnPropertyChanged(() => PatternColorViewModel);
                break;
            case TableItemRefFabricPieceProperties.StitchDensityPatternKey:
                OnPropertyChanged(() => StitchDensityPatternKey);
                _stitchDensityPatternViewModel = null;
                OnPropertyChanged(() => StitchDensityPatternViewModel);
                break;
            case TableItemRefFabricPieceProperties.StitchDensityStartKey:
                OnPropertyChanged(() => StitchDensityStartKey);
                _stitchDensityStartViewModel = null;
                OnPropertyChanged(() => StitchDensityStartViewModel);
                break;
            case TableItemRefFabricPieceProperties.ShapeTypeControlId:
                OnPropertyChanged(() => ShapeTypeControlId);
                break;
            case TableItemRefFabricPieceProperties.KnittingTechnology:
                OnPropertyChanged(() => KnittingTechnology);
                break;
            case TableItemRefFabricPieceProperties.GaugeId:
                OnPropertyChanged(() => GaugeId);
                break;
            case TableItemRefFabricPieceProperties.CountOfPiecesToKnit:
                OnPropertyChanged(() => CountOfPiecesToKnit);
                break;
            case TableItemRefFabricPieceProperties.IsShapeWithSeparation:
                OnPropertyChanged(() => IsShapeWithSeparation);
                break;
            case TableItemRefFabricPieceProperties.DistanceOfShapePartsInNeedles:
                // The data property DistanceOfShapePartsInNeedles is surfaced here as
                // DistanceLeftRight.
                OnPropertyChanged(() => DistanceLeftRight);
                break;
            case TableItemRefFabricPieceProperties.IsShowAndUseShape:
                OnPropertyChanged(() => IsShowAndUseShape);
                break;
            case TableItemRefFabricPieceProperties.IsPrintShape:
                OnPropertyChanged(() => IsPrintShape);
                break;
            case TableItemRefFabricPieceProperties.IsUnevenNumberedWidth:
                OnPropertyChanged(() => IsUnevenNumberedWidth);
                break;
            case TableItemRefFabricPieceProperties.IsUnevenWidthAvailable:
                OnPropertyChanged(() => IsUnevenWidthAvailable);
                break;
            case TableItemRefFabricPieceProperties.VerticalReferenceGradingPointKey:
                OnPropertyChanged(() => VerticalReferenceGradingPointKey);
                break;
            case TableItemRefFabricPieceProperties.LinkingRowStitchLengthKey:
                OnPropertyChanged(() => LinkingRowStitchLengthKey);
                break;
            case TableItemRefFabricPieceProperties.LinkingRowPosition:
                OnPropertyChanged(() => LinkingRowPosition);
                break;
            case TableItemRefFabricPieceProperties.RotationAngle:
                OnPropertyChanged(() => RotationAngle);
                break;
            case TableItemRefFabricPieceProperties.IsUnevenFor1x1:
                OnPropertyChanged(() => IsUnevenFor1x1);
                break;
            // None raises no property notification but still reaches the forwarding below.
            // case TableItemRefFabricPieceProperties.None: (other version)
            //     break;
        }

        // The parent table is notified before this item's own ItemChanged subscribers. Both fire
        // for every property, including None, so listeners also see changes that raise no property
        // notification here.
        ParentViewModel.FireItemChangeEvent(this, new(eventArgs.Argument));
        _itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefFabricPieceProperties>(eventArgs.Argument));
    }

    /// <summary>
    /// Re-raising NameValidation makes bindings fetch a newly built validator with the current
    /// sibling names.
    /// </summary>
    private void UpdateValidation()
    {
        OnPropertyChanged(() => NameValidation);
    }
}
