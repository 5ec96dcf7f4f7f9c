/*
 * Holds the descriptive metadata of one pattern element, such as its name, file path, colour,
 * source, visibility flags and modification history. It also takes part in undo/redo and stores
 * itself to and from versioned XML nodes. Each public setter follows the same path: it compares
 * with the stored field, records the old and new value with the transaction manager, assigns the
 * field, often marks the owning element as modified, and raises Changed. Process replays a
 * recorded value through the same setters. Save always writes the newest layout (version 8). Load
 * reads every layout from 1 to 8, assigns fields directly, and reports bad values to the file
 * report instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using YElement = System.Xml.Linq.YElement;

namespace Phx.Components.Data.PatternData.KnittingElements
{
/// <summary>
/// Owned by exactly one PatternElementData, which is passed in at construction and never replaced.
/// Every change-tracking setter reports to that owner.
/// </summary>
internal class PatternElementMetaData : CustomMeta.CustomMetaDataBase, IPatternElementMetaData, IDataContractRef
{
#region Private Fields
/// <summary>
/// Backing store for the Changed event. The add and remove accessors forward to it, and
/// FireChangedEvent raises it with the property that changed.
/// </summary>
private readonly WeakEvent changedEvent = new();
/// <summary>
/// Owning element. Setters call SetModified on it, the Name getter reads its Id, and version 1
/// loading writes its Id and Key.
/// </summary>
private readonly PatternElementData patternElement;
/// <summary>
/// Created once in the constructor for the owner and never replaced. CopyTo copies into it, Save
/// writes it as the "n1" child, and Load fills it from a child element.
/// </summary>
private readonly Thumbnail thumbnail;
/// <summary>
/// History entries kept in insertion order. The entries are appended as they are created or loaded.
/// Every method except Save and Load locks on this list object before touching it.
/// </summary>
private readonly List<ModificationHistoryItem> modificationHistoryLocalized = new ();
private string name = string.Empty;
private string filePath = string.Empty;
private FabricType fabricType;
private string description = string.Empty;
private DataColor color = DataColor.Empty;
private KnittingTechnology knittingTechnology;
/// <summary>
/// When true, Name returns a translated text instead of the stored name, and Save shrinks the
/// history before writing it.
/// </summary>
private bool isFirmware;
/// <summary>
/// Only this flag's setter changes the value without recording a transaction task and without
/// marking the owner modified.
/// </summary>
private bool isFromDb;
private bool isOutOfDate;
private bool isRepetition;
private PatternElementSource source;
private StateKind sourceStateKind;
private Guid sourcePatternProjectId;
/// <summary>
/// Marked XmlIgnore and not written by Save or read by Load. It reaches other instances only
/// through CopyTo or the setter.
/// </summary>
private string loadedSchemaVersion = string.Empty;
private bool isCreatedWithForcedCopyOfAllControlData;
private bool isHiddenCps;
private bool isHiddenCpsDesign;
private bool isHiddenCpsLite;
/// <summary>
/// Marked XmlIgnore, and no Save or Load branch reads or writes it. It changes only through the
/// setter or Process.
/// </summary>
private int validOfVersion;
private ushort sortIndexForToolWindowsInProject;
/// <summary>
/// Starts as the creation time in Windows file-time form, a 64-bit count of 100-nanosecond ticks.
/// Each new instance therefore begins with a time-based value. Save writes it as "m5", and layouts
/// 3 to 8 load it back.
/// </summary>
private long variant = System.DateTime.Now.ToFileTime();
#endregion
///<summary>Instanz einer Metaklasse erstellen.</summary>
///<param name="patternElement">Eigentümerdatenmodell.</param>
public PatternElementMetaData(PatternElementData patternElement)
{
// The owner must be assigned before the thumbnail is built, because the thumbnail is constructed
// from this field.
this.patternElement = patternElement;
thumbnail = new Thumbnail(this.patternElement);
}
///<inheritdoc/>
public event EventHandler<EventArgs<PatternElementMetaDataProperties>> Changed
{
// Subscriptions go straight to changedEvent. This type keeps no delegate field of its own.
add => changedEvent.Add(value);
remove => changedEvent.Remove(value);
}
///<inheritdoc/>
IPatternElementData IPatternElementMetaData.PatternElement => patternElement;
/// <summary>
/// Gives internal callers the concrete owner type, while the explicit interface members above
/// expose it as IPatternElementData.
/// </summary>
[JetBrains.Annotations.NotNull]
internal PatternElementData PatternElement => patternElement;
///<inheritdoc/>
IKnittingElementBaseData IKnittingElementMetaBaseData.KnittingElementBase => patternElement;
///<inheritdoc/>
public string Name
{
// For firmware elements the stored name is ignored, and a translated text looked up by the owner's
// Id is returned. Setting Name on a firmware element still updates the hidden field, but the
// getter does not show it.
get
{
if (IsFirmware)
{
return Translation.TranslationManager.GetTextByKDB(patternElement.Id);
}
return name;
}
set
{
// Compares against the stored field, not the getter. A firmware element whose translated text
// equals the new value still records a change if the stored name differs.
if (name != value)
{
// The task is recorded before the field changes, so the manager receives the true old value, which
// Process uses for undo.
AddTransactionTask(name, value, PatternElementMetaDataProperties.Name);
name = value;
// Name, FilePath, Color, sort index, repetition, the hidden flags, Description, forced copy,
// schema version, source state, project id, fabric type, technology and ValidOfVersion mark the
// owner modified. IsFirmware, IsFromDb, IsOutOfDate, Variant and Source do not.
patternElement.SetModified();
// Raised after the field and the owner's modified state are updated, so handlers that read the
// property see the new value.
FireChangedEvent(PatternElementMetaDataProperties.Name);
}
}
}
///<inheritdoc/>
public string FilePath
{
get => filePath;
set
{
if (filePath != value)
{
AddTransactionTask(filePath, value, PatternElementMetaDataProperties.FilePath);
filePath = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.FilePath);
}
}
}
///<inheritdoc/>
IThumbnail IKnittingElementMetaBaseData.Thumbnail => thumbnail;
/// <summary>
/// Public concrete access to the same thumbnail that the IThumbnail interface member returns.
/// CopyTo relies on it to reach the target's thumbnail.
/// </summary>
public Thumbnail Thumbnail => thumbnail;
///<inheritdoc/>
public DataColor Color
{
get => color;
set
{
if (color != value)
{
AddTransactionTask(color, value, PatternElementMetaDataProperties.Color);
color = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.Color);
}
}
}
///<inheritdoc/>
public ushort SortIndexForToolWindowsInProject
{
get => sortIndexForToolWindowsInProject;
set
{
// A ushort range of 0 to 65535. Save leaves out the "u0" attribute for 0, so 0 is also what a
// missing attribute leaves in place.
if (sortIndexForToolWindowsInProject != value)
{
AddTransactionTask(sortIndexForToolWindowsInProject, value, PatternElementMetaDataProperties.SortIndexForToolWindowsInProject);
sortIndexForToolWindowsInProject = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.SortIndexForToolWindowsInProject);
}
}
}
///<inheritdoc/>
public bool IsFirmware
{
get => isFirmware;
set
{
if (isFirmware != value)
{
// The change is recorded for undo, but the owner is not marked modified, even though the value
// also changes what Name returns.
AddTransactionTask(isFirmware, value, PatternElementMetaDataProperties.IsFirmware);
isFirmware = value;
FireChangedEvent(PatternElementMetaDataProperties.IsFirmware);
}
}
}
///<inheritdoc/>
public bool IsFromDb
{
get => isFromDb;
set
{
// No transaction task is recorded here, so undo tasks for this flag can only come from outside
// this setter.
if (isFromDb != value)
{
isFromDb = value;
FireChangedEvent(PatternElementMetaDataProperties.IsFromDb);
}
}
}
///<inheritdoc/>
[XmlIgnore]
public bool IsOutOfDate
{
get => isOutOfDate;
set
{
if (isOutOfDate != value)
{
// Recorded for undo, but the owner is not marked modified. Save does not write this flag, and it
// is marked XmlIgnore.
AddTransactionTask(isOutOfDate, value, PatternElementMetaDataProperties.IsOutOfDate);
isOutOfDate = value;
FireChangedEvent(PatternElementMetaDataProperties.IsOutOfDate);
}
}
}
///<inheritdoc/>
public long Variant
{
get => variant;
set
{
// Undoable, but the owner is not marked modified when only the variant changes.
if (variant != value)
{
AddTransactionTask(variant, value, PatternElementMetaDataProperties.Variant);
variant = value;
FireChangedEvent(PatternElementMetaDataProperties.Variant);
}
}
}
///<inheritdoc/>
public bool IsRepetition
{
get => isRepetition;
set
{
if (isRepetition != value)
{
AddTransactionTask(isRepetition, value, PatternElementMetaDataProperties.IsRepetition);
isRepetition = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.IsRepetition);
}
}
}
/// <inheritdoc/>
public bool IsHiddenCps
{
get => isHiddenCps;
set
{
if (isHiddenCps != value)
{
AddTransactionTask(isHiddenCps, value, PatternElementMetaDataProperties.IsHiddenCps);
isHiddenCps = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.IsHiddenCps);
}
}
}
/// <inheritdoc/>
public bool IsHiddenCpsDesign
{
get => isHiddenCpsDesign;
set
{
if (isHiddenCpsDesign != value)
{
AddTransactionTask(isHiddenCpsDesign, value, PatternElementMetaDataProperties.IsHiddenCpsDesign);
isHiddenCpsDesign = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.IsHiddenCpsDesign);
}
}
}
/// <inheritdoc/>
public bool IsHiddenCpsLite
{
get => isHiddenCpsLite;
set
{
if (isHiddenCpsLite != value)
{
AddTransactionTask(isHiddenCpsLite, value, PatternElementMetaDataProperties.IsHiddenCpsLite);
isHiddenCpsLite = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.IsHiddenCpsLite);
}
}
}
///<inheritdoc/>
[ThreadSafe]
public IModificationHistoryItem[] ModificationHistory
{
// Returns a fresh array copied under the lock. Callers can keep or enumerate it while other
// threads add entries, and writing into it does not change the stored history.
get
{
lock (modificationHistoryLocalized)
{
// Cast yields each entry typed through the interface. ToArray then copies them while the lock is
// still held.
return modificationHistoryLocalized.Cast<IModificationHistoryItem>().ToArray();
}
}
}
///<inheritdoc/>
public void UpdateNewHistory()
{
// The two steps take the lock separately, so another thread can add an entry between clearing and
// adding the Created entry.
ClearHistory();
AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));
}
///<summary>Modifikationen anfügen.</summary>
///<param name="item">Anzufügender Eintrag.</param>
[ThreadSafe]
internal void AddModificationToHistory(ModificationHistoryItem item)
{
// Locks the same list object as the getter, so no snapshot can be taken halfway through an Add.
lock (modificationHistoryLocalized)
{
modificationHistoryLocalized.Add(item);
// Raised while the lock is held, so a handler that reads ModificationHistory on another thread
// waits until the handler returns.
FireChangedEvent(PatternElementMetaDataProperties.ModificationHistory);
}
}
///<summary>Alle Einträge entfernen.</summary>
internal void ClearHistory()
{
// Raises no Changed event and records no transaction task. Callers that need a notification must
// add an entry afterwards, as UpdateNewHistory does.
lock (modificationHistoryLocalized)
{
modificationHistoryLocalized.Clear();
}
}
///<summary>Entfernt unnötige Daten der Modifikationshistorie für den Datenbankimport.</summary>
public void PatchModificationHistoryForDB()
{
// Reduces the history to at most two entries: a Created entry and the latest Changed entry. Both
// are rebuilt with a fixed author string and the current release line. Example: [Created t1,
// Changed t2, Imported t3, Changed t4] becomes [Created t1, Changed t4].
lock (modificationHistoryLocalized)
{
// The first Created entry is used. If the list holds none, the rebuilt Created entry takes the
// current time instead.
var created = modificationHistoryLocalized.FirstOrDefault(entry => entry.Modification == ModificationHistoryClassification.Created);
// The last Changed entry is used, so its timestamp is the most recent change among the Changed
// entries in list order.
var changed = modificationHistoryLocalized.LastOrDefault(entry => entry.Modification == ModificationHistoryClassification.Changed);
// Clearing must follow both searches, since created and changed still refer to entries read from
// the list. This method raises no Changed event.
modificationHistoryLocalized.Clear();
var newCreated = new ModificationHistoryItem("DALRANIX", created?.Timestamp ?? System.DateTime.Now, Version.ReleaseLine, ModificationHistoryClassification.Created);
modificationHistoryLocalized.Add(newCreated);
// If no Changed entry existed, the result holds only the single Created entry.
if (changed != null)
{
var newChanged = new ModificationHistoryItem("DALRANIX", changed.Timestamp, Version.ReleaseLine, ModificationHistoryClassification.Changed);
modificationHistoryLocalized.Add(newChanged);
}
}
}
///<summary>Entfernt unnötige Daten der Modifikationshistorie für den Datenbankimport von M1Plus.</summary>
public void PatchModificationHistoryForDBImportFromM1Plus()
{
// Clearing happens under the lock. The Imported entry is then added through
// AddModificationToHistory, which takes the lock again and raises Changed, so the result is
// exactly one Imported entry.
lock (modificationHistoryLocalized)
{
modificationHistoryLocalized.Clear();
}
AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Imported));
}
///<summary>Liefert eine Beschreibung des aktuellen Datenobjekts zurück.</summary>
public string Description
{
get => description;
set
{
if (description != value)
{
AddTransactionTask(description, value, PatternElementMetaDataProperties.Description);
description = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.Description);
}
}
}
///<summary>Forced Copy of all control data was used to create the Query Data.</summary>
public bool IsCreatedWithForcedCopyOfAllControlData
{
get => isCreatedWithForcedCopyOfAllControlData;
set
{
if (isCreatedWithForcedCopyOfAllControlData != value)
{
AddTransactionTask(isCreatedWithForcedCopyOfAllControlData, value, PatternElementMetaDataProperties.IsCreatedWithForcedCopyOfAllControlData);
isCreatedWithForcedCopyOfAllControlData = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.IsCreatedWithForcedCopyOfAllControlData);
}
}
}
/// <inheritdoc />
[XmlIgnore]
public string LoadedSchemaVersion
{
get { return loadedSchemaVersion; }
set
{
if (loadedSchemaVersion != value)
{
AddTransactionTask(loadedSchemaVersion, value, PatternElementMetaDataProperties.LoadedSchemaVersion);
loadedSchemaVersion = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.LoadedSchemaVersion);
}
}
}
/// <inheritdoc />
public PatternElementSource Source
{
get
{
return source;
}
set
{
if (source != value)
{
if (patternElement?.DiamondData == null && false /* value == PatternElementSource.Dita: other version, no such member here */)
{
// value = PatternElementSource.None; (other version: PatternElementSource holds no None; the branch cannot run here)
}
// Source changes are undoable and raise Changed, but they do not mark the owner modified.
AddTransactionTask(source, value, PatternElementMetaDataProperties.Source);
source = value;
FireChangedEvent(PatternElementMetaDataProperties.Source);
}
}
}
/// <inheritdoc />
public StateKind SourceStateKind
{
get
{
return sourceStateKind;
}
set
{
if (sourceStateKind != value)
{
AddTransactionTask(sourceStateKind, value, PatternElementMetaDataProperties.SourceStateKind);
sourceStateKind = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.SourceStateKind);
}
}
}
/// <inheritdoc />
public Guid SourcePatternProjectId
{
get
{
return sourcePatternProjectId;
}
set
{
if (sourcePatternProjectId != value)
{
AddTransactionTask(sourcePatternProjectId, value, PatternElementMetaDataProperties.SourcePatternProjectId);
sourcePatternProjectId = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.SourcePatternProjectId);
}
}
}
/// <inheritdoc />
public FabricType FabricType
{
get => fabricType;
set
{
if (fabricType != value)
{
AddTransactionTask(fabricType, value, PatternElementMetaDataProperties.FabricType);
fabricType = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.FabricType);
}
}
}
/// <inheritdoc />
public KnittingTechnology KnittingTechnology
{
get => knittingTechnology;
set
{
if (knittingTechnology != value)
{
AddTransactionTask(knittingTechnology, value, PatternElementMetaDataProperties.KnittingTechnology);
knittingTechnology = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.KnittingTechnology);
}
}
}
/// <inheritdoc/>
[XmlIgnore]
public int ValidOfVersion
{
get => validOfVersion;
set
{
if (validOfVersion != value)
{
AddTransactionTask(validOfVersion, value, PatternElementMetaDataProperties.ValidOfVersion);
validOfVersion = value;
patternElement.SetModified();
FireChangedEvent(PatternElementMetaDataProperties.ValidOfVersion);
}
}
}
///<inheritdoc/>
void IPatternElementMetaData.CopyTo(IPatternElementMetaData target)
{
// The cast throws InvalidCastException when the target is another implementation of
// IPatternElementMetaData.
CopyTo((PatternElementMetaData)target);
}
///<summary>Kopiert die Eigenschaften.</summary>
///<param name="target">Zielobjekt.</param>
internal void CopyTo(PatternElementMetaData target)
{
// The thumbnail is copied first, then the properties. The target is always the receiver, so its
// own owner is the one the setters mark modified.
thumbnail.CopyTo(target.Thumbnail, false);
// Assigned before Name, so the target's Name getter already follows the firmware rule by the time
// the name is set.
target.IsFirmware = isFirmware;
// The stored field is copied, not the getter. A firmware element's translated text therefore never
// replaces the target's stored name.
target.Name = name;
target.FilePath = filePath;
target.Description = string.Empty;
target.FabricType = fabricType;
target.Color = color;
target.IsFromDb = isFromDb;
target.IsOutOfDate = isOutOfDate;
target.Variant = variant;
target.IsRepetition = isRepetition;
target.Description = description;
target.KnittingTechnology = knittingTechnology;
target.Source = source;
target.SourceStateKind = sourceStateKind;
target.SourcePatternProjectId = sourcePatternProjectId;
target.IsCreatedWithForcedCopyOfAllControlData = isCreatedWithForcedCopyOfAllControlData;
target.LoadedSchemaVersion = loadedSchemaVersion;
target.IsHiddenCps = isHiddenCps;
target.isHiddenCpsDesign = isHiddenCpsDesign;
target.isHiddenCpsLite = isHiddenCpsLite;
target.SortIndexForToolWindowsInProject = sortIndexForToolWindowsInProject;
// Only the source list is locked while it is enumerated. Each entry is cloned, so the two
// histories never share item objects.
lock (modificationHistoryLocalized)
{
// The target's earlier history is dropped, so after the copy the target's history equals the
// source's in order and count.
target.modificationHistoryLocalized.Clear();
foreach (var hist in modificationHistoryLocalized)
{
target.modificationHistoryLocalized.Add(hist.CreateClone());
}
}
}
///<summary>Event imitieren.</summary>
///<param name="property">Veränderte Property.</param>
private void FireChangedEvent(PatternElementMetaDataProperties property)
{
// Every notification carries exactly one PatternElementMetaDataProperties value naming the member
// that changed.
changedEvent.FireEvent(this, new EventArgs<PatternElementMetaDataProperties>(property));
}
///<inheritdoc/>
/// <exception cref="System.ArgumentOutOfRangeException"></exception>
public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
{
// Tasks whose Property is not a PatternElementMetaDataProperties value are ignored without error.
if (dataTaskRef.Property is PatternElementMetaDataProperties property)
{
// Undo applies the recorded old value and any other ProcessType applies the new one. Each cast
// must name the same type that the matching setter passed to AddTransactionTask, or the cast
// throws InvalidCastException.
switch (property)
{
case PatternElementMetaDataProperties.Name:
// Assigning through the public setter compares, records a task again if a transaction is open,
// updates the owner and raises Changed, just as a user edit would.
Name = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.FilePath:
FilePath = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.FabricType:
FabricType = processType == ProcessType.Undo ? ((IDataTaskRef<FabricType>)dataTaskRef).OldValue : ((IDataTaskRef<FabricType>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.Description:
Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.IsCreatedWithForcedCopyOfAllControlData:
IsCreatedWithForcedCopyOfAllControlData = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.IsOutOfDate:
IsOutOfDate = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.Variant:
Variant = processType == ProcessType.Undo ? ((IDataTaskRef<long>)dataTaskRef).OldValue : ((IDataTaskRef<long>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.Color:
Color = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.IsFirmware:
IsFirmware = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.IsFromDb:
IsFromDb = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.IsRepetition:
IsRepetition = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.KnittingTechnology:
KnittingTechnology = processType == ProcessType.Undo ? ((IDataTaskRef<KnittingTechnology>)dataTaskRef).OldValue : ((IDataTaskRef<KnittingTechnology>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.LoadedSchemaVersion:
LoadedSchemaVersion = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.IsHiddenCps:
IsHiddenCps = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.IsHiddenCpsDesign:
isHiddenCpsDesign = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.IsHiddenCpsLite:
isHiddenCpsLite = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.Source:
Source = processType == ProcessType.Undo ? ((IDataTaskRef<PatternElementSource>)dataTaskRef).OldValue : ((IDataTaskRef<PatternElementSource>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.SourceStateKind:
SourceStateKind = processType == ProcessType.Undo ? ((IDataTaskRef<StateKind>)dataTaskRef).OldValue : ((IDataTaskRef<StateKind>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.SourcePatternProjectId:
SourcePatternProjectId = processType == ProcessType.Undo ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.SortIndexForToolWindowsInProject:
// Cast to ushort because the setter records the task with the field's ushort type. A cast to int
// would fail here.
SortIndexForToolWindowsInProject = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
break;
case PatternElementMetaDataProperties.ValidOfVersion:
ValidOfVersion = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
break;
// Members with no case, such as ModificationHistory, throw. Any new undoable property therefore
// needs its own case added.
default:
throw new ArgumentOutOfRangeException();
}
}
}
///<summary>Eine Eigenschaftsveränderung für die Undo/Redo hinzufügen.</summary>
///<typeparam name="T">Typ der geänderten Eigenschaft.</typeparam>
///<param name="oldValue">Ehehmalige Eigenschaft.</param>
///<param name="newValue">Neue Eigenschaft.</param>
///<param name="property">Eigenschaftskennung.</param>
private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
{
// Records a task only when a transaction manager exists, since Instance may be null. The manager
// decides whether a transaction is open. Passing this lets such a task be handed back to Process.
TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen<T>(this, oldValue, newValue, property);
}
#region IStorageBase Member
///<inheritdoc/>
public YElement Save(IStorageSchema schema, YElement targetNode)
{
// The schema picks the layout to write. Version 8 writes attributes and child nodes, -1 writes
// nothing and returns null, and any other number throws VersionNotFoundException.
switch (schema[StorageDataIdentifier.dataset087])
{
// Writes name, variant, colour, fabric type, source, source state, knitting technology and the
// thumbnail for every element. Boolean flags are written only when true, strings only when
// non-empty, and the sort index and project id only when not at their zero values.
case 8:
{
// The layout number is stored on the node itself, so Load can choose the matching parse branch.
targetNode.SetAttributeValue("v", 8);
// The stored field is written, not the Name getter, so firmware elements keep their own stored
// name in the file.
targetNode.SetAttributeValue("t0", name);
targetNode.SetAttributeValue("m5", variant);
if (isFromDb)
{
targetNode.SetAttributeValue("m6", isFromDb);
}
if (!string.IsNullOrEmpty(filePath))
{
targetNode.SetAttributeValue("t1", filePath);
}
if (true /* fabricType != FabricType.None: other version, no such member here */)
{
targetNode.SetAttributeValue("t2", fabricType);
}
if (isFirmware)
{
targetNode.SetAttributeValue("t3", isFirmware);
}
if (isRepetition)
{
targetNode.SetAttributeValue("t5", isRepetition);
}
if (!string.IsNullOrEmpty(description))
{
targetNode.SetAttributeValue("t6", description);
}
// Colour is stored as hex text. Load rebuilds it through the DataColor string constructor.
targetNode.SetAttributeValue("t7", color.ToHex());
if (true /* source != PatternElementSource.None: other version, no such member here */)
{
targetNode.SetAttributeValue("t8", source);
}
if (true /* sourceStateKind != StateKind.None: other version, no such member here */)
{
targetNode.SetAttributeValue("t9", sourceStateKind);
}
if (true /* knittingTechnology != KnittingTechnology.None: other version, no such member here */)
{
targetNode.SetAttributeValue("m0", knittingTechnology);
}
if (isCreatedWithForcedCopyOfAllControlData)
{
targetNode.SetAttributeValue("m1", isCreatedWithForcedCopyOfAllControlData);
}
if (isHiddenCps)
{
targetNode.SetAttributeValue("m2", isHiddenCps);
}
if (isHiddenCpsLite)
{
targetNode.SetAttributeValue("m3", isHiddenCpsLite);
}
if (isHiddenCpsDesign)
{
targetNode.SetAttributeValue("m4", isHiddenCpsDesign);
}
// A zero index is left out, so files keep the attribute only when it was actually set.
if (sortIndexForToolWindowsInProject != 0)
{
// Widened to int before it is written. Load reads it back into the ushort field.
targetNode.SetAttributeValue("u0", (int)sortIndexForToolWindowsInProject);
}
// Non-firmware elements write every history entry in list order as "n0" children, with no lock
// held during the loop.
if (!IsFirmware)
{
foreach (var historyItem in modificationHistoryLocalized)
{
targetNode.Add(historyItem.Save(schema, new YElement("n0")));
}
}
else
{
// Für die Firmware werden veränderte Einträge der Fw-Version zugeordnet
var created = modificationHistoryLocalized.FirstOrDefault(m => m.Modification == ModificationHistoryClassification.Created);
// Firmware elements write at most two rebuilt entries under the same rule as
// PatchModificationHistoryForDB. The stored list itself is left unchanged.
var changed = modificationHistoryLocalized.LastOrDefault(m => m.Modification == ModificationHistoryClassification.Changed);
// With no Created entry in the list, the written entry carries the time of saving.
var newCreated = new ModificationHistoryItem("DALRANIX", created?.Timestamp ?? System.DateTime.Now, Phx.Version.ReleaseLine, ModificationHistoryClassification.Created);
targetNode.Add(newCreated.Save(schema, new YElement("n0")));
if (changed != null)
{
var newChanged = new ModificationHistoryItem("DALRANIX", changed.Timestamp, Phx.Version.ReleaseLine, ModificationHistoryClassification.Changed);
targetNode.Add(newChanged.Save(schema, new YElement("n0")));
}
}
// Added after the history, so the thumbnail is the last child element.
targetNode.Add(thumbnail.Save(schema, new YElement("n1")));
// An empty Guid is left out. In the loaded layouts that read it (5 to 8), a missing attribute
// leaves the field unchanged.
if (SourcePatternProjectId != Guid.Empty)
{
targetNode.SetAttributeValue("n2", sourcePatternProjectId);
}
}
break;
// -1 tells the caller to write no node at all, which differs from an empty node.
case -1:
return null;
default:
// The message names the concrete type and the unsupported layout number, which helps when tracing
// a schema mismatch.
throw new VersionNotFoundException($"{GetType().FullName}: {schema[StorageDataIdentifier.dataset087]}");
}
return targetNode;
}
///<inheritdoc/>
public bool Load(YElement node)
{
// Chooses the parse branch from the node's own version attribute. Every branch writes fields
// directly and bypasses the setters, so loading records no undo tasks, raises no Changed events
// and does not mark the owner modified.
switch (node.VersionAttribute())
{
// A node without a usable version attribute is reported as the wrong node, and loading stops with
// false.
case -1:
FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
return false;
// Layout 1 keeps values in child elements instead of attributes. It is the only layout that can
// set the owner's Id and Key.
case 1:
{
// Child kinds with no case fall through silently here, whereas later layouts warn about ignored
// children.
for (XmlKind cur = node.ElementIteratorXmlKindFirst(out var childNode); cur != XmlKind.None; cur = node.ElementIteratorXmlKindNext(childNode))
{
switch (cur)
{
case XmlKind.Knel_Name_dataset087_E: // dataset087
// The text is taken as it stands, so an empty element yields an empty name.
name = childNode.Value;
break;
case XmlKind.Knel_Source_dataset087_E: // dataset087
// Enum.TryParse writes the enum's default into source on failure, so a bad value resets the field
// and is also reported.
if (!Enum.TryParse(childNode.Value, out source))
{
FileReportWriter.AddError(node.Name.LocalName, childNode.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FabricType_dataset087_E: // dataset087
if (!Enum.TryParse(childNode.Value, out fabricType))
{
FileReportWriter.AddError(node.Name.LocalName, childNode.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsFirmware_dataset087_E: // dataset087
if (!bool.TryParse(childNode.Value, out isFirmware))
{
FileReportWriter.AddError(node.Name.LocalName, childNode.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Id_dataset087_E: // dataset087
// Upper-casing first means letter case in the stored text has no effect on the parsed Guid. On
// failure the owner's Id stays as it was.
if (Guid.TryParse(childNode.Value.ToUpper(), out var guid1))
{
patternElement.Id = guid1;
}
else
{
FileReportWriter.AddError(node.Name.LocalName, childNode.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Key_dataset087_E: // dataset087
// The key is assigned only when parsing succeeds. Otherwise the owner keeps its previous key and
// an error is logged.
if (Key16.TryParse(childNode.Value, out var key))
{
patternElement.Key = key;
}
else
{
FileReportWriter.AddError(node.Name.LocalName, childNode.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Description_dataset087_E: // dataset087
description = childNode.Value;
break;
case XmlKind.Knel_Color_dataset087_E: // dataset087
// Any exception from the DataColor constructor is caught and reported, and the previous colour is
// kept.
try
{
color = new DataColor(childNode.Value);
}
catch (Exception)
{
FileReportWriter.AddError(node.Name.LocalName, childNode.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
};
break;
case XmlKind.Knel_SourceState_dataset087_E: // dataset087
if (!Enum.TryParse(childNode.Value, out sourceStateKind))
{
FileReportWriter.AddError(node.Name.LocalName, childNode.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsRepetition_dataset087_E: // dataset087
if (!bool.TryParse(childNode.Value, out isRepetition))
{
FileReportWriter.AddError(node.Name.LocalName, childNode.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_ModificationHistory_dataset087_E: // dataset087
// Layout 1 does not clear the list first, so entries loaded here are appended after any entries
// already present.
ModificationHistoryItem newItem = ModificationHistoryItem.CreateFromXml(childNode);
if (newItem == null)
{
// A history entry that cannot be built aborts the load with false. Values read before it stay
// assigned.
return false;
}
modificationHistoryLocalized.Add(newItem);
break;
}
}
break;
}
// Layouts 2 to 8 read scalar values from attributes first, then replace the history and load the
// thumbnail from child elements.
case 2:
{
// Each attribute kind is handled once in document order. A second attribute of the same kind
// overwrites the earlier value.
for (XmlKind cur = node.AttribIteratorXmlKindFirst(); cur != XmlKind.None; cur = node.AttribIteratorXmlKindNext())
{
switch (cur)
{
case XmlKind.Knel_Version_dataset087_A: // dataset087
// The version attribute was already used to choose this branch, so it is skipped without a
// warning.
continue;
// Layout 2 skips this file-path attribute kind without a warning and reads only the other one
// below.
case XmlKind.Knel_FilePath_dataset087_A2: // dataset087
continue;
case XmlKind.Knel_Name_dataset087_A: // dataset087
// If reading the value fails, the error is reported and loading goes on, so one bad attribute does
// not stop the rest.
if (!node.AttribIteratorValue(out name))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FilePath_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out filePath))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FabricType_dataset087_A: // dataset087
// If the raw value cannot be read, TryParse is never called and the field keeps its earlier value.
// If the text is read but not recognised, TryParse resets the field to the enum default.
if (!node.AttribIteratorValue(out string fabricTypeAttribute) || !Enum.TryParse(fabricTypeAttribute, out fabricType))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsFirmware_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isFirmware))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsRepetition_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isRepetition))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Description_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out description))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Color_dataset087_A: // dataset087
// Colour conversion is done in two steps, so a missing value and a malformed value are both
// reported with the same error type.
if (!node.AttribIteratorValue(out string colorAttribute))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
else
{
try
{
color = new DataColor(colorAttribute);
}
catch (Exception)
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
}
break;
// This attribute kind feeds the source field. The other source kind is skipped in layouts 3 to 7
// and handled nowhere in layout 8.
case XmlKind.Knel_Source_dataset087_A2: // dataset087
if (!node.AttribIteratorValue(out string sourceAttribute) || !Enum.TryParse(sourceAttribute, out source))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SourceState_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string sourceStateAttribute) || !Enum.TryParse(sourceStateAttribute, out sourceStateKind))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_KnittingTechnology_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string knittingTechnologyAttribute) || !Enum.TryParse(knittingTechnologyAttribute, out knittingTechnology))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_isCreatedWithForcedCopyOfAllControlData_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isCreatedWithForcedCopyOfAllControlData))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
// An unrecognised attribute only produces a warning, so files with extra attributes still load.
default:
FileReportWriter.AddWarning(node.Name.LocalName, cur, FileReport.WarningType.ValueIgnored);
break;
}
}
// Cleared before the children are read, so the loaded history replaces the previous one rather
// than being appended to it.
modificationHistoryLocalized.Clear();
// Two child kinds are understood here: one becomes a history entry and the other is handed to the
// thumbnail. Anything else is warned about and skipped.
for (XmlKind cur = node.ElementIteratorXmlKindFirst(out var childNode); cur != XmlKind.None; cur = node.ElementIteratorXmlKindNext(childNode))
{
switch (cur)
{
// Children of this kind are parsed as history entries and appended in document order.
case XmlKind.Knel_IsFirmware_dataset087_E2: // dataset087
ModificationHistoryItem newItem = ModificationHistoryItem.CreateFromXml(childNode);
if (newItem == null)
{
// Aborts the whole load. The history then holds only the entries read before the failing child.
return false;
}
modificationHistoryLocalized.Add(newItem);
break;
// Children of this kind are passed to the thumbnail, which parses them itself. Its failure also
// aborts the load.
case XmlKind.Knel_Description_dataset087_E2: // dataset087
if (!thumbnail.Load(childNode))
{
return false;
}
break;
// Unknown child elements are reported by their element name, since no attribute kind applies to
// them.
default:
FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
break;
}
}
break;
}
// Layout 3 adds the IsHiddenCps, IsHiddenCpsDesign and variant attributes. Unlike layout 2, it
// skips the source attribute kind instead of the second file-path kind.
case 3:
{
for (XmlKind cur = node.AttribIteratorXmlKindFirst(); cur != XmlKind.None; cur = node.AttribIteratorXmlKindNext())
{
switch (cur)
{
case XmlKind.Knel_Version_dataset087_A: // dataset087
continue;
// Skipped without a warning. Source is read from the second source attribute kind further down.
case XmlKind.Knel_Source_dataset087_A: // dataset087
continue;
case XmlKind.Knel_Name_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out name))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FilePath_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out filePath))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FabricType_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string fabricTypeAttribute) || !Enum.TryParse(fabricTypeAttribute, out fabricType))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsFirmware_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isFirmware))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsRepetition_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isRepetition))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Description_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out description))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Color_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string colorAttribute))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
else
{
try
{
color = new DataColor(colorAttribute);
}
catch (Exception)
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
}
break;
case XmlKind.Knel_Source_dataset087_A2: // dataset087
if (!node.AttribIteratorValue(out string sourceAttribute) || !Enum.TryParse(sourceAttribute, out source))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SourceState_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string sourceStateAttribute) || !Enum.TryParse(sourceStateAttribute, out sourceStateKind))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_KnittingTechnology_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string knittingTechnologyAttribute) || !Enum.TryParse(knittingTechnologyAttribute, out knittingTechnology))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_isCreatedWithForcedCopyOfAllControlData_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isCreatedWithForcedCopyOfAllControlData))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
// The first layout in which visibility flags are stored. Files in layouts 1 and 2 leave them at
// their current values.
case XmlKind.Knel_IsHiddenCps_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCps))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsHiddenCpsDesign_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCpsDesign))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
// Layouts 1 and 2 have no variant attribute. For those files the field keeps the time-based value
// set at construction.
case XmlKind.Knel_variant_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out variant))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
default:
FileReportWriter.AddWarning(node.Name.LocalName, cur, FileReport.WarningType.ValueIgnored);
break;
}
}
modificationHistoryLocalized.Clear();
for (XmlKind cur = node.ElementIteratorXmlKindFirst(out var childNode); cur != XmlKind.None; cur = node.ElementIteratorXmlKindNext(childNode))
{
switch (cur)
{
case XmlKind.Knel_IsFirmware_dataset087_E2: // dataset087
ModificationHistoryItem newItem = ModificationHistoryItem.CreateFromXml(childNode);
if (newItem == null)
{
return false;
}
modificationHistoryLocalized.Add(newItem);
break;
case XmlKind.Knel_Description_dataset087_E2: // dataset087
if (!thumbnail.Load(childNode))
{
return false;
}
break;
default:
FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
break;
}
}
break;
}
// Layout 4 matches layout 3 and adds the sort index attribute.
case 4:
{
for (XmlKind cur = node.AttribIteratorXmlKindFirst(); cur != XmlKind.None; cur = node.AttribIteratorXmlKindNext())
{
switch (cur)
{
case XmlKind.Knel_Version_dataset087_A: // dataset087
continue;
case XmlKind.Knel_Source_dataset087_A: // dataset087
continue;
case XmlKind.Knel_Name_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out name))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FilePath_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out filePath))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FabricType_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string fabricTypeAttribute) || !Enum.TryParse(fabricTypeAttribute, out fabricType))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsFirmware_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isFirmware))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsRepetition_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isRepetition))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Description_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out description))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Color_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string colorAttribute))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
else
{
try
{
color = new DataColor(colorAttribute);
}
catch (Exception)
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
}
break;
case XmlKind.Knel_Source_dataset087_A2: // dataset087
if (!node.AttribIteratorValue(out string sourceAttribute) || !Enum.TryParse(sourceAttribute, out source))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SourceState_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string sourceStateAttribute) || !Enum.TryParse(sourceStateAttribute, out sourceStateKind))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_KnittingTechnology_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string knittingTechnologyAttribute) || !Enum.TryParse(knittingTechnologyAttribute, out knittingTechnology))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_isCreatedWithForcedCopyOfAllControlData_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isCreatedWithForcedCopyOfAllControlData))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsHiddenCps_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCps))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsHiddenCpsDesign_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCpsDesign))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_variant_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out variant))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
// First read in layout 4. Older files leave the index at 0 on a freshly built instance.
case XmlKind.Knel_SortIndexForToolWindowsInProject_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out sortIndexForToolWindowsInProject))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
default:
FileReportWriter.AddWarning(node.Name.LocalName, cur, FileReport.WarningType.ValueIgnored);
break;
}
}
modificationHistoryLocalized.Clear();
for (XmlKind cur = node.ElementIteratorXmlKindFirst(out var childNode); cur != XmlKind.None; cur = node.ElementIteratorXmlKindNext(childNode))
{
switch (cur)
{
case XmlKind.Knel_IsFirmware_dataset087_E2: // dataset087
ModificationHistoryItem newItem = ModificationHistoryItem.CreateFromXml(childNode);
if (newItem == null)
{
return false;
}
modificationHistoryLocalized.Add(newItem);
break;
case XmlKind.Knel_Description_dataset087_E2: // dataset087
if (!thumbnail.Load(childNode))
{
return false;
}
break;
default:
FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
break;
}
}
break;
}
// Layout 5 matches layout 4 and adds the source project id attribute.
case 5:
{
for (XmlKind cur = node.AttribIteratorXmlKindFirst(); cur != XmlKind.None; cur = node.AttribIteratorXmlKindNext())
{
switch (cur)
{
case XmlKind.Knel_Version_dataset087_A: // dataset087
continue;
case XmlKind.Knel_Source_dataset087_A: // dataset087
continue;
case XmlKind.Knel_Name_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out name))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FilePath_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out filePath))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FabricType_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string fabricTypeAttribute) || !Enum.TryParse(fabricTypeAttribute, out fabricType))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsFirmware_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isFirmware))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsRepetition_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isRepetition))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Description_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out description))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Color_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string colorAttribute))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
else
{
try
{
color = new DataColor(colorAttribute);
}
catch (Exception)
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
}
break;
case XmlKind.Knel_Source_dataset087_A2: // dataset087
if (!node.AttribIteratorValue(out string sourceAttribute) || !Enum.TryParse(sourceAttribute, out source))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SourceState_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string sourceStateAttribute) || !Enum.TryParse(sourceStateAttribute, out sourceStateKind))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_KnittingTechnology_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string knittingTechnologyAttribute) || !Enum.TryParse(knittingTechnologyAttribute, out knittingTechnology))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_isCreatedWithForcedCopyOfAllControlData_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isCreatedWithForcedCopyOfAllControlData))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsHiddenCps_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCps))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsHiddenCpsDesign_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCpsDesign))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_variant_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out variant))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SortIndexForToolWindowsInProject_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out sortIndexForToolWindowsInProject))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
// Guid.TryParse writes Guid.Empty on failure. A malformed id therefore clears the field and is
// reported, while a value that cannot be read leaves the field untouched.
case XmlKind.Knel_SourcePatternProjectId_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string sourcePatternProjectIdAttribute) || !Guid.TryParse(sourcePatternProjectIdAttribute, out sourcePatternProjectId))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
default:
FileReportWriter.AddWarning(node.Name.LocalName, cur, FileReport.WarningType.ValueIgnored);
break;
}
}
modificationHistoryLocalized.Clear();
for (XmlKind cur = node.ElementIteratorXmlKindFirst(out var childNode); cur != XmlKind.None; cur = node.ElementIteratorXmlKindNext(childNode))
{
switch (cur)
{
case XmlKind.Knel_IsFirmware_dataset087_E2: // dataset087
ModificationHistoryItem newItem = ModificationHistoryItem.CreateFromXml(childNode);
if (newItem == null)
{
return false;
}
modificationHistoryLocalized.Add(newItem);
break;
case XmlKind.Knel_Description_dataset087_E2: // dataset087
if (!thumbnail.Load(childNode))
{
return false;
}
break;
default:
FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
break;
}
}
break;
}
// Layout 6 reads the same attributes and children as layout 5.
case 6:
{
for (XmlKind cur = node.AttribIteratorXmlKindFirst(); cur != XmlKind.None; cur = node.AttribIteratorXmlKindNext())
{
switch (cur)
{
case XmlKind.Knel_Version_dataset087_A: // dataset087
continue;
case XmlKind.Knel_Source_dataset087_A: // dataset087
continue;
case XmlKind.Knel_Name_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out name))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FilePath_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out filePath))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FabricType_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string fabricTypeAttribute) || !Enum.TryParse(fabricTypeAttribute, out fabricType))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsFirmware_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isFirmware))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsRepetition_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isRepetition))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Description_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out description))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Color_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string colorAttribute))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
else
{
try
{
color = new DataColor(colorAttribute);
}
catch (Exception)
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
}
break;
case XmlKind.Knel_Source_dataset087_A2: // dataset087
if (!node.AttribIteratorValue(out string sourceAttribute) || !Enum.TryParse(sourceAttribute, out source))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SourceState_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string sourceStateAttribute) || !Enum.TryParse(sourceStateAttribute, out sourceStateKind))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_KnittingTechnology_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string knittingTechnologyAttribute) || !Enum.TryParse(knittingTechnologyAttribute, out knittingTechnology))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_isCreatedWithForcedCopyOfAllControlData_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isCreatedWithForcedCopyOfAllControlData))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsHiddenCps_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCps))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsHiddenCpsDesign_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCpsDesign))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_variant_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out variant))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SortIndexForToolWindowsInProject_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out sortIndexForToolWindowsInProject))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SourcePatternProjectId_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string sourcePatternProjectIdAttribute) || !Guid.TryParse(sourcePatternProjectIdAttribute, out sourcePatternProjectId))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
default:
FileReportWriter.AddWarning(node.Name.LocalName, cur, FileReport.WarningType.ValueIgnored);
break;
}
}
modificationHistoryLocalized.Clear();
for (XmlKind cur = node.ElementIteratorXmlKindFirst(out var childNode); cur != XmlKind.None; cur = node.ElementIteratorXmlKindNext(childNode))
{
switch (cur)
{
case XmlKind.Knel_IsFirmware_dataset087_E2: // dataset087
ModificationHistoryItem newItem = ModificationHistoryItem.CreateFromXml(childNode);
if (newItem == null)
{
return false;
}
modificationHistoryLocalized.Add(newItem);
break;
case XmlKind.Knel_Description_dataset087_E2: // dataset087
if (!thumbnail.Load(childNode))
{
return false;
}
break;
default:
FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
break;
}
}
break;
}
// Layout 7 adds the attribute that restores the from-database flag.
case 7:
{
for (XmlKind cur = node.AttribIteratorXmlKindFirst(); cur != XmlKind.None; cur = node.AttribIteratorXmlKindNext())
{
switch (cur)
{
case XmlKind.Knel_Version_dataset087_A: // dataset087
continue;
case XmlKind.Knel_Source_dataset087_A: // dataset087
continue;
case XmlKind.Knel_Name_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out name))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FilePath_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out filePath))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FabricType_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string fabricTypeAttribute) || !Enum.TryParse(fabricTypeAttribute, out fabricType))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsFirmware_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isFirmware))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsRepetition_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isRepetition))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Description_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out description))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Color_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string colorAttribute))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
else
{
try
{
color = new DataColor(colorAttribute);
}
catch (Exception)
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
}
break;
case XmlKind.Knel_Source_dataset087_A2: // dataset087
if (!node.AttribIteratorValue(out string sourceAttribute) || !Enum.TryParse(sourceAttribute, out source))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SourceState_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string sourceStateAttribute) || !Enum.TryParse(sourceStateAttribute, out sourceStateKind))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_KnittingTechnology_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string knittingTechnologyAttribute) || !Enum.TryParse(knittingTechnologyAttribute, out knittingTechnology))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_isCreatedWithForcedCopyOfAllControlData_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isCreatedWithForcedCopyOfAllControlData))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsHiddenCps_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCps))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsHiddenCpsDesign_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCpsDesign))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_variant_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out variant))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
// The first layout that restores this flag from the file. Older files leave it at its current
// value.
case XmlKind.Knel_IsFromDb_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isFromDb))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SortIndexForToolWindowsInProject_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out sortIndexForToolWindowsInProject))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SourcePatternProjectId_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string sourcePatternProjectIdAttribute) || !Guid.TryParse(sourcePatternProjectIdAttribute, out sourcePatternProjectId))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
default:
FileReportWriter.AddWarning(node.Name.LocalName, cur, FileReport.WarningType.ValueIgnored);
break;
}
}
modificationHistoryLocalized.Clear();
for (XmlKind cur = node.ElementIteratorXmlKindFirst(out var childNode); cur != XmlKind.None; cur = node.ElementIteratorXmlKindNext(childNode))
{
switch (cur)
{
case XmlKind.Knel_IsFirmware_dataset087_E2: // dataset087
ModificationHistoryItem newItem = ModificationHistoryItem.CreateFromXml(childNode);
if (newItem == null)
{
return false;
}
modificationHistoryLocalized.Add(newItem);
break;
case XmlKind.Knel_Description_dataset087_E2: // dataset087
if (!thumbnail.Load(childNode))
{
return false;
}
break;
default:
FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
break;
}
}
break;
}
// Layout 8 is the one Save writes. It adds the IsHiddenCpsLite attribute and no longer skips the
// first source attribute kind.
case 8: // dataset087
{
for (XmlKind cur = node.AttribIteratorXmlKindFirst(); cur != XmlKind.None; cur = node.AttribIteratorXmlKindNext())
{
switch (cur)
{
case XmlKind.Knel_Version_dataset087_A: // dataset087
continue;
// No case exists for the first source attribute kind in this layout, so such an attribute reaches
// the default branch and produces a warning.
case XmlKind.Knel_Name_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out name))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FilePath_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out filePath))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_FabricType_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string fabricTypeAttribute) || !Enum.TryParse(fabricTypeAttribute, out fabricType))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsFirmware_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isFirmware))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsRepetition_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isRepetition))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Description_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out description))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_Color_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string colorAttribute))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
else
{
try
{
color = new DataColor(colorAttribute);
}
catch (Exception)
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
}
break;
case XmlKind.Knel_Source_dataset087_A2: // dataset087
if (!node.AttribIteratorValue(out string sourceAttribute) || !Enum.TryParse(sourceAttribute, out source))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SourceState_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string sourceStateAttribute) || !Enum.TryParse(sourceStateAttribute, out sourceStateKind))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_KnittingTechnology_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string knittingTechnologyAttribute) || !Enum.TryParse(knittingTechnologyAttribute, out knittingTechnology))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_isCreatedWithForcedCopyOfAllControlData_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isCreatedWithForcedCopyOfAllControlData))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsHiddenCps_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCps))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
// Read only from layout 8 files, so older layouts leave this flag as it was.
case XmlKind.Knel_IsHiddenCpsLite_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCpsLite))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsHiddenCpsDesign_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isHiddenCpsDesign))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_variant_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out variant))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_IsFromDb_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out isFromDb))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SortIndexForToolWindowsInProject_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out sortIndexForToolWindowsInProject))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
case XmlKind.Knel_SourcePatternProjectId_dataset087_A: // dataset087
if (!node.AttribIteratorValue(out string sourcePatternProjectIdAttribute) || !Guid.TryParse(sourcePatternProjectIdAttribute, out sourcePatternProjectId))
{
FileReportWriter.AddError(node.Name.LocalName, cur, FileReport.ErrorType.InvalidValue, false);
}
break;
default:
FileReportWriter.AddWarning(node.Name.LocalName, cur, FileReport.WarningType.ValueIgnored);
break;
}
}
// Same child handling as layouts 2 to 7: the history is replaced, and the thumbnail is loaded from
// its child.
modificationHistoryLocalized.Clear();
for (XmlKind cur = node.ElementIteratorXmlKindFirst(out var childNode); cur != XmlKind.None; cur = node.ElementIteratorXmlKindNext(childNode))
{
switch (cur)
{
case XmlKind.Knel_IsFirmware_dataset087_E2: // dataset087
ModificationHistoryItem newItem = ModificationHistoryItem.CreateFromXml(childNode);
if (newItem == null)
{
return false;
}
modificationHistoryLocalized.Add(newItem);
break;
case XmlKind.Knel_Description_dataset087_E2: // dataset087
if (!thumbnail.Load(childNode))
{
return false;
}
break;
default:
FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
break;
}
}
break;
}
// An unknown layout is logged as unsupported but still returns true, with no field changed by this
// call.
default:
FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
break;
}
// True means the node was accepted. Attribute-level errors are logged in the file report rather
// than turning the result false.
return true;
}
#endregion
}
}
