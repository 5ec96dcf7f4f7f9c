#nullable enable

using System.Collections.ObjectModel;

using JetBrains.Annotations;

using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;

using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.Base;



namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;

#region interface ITableItemKnittingRangeViewModel
/// <summary>
/// One row of the knitting plan. A main item can own sub items, which are ordered by Index,
/// MainIndex and SubIndex. Each row ties together yarn, stitch density, stitch length, take-down,
/// carriage speed and fill settings through foreign keys, and the matching view models are resolved
/// from those keys.
/// </summary>
public interface ITableItemKnittingRangeViewModel : ITableItemRefBaseViewModel<ITableItemRefKnittingRange>, IHighlightMouseOverInformation
{
    /// <summary>
    /// Keys for up to three additional yarn colors, each paired with the color view model it
    /// resolves to.
    /// </summary>
    Key16 AdditionalYarnColor1Key { get; set; }
    ITableItemColorViewModel AdditionalYarnColor1ViewModel { get; }

    Key16 AdditionalYarnColor2Key { get; set; }
    ITableItemColorViewModel AdditionalYarnColor2ViewModel { get; }

    Key16 AdditionalYarnColor3Key { get; set; }
    ITableItemColorViewModel AdditionalYarnColor3ViewModel { get; }

    #region public properties

    /// <summary>
    /// Description of the item. Optional.
    /// </summary>
    /// <value>string</value>
    string Description { [NotNull] get; set; }

    /// <summary>
    /// Number of stitches. Determines the width of a range.
    /// </summary>
    int Factor { get; set; }

    /// <summary>
    /// A collection of all ControlData.
    /// </summary>
    /// <example>with this one can check if a ControlData is existing</example>
    [NotNull]
    IEnumerable<IControlDataBase> ControlDataValues { get; }

    /// <summary>
    /// Formula the height of the knitting range is calculated by. Can be null.
    /// </summary>
    Key16? HeightByFormulaKey { get; set; }

    /// <summary>
    /// Lazy loads the ViewModel for the HeightByFormulaKey. Can be null.
    /// </summary>
    ITableItemFormulaViewModel? HeightByFormulaViewModel { get; }

    /// <summary>
    /// Measurement the height of the knitting range is calculated by. Can be null.
    /// </summary>
    Key16? HeightByMeasurementKey { get; set; }

    /// <summary>
    /// Lazy loads the ViewModel for the HeightByMeasurement. Can be null.
    /// </summary>
    ITableItemMeasurementViewModel? HeightByMeasurementViewModel { get; }

    /// <summary>
    /// The height in stitches in mesh stitch direction.
    /// </summary>
    int? HeightInStitches { get; set; }

    /// <summary>
    /// Index of the item. The higher the index the later it is knitted.
    /// It is used to determine the row in a knit plan.
    /// </summary>
    int Index { get; set; }

    /// <summary>
    /// Determines whether the table item is a main item.
    /// </summary>
    bool IsMainItem { get; }

    /// <summary>
    /// Is the knitting range displayed rounded.  Important when a formula with decimals results in a non discrete number.
    /// </summary>
    bool IsRoundedOnTours { get; set; }

    /// <summary>
    /// Determines whether the table item is a sub item; opposite of the IsMain property
    /// </summary>
    bool IsSubItem { get; }

    /// <summary>
    /// Gets or sets the color of the cell that this <see
    /// cref="Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange.ITableKnittingRangeViewModel" />
    /// represents.
    /// </summary>
    [NotNull]
    DataColor ItemColor { get; set; }

    /// <summary>
    /// Where the knitting range ends at.
    /// </summary>
    KnittingRangeEnd? KnittingRangeEnd { get; set; }

    /// <summary>
    /// Measurement the height of the knitting range is calculated by, measured in cm.
    /// </summary>
    double? LinearHeightInCm { get; set; }

    /// <summary>
    /// Returns the main Index; Same as Index when item is main item, otherwise returns the mainitem's index.
    /// </summary>
    ushort MainIndex { get; }

    /// <summary>
    /// Gets the shape collection ViewModel.
    /// </summary>
    IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    /// <summary>
    /// Key to the ItemRefStitchDensity, whose viewmodel stitchdensity this knitting range represents.
    /// </summary>
    Key16 StitchDensityKey { get; set; }

    /// <summary>
    /// Gets the TableItemStitchDensityViewModel to which this table item references.
    /// </summary>
    ITableItemStitchDensityViewModel StitchDensityViewModel { get; }

    /// <summary>
    /// Foreign key to the StitchLength at the front of the knitting range.
    /// </summary>
    Key16 StitchLengthFrontKey { get; set; }

    /// <summary>
    /// As ViewModel where the <see cref="StitchLengthFrontKey"/> points to.
    /// </summary>
    ITableItemStitchLengthViewModel StitchLengthFrontViewModel { get; }

    /// <summary>
    /// Foreign key to the StitchLength at the rear of the knitting range.
    /// </summary>
    Key16 StitchLengthRearKey { get; set; }

    /// <summary>
    /// As ViewModel where the <see cref="StitchLengthRearKey"/> points to.
    /// </summary>
    ITableItemStitchLengthViewModel StitchLengthRearViewModel { get; }

