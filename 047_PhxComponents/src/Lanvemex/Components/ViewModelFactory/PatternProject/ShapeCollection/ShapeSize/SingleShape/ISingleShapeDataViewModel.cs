/*
 * Declares the view-model contract for one single shape, built from sub view models: meta data,
 * start data, the owning size and collection, shape elements, and tables of shape lines and marks.
 * It also exposes the underlying data objects (SingleShape, ShapeData, RasterrizedSingleShape)
 * beside them. Most settings come as a settable key or enum together with a read-only companion
 * view model. Changes are reported both through INotifyPropertyChanged and through ItemChanged.
 * Free shape marks are handled by a create, add and remove cycle of methods whose parameter and
 * return types chain into each other.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.StaticRepositories;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputType;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputUnit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

/// <summary>
/// Combines repository binding, property-change notification, document information and mouse-over
/// highlighting in one contract, so an implementation must satisfy all four.
/// </summary>
public interface ISingleShapeDataViewModel : IRepositoryBindingBase, INotifyPropertyChanged, IDocumentContentInformation, IHighlightMouseOverInformation
{
    ActionRibbonCommand OpenLineShapeViewCommand { get; }
    ActionRibbonCommand OpenSingleShapePropertiesCommand { get; }
    
    /// <summary>
    /// Distinct from ShapeElementCollection: it holds the base element on its own, while that
    /// collection holds the base element plus the additional ones.
    /// </summary>
    IShapeElementDataViewModel BaseShapeElementDataViewModel { get; }

    /// <summary>
    /// Fabric piece and fill colour each pair a settable Key16 with a get-only table item view
    /// model of the matching type.
    /// </summary>
    Key16 FabricPieceKey { get; set; }
    ITableItemFabricPieceViewModel FabricPieceViewModel { get; }

    Key16 FillColorKey { get; set; }
    ITableItemColorViewModel FillColorViewModel { get; }

    /// <summary>
    /// The two fill references use different types, UnionKeKeyOrId and UnionKeyOrId, so a value of
    /// one cannot be assigned to the other.
    /// </summary>
    UnionKeKeyOrId FillKnittingElementOrNeedleAction { get; set; }
    UnionKeyOrId FillPatternElement { get; set; }

    /// <summary>
    /// The JetBrains NotNull annotation promises callers a non-null view model, so they need no
    /// null check.
    /// </summary>
    [NotNull]
    IKnittingActionIdentifierViewModel FillingKnittingActionIdentifierViewModel { get; }

    FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic { get; set; }

    ReadOnlyObservableCollection<ITableItemShapeMarkViewModel> FreeTableItemShapeMarkCollection { get; }

    int Height { get; }

    Guid Id { get; }

    /// <summary>
    /// These are two separate read-only flags. Callers should read each one rather than derive one
    /// from the other.
    /// </summary>
    bool IsUsedInManySinglePatterns { get; }
    bool IsUsedInAnySinglePattern { get; }

    Key16 Key { get; set; }

    ISingleShapeMetaDataViewModel MetaDataViewModel { get; }

    #region Normierungsdaten

    ReadOnlyObservableCollection<IPendingFormDataViewModel> PendingFormCollection { get; }

    /// <summary>
    /// Unlike the read-only collection above, this is a plain Dictionary keyed by pending-form view
    /// model instances, with one int per key.
    /// </summary>
    Dictionary<IPendingFormDataViewModel, int> DistinctPendingFormCollection { get; }

    #endregion

    ISingleShapeStartDataViewModel SingleShapeStartDataViewModel { get; }
    IPatternElementData RasterrizedSingleShape { get; }

    /// <summary>
    /// The selected items for input type and input unit are settable here. The plain ShapeInputType
    /// and ShapeInputUnit enums are settable separately below.
    /// </summary>
    IShapeInputTypeItemViewModel SelectedShapeInputTypeItemViewModel { get; set; }
    IShapeInputUnitItemViewModel SelectedShapeInputUnitItemViewModel { get; set; }

    IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    IShapeCollection ShapeData { get; }

    /// <summary>
    ///     Holt die Collection aller Formelemente (Grundform + zusätzliche), die in der Shape enthalten sind.
    /// </summary>
    ReadOnlyObservableCollection<IShapeElementDataViewModel> ShapeElementCollection { get; }

    ShapeInputType ShapeInputType { get; set; }
    IShapeInputTypeViewModel ShapeInputTypeViewModel { get; }

    ShapeInputUnit ShapeInputUnit { get; set; }
    IShapeInputUnitViewModel ShapeInputUnitViewModel { get; }

    IShapeSizeDataViewModel ShapeSizeDataViewModel { get; }

    ISingleShapeData SingleShape { get; }

    int SortIndex { get; set; }

    /// <summary>
    /// Three separately settable stitch density values. As plain doubles, they carry no range of
    /// their own.
    /// </summary>
    double StitchDensityTo { get; set; }
    double StitchDensityX { get; set; }
    double StitchDensityY { get; set; }

    ITableShapeLineViewModel TableShapeLineViewModel { get; }

    ITableShapeMarkViewModel TableShapeMarkViewModel { get; }

    short UnevenNumberedWidth { get; set; }

    int Width { get; }

    /// <summary>
    /// Handlers receive EventArgs&lt;SingleShapeProperties&gt; rather than the property-name string
    /// that PropertyChanged carries.
    /// </summary>
    event EventHandler<EventArgs<SingleShapeProperties>> ItemChanged;

    /// <summary>
    /// The returned view model has the element type of FreeTableItemShapeMarkCollection. Its
    /// argument is the ITableItemRefShapeMark type that CreateTableItemShapeMark returns.
    /// </summary>
    ITableItemShapeMarkViewModel AddFreeTableItemShapeMark(ITableItemRefShapeMark newTableItemShapeMark);

    #region Tabelleneinträge

    ITableItemRefShapeMark CreateTableItemShapeMark();

    #endregion

    #region Utility-Methoden

    /// <summary>
    /// Maps a shape line data item to its ITableItemShapeLineViewModel. The contract does not
    /// declare whether the result may be null.
    /// </summary>
    ITableItemShapeLineViewModel GetShapeLineItemViewModel(ITableItemRefShapeLine tableRefShapeLineItem);

    bool IsUsing(IPatternElementData patternElement);

    /// <summary>
    /// Takes the element's data object, IShapeElementData, not its view model.
    /// </summary>
    void RemoveAdditionalShapeElement(IShapeElementData shapeElement);

    /// <summary>
    ///     Entfernt einen <see cref="ITableItemShapeMarkViewModel" /> aus dem Freiform-Tabellenbereich.
    /// </summary>
    void RemoveTableItemShapeMark(ITableItemShapeMarkViewModel tableItemShapeMarkToRemove);

    #endregion
}
