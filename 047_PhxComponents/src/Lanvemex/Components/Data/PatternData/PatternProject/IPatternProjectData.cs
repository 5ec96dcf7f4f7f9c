using Phx.Components.PatternEngine.Checking;
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.Data.PatternData.PatternProject
{
/// <summary>
/// Interface that defines a pattern project
/// </summary>
public interface IPatternProjectData : IDataContract, IUsedInformationPresenter
{
   /// <summary>
   /// Event raised when modify property of the pattern project is changed
   /// </summary>
   event EventHandler<EventArgs<bool>> ModifyChanged;

   /// <summary>
   /// Gets the meta data
   /// </summary>
   /// <value>The meta data.</value>
   [NotNull]
   IPatternProjectMetaData MetaData { get; }

   /// <summary>
   /// Gets the pattern collection
   /// </summary>
   /// <value>The pattern collection.</value>
   [CanBeNull]
   PatternData.Pattern.IPatternCollection PatternCollection { get; }

   /// <summary>
   /// Gets the shape collection
   /// </summary>
   /// <value>The shape collection.</value>
   [CanBeNull]
   PatternData.Shape.IShapeCollection ShapeCollection { get; }

   /// <summary>
   /// Gets the module collection
   /// </summary>
   /// <value>The module collection.</value>
   [NotNull]
   IModuleCollection ModuleCollection { get; }

   /// <summary>
   /// Gets the module collection for large backup (not in edit mode)
   /// </summary>
   /// <value>The module collection for large backup.</value>
   [NotNull]
   IModuleCollectionForLargeBackup ModuleCollectionForLargeBackup { get; }

   /// <summary>
   /// Gets the module collection in edit mode
   /// </summary>
   /// <value>The module collection in edit mode.</value>
   [NotNull]
   IModuleCollectionInEditMode ModuleCollectionInEditMode { get; }
       
   /// <summary>
   /// Gets the pattern element collection
   /// </summary>
   /// <value>The pattern element collection.</value>
   [NotNull]
   IPatternElementCollection PatternElementCollection { get; }

   /// <summary>
   /// Gets the pattern element collection in edit mode
   /// </summary>
   /// <value>The pattern element collection in edit mode.</value>
   [NotNull]
   IPatternElementCollectionInEditMode PatternElementCollectionInEditMode { get; }

   /// <summary>
   /// Gets the color arrangement collection
   /// </summary>
   /// <value>The color arrangement collection.</value>
   [NotNull]
   IColorArrangementCollection ColorArrangementCollection { get; }

   /// <summary>
   /// Gets the color arrangement collection in edit 
   /// mode
   /// </summary>
   /// <value>The color arrangement collection in edit 
   /// mode.</value>
   [NotNull]
   IColorArrangementCollectionInEditMode ColorArrangementCollectionInEditMode { get; }

   /// <summary>
   /// Gets the module arrangement collection
   /// </summary>
   /// <value>The module arrangement collection.</value>
   [NotNull]
   IModuleArrangementCollection ModuleArrangementCollection { get; }

   /// <summary>
   /// Gets the module arrangement collection in edit 
   /// mode
   /// </summary>
   /// <value>The module arrangement collection in edit 
   /// mode.</value>
   [NotNull]
   IModuleArrangementCollectionInEditMode ModuleArrangementCollectionInEditMode { get; }

   /// <summary>
   /// Gets the yarn element collection
   /// </summary>
   /// <value>The yarn element collection.</value>
   [NotNull]
   IYarnElementCollection YarnElementCollection { get; }

   /// <summary>
   /// Get the project kind
   /// </summary>
   /// <value>The project kind</value>
   PatternProjectKind ProjectKind { get; }

   /// <summary>
   /// Gets the type of the fabric.
   /// </summary>
   /// <value>The type of the fabric.</value>
   FabricType FabricType { get; }

   /// <summary>
   /// Change the project kind
   /// </summary>
   bool ChangeProjectKind(PatternProjectKind newProjectKind);

   /// <summary>
   /// Gets the working directory
   /// </summary>
   /// <value>The working directory.</value>
   [NotNull]
   string WorkingDirectory { get; }

   /// <summary>
   /// Gets a value indicating whether the templates in the project are loaded (for testing only)
   /// </summary>
   /// <value><c>true</c> if the templates are loaded; otherwise, <c>false</c>.</value>
   bool AreTemplatesLoaded { get; }

   /// <summary>
   /// Sets the modified.
   /// </summary>
   void SetModified();

   #region pattern tables moved to project data
   /// <summary>
   /// Gets the table self pattern group.
   /// </summary>
   /// <value>The table self pattern group.</value>
   [NotNull]
   ITableRefSinglePatternGroup TableSinglePatternGroup { get; }
   #endregion

   #region machinatron tables
   /// <summary>
   /// Gets the table carriage speed.
   /// </summary>
   /// <value>The table carriage speed.</value>
   [NotNull]
   ITableRefCarriageSpeed TableCarriageSpeed { get; }

   /// <summary>
   /// Gets the table color.
   /// </summary>
   /// <value>The table color.</value>
   [NotNull]
   ITableRefColor TableColor { get; }

   /// <summary>
   /// Gets the table color parameter.
   /// </summary>
   /// <value>The table color parameter.</value>
   [NotNull]
   ITableRefColorParameter TableColorParameter { get; }

   /// <summary>
   /// Gets the table cycle.
   /// </summary>
   /// <value>The table cycle.</value>
   [NotNull]
   ITableRefCycle TableCycle { get; }

   /// <summary>
   /// Gets the table column cycle.
   /// </summary>
   /// <value>The table column cycle.</value>
   [NotNull]
   ITableRefColumnCycle TableColumnCycle { get; }

   /// <summary>
   /// Gets the table racking correction.
   /// </summary>
   /// <value>The table racking correction.</value>
   [NotNull]
   ITableRefRackingCorrection TableRackingCorrection { get; }

   /// <summary>
   /// Gets the table reclaiming.
   /// </summary>
   /// <value>The table reclaiming.</value>
   [NotNull]
   ITableRefReclaiming TableReclaiming { get; }

   /// <summary>
   /// Gets the table sfo.
   /// </summary>
   /// <value>The table sfo.</value>
   [NotNull]
   ITableRefSfo TableSfo { get; }

   /// <summary>
   /// Gets the table SFO init.
   /// </summary>
   /// <value>The table SFO init.</value>
   [NotNull]
   ITableRefSfoInit TableSfoInit { get; }

   /// <summary>
   /// Gets the table stitch length.
   /// </summary>
   /// <value>The table stitch length.</value>
   [NotNull]
   ITableRefStitchLength TableStitchLength { get; }

   /// <summary>
   /// Gets the table stitch length group.
   /// </summary>
   /// <value>The table stitch length group.</value>
   [NotNull]
   ITableRefStitchLengthGroup TableStitchLengthGroup { get; }

   /// <summary>
   /// Gets the table stitch length second.
   /// </summary>
   /// <value>The table stitch length second.</value>
   [NotNull]
   ITableRefStitchLengthSecond TableStitchLengthSecond { get; }

   /// <summary>
   /// Gets the table take down auxiliary.
   /// </summary>
   /// <value>The table take down auxiliary.</value>
   [NotNull]
   ITableRefTakeDownAuxiliary TableTakeDownAuxiliary { get; }

   /// <summary>
   /// Gets the table take down main.
   /// </summary>
   /// <value>The table take down main.</value>
   [NotNull]
   ITableRefTakeDownMain TableTakeDownMain { get; }

   /// <summary>
   /// Gets the table YPI.
   /// </summary>
   /// <value>The table YPI.</value>
   [NotNull]
   ITableRefYpi TableYpi { get; }

   /// <summary>
   /// Gets the table YDI.
   /// </summary>
   /// <value>The table YDI.</value>
   [NotNull]
   ITableRefYdi TableYdi { get; }

   /// <summary>
   /// Gets the table YCI.
   /// </summary>
   /// <value>The table YCI.</value>
   [NotNull]
   ITableRefYci TableYci { get; }

   /// <summary>
   /// Gets the table YCLI.
   /// </summary>
   /// <value>The table YCLI.</value>
   [NotNull]
   ITableRefYcli TableYcli { get; }

   /// <summary>
   /// Gets the sintral print.
   /// </summary>
   /// <value>The sintral print.</value>
   [NotNull]
   ITableRefSintralPrint TableSintralPrint { get; }

   /// <summary>
   /// Gets the row sintral function call.
   /// </summary>
   /// <value>The row sintral function call.</value>
   [NotNull]
   ITableRefRowSintralFunctionCall TableRowSintralFunctionCall { get; }

   /// <summary>
   /// Gets the global sintral function call.
   /// </summary>
   /// <value>The global sintral function call.</value>
   [NotNull]
   ITableRefGlobalSintralFunctionCall TableGlobalSintralFunctionCall { get; }

   /// <summary>
   /// Gets the table yarn.
   /// </summary>
   /// <value>The table yarn.</value>
   [NotNull]
   ITableRefYarn TableYarn { get; }

   /// <summary>
   /// Gets the table yarn to color assignment.
   /// </summary>
   /// <value>The table yarn to color assignment.</value>
   [NotNull]
   ITableRefYarnToColorAssignment TableYarnToColorAssignment { get; }
   #endregion

   #region machinatron tables advanced
   /// <summary>
   /// Gets the table plating color.
   /// </summary>
   /// <value>The table plating color.</value>
   [NotNull]
   ITableRefPlatingColor TablePlatingColor { get; }

   /// <summary>
   /// Gets the table multisystem color.
   /// </summary>
   /// <value>The table multisystem color.</value>
   [NotNull]
   ITableRefMultiSystemColor TableMultiSystemColor { get; }

   /// <summary>
   /// Gets the table presser foot correction.
   /// </summary>
   /// <value>The table presser foot correction.</value>
   [NotNull]
   ITableRefPresserFootCorrection TablePresserFootCorrection { get; }

   /// <summary>
   /// Gets the table jacquard.
   /// </summary>
   /// <value>The table jacquard.</value>
   [NotNull]
   ITableRefJacquard TableJacquard { get; }

   /// <summary>
   /// Gets the table yarn measure wheel.
   /// </summary>
   /// <value>The table yarn measure wheel.</value>
   [NotNull]
   ITableRefYarnMeasureWheel TableYarnMeasureWheel { get; }

   /// <summary>
   /// Gets the table yarn measure np (=not patterned = always 0 = gable stitch)
   /// </summary>
   /// <value>The table yarn measure np.</value>
   [NotNull]
   ITableRefYarnMeasureNp TableYarnMeasureNp { get; }

   /// <summary>
   /// Gets the table color schema.
   /// </summary>
   /// <value>The table color schema.</value>
   [NotNull]
   ITableRefColorSchema TableColorSchema { get; }

   /// <summary>
   /// Gets the table fournisseur index.
   /// </summary>
   /// <value>The table fournisseur index.</value>
   [NotNull]
   ITableRefFournisseurIndex TableFournisseurIndex { get; }

   /// <summary>
   /// Gets the table NeedleBed spacing
   /// </summary>
   /// <value>The table NeedleBed spacing.</value>
   [NotNull]
   ITableRefNeedleBedDistance TableNeedleBedDistance { get; }
   #endregion

   /// <summary>
   /// Gets the table with the specified table kind
   /// </summary>
   [CanBeNull]
   ITableRefBase GetTable(TableKind tableKind);

   /// <summary>
   /// Gets a value indicating whether the pattern project is modified (in RAM!).
   /// </summary>
   /// <value><c>true</c> if modified; otherwise, <c>false</c>.</value>
   /// <remarks>
   /// Do not ask this method if the project is saved on disk! There is an own StoreState property and an event Saved on the imported project for this purpose.
   /// </remarks>
   bool IsModified { get; }

   /// <summary>Resets the modify to false. One use case is that the developer must reset the modified flag, after he has manipulated the pattern project for omitting a dialog of the question for save
   /// </summary>
   void ResetModify();

   /// <summary>Save Modified, IsNew and IsOpened in one entity for being able to restore.
   /// </summary>
   void SaveStatusFlags();

   /// <summary>Restores the Modified, IsNew and IsOpened flags saved in one entity before..
   /// </summary>
   void RestoreStatusFlags();

   /// <summary>
   /// Filters the given storage schemas to those the project can be saved with.
   /// </summary>
   IReadOnlyList<IStorageSchema> FilterSupportedSchemasToSave(IReadOnlyList<IStorageSchema> schemas);

   /// <summary>
   /// Gets the messages output while loading the project.
   /// </summary>
   IReadOnlyList<EvidenceMessageOutput> OutputMessagesFromLoad();

   /// <summary>
   /// Clears the messages output while loading the project.
   /// </summary>
   void ClearOutputMessagesFromLoad();
}
}