    /// <summary>
    /// Index for sub items. 0 if item is main item.
    /// </summary>
    ushort SubIndex { get; }

    /// <summary>
    ///  A collection of all table items that are sub items.
    /// </summary>
    /// <example>an example would be a backward loop</example>
    ReadOnlyObservableCollection<ITableItemKnittingRangeViewModel> SubTableItemKnittingRangeCollection { get; }

    /// <summary>
    /// Yarn Color Key for this row.
    /// </summary>
    Key16 YarnColorKey { get; set; }

    /// <summary>
    /// Yarn Color ViewModel for this row.
    /// </summary>
    ITableItemColorViewModel? YarnColorViewModel { get; }

    /// <summary>
    /// Gets the parent table viewmodel.
    /// </summary>
    ITableKnittingRangeViewModel TableKnittingRangeViewModel { get; }

    /// <summary>
    /// Main take Down Key associated with this knitting range.
    /// </summary>
    Key16 TakeDownMainKey { get; set; }

    /// <summary>
    /// Auxiliary take Down Key associated with this knitting range.
    /// </summary>
    Key16 TakeDownAuxiliaryKey { get; set; }

    /// <summary>
    /// Gets the TableItemTakeDownMainViewModel to which this knitting range references.
    /// </summary>
    ITableItemTakeDownMainViewModel TakeDownMainViewModel { get; }

    /// <summary>
    /// Gets the TableItemTakeDownAuxiliaryViewModel to which this knitting range references.
    /// </summary>
    ITableItemTakeDownAuxiliaryViewModel TakeDownAuxiliaryViewModel { get; }

    /// <summary>
    /// CarriageSpeedKey this row.
    /// </summary>
    Key16 CarriageSpeedKey { get; set; }

    /// <summary>
    /// gets the ViewModel for the CarriageSpeed.
    /// </summary>
    ITableItemCarriageSpeedViewModel CarriageSpeedItemViewModel { get; }

    /// <summary>
    /// This key refers to a key in the Color Arrangement table.
    /// </summary>
    KeKey16 ColorArrangementKey { get; set; }

    /// <summary>
    /// If true, slows down the stitch movement speed of the knitting machine.
    /// </summary>
    bool MachineSlow { get; set; }

    /// <summary>
    /// FillId can be one of th following:
    /// -> ISolidFillFillId
    /// -> IJacquardFillOrIntarsiaFillId
    /// -> IHandKnitFillOrCrochetId
    /// -> ISourceImageFillId
    /// -> IMaterialFillOrBasePatternStitchPatternId
    /// -> IMaterialFreehandSketchingFillId
    /// -> IFreeHandDrawingFillId
    /// -> IChildTableEmbroideryFillId
    /// -> ITableStitchWithMixOrientationFillId
    /// -> IRibbingFillOrBasePatternRibbingStitchPatternFillId
    /// </summary>
    UnionKeKeyOrId FillId { get; set; }

    /// <summary>
    /// Key or id of the pattern element used inside the fill that FillId selects.
    /// </summary>
    UnionKeyOrId FillPatternElementKeyOrId { get; set; }

    /// <summary>
    /// knitting action data associated with the current instance of <see cref="FillId"/>.
    /// </summary>
    [NotNull] IKnittingActionIdentifierViewModel FillingKnittingActionIdentifierViewModel { get; }

    /// <summary>
    /// knitting action data associated with the <see cref="ColorArrangementKey"/>.
    /// </summary>
    [NotNull] IKnittingActionIdentifierViewModel ColorArrangementKnittingActionIdentifierViewModel { get; }

    #endregion

    #region public methods
    /// <summary>
    /// Gets all placement usages from all shapes.
    /// </summary>
    IList<IKnittingRangePlacementDataViewModel> GetKnittingRangeUsages();

    /// <summary>
    /// Returns the <see cref="ITableItemKnittingRangeViewModel"/>, which root table item in range of itself.
    /// </summary>
    /// <returns>the main row item</returns>
    ITableItemKnittingRangeViewModel GetMainItem();
    #endregion


    #region events
    /// <summary>
    /// Raised with the TableItemRefKnittingRangeProperties member naming the changed field.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefKnittingRangeProperties>>? ItemChanged;
    /// <summary>
    /// Reports each add or remove of control data together with the affected entry, so listeners
    /// can update incrementally instead of rereading ControlDataValues.
    /// </summary>
    event EventHandler<EventArgs<ControlDataChangeType, IControlDataBase>>? ControlDataCollectionChanged;
    #endregion


    #region public methods
    /// <summary>
    /// Adds a control data entry; the value must not be null. RemoveControlData removes entries by
    /// kind rather than by instance, so this collection is treated as keyed by ControlDataKind.
    /// </summary>
    void AddControlDataValue([NotNull] IControlDataBase value);

    /// <summary>
    /// Determines the type of the consumer and removes it.
    /// </summary>
    void RemoveControlData(ControlDataKind controlDataKind);

   /// <summary>
   /// Clears the collection.
   /// </summary>
    void ClearAllControlData();

    /// <summary>
    /// Compares this range's settings with another range's; it is used to decide whether two rows
    /// are equivalent.
    /// </summary>
    bool HasEqualProperties(ITableItemKnittingRangeViewModel otherItem);
    #endregion
    }
#endregion
