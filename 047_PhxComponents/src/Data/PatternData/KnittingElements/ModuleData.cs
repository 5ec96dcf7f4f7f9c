/*
 * Represents one knitting module: its Guid id and KeKey16 key, module type and subtype, metadata,
 * state data, table row-range marks, predefined distortions and minimized-start information. It
 * moves this data between memory, versioned XML and zipped files. Property setters share one
 * pattern: AddTransactionTask records the old and new value for undo, SetModified flags the owning
 * PatternProjectData, and FireChangeEvent notifies Changed subscribers; Process replays recorded
 * values back through the same setters. Save writes schema blocks 13 to 15, while Load reads
 * versions 6 to 15. SaveFile, the SaveAsFileStream overloads and LoadFile save or load the whole
 * PatternProject through a working directory that is zipped or unzipped.
 * IoStatus.IsLoadingOrCloningActive is shared state: loading and copying set it, so that setters
 * neither record undo tasks nor mark the project modified.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Xml.Serialization;
using JetBrains.Annotations;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.UI;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using static Phx.Components.Data.PatternData.FileMetaBlock;
using Phx.Extensions;
using Phx.Framework;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.KnittingElements
{
  /// <summary>
  /// Each instance owns its metadata, used-information node, row-range marks, distortion collection
  /// and state data, and every owned object is built with a back reference to this module. Which
  /// parts of the program see changes depends on PatternProject: a module of a KnittingElement
  /// project is standalone and marks that project modified, while a module inside a larger project
  /// only does so when a region host points at it or it sits in the edit-mode collection.
  /// </summary>
  [DebuggerDisplay("ModuleData: Name={MetaData.Name}, Key={Key}, Id={Id}")]
  internal class ModuleData : IStartModuleData, IModuleData, IRegionizedModuleData, IKnittingElementBaseData, IDataContractRef, IDataContract, IUsedInformationPresenter, IModifyEnqueue, ICleanup, IPhxCloneable<IModuleData>
  {
    /// <summary>
    /// Appended to the workspace file name and to the backup file name built by TemporaryFileName.
    /// </summary>
    internal const string FileExtension = ".xml";
    /// <summary>
    /// Name of the project XML written into the working directory by the save methods; LoadFile and
    /// LoadFromFileStream look for exactly this entry name after unzipping.
    /// </summary>
    internal const string FileNameInWorkspace = "Project" + FileExtension;
    /// <summary>
    /// SaveTopLevelDataOnFailure writes metaData.FilePath into this file in the temp directory,
    /// next to the failure save.
    /// </summary>
    internal const string AutoSaveInformationFilename = "knittingelement.rec";
    /// <summary>
    /// File name in the temp directory under which SaveTopLevelDataOnFailure stores the emergency
    /// save.
    /// </summary>
    internal const string TemporaryData = "knittingelement.smf";

    [NotNull]
    private readonly ModuleMetaData metaData;
    [NotNull]
    private readonly UsedInformation usedInformation;
    [NotNull]
    private readonly TableRefRowRangeMark tableRowRangeMark;
    [NotNull]
    private readonly PredefinedDistortionCollection predefinedDistortionCollection;
    /// <summary>
    /// Not readonly, because CloneFromRegion swaps in a state built from a region for the new
    /// shadow module.
    /// </summary>
    [NotNull]
    private ModuleStateData stateData;
    /// <summary>
    /// Normally written through the Id setter, but Create, CopyTo, CloneFromRegion,
    /// SetIdForOldLoading and Load assign it directly, with no undo task, change event or color
    /// update.
    /// </summary>
    private Guid id;
    /// <summary>
    /// Only key.Key is compared by the Key setter; a key of 0 counts as "no key" in ModuleSubType
    /// and is not written as t1 for standalone projects.
    /// </summary>
    private KeKey16 key;
    private ModuleSubTypes moduleSubType;
    private ModuleTypes moduleType;
    /// <summary>
    /// Saved as a0 only when true and restored from the BInd attribute in versions 14 and 15;
    /// otherwise it stays false.
    /// </summary>
    private bool isCastOffDelayedForBindOffModules;

    /// <summary>
    /// A module counts as a minimized start as soon as an original id other than Guid.Empty has
    /// been stored, whatever the variant or keys hold.
    /// </summary>
    public bool IsMinimizedStart { get { return minimizedStartOriginalId != Guid.Empty; } }
    public Guid MinimizedStartOriginalId { get { return minimizedStartOriginalId;} }
    public long MinimizedStartOriginalVariant { get { return minimizedStartOriginalVariant; } }
    /// <summary>
    /// The variant is a Windows file time, the same form that Create and ChangeIdentity produce
    /// with DateTime.Now.ToFileTime(); FromFileTime turns it back into local time, and a variant of
    /// 0 gives the file-time epoch.
    /// </summary>
    public DateTime MinimizedStartOriginalVariantAsDateTime { get { return DateTime.FromFileTime(minimizedStartOriginalVariant); } }
    public Key16[] MinimizedStartOriginalRowRangeMarkKeys { get { return minimizedStartOriginalRowRangeMarkKeys; } }

    /// <summary>
    /// Stores all three values directly, with no undo task, SetModified or change event. The key
    /// array is kept by reference, so later changes to the caller's array show up here, and CopyTo
    /// or CloneFromRegion share it further.
    /// </summary>
    public void SetMinimizedStartOriginalInformation(Guid msId, long msVariant, Key16[] msRowRangeMarkKeys)
    {
      minimizedStartOriginalId = msId;
      minimizedStartOriginalRowRangeMarkKeys = msRowRangeMarkKeys;
      minimizedStartOriginalVariant = msVariant;
    }

    /// <summary>
    /// Guid.Empty is the "not a minimized start" marker tested by IsMinimizedStart and by Save,
    /// which writes q0 only when the id differs from it.
    /// </summary>
    private Guid minimizedStartOriginalId = Guid.Empty;
    /// <summary>
    /// Starts as an empty array rather than null, so Save can test Length without a null check;
    /// Load keeps it empty when the q1 attribute is absent or empty.
    /// </summary>
    private Key16[] minimizedStartOriginalRowRangeMarkKeys = Array.Empty<Key16>();
    /// <summary>
    /// Save writes q2 only for values above 0, so 0 and negative variants are not persisted.
    /// </summary>
    private long minimizedStartOriginalVariant;

    [NotNull]
    private readonly WeakEvent changedEvent = new WeakEvent();
    /// <summary>
    /// The default of 4 must match Save: block 15 omits the a1 attribute for 4, and a loaded file
    /// without a1 falls back to this initial value.
    /// </summary>
    private byte castOffDelayedPatternRows = 4;

    #region Constructor And Cleanup
    /// <summary>
    /// Builds a module in a fresh PatternProjectData of its own and registers itself in that
    /// project's module collection. The id is new, the key number is 0 and the type keeps its
    /// default. PhxClone uses this form to receive a standalone copy via XML.
    /// </summary>
    public ModuleData()
    {
      id = Guid.NewGuid();
      key = new KeKey16(new Key16(0), 0);

      // Metadata comes first because its thumbnail request handler is wired up immediately; the
      // handler later reads stateData, which is assigned before any thumbnail could be requested.
      metaData = new ModuleMetaData(this);
      metaData.Thumbnail.UpdateThumbnailRequest += OnUpdateThumbnailRequest;
      usedInformation = new UsedInformation(this);

      stateData = new ModuleStateData {Presenter = this};

      PatternProject = new PatternProjectData(this);
      // The module adds itself to its own project's collection, so ModuleCollection lookups and
      // SetModified's edit-mode check can find it.
      PatternProject.ModuleCollection.AddModule(this);

      tableRowRangeMark = new TableRefRowRangeMark(this);
      // The state's used information is hung under this module's node, so table references found
      // in the state are reported through the module.
      usedInformation.AddChild(stateData.UsedInformation);

      predefinedDistortionCollection = new PredefinedDistortionCollection(this);
    }

    /// <summary>
    /// Same as the parameterless constructor, except that moduleType is set before any owned object
    /// is created, so owned objects built afterwards already see the requested type.
    /// </summary>
    public ModuleData(ModuleTypes type)
    {
      id = Guid.NewGuid();
      key = new KeKey16(new Key16(0), 0);

      moduleType = type;

      metaData = new ModuleMetaData(this);
      metaData.Thumbnail.UpdateThumbnailRequest += OnUpdateThumbnailRequest;
      usedInformation = new UsedInformation(this);

      stateData = new ModuleStateData {Presenter = this};

      PatternProject = new PatternProjectData(this);
      PatternProject.ModuleCollection.AddModule(this);

      tableRowRangeMark = new TableRefRowRangeMark(this);
      usedInformation.AddChild(stateData.UsedInformation);

      predefinedDistortionCollection = new PredefinedDistortionCollection(this);
    }
    
    /// <summary>
    /// Attaches the module to an existing project without adding it to that project's module
    /// collection and without assigning an id or key. The id stays Guid.Empty until Create, CopyTo
    /// or Load sets it.
    /// </summary>
    public ModuleData([NotNull] PatternProjectData patternProject)
    {
      PatternProject = patternProject;

      // The owned objects are built in a different order than in the other constructors; only the
      // thumbnail subscription and the child link between state and module used information are
      // required for later behavior.
      tableRowRangeMark = new TableRefRowRangeMark(this);
      usedInformation = new UsedInformation(this);

      metaData = new ModuleMetaData(this);
      metaData.Thumbnail.UpdateThumbnailRequest += OnUpdateThumbnailRequest;

      stateData = new ModuleStateData {Presenter = this};
      usedInformation.AddChild(stateData.UsedInformation);

      predefinedDistortionCollection = new PredefinedDistortionCollection(this);
    }

    /// <summary>
    /// Releases what the module hooked into: the thumbnail request handler, its used-information
    /// node under the project and the project's event-aggregator subscription. For a
    /// KnittingElement project it also deletes the working directory, because that directory holds
    /// only this module's unzipped file.
    /// </summary>
    public void Cleanup()
    {
      metaData.Thumbnail.UpdateThumbnailRequest -= OnUpdateThumbnailRequest;

      if (PatternProject.ProjectKind == PatternProjectKind.KnittingElement)
      {
        // DeleteLockedDirectory is only called when the directory exists; the save and load
        // methods create it again with CreateLockedDirectory when needed.
        if (Directory.Exists(WorkingDirectory))
        {
          DirectoryEx.DeleteLockedDirectory(WorkingDirectory);
        }
      }

      // Undoes the AddChild made by CreateCopyForEditor or by the project when the module was
      // attached.
      PatternProject.UsedInformation.RemoveChild(UsedInformation);
      EventAggregator.Unsubscribe(PatternProject);
    }
    #endregion Constructor And Cleanup

    #region Changed event for filters

    /// <summary>
    /// Subscribers are stored in changedEvent; FireChangeEvent raises the event with the
    /// ModuleDataProperties value that changed, after the new value has been stored.
    /// </summary>
    public event EventHandler<EventArgs<ModuleDataProperties>> Changed
    {
      add { changedEvent.Add(value); }
      remove { changedEvent.Remove(value); }
    }
    #endregion Changed event for filters

    #region General Properties

    #region Used Information
    /// <summary>
    /// Set in every constructor; IsStandAlone, Collection, WorkingDirectory and SetModified all
    /// read through it, so it must not be null once construction ends.
    /// </summary>
    [NotNull]
    internal PatternProjectData PatternProject { get; set; }

    IPatternProjectData IKnittingElementBaseData.PatternProject
    {
      get { return PatternProject; }
    }

    IUsedInformation IUsedInformationPresenter.UsedInformation
    {
      get { return usedInformation; }
    }

    [NotNull]
    internal UsedInformation UsedInformation
    {
      get { return usedInformation; }
    }

    /// <summary>
    /// Standalone means the module's own project is a KnittingElement project; such a module saves
    /// to files and has no key written to XML.
    /// </summary>
    public bool IsStandAlone
    {
      get { return PatternProject.ProjectKind == PatternProjectKind.KnittingElement; }
    }

    /// <summary>
    /// True only for a module inside a larger project that a region host of that project's
    /// collection points at with ==. A clone with the same id but a different instance does not
    /// count, so its type setters store values without undo or events.
    /// </summary>
    public bool IsLocalAndAttached
    {
      get
      { return !
        IsStandAlone && PatternProject.ModuleCollection.ModuleRegionHosts.Any(host => host.Module == this);
      }
    }

    /// <summary>
    /// Not persisted by XmlSerializer; it is a runtime flag set from outside.
    /// </summary>
    [XmlIgnore]
    public bool IsInEditMode { get; set; }

    #endregion Used Information

    #region Id

    /// <summary>
    /// The setter records an undo task and fires the Id change event but does not call SetModified.
    /// A module whose color is still DataColor.Empty takes a color derived from the new Guid, so a
    /// fresh module gets a stable color tied to its id.
    /// </summary>
    public Guid Id
    {
      get { return id; }
      internal set
      {
        if (id != value)
        {
          AddTransactionTask(id, value, ModuleDataProperties.Id);

          id = value;
          FireChangeEvent(ModuleDataProperties.Id);

          // Only an empty color is replaced, so a color the user or a load has already set
          // survives id changes made through this setter.
          if (metaData.Color == DataColor.Empty)
          {
            metaData.Color = value.ToColor();
          }
        }
      }
    }

    /// <summary>
    /// Every ModuleData reports itself as a module, whatever its ModuleType.
    /// </summary>
    public KnittingElementTypes KnittingElementType
    {
      get { return KnittingElementTypes.Module; }
    }

    // To be used for old project loading only
    internal void SetIdForOldLoading(Guid newId)
    {
      // Writes the field directly: no undo task, no change event and no color derived from the
      // Guid.
      id = newId;
    }

    #endregion Id
    #region Key

    [XmlIgnore]
    public KeKey16 Key
    {
      get { return key; }
      // Only the numeric Key part is compared. A value that differs only in its other component is
      // ignored, and the old value stays stored.
      set
      {
        if (key.Key != value.Key)
        {
          // The undo task is recorded before the field changes, so it captures the value that
          // Process restores on Undo.
          AddTransactionTask(key, value, ModuleDataProperties.Key);
          key = value;
          SetModified();
          FireChangeEvent(ModuleDataProperties.Key);
        }
      }
    }
    #endregion Key

    #region IsFormModule

    /// <summary>
    /// The switch holds no cases, so this property is false for every module type.
    /// </summary>
    public bool IsFormModule
    {
      get
      {
        switch (moduleType)
        {
          // other version: case ModuleTypes.ShapingModule: (no such kind here)
          // other version: case ModuleTypes.BindOffModule: (no such kind here)
          // other version: case ModuleTypes.CastOnModule: (no such kind here)
          // other version: case ModuleTypes.TuningModule: (no such kind here)
          // other version: case ModuleTypes.ConvectionModule: (no such kind here)
          // other version: case ModuleTypes.MarkingFormModule: (no such kind here)
          // {
            // return true;
          // }
        }

        return false;
      }
    }
    #endregion IsFormModule
    #region IsShadow

    // Shadows used by program logic since version 510 when shadows are also used as region headers.
    // A shadow is initialised as soon as a module was added to a module collection.
    // Shadows are naturally created whenever a module data are cloned by its region data object.
    // To be identified as a shadow, see whether its data presenter is available. If not it is an clone.
    public bool IsShadow { get; private set; }
    #endregion IsShadow

    #region IsCastOffDelayedForBindOffModules
    /// <summary>
    /// Follows the setter pattern: equal values are ignored; otherwise the old and new values are
    /// recorded for undo, the project is marked modified, and Changed is fired with the property
    /// id.
    /// </summary>
    public bool IsCastOffDelayedForBindOffModules
    {
      get { return isCastOffDelayedForBindOffModules; }
      set
      {
        if (isCastOffDelayedForBindOffModules != value)
        {
          AddTransactionTask(isCastOffDelayedForBindOffModules, value, ModuleDataProperties.IsCastOffDelayedForBindOffModules);

          isCastOffDelayedForBindOffModules = value;
          SetModified();
          FireChangeEvent(ModuleDataProperties.IsCastOffDelayedForBindOffModules);
        }
      }
    }
    #endregion IsCastOffDelayedForBindOffModules
    #region CastOffDelayedPatternRows
    /// <summary>
    /// A byte, so values run from 0 to 255. Save block 15 writes it as a1 only when it differs from
    /// 4, and block 13 or 14 does not write it at all.
    /// </summary>
    public byte CastOffDelayedPatternRows
    {
      get { return castOffDelayedPatternRows; }
      set
      {
        if (castOffDelayedPatternRows != value)
        {
          AddTransactionTask(castOffDelayedPatternRows, value, ModuleDataProperties.CastOffDelayedPatternRows);

          castOffDelayedPatternRows = value;
          SetModified();
          FireChangeEvent(ModuleDataProperties.CastOffDelayedPatternRows);
        }
      }
    }
    #endregion CastOffDelayedPatternRows

    /// <summary>
    /// Decides whether a change in this module must flag the project as modified. Nothing happens
    /// while loading or cloning or for a shadow. A standalone module marks its own project. A
    /// module inside a larger project marks it when it is attached to a region host or is listed in
    /// the project's edit-mode module collection.
    /// </summary>
    public void SetModified()
    {
      if (!IoStatus.IsLoadingOrCloningActive && !IsShadow)
      {
        if (IsStandAlone)
        {
          PatternProject.SetModified();
        } 
        // A standalone module is never local-and-attached, so it also reaches the else branch and,
        // if listed in the edit-mode collection, calls SetModified a second time; the repeated
        // call has no further effect in this method.
        if (IsLocalAndAttached)
        {
          PatternProject.SetModified();
        }
        else
        {
          if (PatternProject.ModuleCollectionInEditMode.Modules.Contains(this))
          {
            PatternProject.SetModified();
          }
        }
      }
    }

    /// <summary>
    /// Module, arrangement, pattern-element and yarn usage notifications are accepted and ignored
    /// here; only UpdateTableUsed keeps references in usedInformation.
    /// </summary>
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
    {
    }

    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
    }

    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
    }

    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
    }

    public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
    {
    }

    /// <summary>
    /// Moves one table reference of the given kind from oldKey to newKey in usedInformation. A key
    /// of 0 means "no table", so old 0 and new 7 only adds 7, old 7 and new 0 only removes 7, and
    /// old 7 and new 7 removes and re-adds the same reference.
    /// </summary>
    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
    {
      if (oldKey.Key != 0)
      {
        usedInformation.RemoveTableReference(targetTableKind, oldKey, source);
      }

      if (newKey.Key != 0)
      {
        usedInformation.AddTableReference(targetTableKind, newKey, source);
      }
    }
    #endregion General Properties

    /// <summary>
    /// True for StartElement only; every other module type returns false.
    /// </summary>
    public bool HasAutomaticDesignSymbolsCaculation
    {
      get
      {
        switch (ModuleType)
        {
          // other version: case ModuleTypes.DesignModule: (no such kind here)
          case ModuleTypes.StartElement:
          {
            return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Assignments are ignored when the value is equal or the module is a shadow. For a standalone
    /// or attached module, the full setter pattern runs, plus a technic-relevant message and a
    /// refresh of the region host. For any other module, only the field is set, with no undo, event
    /// or modified flag.
    /// </summary>
    public ModuleSubTypes ModuleSubType
    {
      get { return moduleSubType; }
      set
        {
          if (moduleSubType != value && !IsShadow)
          {
            if (IsStandAlone || IsLocalAndAttached)
            {
              AddTransactionTask(moduleSubType, value, ModuleDataProperties.ModuleSubType);
              moduleSubType = value;
              SetModified();
              FireChangeEvent(ModuleDataProperties.ModuleSubType);

              // During load or clone no ModuleTechnicRelevantChangedMessage is published, so
              // subscribers are not triggered for each loaded or copied module.
              if (!IoStatus.IsLoadingOrCloningActive)
              {
                 EventAggregator.Publish(new ModuleTechnicRelevantChangedMessage(this, ModuleDataProperties.ModuleSubType));
              }

              // A key of 0 means the module has no region host yet; otherwise the host is looked
              // up by the unflagged key and told to update. The ?. skips a missing host.
              if (Key.Key != 0)
                Collection.GetModuleRegionHost(Key.UnFlaggedKey)?.Update();

            }
            else
            {
              // Modules that are neither standalone nor attached take the new value silently, as
              // CopyTo needs when filling a fresh target module.
              moduleSubType = value;
            }
          }
      }
    }
    
    /// <summary>
    /// Same rules as ModuleSubType, except that no region host is refreshed after the change.
    /// </summary>
    public ModuleTypes ModuleType
    {
      get { return moduleType; }
      set
      {
        if (moduleType != value && !IsShadow)
        {
          if (IsStandAlone || IsLocalAndAttached)
          {
            AddTransactionTask(moduleType,  value, ModuleDataProperties.ModuleType);

            moduleType = value;
            SetModified();
            FireChangeEvent(ModuleDataProperties.ModuleType);

            if (!IoStatus.IsLoadingOrCloningActive)
            {
              EventAggregator.Publish(new ModuleTechnicRelevantChangedMessage(this, ModuleDataProperties.ModuleType));
            }
          }
          else
          {
            moduleType = value;
          }
        }
      }
    }

    #region Owning References And Owned Objects

    /// <summary>
    /// The collection belongs to PatternProject, so a module moved to another project reports that
    /// project's collection.
    /// </summary>
    IModuleCollection IRegionizedModuleData.Collection
    {
      get { return PatternProject.ModuleCollection; }
    }

    [NotNull]
    internal ModuleCollection Collection
    {
      get { return PatternProject.ModuleCollection; }
    }

    ITableRefRowRangeMark IModuleData.TableRowRangeMark
    {
      get { return tableRowRangeMark; }
    }

    [NotNull]
    internal TableRefRowRangeMark TableRowRangeMark
    {
      get { return tableRowRangeMark; }
    }

    public IPredefinedDistortionCollection PredefinedDistortionCollection
    {
      get { return predefinedDistortionCollection; }
    }

    /// <summary>
    /// Scans all rows of the state and is true as soon as one row holds non-default RowRangeMarks
    /// control data; a state without rows gives false.
    /// </summary>
    public bool HasUsedRowRangeMarks
    {
      get
      {
        return stateData.Rows.Any(row => !row.IsDefault(ControlDataKind.RowRangeMarks));
      }
    }

    #region Metadata
    IModuleMetaData IRegionizedModuleData.MetaData
    {
      get { return metaData; }
    }

    IModuleMetaData IModuleData.MetaData
    {
      get { return metaData; }
    }

    internal ModuleMetaData MetaData
    {
      get { return metaData; }
    }

    IKnittingElementMetaBaseData IKnittingElementBaseData.MetaData
    {
      get { return metaData; }
    }
    #endregion Metadata
    #region StateData

    IModuleStateData IRegionizedModuleData.StateData
    {
      get { return stateData; }
    }
    IModuleStateData IModuleData.StateData
    {
      get { return stateData; }
    }

    internal ModuleStateData StateData
    {
      get { return stateData; }
    }

    IStateDataBase IKnittingElementBaseData.StateData
    {
      get { return stateData; }
    }
    #endregion StateData
    #endregion Owning References And Owned Objects

    #region Low Level State, Information Processing And File Handling

    #region Data Source And Target Handling
    /// <summary>
    /// Creates the module with a fresh Guid; the extra SetModified repeats the one at the end of
    /// the inner Create.
    /// </summary>
    public void Create(int nrOfNeedles, int nrOfRows, KnittingTechnology technology)
    {
      Create(Guid.NewGuid(), nrOfNeedles, nrOfRows, technology);
      SetModified();
    }

    /// <summary>
    /// Initializes a new module: the id is set directly, so no undo task or color update happens.
    /// The state is sized to the needle and row counts, and one region spanning the first to the
    /// last row is added. A Created history entry, a variant of the current file time and a
    /// FullyFashion fabric complete it.
    /// </summary>
    public void Create(Guid newId, int nrOfNeedles, int nrOfRows, KnittingTechnology technology)
    {
      id = newId;

      stateData.CreateStateData(nrOfNeedles, nrOfRows);
      // The presenter is set again after CreateStateData, so that the rebuilt state still points
      // at this module.
      stateData.Presenter = this;

      // The single region covers every row, from the first row id to the last; with 10 rows both
      // ids bound the whole grid.
      stateData.AddRegion(stateData.FirstRow.RowId, stateData.LastRow.RowId);
      // if (false /* technology == KnittingTechnology.FullKnittingWidth: other version, no such member here */)
      //   stateData.Regions.First().RegionKind = ModuleRegionKind.KnittingRight; (other version: ModuleRegionKind holds no KnittingRight)

      metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));

      // The variant is the current local time as a Windows file time, read back by
      // MinimizedStartOriginalVariantAsDateTime and compared elsewhere as a long.
      metaData.Variant = DateTime.Now.ToFileTime();

      metaData.FabricType = FabricType.FullyFashion;
        
      // A start element gets subtype Fixed through the setter, so undo, event and message handling
      // apply only when the module is standalone or attached.
      if (moduleType == ModuleTypes.StartElement)
      {
        ModuleSubType = (ModuleSubTypes)(ModuleSubTypes.Fixed);
      }
      SetModified();
    }

    /// <summary>
    /// Creates a Kw-fabric module with a fresh Guid. A start element whose subtype is not a Kw
    /// start is switched to FixedKw, which is a ModuleSubTypesDesign value cast to ModuleSubTypes.
    /// </summary>
    public void Create(int nrOfNeedles, int nrOfRows, KwLayer knittingLayer)
    {
      Create(Guid.NewGuid(), nrOfNeedles, nrOfRows, knittingLayer);
      if (moduleType == ModuleTypes.StartElement && !moduleSubType.IsKwStart())
      {
        ModuleSubType = (ModuleSubTypes)(ModuleSubTypesDesign.FixedKw);
      }
      SetModified();
    }

    /// <summary>
    /// Same as the technology overload, but the fabric is Kw and no subtype is touched; the
    /// Guid-less overload handles the Kw start subtype.
    /// </summary>
    public void Create(Guid newId, int nrOfNeedles, int nrOfRows, KwLayer knittingLayer)
    {
      id = newId;

      stateData.CreateStateData(nrOfNeedles, nrOfRows);
      stateData.Presenter = this;

      stateData.AddRegion(stateData.FirstRow.RowId, stateData.LastRow.RowId);
      // stateData.Regions.First().RegionKind = false /* knittingLayer == KwLayer.RightKnitting: other version, no such member here */ ? ModuleRegionKind.KnittingRightMarkingOnly : ModuleRegionKind.KnittingLeftMarkingOnly; (other version: ModuleRegionKind holds no marking-only regions; the region keeps its kind)

      metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));

      metaData.Variant = DateTime.Now.ToFileTime();
      
      metaData.FabricType = FabricType.Kw;

      SetModified();
    }

    /// <summary>
    /// Builds a shadow of this module for one region. The shadow gets the same id, key, subtype and
    /// cast-off settings, state restricted to that region, copied metadata and row-range marks.
    /// Fields are written directly, so no undo tasks, events or SetModified calls are made. Returns
    /// null when the collection cannot create a module of this type.
    /// </summary>
    internal IModuleData CloneFromRegion(IModuleRegionData region)
    {
      var module = PatternProject.ModuleCollection.CreateModule(moduleType);
      if (module == null)
      {
        return null;
      }

      module.id = id;
      module.key = key;
      module.moduleSubType = moduleSubType;
      // From here on, the copy is a shadow: its SetModified does nothing, and its type and subtype
      // setters ignore assignments.
      module.IsShadow = true;

      // Predefined distortions are not copied here, so the shadow keeps the empty collection built
      // by its constructor.
      module.isCastOffDelayedForBindOffModules = isCastOffDelayedForBindOffModules;
      module.castOffDelayedPatternRows = castOffDelayedPatternRows;

      // State
      module.stateData = stateData.CreateStateFromRegion(region, module);

      // Meta Data
      metaData.CopyTo(module.metaData);

      // Row Range Mark
      tableRowRangeMark.CopyTo(module.tableRowRangeMark);

      // Minimized Start Specific Stuff
      if (moduleType == ModuleTypes.StartElement)
      {
        // Minimized-start data are copied only for start elements; the key array is shared by
        // reference with this module.
        module.minimizedStartOriginalId = minimizedStartOriginalId;
        module.minimizedStartOriginalRowRangeMarkKeys = minimizedStartOriginalRowRangeMarkKeys;
        module.minimizedStartOriginalVariant = minimizedStartOriginalVariant;
      }

      // Only marks the copied thumbnail dirty; it is rendered later through
      // OnUpdateThumbnailRequest.
      module.UpdateThumbnail();

      return module;
    } 
    
    /// <summary>
    /// Makes an independent copy with transactions paused, so the copy records no undo steps. An
    /// attached module or a shadow is copied through a new module from the collection, Create and
    /// CopyTo. A standalone module saves its whole project with the latest schema into an XML
    /// element and loads it into a new standalone ModuleData. The clone's state changes are reset
    /// before returning.
    /// </summary>
    public IModuleData PhxClone()
    {
      // The returned flag tells whether this call paused the transaction, and only then is it
      // resumed below, so nested pauses are not resumed too early.
      var moduleIsEnqueueMockup = TransactionManagerInstance.PauseTransaction();
      ModuleData clonedModule; 
      if (!IsStandAlone || IsShadow)
      {
        clonedModule = PatternProject.ModuleCollection.CreateModule(moduleType);
        if (clonedModule != null)
        {
          // The grid is created with the same needle and row counts before CopyTo overwrites its
          // content; Create also gives the copy a new Guid, a Created history entry and a variant,
          // which CopyTo then replaces with this module's values.
          clonedModule.Create(stateData.NrOfNeedles, stateData.NrOfRows, KnittingTechnology.AllNeedles /* None: other version, no such member here; Create gives no technology of this version a region of its own */);
          this.CopyTo(clonedModule);
        }
        else
        {
            // Thrown when the collection returns null for this module type.
            throw new InvalidOperationException("cannot create ke");
        }
      }
      else
      {
      var storageSchema = new StorageSchema();
      storageSchema.LoadLatestSchema();

      var xmlModule= new YElement("Clone");
      // Refreshes used information before saving, so table references written with the project
      // match the current state.
      StateData.UpdateUsedInformation();
      PatternProject.Save(storageSchema, xmlModule);

      clonedModule = new ModuleData();
      // The fresh ModuleData has its own PatternProjectData, so loading the saved element gives
      // the clone a separate project and working directory.
      clonedModule.PatternProject.Load(xmlModule);
      clonedModule.StateData.UpdateUsedInformation();
      }
      
      if (moduleIsEnqueueMockup)
      {
        TransactionManagerInstance.ResumeTransaction();
      }

      // Clears the change tracking that loading or copying built up, so the clone starts with no
      // pending state changes.
      clonedModule.StateData.ResetChanges();
      return clonedModule;
    }

    /// <summary>
    /// Interface entry for copying: sets the loading flag around CopyTo, so the ModuleSubType
    /// setter used there records no undo task and does not mark the project modified. The source's
    /// used information is then refreshed before the flag is cleared.
    /// </summary>
    void IModuleData.CopyTo(IModuleData targetModule)
    {
      IoStatus.IsLoadingOrCloningActive = true;
      this.CopyTo((ModuleData) targetModule);
      StateData.UpdateUsedInformation();
      IoStatus.IsLoadingOrCloningActive = false;
     }

    /// <summary>
    /// Overwrites the target with this module's content: row-range marks, state, identity, type,
    /// cast-off settings, minimized-start data, metadata and distortions. Most fields are assigned
    /// directly. The target's ModuleSubType goes through its setter, so a shadow target ignores it
    /// and a detached target stores it silently.
    /// </summary>
    public void CopyTo([NotNull] ModuleData targetModule)
    {
      tableRowRangeMark.CopyTo(targetModule.tableRowRangeMark);
      // The content is copied into the target's existing state object, and the state id is carried
      // over separately on the next line.
      stateData.CopyContent(targetModule.stateData, true);
      targetModule.stateData.Id = stateData.Id;

      targetModule.id = id;
      targetModule.key = key;
      // The type field is written directly, while the subtype below uses the setter, which
      // compares against the type-independent field only.
      targetModule.moduleType = moduleType;
      targetModule.ModuleSubType = moduleSubType;

      targetModule.isCastOffDelayedForBindOffModules = isCastOffDelayedForBindOffModules;
      targetModule.castOffDelayedPatternRows = castOffDelayedPatternRows;

      // The key array is shared by reference between source and target.
      targetModule.minimizedStartOriginalId = minimizedStartOriginalId;
      targetModule.minimizedStartOriginalRowRangeMarkKeys = minimizedStartOriginalRowRangeMarkKeys;
      targetModule.minimizedStartOriginalVariant = minimizedStartOriginalVariant;

      metaData.CopyTo(targetModule.metaData);
      predefinedDistortionCollection.CopyTo(targetModule.predefinedDistortionCollection);
    }

    /// <summary>
    /// Clones the module and registers the clone's used-information node under this project, so
    /// references made by the editor copy are counted there. Cleanup removes that child again.
    /// </summary>
    IModuleData IModuleData.CreateCopyForEditor()
    {
      var copiedModule = (ModuleData) PhxClone();
      PatternProject.UsedInformation.AddChild(copiedModule.UsedInformation);
      return copiedModule;
    }

    /// <summary>
    /// Turns the module into a new item: resets firmware, database, out-of-date and hidden flags,
    /// assigns a new or given Guid through the Id setter, sets a new variant and logs IdChanged.
    /// The color is re-derived from the new id unless changeColor is false and no repository item
    /// has the old id.
    /// </summary>
    public void ChangeIdentity(bool changeColor = true, Guid? newGuid = null)
    {
      // ****** Set dirty flag
      metaData.Name = metaData.Name;

      // ****** Set flags
      metaData.IsFirmware = false;
      // Flags are reset, so the renamed module is no longer treated as coming from the database or
      // firmware.
      metaData.IsFromDb = false;
      metaData.IsOutOfDate = false;
      metaData.IsHiddenCps = false;
      metaData.IsHiddenCpsDesign = false;

      // Ensure previous id will be changed in database.
      // It is also possible to change the module to an existing module in the module collection.
      // In this case, the color must stay the same.
      // Otherwise, an item at module collection could not be changed in different colors. 
      if (!changeColor)
      {
        var repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
        // An item with the old id exists in the repository, so the color is changed after all; the
        // new id then gets its own color.
        if (repositoryProvider.GetItem(id) != null)
        {
          changeColor = true;
        }
      }

      // ****** Change identity
      Id = newGuid ?? Guid.NewGuid();
      // The new variant is set after the id change, so the stored variant belongs to the new
      // identity.
      metaData.Variant = DateTime.Now.ToFileTime();
      metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.IdChanged));

      // ****** Set Color according to changed id
      if (changeColor)
      {
        // Assigned unconditionally here, unlike the Id setter, which only fills in an empty color.
        metaData.Color = id.ToColor();
      }
    }

    /// <summary>
    /// Lighter than ChangeIdentity: only a new Guid and variant are assigned, with no flag reset
    /// and no history entry; the color changes only if it is still empty.
    /// </summary>
    public void ChangeIdentityByLocalEdit()
    {
      Id = Guid.NewGuid();
      metaData.Variant = DateTime.Now.ToFileTime();
    }

    /// <summary>
    /// Marks the metadata thumbnail dirty; the bitmap is rebuilt when the thumbnail raises
    /// UpdateThumbnailRequest and OnUpdateThumbnailRequest runs.
    /// </summary>
    public void UpdateThumbnail()
    {
      metaData.Thumbnail.SetDirty();
    }

    /// <summary>
    /// Picks the region to draw: the region of the default kind, else the first region (the other
    /// version's reference, knitting and marking regions it preferred have no kind here). With no
    /// regions at all, the default kind is kept.
    /// </summary>
    private void OnUpdateThumbnailRequest(object sender, EventArgs eventArgs)
    {
      // The thumbnail renderer is disposed by the using block once the bytes have been stored.
      using (var thumbnail = DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>())
      {
        var filter = DependencyInjectionFactory.GetInstance<IKnittingElementStateFilter>();

        // FullyFashion modules get a filter chosen by module type; all other fabrics use the same
        // settings for every type.
        if (metaData.FabricType == FabricType.FullyFashion)
        {
          var regionKind = default(ModuleRegionKind); // ModuleRegionKind.KnittingReference: other version, no such region kind here
          // Example: with regions of kinds A and B and no region of the default kind, the first
          // region's kind A is drawn; if any region has the default kind, that kind is kept.
          if ((stateData.Regions.Count > 0) && stateData.Regions.All(region => region.RegionKind != regionKind))
          {
            // regionKind = ModuleRegionKind.KnittingRight; (other version: no such region kind here)
            if (stateData.Regions.All(region => region.RegionKind != regionKind))
            {
              regionKind = stateData.Regions[0].RegionKind;
            }
          }

          // Only StartElement passes false as the third filter argument; every other type passes
          // true.
          switch (ModuleType)
          {
            // other version: case ModuleTypes.DesignModule: (no such kind here)
            // {
              // Show anchor thumbnail for anchor module: 1 design row
              // if (MetaData.HasConnections)
              // {
                // var anchorKey = new KeKey16(Key.UnFlaggedKey, regionKind);
                // var designModuleRegion = stateData.FindModulesDataPresenter().GetRegionizedModule(anchorKey);
                // if (designModuleRegion != null && designModuleRegion.StateData.NrOfDesignRows == 1)
                // {
                  // filter.Init(stateData, false, true, new [] { regionKind });
                  // break;
                // }
              // }

              // Use full module with transfers for non-anchors
              // filter.Init(stateData, true, false, new [] { regionKind });                  
              // break;
            // }
            // other version: case ModuleTypes.TransferModule: (no such kind here)
            // {
              // filter.Init(stateData, true, false, new [] { regionKind });                  
              // break;
            // }
            // other version: case ModuleTypes.DoubleBedDoubleGaugeRibModule: (no such kind here)
            // {
              // filter.Init(stateData, true, true, new [] { regionKind });                  
              // break;
            // }
            case ModuleTypes.StartElement:
            // other version: case ModuleTypes.MultiGaugeTransferModule: (no such kind here)
            {
              filter.Init(stateData, true, false, new [] { regionKind });                  
              break;
            }
            default:
            {
              filter.Init(stateData, true, true, new [] { regionKind });                  
              break;
            }
          }
        }
        else
        {
          // Same region choice as for FullyFashion, but for every module type the filter is
          // initialized with both flags true.
          var regionKind = default(ModuleRegionKind); // ModuleRegionKind.KnittingLeftMarkingOnly: other version, no such region kind here
          if ((stateData.Regions.Count > 0) && stateData.Regions.All(region => region.RegionKind != regionKind))
          {
            // regionKind = ModuleRegionKind.KnittingRightMarkingOnly; (other version: no such region kind here)
            if (stateData.Regions.All(region => region.RegionKind != regionKind))
            {
              regionKind = stateData.Regions[0].RegionKind;
            }
          }

          filter.Init(stateData, true, true, new [] { regionKind });
        }

        thumbnail.SetStateAndFilter(stateData, filter);
        // The preview thumbnail is 64 by 64 pixels, much smaller than the 1000 by 1000 image drawn
        // for the meta block.
        var thumbnailBitmap = thumbnail.CreateThumbnail(64, 64);

        // Storing the bytes in ThumbnailData replaces the previous thumbnail image.
        metaData.Thumbnail.ThumbnailData = thumbnailBitmap.ToByteArray();
      }
    }

    /// <summary>
    /// Raised after the field has changed, with the property id as event argument, so handlers can
    /// read the new value.
    /// </summary>
    private void FireChangeEvent(ModuleDataProperties property)
    {
      changedEvent.FireEvent(this, new EventArgs<ModuleDataProperties>(property));
    }

    /// <summary>
    /// Replays one recorded undo task for this module: Undo assigns the old value, any other
    /// process type assigns the new value, both through the public setters. Tasks whose property is
    /// not a ModuleDataProperties value are ignored. The setters' own rules still apply, so a
    /// shadow ignores type and subtype replays.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      var property = dataTaskRef.Property;
      if (property is ModuleDataProperties)
      {
        switch ((ModuleDataProperties) property)
        {
          case ModuleDataProperties.Id:
            // The task is cast to the generic type matching the property, which must be the type
            // AddTransactionTask recorded; Guid for Id, KeKey16 for Key, and so on.
            Id = processType == ProcessType.Undo
              ? ((IDataTaskRef<Guid>) dataTaskRef).OldValue
              : ((IDataTaskRef<Guid>) dataTaskRef).NewValue;
            break;
          case ModuleDataProperties.Key:
            Key = processType == ProcessType.Undo
              ? ((IDataTaskRef<KeKey16>) dataTaskRef).OldValue
              : ((IDataTaskRef<KeKey16>) dataTaskRef).NewValue;
            break;
          case ModuleDataProperties.ModuleSubType:
            ModuleSubType = processType == ProcessType.Undo
              ? ((IDataTaskRef<ModuleSubTypes>) dataTaskRef).OldValue
              : ((IDataTaskRef<ModuleSubTypes>) dataTaskRef).NewValue;
            break;
          case ModuleDataProperties.ModuleType:
            ModuleType = processType == ProcessType.Undo
              ? ((IDataTaskRef<ModuleTypes>) dataTaskRef).OldValue
              : ((IDataTaskRef<ModuleTypes>) dataTaskRef).NewValue;
            break;
          case ModuleDataProperties.IsCastOffDelayedForBindOffModules:
            IsCastOffDelayedForBindOffModules = processType == ProcessType.Undo
              ? ((IDataTaskRef<bool>) dataTaskRef).OldValue
              : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
            break;
          case ModuleDataProperties.CastOffDelayedPatternRows:
            CastOffDelayedPatternRows = processType == ProcessType.Undo
              ? ((IDataTaskRef<byte>) dataTaskRef).OldValue
              : ((IDataTaskRef<byte>) dataTaskRef).NewValue;
            break;
          // A ModuleDataProperties value without a replay case here throws instead of being
          // ignored.
          default: throw new ArgumentOutOfRangeException();
        }
      }
    }

    /// <summary>
    /// Hands old value, new value and property to the transaction manager only when the state
    /// allows undo and no load or clone is running; if no manager instance exists, nothing is
    /// recorded.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
      if (stateData.IsUndoAbility && !IoStatus.IsLoadingOrCloningActive)
      {
        // ReSharper disable once InvokeAsExtensionMethod
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
      }
    }
    #endregion Data Source And Target Handling

    #region Low Level File Handling
    /// <summary>
    /// File names are appended to this path by plain concatenation, so it has to end with a
    /// directory separator.
    /// </summary>
    public string WorkingDirectory => PatternProject.WorkingDirectory;

    /// <summary>
    /// Saves a standalone module as a zip file. The project is written as Project.xml plus
    /// metablock.xml into the working directory, leftover ModuleData and TableData XML files are
    /// deleted, and every working file except those named lock is zipped into fileName.
    /// Non-KnittingElement projects and a failing PatternProject.Save return false; success resets
    /// the project's modified state.
    /// </summary>
    public bool SaveFile(string fileName, IStorageSchema schema, bool isModifyHistory)
    {
      if(PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
        return false;

      if (!Directory.Exists(WorkingDirectory))
      {
        DirectoryEx.CreateLockedDirectory(WorkingDirectory);
      }

      // The Changed history entry is added before saving, so it ends up in both the project XML
      // and the meta block's last-modification fields.
      if (isModifyHistory)
      {
        metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));
      }

      metaData.IsFromDb = false;

      var document = new YDocument();
      document.WriteHeader();
      try
      {
        // Any exception from PatternProject.Save is caught and turned into false; by then the
        // history entry may already have been added and IsFromDb cleared.
        document.Root.Add(PatternProject.Save(schema, new YElement("KE")));
      }
      catch
      {
          return false;
      }
       
      var fileNameInWorkspace = WorkingDirectory + ModuleData.FileNameInWorkspace;
      document.Save(fileNameInWorkspace);

      // The meta block is built from the state and history after the project save, and its
      // thumbnail may be rendered on the UI thread.
      var metaBlock = CreateMetaBlock(schema);
      metaBlock.Save(WorkingDirectory+"metablock.xml");
      
      // Per-element XML files are deleted, so they do not end up in the archive next to
      // Project.xml.
      Directory.GetFiles(WorkingDirectory, "ModuleData*.xml").ForEach(File.Delete);
      Directory.GetFiles(WorkingDirectory, "TableData*.xml").ForEach(File.Delete);
 
      // ZipArchiveMode.Create needs a new file, so an existing target is either moved to fileName
      // plus .bak, replacing any older backup, or deleted. Example: saving x.dat with backups on
      // turns the old x.dat into x.dat.bak.
      if (File.Exists(fileName))
      {
        if (Features.IsFeatureEnabled(FeatureKind.CreateBackupFile))
        {
          if (File.Exists(fileName + ".bak"))
          {
            File.Delete(fileName + ".bak");
          }
          File.Move(fileName, fileName + ".bak");
        }
        else
        {
          File.Delete(fileName);
        }
      }

      using (var zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
      {
        // Files are compared by name without extension, so any file named lock is left out,
        // whatever its extension; entries are stored flat by file name.
        foreach (var file in Directory.GetFiles(WorkingDirectory).
                                       Where(name => Path.GetFileNameWithoutExtension(name) != "lock").ToArray())
        {
          zip.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Fastest);
        }
      }

      // Only a completed save clears the project's modified state.
      PatternProject.ResetModify();
      return true;
    }

    /// <summary>
    /// Zips the same working-directory content as SaveFile into the given stream. Compared with
    /// SaveFile, there is no exception handling, no backup, no IsFromDb reset and no ResetModify.
    /// The meta block is written only when createMetaBlock is true, and a history entry only when
    /// both flags are true. Returns false for projects that are not KnittingElement projects.
    /// </summary>
    public bool SaveAsFileStream(IStorageSchema schema, System.IO.Stream stream, bool createMetaBlock= true, bool isModifyHistory = true)
    {
      if (PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
          return false;

      if (!Directory.Exists(WorkingDirectory))
      {
        DirectoryEx.CreateLockedDirectory(WorkingDirectory);
      }

      if (createMetaBlock && isModifyHistory)
      {
        metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));
      }

      var document = new YDocument();
      document.WriteHeader();
      // Exceptions from PatternProject.Save are not caught here and reach the caller.
      document.Root.Add(PatternProject.Save(schema, new YElement("KE")));

      var fileNameInWorkspace = WorkingDirectory + ModuleData.FileNameInWorkspace;
      document.Save(fileNameInWorkspace);

      if (createMetaBlock)
      {
        var metaBlock = CreateMetaBlock(schema);
        metaBlock.Save(WorkingDirectory + "metablock.xml");
      }

      // Stale per-element XML files are deleted before zipping; metablock.xml from an earlier save
      // stays and is zipped even when createMetaBlock is false.
      Directory.GetFiles(WorkingDirectory, "ModuleData*.xml").ForEach(File.Delete);
      Directory.GetFiles(WorkingDirectory, "TableData*.xml").ForEach(File.Delete);


       // Write all files with working directory to zip archive and expose as byte array via named stream

       var files = Directory.GetFiles(WorkingDirectory).
                             Where(name => Path.GetFileNameWithoutExtension(name) != "lock").ToArray();

       var stream_next = new MemoryStream();
       var zip_file    = new ZipArchive(stream_next, ZipArchiveMode.Create);

       foreach (var file in files)
       {
         zip_file.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Fastest);
       }

       // The archive must be disposed before reading the memory stream, because ZipArchive writes
       // the central directory only on dispose; without it the bytes would not form a readable
       // zip.
       zip_file.Dispose();


       // The whole archive is copied into the caller's stream at its current position; the
       // caller's stream is neither rewound nor closed.
       var streamArray = stream_next.ToArray();
       stream.Write(streamArray, 0, streamArray.Length);

      return true;
    }

    /// <summary>
    /// Same as the stream overload but returns the zip bytes, or null for non-KnittingElement
    /// projects. Unlike the other two save methods, it does not call WriteHeader on the document.
    /// </summary>
    public byte[] SaveAsFileStream(IStorageSchema schema, bool createMetaBlock = true, bool addHistory = true)
    {
      if (PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
          return null;

      if (!Directory.Exists(WorkingDirectory))
      {
        DirectoryEx.CreateLockedDirectory(WorkingDirectory);
      }

      if (createMetaBlock && addHistory)
      {
        metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));
      }

      var document = new YDocument();
      document.Root.Add(PatternProject.Save(schema, new YElement("KE")));

      var fileNameInWorkspace = WorkingDirectory + ModuleData.FileNameInWorkspace;
      document.Save(fileNameInWorkspace);

      if (createMetaBlock)
      {
        var metaBlock = CreateMetaBlock(schema);
        metaBlock.Save(WorkingDirectory + "metablock.xml");
      }

      Directory.GetFiles(WorkingDirectory, "ModuleData*.xml").ForEach(File.Delete);
      Directory.GetFiles(WorkingDirectory, "TableData*.xml").ForEach(File.Delete);

      using (var memoryStream = new MemoryStream())
      {
        // Disposing the archive writes the central directory into memoryStream and closes it;
        // MemoryStream.ToArray still returns the full content of a closed stream.
        using (var zip = new ZipArchive(memoryStream, ZipArchiveMode.Create))
        {
          foreach (var file in Directory.GetFiles(WorkingDirectory).
                                         Where(name => Path.GetFileNameWithoutExtension(name) != "lock").ToArray())
          {
            zip.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Fastest);
          }
        }

        return memoryStream.ToArray();
      }
    }


    /// <summary>
    /// Unzips a module file into the working directory and loads Project.xml into PatternProject
    /// with the loading flag set. It then checks the schema version, takes the file name as the
    /// module name where needed, and resets the modified state. A missing file, a missing
    /// Project.xml or a failed project load returns false.
    /// </summary>
    public bool LoadFile(string filename)
    {
      if(!File.Exists(filename))
        return false;

      // The directory is created before extraction; entries are then written by name only, so
      // folder paths inside the archive are flattened and existing files are overwritten.
      DirectoryEx.CreateLockedDirectory(WorkingDirectory);

      using (var archive = ZipFile.OpenRead(filename))
      {
        foreach (var entry in archive.Entries)
        {
          entry.ExtractToFile(WorkingDirectory+entry.Name, true);
        }
      }
            
      var fileNameInWorkspace = WorkingDirectory + FileNameInWorkspace;
      if (!File.Exists(fileNameInWorkspace))
        return false;

      // Set before loading so the setters reached during load record no undo tasks and do not mark
      // the project modified; the finally block clears it on every exit.
      IoStatus.IsLoadingOrCloningActive = true;

      try
      {
      if (!PatternProject.Load(YDocument.Load(fileNameInWorkspace).Root))
      {
        IoStatus.IsLoadingOrCloningActive = false;
        return false;
      }
       
      // References are rebuilt from the loaded state, so usedInformation matches the file content.
      StateData.UpdateUsedInformation();


      if (!false /* Phx.Components.UI.StartupArguments.IsOption(StartOptions.ReadOnly_Autosave): other version, no such start option here */)
      {
        var schema = new StorageSchema();
        // The comparison runs only if the loaded schema version is known to StorageSchema. Both
        // versions are parsed with invariant culture, so "2.1" against a latest "2.0" gives 2.1
        // greater than 2.0 and adds a warning message to the project output.
        if (schema.LoadSchema(PatternProject.MetaData.LoadedSchemaVersion))
        {
          if (double.Parse(PatternProject.MetaData.LoadedSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) 
            > double.Parse(schema.LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo))
          {
            var output = new Phx.Components.PatternEngine.Checking.EvidenceMessageOutput(string.Format(TranslationManager.Translation["PatternProject_MsgBox_LoadNewerSchema"].ToString(), PatternProject.MetaData.LoadedSchemaVersion), false);
            PatternProject.AddOutputMessage(output);
          }
        }

        // The file name becomes the module name only when the file path changed and the extension,
        // compared in lower case, is not ".shmo"; example: loading C:\a\Sock.ZIP from a new path
        // names the module Sock.
        if (metaData.FilePath != filename && Path.GetExtension(filename).ToLower() != ".shmo")
        {
          metaData.Name = Path.GetFileNameWithoutExtension(filename);
        }
        metaData.FilePath = filename;
        metaData.IsFromDb = false;

        // Loading itself changes data, so the modified state is cleared last to leave a freshly
        // opened file unmodified.
        PatternProject.ResetModify();
      }
      else
      {
        var autoSaveFileNameFile = ApplicationSettings.Directories.TempDirectory + ModuleData.AutoSaveInformationFilename;
        if (File.Exists(autoSaveFileNameFile))
        {
          metaData.FilePath = File.ReadAllText(autoSaveFileNameFile);
        }
      }
      }
      finally
      {
        IoStatus.IsLoadingOrCloningActive = false;
      }
      return true;
    }


    /// <summary>
    /// Loads a module from a zipped stream by reading the Project.xml entry directly, without
    /// extracting to disk. The stream must be seekable, since it is rewound first. When no such
    /// entry exists, nothing is loaded and true is still returned.
    /// </summary>
    public bool LoadFromFileStream(System.IO.Stream stream)
    {
      DirectoryEx.CreateLockedDirectory(WorkingDirectory);


      stream.Seek(0, SeekOrigin.Begin);
      // ZipArchive is created without leaveOpen, so disposing it also closes the caller's stream.
      using (var archive = new ZipArchive(stream))
      {
        // Entries are matched by name only, so Project.xml inside a folder of the archive is found
        // as well.
        var entry = archive.Entries.FirstOrDefault(e => e.Name == FileNameInWorkspace);

        if (entry  != null)
        {
          var str= entry.Open();
          IoStatus.IsLoadingOrCloningActive = true;

          try
          {
          // A failed project load returns false; the finally block still clears the loading flag.
          if (!PatternProject.Load(YDocument.Load(str).Root))
          {
            IoStatus.IsLoadingOrCloningActive = false;
            return false;
          }

          // Unlike LoadFile, no schema check, renaming, FilePath update or ResetModify follows.
          stateData.UpdateUsedInformation();
          }
          finally
          {
            IoStatus.IsLoadingOrCloningActive = false;
          }
        }
        return true; 
      } 

  
    }

    /// <summary>
    /// Writes an emergency save of the whole project to the temp directory without a Changed
    /// history entry. The current FilePath is stored in a separate file, and the path of the saved
    /// file is returned to the caller.
    /// </summary>
    public string SaveTopLevelDataOnFailure()
    {
      var lastKeFileName = ApplicationSettings.Directories.TempDirectory + TemporaryData;
      var schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
      schema.LoadLatestSchema();

      // SaveFile's result is not checked here, so the returned path is reported even when nothing
      // was written.
      SaveFile(lastKeFileName, schema, false);

      File.WriteAllText(ApplicationSettings.Directories.TempDirectory + ModuleData.AutoSaveInformationFilename, metaData.FilePath);
      return lastKeFileName;
    }

    #endregion Low Level File Handling
    #region XML Serialisation And Deserialisation

    /// <summary>
    /// Writes this module into targetNode in the format of the schema's dataset052 block. Returns
    /// null when the schema has no such block (-1). Blocks 13 to 15 are written, and any other
    /// block throws VersionNotFoundException. Optional parts (n2, q0 to q2, and in block 15 a0 and
    /// a1) are only written when they differ from their defaults.
    /// </summary>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
      var block = schema[StorageDataIdentifier.dataset052];
      if (block != -1)
      {
        targetNode.SetAttributeValue(XmlKind.Version, block);

        // With the FirmwareCrm right granted, saving a firmware module resets the live state's
        // default control data to transparent before writing it, so the change also stays in
        // memory.
        if (AccessSecurity.IsRightGranted(SecurityRights.FirmwareCrm) && metaData.IsFirmware)
        {
          stateData.DefaultControlData.ResetAllToTransparent();
        }

        switch (block)
        {
          case 13:
          {
            // The id is always written; the numeric key goes out as t1 only for modules inside a
            // larger project, and Load likewise reads the key only there.
            targetNode.SetAttributeValue("t0", id);

            if (this.PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
            {
                targetNode.SetAttributeValue("t1", (int)key.Key);
            }

            // Type and subtype are written as enum values; Load parses them back with
            // Enum.TryParse.
            targetNode.SetAttributeValue("k2", moduleType);
            if (false /* moduleSubType == ModuleSubTypes.OrnamentalStitchJacquard: other version, no such member here */) // Replace correct into wrong enum class value
            {
              targetNode.SetAttributeValue("k5", "OrnamentalStitchJacquard");
            }
            else
            {
              targetNode.SetAttributeValue("k5", moduleSubType);
            }

            targetNode.Add(metaData.Save(schema, new YElement("n1")));

            // Row-range marks are written only when at least one exists; Load then keeps the empty
            // mark list for files without n2.
            if (tableRowRangeMark.Count > 0)
            {
              var refsNode = tableRowRangeMark.Save(schema, new YElement("n2"));
              targetNode.Add(refsNode);
            }

            if (minimizedStartOriginalId != Guid.Empty)
            {
              targetNode.SetAttributeValue("q0", minimizedStartOriginalId);
            }

            if (minimizedStartOriginalRowRangeMarkKeys.Length != 0)
            {
              // The keys are joined with commas; Load splits q1 at commas again, and an empty q1
              // leaves the array empty.
              targetNode.SetAttributeValue("q1", minimizedStartOriginalRowRangeMarkKeys.ToString(','));
            }

            if (minimizedStartOriginalVariant > 0)
            {
              targetNode.SetAttributeValue("q2", minimizedStartOriginalVariant);
            }

            // State data and distortions are always written, as n0 and n3, after the attributes
            // and optional marks.
            targetNode.Add(stateData.Save(schema, new YElement("n0")));
            targetNode.Add(predefinedDistortionCollection.Save(schema, new YElement("n3")));


            break;
          }

          // New data structure with support for multiple knitting layers
          case 14:
          {
            // Block 14 writes the same attributes and elements as block 13.
            targetNode.SetAttributeValue("t0", id);

            if (this.PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
            {
              targetNode.SetAttributeValue("t1", (int)key.Key);
            }

            targetNode.SetAttributeValue("k2", moduleType);
            targetNode.SetAttributeValue("k5", moduleSubType);
            targetNode.Add(metaData.Save(schema, new YElement("n1")));

            if (tableRowRangeMark.Count > 0)
            {
              var refsNode = tableRowRangeMark.Save(schema, new YElement("n2"));
              targetNode.Add(refsNode);
            }

            if (minimizedStartOriginalId != Guid.Empty)
            {
              targetNode.SetAttributeValue("q0", minimizedStartOriginalId);
            }

            if (minimizedStartOriginalRowRangeMarkKeys.Length != 0)
            {
              targetNode.SetAttributeValue("q1", minimizedStartOriginalRowRangeMarkKeys.ToString(','));
            }

            if (minimizedStartOriginalVariant > 0)
            {
              targetNode.SetAttributeValue("q2", minimizedStartOriginalVariant);
            }

            targetNode.Add(stateData.Save(schema, new YElement("n0")));
            targetNode.Add(predefinedDistortionCollection.Save(schema, new YElement("n3")));

 
            break;
          }
            
          // New data structure with support for multiple knitting layers
          case 15:
          {
            // Block 15 repeats block 14 and adds the two cast-off settings, each only when it
            // differs from its default.
            targetNode.SetAttributeValue("t0", id);

            if (this.PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
            {
              targetNode.SetAttributeValue("t1", (int)key.Key);
            }

            targetNode.SetAttributeValue("k2", moduleType);
            targetNode.SetAttributeValue("k5", moduleSubType);
            targetNode.Add(metaData.Save(schema, new YElement("n1")));

            if (tableRowRangeMark.Count > 0)
            {
              var refsNode = tableRowRangeMark.Save(schema, new YElement("n2"));
              targetNode.Add(refsNode);
            }

            if (minimizedStartOriginalId != Guid.Empty)
            {
              targetNode.SetAttributeValue("q0", minimizedStartOriginalId);
            }

            if (minimizedStartOriginalRowRangeMarkKeys.Length != 0)
            {
              targetNode.SetAttributeValue("q1", minimizedStartOriginalRowRangeMarkKeys.ToString(','));
            }

            if (minimizedStartOriginalVariant > 0)
            {
              targetNode.SetAttributeValue("q2", minimizedStartOriginalVariant);
            }

            // Only true is written, so a file without a0 loads as false.
            if (isCastOffDelayedForBindOffModules)
            {
              targetNode.SetAttributeValue("a0", isCastOffDelayedForBindOffModules);
            }

            // Written as int so the attribute holds the number, e.g. 6; a value of 4 is left out
            // and restored from the field's default on load.
            if (castOffDelayedPatternRows != 4)
            {
              targetNode.SetAttributeValue("a1", (int)castOffDelayedPatternRows);
            }

            targetNode.Add(stateData.Save(schema, new YElement("n0")));
            targetNode.Add(predefinedDistortionCollection.Save(schema, new YElement("n3")));

            break;
          }

          default:
            throw new VersionNotFoundException(GetType().FullName+": "+block);
        }

        return targetNode;
      }

      // Null tells the caller that the schema has no dataset052 block.
      return null;
    }

    #region IDataContract.Load
    /// <summary>
    /// Wraps the internal Load with the loading flag, so setters and SetModified stay silent; an
    /// exception from Load leaves the flag set.
    /// </summary>
    bool IDataContract.Load(YElement node)
    {
      IoStatus.IsLoadingOrCloningActive = true;
      var ret = this.Load(node);
      IoStatus.IsLoadingOrCloningActive = false;

      return ret;
    }
    #endregion IDataContract.Load

    /// <summary>
    /// Reads a module node according to its version attribute, 6 to 15. Attributes are read first,
    /// then child elements. An unreadable id or a failed state, metadata, row-range or distortion
    /// load stops with false, possibly leaving the module half filled; other bad attributes are
    /// only reported. An unsupported version is reported but still returns true, leaving the module
    /// unchanged.
    /// </summary>
    internal bool Load(YElement node)
    {
      var version = node.VersionAttribute();
      switch (version)
      {
        // A version of -1 is reported as a wrong node and rejected.
        case -1:
          FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
          return false;
        // Version 6 also skips From and Tag attributes and Tags elements, and after loading runs
        // the needle-action conversion and the Kw start correction.
        case 6:
        {
          for (var attributeXmlKind = node.AttribIteratorXmlKindFirst(); (int)attributeXmlKind != -1; attributeXmlKind = node.AttribIteratorXmlKindNext())
          {
            switch (attributeXmlKind)
            {
              case XmlKind.Version:
              case XmlKind.From:
              case XmlKind.Tag:
                break;
              // The id is the only attribute whose failure aborts the load; Guid.TryParse leaves
              // Guid.Empty in the field on failure.
              case XmlKind.KeyId:
              {
                if (node.AttribIteratorValue(out string localId) && Guid.TryParse(localId, out id))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  return false;
                }
              }
              case XmlKind.KeId:
              {
                // Key values are read only for modules inside a larger project, matching Save,
                // which writes t1 only there.
                if (this.PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
                {
                  if (node.AttribIteratorValue(out key))
                  {
                    break;
                  }
                  else
                  {
                    FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                    break;
                  }
                }
                else break;
              }
              case XmlKind.KeType:
              {
                // A failed read is reported, and the parse still runs on whatever value came back;
                // if it also fails, a second error is added.
                if (!node.AttribIteratorValue(out string value))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                }
                // Enum.TryParse writes the type's default value into moduleType when parsing
                // fails, and it also accepts numeric strings, so "3" parses even without a named
                // member.
                if (Enum.TryParse(value, out moduleType))
                {
                    break;
                }
                // else if (value == "MarkingFormModule")
                // {
                //     moduleType = ModuleTypes.MarkingFormModule;
                //     break;
                // } (other version: ModuleTypes holds no MarkingFormModule; the name is reported like any unknown one)
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.KeIdType:
              {
                  // if (false /* moduleType == ModuleTypes.MultiGaugeTransferModule: other version, no such member here */)
                  // {
                      // moduleSubType = ModuleSubTypes.MultiGaugeTransferCoarseToFine;
                      // break;
                  // } (other version: ModuleSubTypes holds no MultiGaugeTransferCoarseToFine)
                  // Names that Enum.TryParse rejects are mapped by hand here.
                  if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out moduleSubType))
                  {
                      break;
                  }
                  // else if (value == "MultiGaugeTransferCoarseToFine")
                  // {
                      // moduleSubType = ModuleSubTypes.MultiGaugeTransferCoarseToFine;
                      // break;
                  // }
                  // else if (value == "JacquardNetEndNetTransfer")
                  // {
                      // moduleType = ModuleTypes.MultiGaugeTransferModule;
                      // moduleSubType = ModuleSubTypes.JacquardNetEndNetTransfer;
                      // break;
                  // } (other version: ModuleTypes/ModuleSubTypes hold none of these; the names are reported like any unknown one)
                  else if (value == "Fixed")
                  {
                      // The value reaches this branch only after the read or Enum.TryParse failed,
                      // which has left moduleSubType at its default; this line then sets Fixed.
                      moduleSubType = (ModuleSubTypes)ModuleSubTypes.Fixed;
                      break;
                  }
                  else if (value == "OrnamentalStitchJacquard")
                  {
                      // The ModuleSubTypesDesign value is cast into ModuleSubTypes, so the stored
                      // subtype carries the design enum's number.
                      moduleSubType = (ModuleSubTypes)ModuleSubTypesDesign.OrnamentalStitchJacquard;
                      break;
                  }
                  // else if (value == "MarkingFormModule")
                  // {
                  //     moduleType = ModuleTypes.MarkingFormModule;
                  //     break;
                  // } (other version: ModuleTypes holds no MarkingFormModule; the name is reported like any unknown one)
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;
              }
              case XmlKind.Q0:
              {
                // A bad q0 is only reported; Guid.TryParse then leaves Guid.Empty, so the module
                // is no longer a minimized start.
                if (node.AttribIteratorValue(out string originalId) && Guid.TryParse(originalId, out minimizedStartOriginalId))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;
                }
              }
              case XmlKind.Q1:
              {
                if (node.AttribIteratorValue(out string rowKeys))
                {
                  // An empty q1 is accepted and keeps the current key array; otherwise the keys
                  // are split at commas, e.g. "3,8" gives two keys.
                  if (string.IsNullOrEmpty(rowKeys) || rowKeys.TryParse(',', out minimizedStartOriginalRowRangeMarkKeys))
                  {
                    break;
                  }
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.Q2:
              {
                if (node.AttribIteratorValue(out minimizedStartOriginalVariant))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              // Unknown attributes produce a warning and are skipped, so newer attributes do not
              // stop an older reader.
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, attributeXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          // Child elements are handled by kind; an element whose own Load fails makes the whole
          // module load fail at once.
          for (var elementXmlKind = node.ElementIteratorXmlKindFirst(out var element); (int)elementXmlKind != -1; elementXmlKind = node.ElementIteratorXmlKindNext(element))
          {
            switch (elementXmlKind)
            {
              case XmlKind.Tags:
                break;
              case XmlKind.DataSetModuleState:
              {
                if (!stateData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.DataSetModuleMeta:
              {
                if (!metaData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.UsedRowRangeMarks:
              {
                if (!tableRowRangeMark.Load(element))
                {
                  return false;
                }
                break;
              }
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, elementXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

            // Runs after the state has been loaded, because it walks the state's rows.
            this.ConvertKeCleanupSymbolIdAndNeedleActions();

            // The fabric type comes from the metadata element, so this correction must follow the
            // element loop: a Kw start element with a non-Kw subtype is set to FixedKw.
            if ((moduleType == ModuleTypes.StartElement) &&
                (metaData.FabricType == Phx.Components.Data.PatternData.FabricType.Kw))
            {
                if (!moduleSubType.IsKwStart())
                {
                    moduleSubType = (ModuleSubTypes)ModuleSubTypesDesign.FixedKw;
                }
            }
          break;
        }
        // Version 7 reads the same attributes and elements as version 6, but subtype strings get
        // only the OrnamentalStitchJacquard mapping after a failed Enum.TryParse.
        case 7:
        {
          for (var attributeXmlKind = node.AttribIteratorXmlKindFirst(); (int)attributeXmlKind != -1; attributeXmlKind = node.AttribIteratorXmlKindNext())
          {
            switch (attributeXmlKind)
            {
              case XmlKind.Version:
              case XmlKind.From:
              case XmlKind.Tag:
                break;
              case XmlKind.KeyId:
              {
                if (node.AttribIteratorValue(out string localId) && Guid.TryParse(localId, out id))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  return false;
                }
              }
              case XmlKind.KeId:
              {
                if (this.PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
                {
                  if (node.AttribIteratorValue(out key))
                  {
                    break;
                  }
                  else
                  {
                    FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                    break;
                  }

                }
                else break;
              }
              case XmlKind.KeType:
              {
                // As in version 6, a failed read is reported and the parse still runs on the
                // returned value.
                if (!node.AttribIteratorValue(out string value))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                }
                if (Enum.TryParse(value, out moduleType))
                {
                    break;
                }
                // else if (value == "MarkingFormModule")
                // {
                //     moduleType = ModuleTypes.MarkingFormModule;
                //     break;
                // } (other version: ModuleTypes holds no MarkingFormModule; the name is reported like any unknown one)
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.KeIdType:
              {
                  if (node.AttribIteratorValue(out string value))
                  {
                      if (Enum.TryParse(value, out moduleSubType))
                      {
                        break;
                    }
                      else if (value == "OrnamentalStitchJacquard")
                      {
                          moduleSubType = (ModuleSubTypes)ModuleSubTypesDesign.OrnamentalStitchJacquard;
                          break;
                      }
                  }
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;
              }
              case XmlKind.Q0:
              {
                if (node.AttribIteratorValue(out string originalId) && Guid.TryParse(originalId, out minimizedStartOriginalId))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;
                }
              }
              case XmlKind.Q1:
              {
                if (node.AttribIteratorValue(out string rowKeys))
                {
                  if (string.IsNullOrEmpty(rowKeys) || rowKeys.TryParse(',', out minimizedStartOriginalRowRangeMarkKeys))
                  {
                    break;
                  }
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.Q2:
              {
                if (node.AttribIteratorValue(out minimizedStartOriginalVariant))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
               
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, attributeXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          for (var elementXmlKind = node.ElementIteratorXmlKindFirst(out var element); (int)elementXmlKind != -1; elementXmlKind = node.ElementIteratorXmlKindNext(element))
          {
            switch (elementXmlKind)
            {
              case XmlKind.Tags:
                break;
              case XmlKind.DataSetModuleState:
              {
                if (!stateData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.DataSetModuleMeta:
              {
                if (!metaData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.UsedRowRangeMarks:
              {
                if (!tableRowRangeMark.Load(element))
                {
                  return false;
                }
                break;
              }
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, elementXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          this.ConvertKeCleanupSymbolIdAndNeedleActions();

            if ((moduleType == ModuleTypes.StartElement) &&
                (metaData.FabricType == Phx.Components.Data.PatternData.FabricType.Kw))
            {
                if (!moduleSubType.IsKwStart())
                {
                    moduleSubType = (ModuleSubTypes)ModuleSubTypesDesign.FixedKw;
                }
            }
            break;
        }
        // Versions 8 and 9 no longer skip From, Tag or Tags; such attributes and elements now
        // produce ignored-value warnings.
        case 8:
        case 9:
        {
          for (var attributeXmlKind = node.AttribIteratorXmlKindFirst(); (int)attributeXmlKind != -1; attributeXmlKind = node.AttribIteratorXmlKindNext())
          {
            switch (attributeXmlKind)
            {
              case XmlKind.Version:
                break;
              case XmlKind.KeyId:
              {
                if (node.AttribIteratorValue(out string localId) && Guid.TryParse(localId, out id))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  return false;
                }
              }
              case XmlKind.KeId:
              {
                if (this.PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
                {
                  if (node.AttribIteratorValue(out key))
                  {
                    break;
                  }
                  else
                  {
                    FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                    break;
                  }
                }
                else
                {
                  break;
                }
              }
              case XmlKind.KeType:
              {
                if (!node.AttribIteratorValue(out string value))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                }
                if (Enum.TryParse(value, out moduleType))
                {
                    break;
                }
                // else if (value == "MarkingFormModule")
                // {
                //     moduleType = ModuleTypes.MarkingFormModule;
                //     break;
                // } (other version: ModuleTypes holds no MarkingFormModule; the name is reported like any unknown one)
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.KeIdType:
              {
                if (node.AttribIteratorValue(out string value))
                {
                  if (Enum.TryParse(value, out moduleSubType))
                  {
                    break;
                  }
                  else if (value == "OrnamentalStitchJacquard")
                  {
                    moduleSubType = (ModuleSubTypes)ModuleSubTypesDesign.OrnamentalStitchJacquard;
                    break;
                  }
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.Q0:
              {
                if (node.AttribIteratorValue(out string originalId) && Guid.TryParse(originalId, out minimizedStartOriginalId))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;
                }
              }
              case XmlKind.Q1:
              {
                if (node.AttribIteratorValue(out string rowKeys))
                {
                  if (string.IsNullOrEmpty(rowKeys) || rowKeys.TryParse(',', out minimizedStartOriginalRowRangeMarkKeys))
                  {
                    break;
                  }
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.Q2:
              {
                if (node.AttribIteratorValue(out minimizedStartOriginalVariant))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, attributeXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          for (var elementXmlKind = node.ElementIteratorXmlKindFirst(out var element); (int)elementXmlKind != -1; elementXmlKind = node.ElementIteratorXmlKindNext(element))
          {
            switch (elementXmlKind)
            {
              case XmlKind.DataSetModuleState:
              {
                if (!stateData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.DataSetModuleMeta:
              {
                if (!metaData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.UsedRowRangeMarks:
              {
                if (!tableRowRangeMark.Load(element))
                {
                  return false;
                }
                break;
              }
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, elementXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          this.ConvertKeCleanupSymbolIdAndNeedleActions();

            if ((moduleType == ModuleTypes.StartElement) &&
                (metaData.FabricType == Phx.Components.Data.PatternData.FabricType.Kw))
            {
                if (!moduleSubType.IsKwStart())
                {
                    moduleSubType = (ModuleSubTypes)ModuleSubTypesDesign.FixedKw;
                }
            }
            break;
        }
        // Version 10 reads type only when both reading and parsing succeed, so at most one error
        // is reported per attribute.
        case 10:
        {

          for (var attributeXmlKind = node.AttribIteratorXmlKindFirst(); (int)attributeXmlKind != -1; attributeXmlKind = node.AttribIteratorXmlKindNext())
          {
            switch (attributeXmlKind)
            {
              case XmlKind.Version:
                break;
              case XmlKind.KeyId:
              {
                if (node.AttribIteratorValue(out string localId) && Guid.TryParse(localId, out id))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  return false;
                }
              }
              case XmlKind.KeId:
              {
                if (this.PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
                {
                  if (node.AttribIteratorValue(out key))
                  {
                    break;
                  }
                  else FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;

                }
                else break;
              }
              case XmlKind.KeType:
              {
                if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out moduleType))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.KeIdType:
              {
                if (node.AttribIteratorValue(out string value))
                {
                  if (Enum.TryParse(value, out moduleSubType))
                  {
                    break;
                  }
                  else if (value == "OrnamentalStitchJacquard")
                  {
                    moduleSubType = (ModuleSubTypes)ModuleSubTypesDesign.OrnamentalStitchJacquard;
                    break;
                  }
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.Q0:
              {
                if (node.AttribIteratorValue(out string originalId) && Guid.TryParse(originalId, out minimizedStartOriginalId))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;
                }
              }
              case XmlKind.Q1:
              {
                if (node.AttribIteratorValue(out string rowKeys))
                {
                  if (string.IsNullOrEmpty(rowKeys) || rowKeys.TryParse(',', out minimizedStartOriginalRowRangeMarkKeys))
                  {
                    break;
                  }
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.Q2:
              {
                if (node.AttribIteratorValue(out minimizedStartOriginalVariant))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }

              default:
                FileReportWriter.AddWarning(node.Name.LocalName, attributeXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          for (var elementXmlKind = node.ElementIteratorXmlKindFirst(out var element); (int)elementXmlKind != -1; elementXmlKind = node.ElementIteratorXmlKindNext(element))
          {
            switch (elementXmlKind)
            {
              case XmlKind.DataSetModuleState:
              {
                if (!stateData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.DataSetModuleMeta:
              {
                if (!metaData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.UsedRowRangeMarks:
              {
                if (!tableRowRangeMark.Load(element))
                {
                  return false;
                }
                break;
              }
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, elementXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          this.ConvertKeCleanupSymbolIdAndNeedleActions();

            if ((moduleType == ModuleTypes.StartElement) &&
                (metaData.FabricType == Phx.Components.Data.PatternData.FabricType.Kw))
            {
                if (!moduleSubType.IsKwStart())
                {
                    moduleSubType = (ModuleSubTypes)ModuleSubTypesDesign.FixedKw;
                }
            }
            break;
        }
        // Version 11 still applies the Kw start correction but no longer runs the needle-action
        // conversion.
        case 11:
        {

            for (var attributeXmlKind = node.AttribIteratorXmlKindFirst(); (int)attributeXmlKind != -1; attributeXmlKind = node.AttribIteratorXmlKindNext())
            {
                switch (attributeXmlKind)
                {
                    case XmlKind.Version:
                        break;
                    case XmlKind.KeyId:
                        {
                            if (node.AttribIteratorValue(out string localId) && Guid.TryParse(localId, out id))
                            {
                                break;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                                return false;
                            }
                        }
                    case XmlKind.KeId:
                        {
                            if (this.PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
                            {
                                if (node.AttribIteratorValue(out key))
                                {
                                    break;
                                }
                                else FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            }
                            else break;
                        }
                    case XmlKind.KeType:
                        {
                            if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out moduleType))
                            {
                                break;
                            }
                            FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                    case XmlKind.KeIdType:
                        {
                            if (node.AttribIteratorValue(out string value))
                            {
                                if (Enum.TryParse(value, out moduleSubType))
                                {
                                    break;
                                }
                                else if (value == "OrnamentalStitchJacquard")
                                {
                                    moduleSubType = (ModuleSubTypes)ModuleSubTypesDesign.OrnamentalStitchJacquard;
                                    break;
                                }
                            }
                            FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                    case XmlKind.Q0:
                        {
                            if (node.AttribIteratorValue(out string originalId) && Guid.TryParse(originalId, out minimizedStartOriginalId))
                            {
                                break;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                        }
                    case XmlKind.Q1:
                        {
                            if (node.AttribIteratorValue(out string rowKeys))
                            {
                                if (string.IsNullOrEmpty(rowKeys) || rowKeys.TryParse(',', out minimizedStartOriginalRowRangeMarkKeys))
                                {
                                    break;
                                }
                            }
                            FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                    case XmlKind.Q2:
                        {
                            if (node.AttribIteratorValue(out minimizedStartOriginalVariant))
                            {
                                break;
                            }
                            FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }

                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, attributeXmlKind, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            for (var elementXmlKind = node.ElementIteratorXmlKindFirst(out var element); (int)elementXmlKind != -1; elementXmlKind = node.ElementIteratorXmlKindNext(element))
            {
                switch (elementXmlKind)
                {
                    case XmlKind.DataSetModuleState:
                        {
                            if (!stateData.Load(element))
                            {
                                return false;
                            }
                            break;
                        }
                    case XmlKind.DataSetModuleMeta:
                        {
                            if (!metaData.Load(element))
                            {
                                return false;
                            }
                            break;
                        }
                    case XmlKind.UsedRowRangeMarks:
                        {
                            if (!tableRowRangeMark.Load(element))
                            {
                                return false;
                            }
                            break;
                        }
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, elementXmlKind, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            // The Kw start correction is the last step for version 11; from version 12 on, the
            // loaded subtype is kept as read.
            if ((moduleType == ModuleTypes.StartElement) &&
                (metaData.FabricType == Phx.Components.Data.PatternData.FabricType.Kw))
            {
                if (!moduleSubType.IsKwStart())
                {
                    moduleSubType = (ModuleSubTypes)ModuleSubTypesDesign.FixedKw;
                }
            }
            break;
        }
        // Version 12 reads the same content as version 11, with neither the conversion nor the Kw
        // start correction.
        case 12:
        {
          for (var attributeXmlKind = node.AttribIteratorXmlKindFirst(); (int)attributeXmlKind != -1; attributeXmlKind = node.AttribIteratorXmlKindNext())
          {
            switch (attributeXmlKind)
            {
              case XmlKind.Version:
                break;
              case XmlKind.KeyId:
              {
                if (node.AttribIteratorValue(out string localId) && Guid.TryParse(localId, out id))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  return false;
                }
              }
              case XmlKind.KeId:
              {
                if (this.PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
                {
                  if (node.AttribIteratorValue(out key))
                  {
                    break;
                  }
                  else FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;

                }
                else break;
              }
              case XmlKind.KeType:
              {
                if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out moduleType))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.KeIdType:
              {
                if (node.AttribIteratorValue(out string value))
                {
                  if (Enum.TryParse(value, out moduleSubType))
                  {
                    break;
                  }
                  else if (value == "OrnamentalStitchJacquard")
                  {
                    moduleSubType = (ModuleSubTypes)ModuleSubTypesDesign.OrnamentalStitchJacquard;
                    break;
                  }
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.Q0:
              {
                if (node.AttribIteratorValue(out string originalId) && Guid.TryParse(originalId, out minimizedStartOriginalId))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;
                }
              }
              case XmlKind.Q1:
              {
                if (node.AttribIteratorValue(out string rowKeys))
                {
                  if (string.IsNullOrEmpty(rowKeys) || rowKeys.TryParse(',', out minimizedStartOriginalRowRangeMarkKeys))
                  {
                    break;
                  }
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.Q2:
              {
                if (node.AttribIteratorValue(out minimizedStartOriginalVariant))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }

              default:
                FileReportWriter.AddWarning(node.Name.LocalName, attributeXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          for (var elementXmlKind = node.ElementIteratorXmlKindFirst(out var element); (int)elementXmlKind != -1; elementXmlKind = node.ElementIteratorXmlKindNext(element))
          {
            switch (elementXmlKind)
            {
              case XmlKind.DataSetModuleState:
              {
                if (!stateData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.DataSetModuleMeta:
              {
                if (!metaData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.UsedRowRangeMarks:
              {
                if (!tableRowRangeMark.Load(element))
                {
                  return false;
                }
                break;
              }
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, elementXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }
          break;
        }
        // Version 13 adds the predefined-distortion element, matching the n3 element that Save
        // writes.
        case 13:
        {
          for (var attributeXmlKind = node.AttribIteratorXmlKindFirst(); (int)attributeXmlKind != -1; attributeXmlKind = node.AttribIteratorXmlKindNext())
          {
            switch (attributeXmlKind)
            {
              case XmlKind.Version:
                break;
              case XmlKind.KeyId:
              {
                if (node.AttribIteratorValue(out string localId) && Guid.TryParse(localId, out id))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  return false;
                }
              }
              case XmlKind.KeId:
              {
                if (this.PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
                {
                  if (node.AttribIteratorValue(out key))
                  {
                    break;
                  }
                  else FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;

                }
                else break;
              }
              case XmlKind.KeType:
              {
                if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out moduleType))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.KeIdType:
              {
                if (node.AttribIteratorValue(out string value))
                {
                  if (Enum.TryParse(value, out moduleSubType))
                  {
                    break;
                  }
                  else if (value == "OrnamentalStitchJacquard")
                  {
                    moduleSubType = (ModuleSubTypes)ModuleSubTypesDesign.OrnamentalStitchJacquard;
                    break;
                  }
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.Q0:
              {
                if (node.AttribIteratorValue(out string originalId) && Guid.TryParse(originalId, out minimizedStartOriginalId))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;
                }
              }
              case XmlKind.Q1:
              {
                if (node.AttribIteratorValue(out string rowKeys))
                {
                  if (string.IsNullOrEmpty(rowKeys) || rowKeys.TryParse(',', out minimizedStartOriginalRowRangeMarkKeys))
                  {
                    break;
                  }
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.Q2:
              {
                if (node.AttribIteratorValue(out minimizedStartOriginalVariant))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }

              default:
                FileReportWriter.AddWarning(node.Name.LocalName, attributeXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          for (var elementXmlKind = node.ElementIteratorXmlKindFirst(out var element); (int)elementXmlKind != -1; elementXmlKind = node.ElementIteratorXmlKindNext(element))
          {
            switch (elementXmlKind)
            {
              case XmlKind.DataSetModuleState:
              {
                if (!stateData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.DataSetModuleMeta:
              {
                if (!metaData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.UsedRowRangeMarks:
              {
                if (!tableRowRangeMark.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.DataSetPredefinedDistortions:
              {
                if (!predefinedDistortionCollection.Load(element))
                {
                  return false;
                }
                break;
              }
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, elementXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }
          break;
        }
        
        // Versions 14 and 15 parse subtypes with Enum.TryParse only, with no name mapping, and add
        // the two cast-off attributes.
        case 14:
        case 15:
        {
          for (var attributeXmlKind = node.AttribIteratorXmlKindFirst(); (int)attributeXmlKind != -1; attributeXmlKind = node.AttribIteratorXmlKindNext())
          {
            switch (attributeXmlKind)
            {
              case XmlKind.Version:
                break;
              case XmlKind.KeyId:
              {
                if (node.AttribIteratorValue(out string localId) && Guid.TryParse(localId, out id))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  return false;
                }
              }
              case XmlKind.KeId:
              {
                if (this.PatternProject.ProjectKind != PatternProjectKind.KnittingElement)
                {
                  if (node.AttribIteratorValue(out key))
                  {
                    break;
                  }
                  else FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;
                }
                else break;
              }
              case XmlKind.KeType:
              {
                if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out moduleType))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.KeIdType:
              {
                if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out moduleSubType))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.Q0:
              {
                if (node.AttribIteratorValue(out string originalId) && Guid.TryParse(originalId, out minimizedStartOriginalId))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                  break;
                }
              }
              case XmlKind.Q1:
              {
                if (node.AttribIteratorValue(out string rowKeys))
                {
                  if (string.IsNullOrEmpty(rowKeys) || rowKeys.TryParse(',', out minimizedStartOriginalRowRangeMarkKeys))
                  {
                    break;
                  }
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.Q2:
              {
                if (node.AttribIteratorValue(out minimizedStartOriginalVariant))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }

              // Added in version 14
              case XmlKind.BInd:
              {
                // A missing attribute keeps the field's false, and a missing row count keeps its
                // initial 4, so files written without a0 or a1 load with defaults.
                if (node.AttribIteratorValue(out isCastOffDelayedForBindOffModules))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              case XmlKind.BRow:
              {
                // The value is read into a byte; how out-of-range numbers are handled depends on
                // AttribIteratorValue and is reported as an invalid value when it fails.
                if (node.AttribIteratorValue(out castOffDelayedPatternRows))
                {
                  break;
                }
                FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                break;
              }
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, attributeXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          for (var elementXmlKind = node.ElementIteratorXmlKindFirst(out var element); (int)elementXmlKind != -1; elementXmlKind = node.ElementIteratorXmlKindNext(element))
          {
            switch (elementXmlKind)
            {
              case XmlKind.DataSetModuleState:
              {
                if (!stateData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.DataSetModuleMeta:
              {
                if (!metaData.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.UsedRowRangeMarks:
              {
                if (!tableRowRangeMark.Load(element))
                {
                  return false;
                }
                break;
              }
              case XmlKind.DataSetPredefinedDistortions:
              {
                if (!predefinedDistortionCollection.Load(element))
                {
                  return false;
                }
                break;
              }
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, elementXmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }
          break;
        }

        // The version is reported as unsupported without failing; the method still returns true.
        default:
        {
          FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
          break;
        }
      }

      return true;
    }

    /// <summary>
    /// Deletes the per-key backup file KnittingElementData_{key}.xml from the working directory
    /// when it exists.
    /// </summary>
    internal void RemoveKnittingElementBackupFile()
    {
      if (File.Exists(WorkingDirectory + TemporaryFileName))
      {
        File.Delete(WorkingDirectory + TemporaryFileName);
      }
    }

    /// <summary>
    /// Built from key's string form, so each key maps to its own backup file name.
    /// </summary>
    private string TemporaryFileName => $"KnittingElementData_{key}{FileExtension}";

    /// <summary>
    /// Fills the meta block stored next to Project.xml with the schema version, grid size, type,
    /// design rows, fabric and description. It adds the first and last modification-history entries
    /// and a JPEG thumbnail. A user-defined thumbnail is converted from its stored bytes; otherwise
    /// prepared bytes from custom metadata are used, or a 1000 by 1000 image is rendered.
    /// </summary>
    private KnittingElementMetaBlock CreateMetaBlock(IStorageSchema schema)
    {
      
      var block = new KnittingElementMetaBlock
                {
                 FileSchema = schema.SchemaVersion,
                 StreamLock = SchemaLock.StoryStreamLockName,
                 Width = stateData.NrOfNeedles,
                 Height = stateData.NrOfRows,
                 Type = ModuleType,
                 DesignRows= stateData.NrOfDesignRows,
                 FabricType = metaData.FabricType,
                 Description = metaData.Description
                };
      // A fixed application name is written into every meta block.
      block.Application = "CREATE PLUS";
      
      // With an empty history, the first and last fields stay unset; with one entry, both take the
      // same entry.
      var firstItem = metaData.ModificationHistory.FirstOrDefault();
      if (firstItem!=null)
      {
        block.FirstProcessor = firstItem.Processor;
        block.FirstTimestamp = firstItem.Timestamp;
        block.FirstVersion = firstItem.Version;
        block.FirstModification = firstItem.Modification;
      }
      var lastItem = metaData.ModificationHistory.LastOrDefault();
      if (lastItem != null)
      {
        block.LastProcessor = lastItem.Processor;
        block.LastTimestamp = lastItem.Timestamp;
        block.LastVersion = lastItem.Version;
        block.LastModification = lastItem.Modification;
      }

      // Renders the thumbnail from the state using the region with the highest SortIndex. It
      // encodes it as an interlaced PNG, reloads that through System.Drawing and stores it as JPEG
      // bytes.
      void updateThumbnail()
      {
        var thumbnailMaker = DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>();
        if (thumbnailMaker != null)
        {

          var filter = DependencyInjectionFactory.GetInstance<IKnittingElementStateFilter>();

          switch (ModuleType)
          {
            // other version: case ModuleTypes.DesignModule: (no such kind here)
            // other version: case ModuleTypes.TransferModule: (no such kind here)
            // {
              // filter.Init(stateData, true, false, new[] { stateData.Regions.OrderBy(region => region.SortIndex).Last().RegionKind });
              // break;
            // }
            default:
              {
                // Last() on an empty region list throws InvalidOperationException, so this
                // rendering needs a state with at least one region.
                filter.Init(stateData, true, true, new[] { stateData.Regions.OrderBy(region => region.SortIndex).Last().RegionKind });
                break;
              }
          }

          thumbnailMaker.SetStateAndFilter(stateData, filter);
          // 1000 by 1000 pixels, much larger than the 64 by 64 preview built in
          // OnUpdateThumbnailRequest.
          var thumbnail = thumbnailMaker.CreateThumbnail(1000, 1000);
          var encoder = new PngBitmapEncoder
          {
            Interlace = PngInterlaceOption.On
          };
          encoder.Frames.Add(BitmapFrame.Create(thumbnail));
          using (var saveMemoryStream = new System.IO.MemoryStream())
          {
            encoder.Save(saveMemoryStream);
            saveMemoryStream.Seek(0, SeekOrigin.Begin);
            // The stream is rewound after encoding so Image.FromStream reads the PNG from its
            // start.
            block.Thumbnail = System.Drawing.Image.FromStream(saveMemoryStream).ImageAsJpeg();
          }
          thumbnailMaker.Dispose();
        }
      }
      if (!metaData.Thumbnail.IsUserDefined)
      {
        // Bytes stored under this custom metadata key take priority over rendering; a value of any
        // other type is treated as absent by the as cast.
        var contentThumbnail = this.MetaData.GetCustomMetaData("MetaBlockThumbnailForSaveToStream")?.Value as byte[]; 

        if (contentThumbnail != null)
        {
          block.Thumbnail = contentThumbnail;
        }
        else
        {
          // The WPF imaging calls run directly when there is no dispatcher or the caller is
          // already on its thread; otherwise they are marshalled through Invoke.
          if (ApplicationSettings.UIDispatcher == null || ApplicationSettings.UIDispatcher.CheckAccess())
          {
            updateThumbnail();
          }
          else
          {
            ApplicationSettings.UIDispatcher.Invoke(updateThumbnail);
          }
        }
      }
      else if (metaData.Thumbnail.ThumbnailData != null)
      {
        // A user-defined thumbnail is re-encoded as JPEG; when its data is null, the meta block
        // gets no thumbnail at all.
        using (var stream = new System.IO.MemoryStream(metaData.Thumbnail.ThumbnailData))
        {
          block.Thumbnail = System.Drawing.Image.FromStream(stream).ImageAsJpeg();
        }
      }
      return block;
    }

    /// <summary>
    /// Walks every row's symbol ids across all needles and opens the front and rear needle-action
    /// buffers for writing. A row's buffers are stored back with row.Set only when a flag reports a
    /// change.
    /// </summary>
    private void ConvertKeCleanupSymbolIdAndNeedleActions()
    {
        // go from user interface - KE with needle accumulators usage - to stroke direct data
        var stateData = this.StateData;
        foreach (IRowData row in stateData.Rows)
        {
            bool changedFront = false;
            bool changedRear = false;
            // GetWriteable gives a buffer that can be changed in place; OpenDirectData must be
            // matched by CloseDirectData below for each row.
            var needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var buffer = needleActionFront.OpenDirectData();

            var needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            var buffer2 = needleActionRear.OpenDirectData();

            // The symbol id buffer is indexed up to NrOfNeedles, so it is expected to hold one
            // entry per needle.
            row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolIdBuffer);
            // The loop body sets neither flag, so changedFront and changedRear stay false for
            // every needle.
            for (int i = 0; i< stateData.NrOfNeedles; i++)
            {
                if (symbolIdBuffer[i] != SymbolId.Kkn)
                {
                    // if (true /* buffer[i] != NeedleActionId.MoveToBedCenterU: other version, no such member here */)
                    // {
                        // buffer[i] = NeedleActionId.MoveToBedCenterU;
                        // changedFront = true;
                    // }
                    // if (true /* buffer2[i] != NeedleActionId.MoveToBedCenterU: other version, no such member here */)
                    // {
                        // buffer2[i] = NeedleActionId.MoveToBedCenterU;
                        // changedRear = true;
                    // } (other version: NeedleActionId holds no MoveToBedCenterU, so the conversion changes nothing)

                }
            }
            // Closing with false reports that nothing was changed, and the two row.Set calls below
            // are skipped.
            needleActionFront.CloseDirectData(changedFront);
            needleActionRear.CloseDirectData(changedRear);
            if (changedFront)
                row.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
            if (changedRear)
                row.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
        }
    }

    #endregion XML Serialisation And Deserialisation
    #endregion Low Level State, Information Processing And File Handling
  }
}
