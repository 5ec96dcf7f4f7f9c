/*
 * Declares the data contracts for a pattern project's collection of single patterns, together with
 * the enums and the struct those contracts exchange. IPatternCollection is the root: it links back
 * to its project, holds metadata, configuration, new-pattern defaults, machine data and orders,
 * creates patterns, and loads and saves files. ISinglePatternData describes one pattern with its
 * states, pending forms, knitting start types and tubes, and yarn consumption. Every interface
 * here declares a Changed event whose argument carries a member of its own matching Properties
 * enum, so a listener learns which property changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reactive.Subjects;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using op = System.Collections.ObjectModel;

using JetBrains.Annotations;

using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Infrastructure;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.Pattern
{
#region Interface IPatternCollection
/// <summary>
/// Interface that defines the collection of patterns of a pattern project
/// </summary>
[Guid("28D49819-91DB-4D1B-AD45-652FA0C4E0B9")]
public interface IPatternCollection : IDataContract, ICleanup
{
   /// <summary>
   /// Back reference to the owning project. IPatternProjectData exposes this collection through a
   /// PatternCollection property marked CanBeNull, so only this direction of the link is declared
   /// non-null.
   /// </summary>
   [NotNull]
   IPatternProjectData PatternProject { get; }

   [NotNull]
   IPatternCollectionMetaData MetaData { get; }

   [NotNull]
   IProjectConfigurationData PatternConfiguration { get; }

   [NotNull]
   ISinglePatternDefaultData SinglePatternDefaults { get; }

   [NotNull]
   IMachineData MachineData { get; }

   /// <summary>
   /// The argument names one of the three PatternCollectionProperties members. Changes to the
   /// orders list go through the separate OrdersCollectionChanged event instead.
   /// </summary>
   event EventHandler<EventArgs<PatternCollectionProperties>> Changed;

   /// <summary>
   /// Both flags have setters and matching PatternCollectionProperties members, IsWorkingWithGroups
   /// and IsWorkingWithOrders.
   /// </summary>
   bool IsWorkingWithGroups { get; set; }

   bool IsWorkingWithOrders { get; set; }

   /// <summary>
   /// Of the four creation methods, only CreateDesignPattern returns the pattern it builds.
   /// </summary>
   void CreatePattern(int nrOfNeedles, int nrOfRows);

   void CreateImportPattern(int nrOfNeedles, int nrOfRows);

   void CreateEmptyImportPattern();

   ISinglePatternData CreateDesignPattern(int nrOfNeedles, int nrOfRows);

   void CreateWorstCaseScenario(string targetPath);

   bool IsImported { get; }

   bool WasImported { get; }

   /// <summary>
   /// Raised with the change kind and the affected order. Orders itself is a read-only list, so
   /// callers change it through CreateOrder and RemoveOrder.
   /// </summary>
   event EventHandler<EventArgs<OrdersCollectionChangeType, IOrderData>> OrdersCollectionChanged;

   [NotNull]
   IReadOnlyList<IOrderData> Orders { get; }

   IOrderData CreateOrder();

   void RemoveOrder(IOrderData item);

   /// <summary>
   /// SaveFile and LoadFile both report their outcome as a bool. A schema can be checked beforehand
   /// with the project's FilterSupportedSchemasToSave, which returns the schemas the project can be
   /// saved with.
   /// </summary>
   bool SaveFile(string fileName, IStorageSchema schema);

   bool LoadFile([NotNull] string filename);

   string SaveTopLevelDataOnFailure();
}
#endregion


#region Interface IPatternCollectionMetaData
/// <summary>
/// Interface that defines the meta data of a pattern collection
/// </summary>
public interface IPatternCollectionMetaData : IDataContractRef, IDataContract
{
   event EventHandler<EventArgs<PatternCollectionMetaDataProperties>> Changed;

   /// <summary>
   /// Copies onto an existing target, declared non-null, rather than returning a new instance.
   /// </summary>
   void CopyTo([NotNull] IPatternCollectionMetaData target);

   [NotNull]
   string Name { get; set; }

   [NotNull]
   string FilePath { get; set; }

   [CanBeNull]
   string OriginalFilePath { get; set; }

   Guid Id { get; }

   [NotNull]
   IThumbnail Thumbnail { get; }

   /// <summary>
   /// Image1 has three views: the bitmap, its raw bytes and a read-only BitmapSource. The Changed
   /// event names this image only as Image1AsData, and Image2 and the company logo follow the same
   /// pattern.
   /// </summary>
   [CanBeNull]
   Bitmap Image1 { get; set; }

   [CanBeNull]
   byte[] Image1AsData { get; set; }

   [CanBeNull]
   BitmapSource ImageSource1 { get; }

   [CanBeNull]
   Bitmap Image2 { get; set; }

   [CanBeNull]
   byte[] Image2AsData { get; set; }

   [CanBeNull]
   BitmapSource ImageSource2 { get; }

   [NotNull]
   IModificationHistoryItem[] ModificationHistory { get; }

   DateTime DeliverDate { get; set; }

   [NotNull]
   string Season { get; set; }

   [NotNull]
   string StyleNumber { get; set; }

   [NotNull]
   string CustomerNumber { get; set; }

   [NotNull]
   string Customer { get; set; }

   [CanBeNull]
   Bitmap ImageCompanyLogo { get; set; }

   [CanBeNull]
   byte[] ImageCompanyLogoAsData { get; set; }

   [CanBeNull]
   BitmapSource ImageCompanyLogoSource { get; }

   [NotNull]
   string ArticleDescription { get; set; }

   [NotNull]
   string Retailer { get; set; }

   [NotNull]
   string Technician { get; set; }

   /// <summary>
   /// A read-only array of key/value pairs. Fields are edited through the three methods below, each
   /// of which returns a bool, and PatternCollectionMetaDataProperties has a CustomerFields member
   /// for these edits.
   /// </summary>
   [NotNull]
   (string Key, string Value)[] CustomerFields { get; }

   bool SetCustomerField([NotNull] string fieldName, [NotNull] string value);

   bool RemoveCustomerField([NotNull] string fieldName);

   bool RenameCustomerField([NotNull] string oldFieldName, [NotNull] string newFieldName);

   [NotNull]
   string Description { get; set; }
}
#endregion


#region Interface IPendingFormData
/// <summary>
/// Interface that defines a form attached to a single pattern which is not yet rastered
/// </summary>
public interface IPendingFormData : IDataContractRef, IDataContract
{
   event EventHandler<EventArgs<PendingFormDataProperties>> Changed;

   ISinglePatternData SinglePattern { get; }

   /// <summary>
   /// SingleShapeKey has no setter, so within this interface ExchangeSingleShapeKeyByLocalizing is
   /// the only member that takes a new key.
   /// </summary>
   Key16 SingleShapeKey { get; }

   ISingleShapeData SingleShape { get; }

   void ExchangeSingleShapeKeyByLocalizing(Key16 newKey);

   [CanBeNull]
   IPatternElementData RasteredForm { get; set; }

   void UpdateForm();

   /// <summary>
   /// The anchor is exposed both as column and row indexes and as the column and row objects.
   /// SetLocation takes the objects, not the indexes.
   /// </summary>
   int ColumnIndexOfAnchor { get; }

   Position<int> VirtualAnchorPosition { get; set; }

   int RowIndexOfAnchor { get; }

   IColumnData ColumnOfAnchor { get; }

   IRowData RowOfAnchor { get; }

   void SetLocation(IColumnData column, IRowData row);

   Position<int> LeftBottomFormLocation { get; }

   int MiddleOfBaseRow { get; }

   /// <summary>
   /// These three rasterize values have getters only and are written in one call through
   /// SetStartDataForRasterize. The start data passed there may be null.
   /// </summary>
   StartDataSource StartDataForRasterizeSource { get; }

   [CanBeNull]
   IStartData StartDataForRasterize { get; }

   UnionKeKeyOrId PickupAfterPressOffForRasterize { get; }

   void SetStartDataForRasterize(StartDataSource source, [CanBeNull] IStartData startData, UnionKeKeyOrId pickupKeyOrId);
}
#endregion


#region Interface ISinglePatternData
/// <summary>
/// Interface that defines a single pattern
/// </summary>
public interface ISinglePatternData : IDataContractRef, IDataContract, IUsedInformationPresenter, IFormDataTablePresenter, IModifyEnqueue, ICleanup
{
   event EventHandler<EventArgs<SinglePatternProperties>> Changed;

   event EventHandler<EventArgs<PendingFormsChangeType, IPendingFormData>> PendingFormsCollectionChanged;

   event EventHandler<EventArgs<KwStartTypesChangeType, IKwStartTypeData>> KwStartTypesCollectionChanged;

   event EventHandler<EventArgs<KwStartTubesChangeType, IKwStartTubeData>> KwStartTubesCollectionChanged;

   [NotNull]
   IOrderData Order { get; }

   /// <summary>
   /// GroupKey has a setter, while the matching GroupItem is read-only and may be null.
   /// StitchDensityKey and StitchDensityItem follow the same pattern.
   /// </summary>
   Key16 GroupKey { get; set; }

   [CanBeNull]
   ITableItemRefSinglePatternGroup GroupItem { get; }

   int SortIndexInGroup { get; set; }

   [NotNull]
   IPatternProjectData PatternProject { get; }

   [NotNull]
   ISinglePatternConfigurationData Configuration { get; }

   /// <summary>
   /// Key has no setter, yet SinglePatternProperties still lists Key as a change kind.
   /// </summary>
   Key16 Key { get; }

   bool IsCurrent { get; set; }

   bool CheckSingleShapeCanBeAdded();

   bool CheckIsMcJacquard2();

   void RemoveFormInformation();

   [NotNull]
   string Name { get; set; }

   [NotNull]
   string SintralName { get; set; }

   [NotNull]
   string Description { get; set; }

   /// <summary>
   /// SortIndexInOrder is a ushort, which limits it to 0 through 65535, while SortIndexInGroup is a
   /// full int.
   /// </summary>
   ushort SortIndexInOrder { get; set; }

   /// <summary>
   /// Runtime is nullable, so "no runtime" stays distinct from a zero TimeSpan.
   /// </summary>
   [CanBeNull]
   TimeSpan? Runtime { get; set; }

   KnittingTechnology KnittingTechnology { get; set; }

   int CountOfPiecesToKnit { get; set; }

   [NotNull]
   IYarnConsumptionData YarnConsumption { get; }

   [NotNull]
   ITableRefColorCombination TableColorCombination { get; }

   bool IsMasterSetup { get; set; }

   UnionKeKeyOrId PickingUpElementKeyOrId { get; set; }

   IStartData StartData { get; }

   Key16 StitchDensityKey { get; set; }

   [CanBeNull]
   ITableItemRefStitchDensity StitchDensityItem { get; }

   int[] RowIndexsInRecolorSlimState { get; }

   /// <summary>
   /// Declared NotNull, so callers receive a finishing state for every combination of the two
   /// flags.
   /// </summary>
   [NotNull]
   IFinishingStateData CreateMergedRasteredAndOverlayForm(bool useOverlay, bool useForms);

   void CopyTo(ISinglePatternData targetItem);

   string GenerateSintralName();

   IStateData3d State3d { get; }

   [NotNull]
   IDesignStateData DesignState { get; }

   [NotNull]
   IThumbnail DesignStateThumbnail { get; }

   bool IsDesignStateExisting { get; }

   bool HasModifiedStartInDesignState();

   /// <summary>
   /// ExpandedState may be null. The two create methods below each return one sized by a row count.
   /// UnloadExpandedState is hidden from editor completion by EditorBrowsableState.Never but can
   /// still be called.
   /// </summary>
   [CanBeNull]
   IExpandedStateData ExpandedState { get; }

   void ReassignExpandedStateDuringTechnicalProcessing([NotNull] IExpandedStateData expandedState);

   Guid ExpandedStateId { get; }

   IExpandedStateData CreateExpandedState(int rowCount);

   IExpandedStateData CreatePartialExpandedState(int rowCount);

   [EditorBrowsable(EditorBrowsableState.Never)]
   void UnloadExpandedState();

   IYcStateData YcState { get; }

   bool IsYcStateExisting { get; }

   void CreateYcStateByCopy(ControlDataKind[] controlDataToCopy, NeedleDataKind[] needleDataToCopy);

   void RemoveYcState();

   ITechnicStateData TechnicState { get; }

   Guid TechnicStateId { get; }

   [NotNull]
   IThumbnail TechnicStateThumbnail { get; }

   bool IsTechnicStateExisting { get; }

   /// <summary>
   /// When the argument is omitted, columnCount defaults to int.MaxValue.
   /// </summary>
   ITechnicStateData CreateTechnicState(int columnCount = int.MaxValue);

   void UnloadTechnicState();

   [CanBeNull]
   XElement TechnicalProcessingWorkflow { get; set; }

   [CanBeNull]
   string TechnicalProcessingWorkflowCurrentPUName { get; set; }

   [NotNull]
   IKnitProgramData KnitProgram { get; }

   /// <summary>
   /// The short overload takes only the shape key. The long one also passes the anchor column and
   /// row indexes and the start source and start data for the pending form.
   /// </summary>
   IPendingFormData AttachFormForPending(Key16 singleShapeKey);

   IPendingFormData AttachFormForPending(Key16 singleShapeKey, int indexColmumOfAnchor, int indexRowOfAnchor, StartDataSource startSource, IStartData startDataForPending);

   IPendingFormData CreateTemporaryPendingForm(IPendingFormData soucePendingForm, IPatternElementData form);

   void DetachPendingForm(IPendingFormData pendingFormData);

   /// <summary>
   /// A read-only list. Callers change it through AttachFormForPending and DetachPendingForm, and
   /// PendingFormsCollectionChanged reports Added or Removed together with the affected form.
   /// </summary>
   IReadOnlyList<IPendingFormData> PendingForms { get; }

   [NotNull]
   IReadOnlyList<IKwStartTypeData> KwStartTypes { get; }

   /// <summary>
   /// Creating and adding a start type are separate calls. The same Create, Add and Delete trio
   /// exists for KwStartTubes, and each list has its own Added/Removed collection event.
   /// </summary>
   [NotNull]
   IKwStartTypeData CreateKwStartType();

   void AddKwStartType([NotNull] IKwStartTypeData item);

   void DeleteKwStartType([NotNull] IKwStartTypeData item);

   [NotNull]
   IReadOnlyList<IKwStartTubeData> KwStartTubes { get; }

   [NotNull]
   IKwStartTubeData CreateKwStartTube();

   void AddKwStartTube([NotNull] IKwStartTubeData item);

   void DeleteKwStartTube([NotNull] IKwStartTubeData item);
}
#endregion


#region Interface ISinglePatternDefaultData
/// <summary>
/// Interface that defines the default values for new single patterns
/// </summary>
public interface ISinglePatternDefaultData : IDataContract
{
   event EventHandler<EventArgs<SinglePatternDefaultProperties>> Changed;

   /// <summary>
   /// Back reference to the owning collection, declared non-null.
   /// </summary>
   [NotNull]
   IPatternCollection PatternCollection { get; }

   Key16 Color { get; set; }

   UnionKeKeyOrId FillingKnittingElement { get; set; }

   UnionKeKeyOrId FillingPatternElement { get; set; }

   int Height { get; set; }

   int Width { get; set; }

   bool UnevenNeedleCount { get; set; }

   KnittingTechnology KnittingTechnology { get; set; }

   IDefaultControlDataOfState DefaultControlDataOfState { get; }

   [NotNull]
   IStartData StartData { get; }

   [NotNull]
   ICombAndClampData CombAndClampData { get; }

   bool IsEmpty { get; }
}
#endregion


#region Interface IStateData3d
/// <summary>
/// Interface that defines the 3d state of a single pattern
/// </summary>
public interface IStateData3d : IDataContractRef, IDataContract, ICleanup
{
   event EventHandler<EventArgs<State3dProperties>> Changed;

   [NotNull]
   IOrderData Order { get; }

   [NotNull]
   IPatternProjectData PatternProject { get; }

   /// <summary>
   /// The data is an untyped object and may be null. State3dProperties has Data as its only member,
   /// so Changed here always names this value.
   /// </summary>
   void SetData([CanBeNull] object data);

   [CanBeNull]
   object GetData();
}
#endregion

#region Interface IYarnConsumptionData
/// <summary>
/// Interface that defines the yarn consumption of a single pattern
/// </summary>
public interface IYarnConsumptionData : IDataContract
{
   event EventHandler<EventArgs<YarnConsumptionDataProperties>> Changed;

   ISinglePatternData SinglePattern { get; }

   void Clear();

   /// <summary>
   /// Yarn values are keyed by yarn table key and color values by color table key. Each kind has
   /// two setters: one takes weight and length separately, the other takes a ready
   /// YarnConsumptionValue.
   /// </summary>
   void SetYarnValues(Key16 yarnTableKey, double weight, double length);

   void SetYarnValues(Key16 yarnTableKey, YarnConsumptionValue value);

   /// <summary>
   /// Returns a nullable value, so callers must check HasValue before reading Weight or Length.
   /// GetColorValues works the same way.
   /// </summary>
   YarnConsumptionValue? GetYarnValues(Key16 yarnTableKey);

   void SetColorValues(Key16 colorTableKey, double weight, double length);

   void SetColorValues(Key16 colorTableKey, YarnConsumptionValue value);

   YarnConsumptionValue? GetColorValues(Key16 colorTableKey);

   Dictionary<Key16, YarnConsumptionValue> GetColorValueDictionary();

   Dictionary<Key16, YarnConsumptionValue> GetYarnValueDictionary();

   bool AreColorValuesVisible { get; set; }

   void CopyTo(IYarnConsumptionData target);
}
#endregion

#region Enums
public enum KnitProgramProperties
{
   IsKnitProgramOutOfDate = 0,
   KnitProgramCreated = 1,
   KnitProgramRemoved = 2,
   IsKnitProgramModified = 3,
   IsKnitProgramSintralChecked = 4,
   IsKnitProgramSintralCheckErrorFree = 5,
   IsKnitProgramSintralCheckOutOfDate = 6,
   DoExtractSetupFile = 7,
}

public enum KwStartTubesChangeType
{
   Added = 0,
   Removed = 1,
}

public enum KwStartTypesChangeType
{
   Added = 0,
   Removed = 1,
}

public enum OrderDataProperties
{
   Name = 0,
   Key = 1,
   Description = 2,
   SortIndex = 3,
   Id = 4,
   IsRecolorSecureYarnInsertion = 5,
   RecolorFancyMode = 6,
}

public enum PatternCollectionMetaDataProperties
{
   Name = 0,
   FilePath = 1,
   Id = 2,
   OriginalFilePath = 3,
   Description = 4,
   ModificationHistory = 5,
   DeliverDate = 6,
   Season = 7,
   StyleNumber = 8,
   CustomerNumber = 9,
   Customer = 10,
   ArticleDescription = 11,
   Retailer = 12,
   Technician = 13,
   Image1AsData = 14,
   Image2AsData = 15,
   CustomerFields = 16,
   ImageCompanyLogoAsData = 17,
}

public enum PatternCollectionProperties
{
   IsWorkingWithGroups = 0,
   IsWorkingWithOrders = 1,
   /// <summary>
   /// Whether the project has a local pattern collection: the knitting element lists show their
   /// single pattern filter command by it (nothing raises it here).
   /// </summary>
   HasLocalPatternCollection = 2,
}

public enum PendingFormDataProperties
{
   Location = 0,
   VirtualColumnIndexOfAnchor = 1,
   Form = 2,
   UpdateForm = 3,
   StartDataForRasterizeSource = 4,
   StartDataForRasterize = 5,
   PickupAfterPressOffForRasterize = 6,
}

public enum PendingFormsChangeType
{
   Added = 0,
   Removed = 1,
}

public enum SinglePatternDefaultProperties
{
   Color = 0,
   CombAndClampDataRw = 1,
   FillingKnittingElement = 2,
   Height = 3,
   Width = 4,
   KnittingTechnology = 5,
   FillingPatternElement = 6,
}

public enum SinglePatternProperties
{
   Key = 0,
   Name = 1,
   SintralName = 2,
   Description = 3,
   SortIndexInOrder = 4,
   Runtime = 5,
   KnittingTechnology = 6,
   CountOfPiecesToKnit = 7,
   IsMasterSetup = 8,
   TechnicalProcessingWorkflow = 9,
   TechnicalProcessingWorkflowCurrentPUName = 10,
   PickingUpElementKeyOrId = 11,
   IsCurrent = 12,
   ExpandedState = 13,
   TechnicState = 14,
   GroupKey = 15,
   SortIndexInGroup = 16,
   StitchDensityKey = 17,
   /// <summary>
   /// The pattern's form border colours or form marks changed: the pattern ribbon updates the
   /// labels of its form border and form mark commands (nothing raises it here).
   /// </summary>
   FormBorderColorAndFormMarksChanged = 18,
}

/// <summary>
/// Unlike the other change-type enums in this file, this one also has a Moved member.
/// </summary>
public enum SinglePatternsChangeType
{
   Added = 0,
   Moved = 1,
   Removed = 2,
}

/// <summary>
/// The members start at 1, so default(StartDataSource), which is 0, matches neither FabricPiece nor
/// SinglePattern.
/// </summary>
public enum StartDataSource
{
   FabricPiece = 1,
   SinglePattern = 2,
}

public enum State3dProperties
{
   Data = 0,
}

public enum YarnConsumptionDataProperties
{
   YarnValues = 0,
   ColorValues = 1,
   AreColorValuesVisible = 2,
}
#endregion

#region Struct YarnConsumptionValue
/// <summary>
/// Weight and length of a yarn consumption
/// </summary>
public struct YarnConsumptionValue
{
   /// <summary>
   /// Two public mutable doubles with no stated units. Because this is a struct, it is copied on
   /// assignment, so changing a value returned from GetYarnValues does not change the value held by
   /// the source.
   /// </summary>
   public double Weight;
   public double Length;
}
#endregion
}
