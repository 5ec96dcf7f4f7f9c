#nullable enable
using System.Collections.ObjectModel;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Tables;

using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;

using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;



namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;

#region public interface ITableItemDimensioningViewModel
/// <summary>
/// Dimensioning of a shape and knitting pattern. Consists of one or more 
/// <see cref="ISizeSpecificDimensioningViewModel"/>, depending on how many sizes the schematic shape has. Each Instance consists of kind
/// <list type="table">
/// <listheader>for each kind the fields have the following meaning</listheader>
/// <item><term>ConcreteDimensioning</term>Contains the actual dimension value.</item>
/// <item><term>Measurement</term>Contains a pair of measurement and size pointing to similar one per size.</item>
/// <item><term>Formula</term>Contains a pair of measurement and size pointing to similar one per size. The formula value for each individual size
/// is calculated from the calculation expression with its values from the measurements.</item>
/// </list>
/// </summary>
public interface ITableItemDimensioningViewModel : ITableItemRefBaseViewModel<ITableItemRefDimensioning>, IHighlightMouseOverInformation
{
    /// <summary>
    /// Gets the shape collection ViewModel.
    /// </summary>
    IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    /// <summary>
    /// The concrete dimensioning items, in case this is a body piece.
    /// </summary>
    ReadOnlyObservableCollection<IConcreteDimensioningViewModel> ConcreteDimensioningCollection { get; }

    /// <summary>
    /// The current concrete dimensioning item.
    /// </summary>
    ISizeSpecificDimensioningViewModel? CurrentSizeSpecificDimensioningViewModel { get; }

    /// <summary>
    /// Foreign key to ITableItemRefFabricPiece
    /// </summary>
    Key16 FabricPieceKey { get; set; }

    /// <summary>
    /// Lazy loads the ViewModel given by FabricPieceKey.
    /// </summary>
    ITableItemFabricPieceViewModel FabricPieceViewModel { get; }

    /// <summary>
    /// Foreign key to a formula.
    /// </summary>
    Key16? FormulaKey { get; set; }

    /// <summary>
    /// Whether the dimension is measured horizontally rather than vertically on the shape.
    /// </summary>
    bool IsHorizontal { get; set; }

    /// <summary>
    /// The formula or measurement description.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Foreign key to a measurement.
    /// </summary>
    Key16? MeasurementKey { get; set; }

    /// <summary>
    /// The size specific dimensioning items, in case this is a scalable piece.
    /// </summary>
    ReadOnlyObservableCollection<ISizeSpecificDimensioningViewModel> SizeSpecificDimensioningCollection { get; }

    /// <summary>
    /// True if FormulaKey is not null, False otherwise.
    /// </summary>
    bool IsDependentOnFormula { get; }

    /// <summary>
    /// True if MeasurementKey is not null, False otherwise.
    /// </summary>
    bool IsDependentOnMeasurement { get; }

    /// <summary>
    /// Lazy load the formula viewmodel. Null -> no formula dependency
    /// </summary>
    ITableItemFormulaViewModel? FormulaViewModel { get; }

    /// <summary>
    /// Lazy load the measurement viewmodel. Null -> no measurement dependency
    /// </summary>
    ITableItemMeasurementViewModel? MeasurementViewModel { get; }

    /// <summary>
    /// Lazy load the measurement or formula viewmodel. Null -> no formula nor measurement dependency
    /// </summary>
    ITableItemRefMeasurementOrFormulaBaseViewModel? MeasurementOrFormulaBaseViewModel { get; }

    /// <summary>
    /// Gets the parent table viewmodel.
    /// </summary>
    ITableDimensioningViewModel TableDimensioningViewModel { get; }

    /// <summary>
    /// Adds the entity.
    /// </summary>
    /// <param name="value">value</param>
    /// <exception cref="System.ArgumentNullException"><paramref name="value"/> is <c>null</c></exception>
    void AddConcreteDimensioningData([NotNull] IConcreteDimensioningData value);

    /// <summary>
    /// Adds the entity.
    /// </summary>
    /// <param name="value">value</param>
    /// <exception cref="System.ArgumentNullException"><paramref name="value"/> is <c>null</c></exception>
    void AddSizeSpecificDimensioningData([NotNull] ISizeSpecificDimensioningData value);

    /// <summary>
    /// Clears the collection.
    /// <see cref="ConcreteDimensioningCollection" />
    /// </summary>
    void ClearAllConcreteDimensioningData();

    /// <summary>
    /// Clears the collection.
    /// <see cref="SizeSpecificDimensioningCollection" />
    /// </summary>
    void ClearAllSizeSpecificDimensioningData();

    /// <summary>
    /// Creates a new <see cref="IConcreteDimensioningData" /> object
    /// </summary>
    /// <returns>new <see cref="IConcreteDimensioningData" /> object</returns>
    [NotNull]
    IConcreteDimensioningData CreateConcreteDimensioningData();

    /// <summary>
    /// Creates a new <see cref="ISizeSpecificDimensioningData" /> object
    /// </summary>
    /// <returns>new <see cref="ISizeSpecificDimensioningData" /> object</returns>
    [NotNull]
    ISizeSpecificDimensioningData CreateSizeSpecificDimensioningData();

    /// <summary>
    /// Removes the specified entity.
    /// </summary>
    /// <param name="value">the entity to be removed</param>
    /// <exception cref="System.ArgumentException"><paramref name="value"/> is not in the collection</exception>
    /// <exception cref="System.ArgumentNullException"><paramref name="value"/> is <c>null</c></exception>
    bool RemoveConcreteDimensioningData([NotNull] IConcreteDimensioningData value);

    /// <summary>
    /// Removes the specified entity.
    /// </summary>
    /// <param name="value">the entity to be removed</param>
    /// <exception cref="System.ArgumentException"><paramref name="value"/> is not in the collection</exception>
    /// <exception cref="System.ArgumentNullException"><paramref name="value"/> is <c>null</c></exception>
    bool RemoveSizeSpecificDimensioningData([NotNull] ISizeSpecificDimensioningData value);


    #region events
    /// <summary>
    /// Raised with the TableItemRefDimensioningProperties member naming the changed field. It is
    /// separate from the table-level events so that a single item can be observed without listening
    /// to the whole table.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefDimensioningProperties>>? ItemChanged;
    #endregion
}
#endregion
