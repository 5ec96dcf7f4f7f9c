/*
 * Holds one pattern element (its state grid, metadata, usage bookkeeping, form tables, predefined
 * distortions and optional form info and diamond data) and moves it between memory, XML and zip
 * archives. Each instance is tied to a pattern project: the two constructors without a project
 * argument build a private project and register the element in it, while the third joins an
 * existing project without registering. Edits go through SetModified and FireChangeEvent, and
 * SetModified does nothing while IoStatus.IsLoadingOrCloningActive is set, so cloning, copying and
 * loading raise that flag around their work. Save writes versioned XML child nodes that Load reads
 * back for versions 1 to 5. SaveFile, SaveAsFileStream and LoadFile pass the project XML and a
 * metablock through the working directory on their way into or out of a zip archive.
 */
#region Usings
using Phx.Components.PatternEngine.Checking;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Xml.Linq.Extensions;
using System.Xml.Serialization;

using Phx.Components.Data.PatternData.Diamond;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.Native;
using Phx.Components.Data.PatternData.PatternProject;
using static Phx.Components.Data.PatternData.FileMetaBlock;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Extensions;
using Phx.Framework;
#endregion

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// The explicit interface members and the internal typed properties return the same private fields,
/// so callers using the interface view and callers using the concrete type share one set of
/// objects.
/// </summary>
[DebuggerDisplay("PE: Source={MetaData.Source}, Key={Key}, Id={Id}")]
class PatternElementData : IPatternElementData, IKnittingElementBaseData, IDataContractRef, IDataContract, IUsedInformationPresenter, IModifyEnqueue, ICleanup, IFormDataTablePresenter, IPhxCloneable<IPatternElementData>
{
  /// <summary>
  /// Protected so derived element types can reach the grid directly; its UsedInformation is
  /// attached as a child of usedInformation in every constructor.
  /// </summary>
  [NotNull]
  protected readonly PatternElementStateData stateData;

  /// <summary>
  /// Built with a back reference to this element; its thumbnail raises UpdateThumbnailRequest,
  /// which OnUpdateThumbnailRequest answers, and Cleanup unhooks that handler again.
  /// </summary>
  [NotNull]
  readonly PatternElementMetaData metaData;

  /// <summary>
  /// Root of this element's reference bookkeeping; the Update*Used methods add and remove module,
  /// arrangement, yarn, table and pattern element references here.
  /// </summary>
  [NotNull]
  readonly UsedInformation usedInformation;

  /// <summary>
  /// Row range marks table, written by Save as child n3 only when it has entries and read back from
  /// n3 by Load versions 2 to 5.
  /// </summary>
  [NotNull]
  readonly TableRefRowRangeMark tableRowRangeMark;

  /// <summary>
  /// Form border colour table, saved as n5 when non-empty and loaded from n5 from version 3 on.
  /// </summary>
  [NotNull]
  readonly TableRefFormBorderColor tableFormBorderColor;

  /// <summary>
  /// Form piece table, saved as n7 when non-empty and loaded from n7 from version 3 on.
  /// </summary>
  [NotNull]
  readonly TableRefFormPiece tableFormPiece;

  /// <summary>
  /// Form marks table, saved as n6 when non-empty and loaded from n6 from version 3 on.
  /// </summary>
  [NotNull]
  readonly TableRefFormMarks tableFormMarks;

  /// <summary>
  /// Saved as n8 only when it holds any distortion and loaded from n8 by versions 4 and 5; CopyTo
  /// copies it last.
  /// </summary>
  [NotNull]
  readonly PredefinedDistortionCollection predefinedDistortionCollection;

  /// <summary>
  /// Set by SetModified outside load or clone phases; no member of this class clears it again.
  /// </summary>
  bool isChanged;
  /// <summary>
  /// Not readonly because the internal PatternProject setter can swap the owning project after
  /// construction.
  /// </summary>
  [NotNull]
  protected PatternProjectData patternProject;

  /// <summary>
  /// Backs the Changed event; FireChangeEvent raises it with the property that changed.
  /// </summary>
  [NotNull]
  readonly WeakEvent changedEvent = new();

  /// <summary>
  /// Created lazily by the FormInfoCenter getter for Form sources, by Load on an n4 node, or by
  /// CopyTo when the source element has one.
  /// </summary>
  [CanBeNull]
  FormInfoCenter formInfoCenter;

  /// <summary>
  /// Created by CreateDiamondPatternElement, by CopyTo when the source has diamond data, or by a
  /// version 5 n9 node; RemoveDiamondData sets it back to null.
  /// </summary>
  [CanBeNull]
  DiamondData diamond;

  #region ct / cc
  /// <summary>
  /// Builds a self-contained element with a private, non-McJacquard project and adds itself to that
  /// project's collection, which makes it the first element that IsStandAlone looks for.
  /// </summary>
  public PatternElementData()
  {
    // The field initialisers hold Guid.Empty, so a fresh Guid is assigned here and the key starts
    // empty.
    id = Guid.NewGuid();
    key = Key16.Empty;
    metaData = new PatternElementMetaData(this);
    metaData.Thumbnail.UpdateThumbnailRequest += OnUpdateThumbnailRequest;
    usedInformation = new(this);
    tableRowRangeMark = new(this);
    tableFormBorderColor = new(this);
    tableFormPiece = new(this);
    tableFormMarks = new(this);

    patternProject = new(this, false);
    patternProject.PatternElementCollection.AddPatternElement(this);

    stateData =
      new PatternElementStateData
      {
        Presenter = this
      };

    // Linking the state's usage record as a child lets references recorded by the state grid show
    // up in this element's usage tree.
    usedInformation.AddChild(stateData.UsedInformation);
    predefinedDistortionCollection = new(this);
  }

  /// <summary>
  /// Same construction as the public parameterless constructor, for derived types; the flag is only
  /// forwarded to the private project's constructor.
  /// </summary>
  protected PatternElementData([UsedImplicitly] bool isMcJacquard)
  {
    id = Guid.NewGuid();
    key = Key16.Empty;
    metaData = new PatternElementMetaData(this);
    metaData.Thumbnail.UpdateThumbnailRequest += OnUpdateThumbnailRequest;
    usedInformation = new(this);
    tableRowRangeMark = new(this);
    tableFormBorderColor = new(this);
    tableFormPiece = new(this);
    tableFormMarks = new(this);

    patternProject = new(this, isMcJacquard);
    patternProject.PatternElementCollection.AddPatternElement(this);

    stateData =
      new PatternElementStateData
      {
        Presenter = this
      };
    usedInformation.AddChild(stateData.UsedInformation);
    predefinedDistortionCollection = new(this);
  }

  /// <summary>
  /// Joins an existing project. Unlike the other constructors it does not add itself to the
  /// project's collection and does not assign a new Guid, so Id stays Guid.Empty until it is set,
  /// copied or loaded.
  /// </summary>
  public PatternElementData(PatternProjectData patternProject)
  {
    this.patternProject = patternProject;
    usedInformation = new(this);
    metaData = new PatternElementMetaData(this);
    metaData.Thumbnail.UpdateThumbnailRequest += OnUpdateThumbnailRequest;
    // Ribbing technique projects preset the matching fabric type; every other project kind leaves
    // it unknown.
    // metaData.FabricType = (other version: FabricType holds no RibbingTechnique, Unknown)
      // false /* this.patternProject.ProjectKind == PatternProjectKind.RibbingTechnique: other version, no such kind here */
      // ? FabricType.RibbingTechnique
      // : FabricType.Unknown;
    tableRowRangeMark = new(this);
    tableFormBorderColor = new(this);
    tableFormPiece = new(this);
    tableFormMarks = new(this);

    stateData =
      new PatternElementStateData
      {
        Presenter = this
      };

    usedInformation.AddChild(stateData.UsedInformation);
    predefinedDistortionCollection = new(this);
  }
  #endregion
  /// <summary>
  /// Order matters: the thumbnail handler is detached first, the working directory is removed only
  /// for stand-alone pattern element projects whose directory exists, and last this element's usage
  /// record is unlinked from the project's usage tree.
  /// </summary>
  public void Cleanup()
  {
    metaData.Thumbnail.UpdateThumbnailRequest -= OnUpdateThumbnailRequest;

    if (patternProject.ProjectKind == PatternProjectKind.PatternElement && Directory.Exists(WorkingDirectory))
      DirectoryEx.DeleteLockedDirectory(WorkingDirectory);

    patternProject.UsedInformation.RemoveChild(UsedInformation);
  }

  #region EventHandler
  /// <summary>
  /// Subscriptions are held by changedEvent; every property change raised through FireChangeEvent
  /// reaches the handlers added here.
  /// </summary>
  public event EventHandler<EventArgs<PatternElementDataProperties>> Changed
  {
    add => changedEvent.Add(value);
    remove => changedEvent.Remove(value);
  }

  #endregion

  #region IKnittingElementBaseData, IPatternElementData & IDataContract Members
  public KnittingElementTypes KnittingElementType => KnittingElementTypes.PatternElement;

  IPatternElementCollection IPatternElementData.Collection => patternProject.PatternElementCollection;

  [NotNull]
  internal PatternElementCollection Collection => patternProject.PatternElementCollection;

  IPatternProjectData IKnittingElementBaseData.PatternProject => patternProject;

  [NotNull]
  internal PatternProjectData PatternProject
  {
    get => patternProject;
    set => patternProject = value;

  }
  IUsedInformation IUsedInformationPresenter.UsedInformation => usedInformation;

  [NotNull]
  internal UsedInformation UsedInformation => usedInformation;

  /// <summary>
  /// True only when the project kind is PatternElement and this instance is the first entry of the
  /// project's collection. An element created by the parameterless constructor inside a
  /// PatternElement project qualifies, while a second element added to the same collection does
  /// not.
  /// </summary>
  public bool IsStandAlone
  {
    get
    {
      switch (patternProject.ProjectKind)
      {
        case PatternProjectKind.PatternElement:
        // other version: case PatternProjectKind.PatternElementCache: (no such kind here)
        // other version: case PatternProjectKind.ChangeNorm: (no such kind here)
          return patternProject.PatternElementCollection.PatternElements.FirstOrDefault() == this;
      }

      return false;
    }
  }

  /// <summary>
  /// The base type reports false; PhxClone relies on a true value to hand cloning over to
  /// McJacquardPatternElementData.
  /// </summary>
  public virtual bool IsMcJacquard
  {
    get
    {
      return false;
    }
  }

  /// <summary>
  /// True for an element that is not stand-alone but is still found by reference in its project's
  /// collection, for example the second element of a PatternElement project.
  /// </summary>
  public bool IsLocalAndAttached => !IsStandAlone && patternProject.PatternElementCollection.PatternElements.FirstOrDefault(item => item == this) != null;

  [XmlIgnore]
  public bool IsInEditMode { get; set; }

  ITableRefFormBorderColor IFormDataTablePresenter.TableFormBorderColor => tableFormBorderColor;

  [NotNull]
  internal TableRefFormBorderColor TableFormBorderColor => tableFormBorderColor;

  ITableRefFormPiece IFormDataTablePresenter.TableFormPiece => tableFormPiece;

  [NotNull]
  internal TableRefFormPiece TableFormPiece => tableFormPiece;

  ITableRefFormMarks IFormDataTablePresenter.TableFormMarks => tableFormMarks;

  IPredefinedDistortionCollection IPatternElementData.PredefinedDistortionCollection => predefinedDistortionCollection;

  [NotNull]
  internal TableRefFormMarks TableFormMarks => tableFormMarks;

  ITableRefRowRangeMark IPatternElementData.TableRowRangeMark => tableRowRangeMark;

  [NotNull]
  internal TableRefRowRangeMark TableRowRangeMark => tableRowRangeMark;

  /// <summary>
  /// Looks for at least one row whose RowRangeMarks control data differs from its default; an empty
  /// row list gives false.
  /// </summary>
  public bool HasUsedRowRangeMarks => stateData.Rows.Any(row => !row.IsDefault(ControlDataKind.RowRangeMarks));

  /// <summary>
  /// Returns the cached instance when there is one. Otherwise only a Form source creates and caches
  /// a new one, and other sources get null without caching, so a later switch of Source to Form
  /// still gets an instance on the next access.
  /// </summary>
  public IFormInfoCenter FormInfoCenter
  {
    get
    {
      if (formInfoCenter != null)
        return formInfoCenter;

      switch (metaData.Source)
      {
        case PatternElementSource.Form:
        // other version: case PatternElementSource.NewPrfPatternElement: (no such kind here)
          formInfoCenter = new();
          break;
      }
      return formInfoCenter;
    }
  }

  IDiamondData IPatternElementData.DiamondData => diamond;

  [CanBeNull]
  internal DiamondData DiamondData => diamond;

  /// <summary>
  /// Only the field is cleared; metaData.Source is left as it is, and Save then skips n9 because it
  /// checks for diamond data as well as the Diamond source.
  /// </summary>
  public void RemoveDiamondData()
  {
    if (diamond == null)
      return;

    diamond = null;
    // if (metaData.Source == PatternElementSource.Diamond) (other version: PatternElementSource holds no NewPatternElement)
      // metaData.Source = PatternElementSource.NewPatternElement;
  }

  /// <summary>
  /// Returns at once during load or clone, so those bulk operations do not mark anything modified.
  /// Form-sourced elements record the change locally but do not mark their project modified.
  /// </summary>
  public void SetModified()
  {
    if (Phx.Components.Infrastructure.IoStatus.IsLoadingOrCloningActive)
      return;

    isChanged = true;
    if (metaData.Source == PatternElementSource.Form)
      return;

    patternProject.SetModified();
  }

  /// <summary>
  /// Moves a reference from the old key to the new one, skipping any side whose key is 0. For
  /// example, old 0 and new 5 only adds key 5, and old 5 and new 0 only removes it.
  /// </summary>
  public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
  {
    if (oldValue.Key.Key != 0)
      usedInformation.RemoveModuleReference(oldValue.Key, source);

    if (newValue.Key.Key != 0)
      usedInformation.AddModuleReference(newValue.Key, source);
  }

  /// <summary>
  /// Same remove-then-add pattern as UpdateModuleUsed, applied to colour arrangement references.
  /// </summary>
  public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
  {
    if (oldValue.Key.Key != 0)
      usedInformation.RemoveColorArrangementReference(oldValue.Key, source);

    if (newValue.Key.Key != 0)
      usedInformation.AddColorArrangementReference(newValue.Key, source);
  }

  /// <summary>
  /// Same remove-then-add pattern, applied to module arrangement references.
  /// </summary>
  public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
  {
    if (oldValue.Key.Key != 0)
      usedInformation.RemoveModuleArrangementReference(oldValue.Key, source);

    if (newValue.Key.Key != 0)
      usedInformation.AddModuleArrangementReference(newValue.Key, source);
  }
  /// <summary>
  /// Unlike the other Update*Used methods, this one also requires IsKey, so values that carry an id
  /// rather than a key change no references.
  /// </summary>
  public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
  {
    if (oldValue.IsKey && oldValue.Key.Key != 0)
      usedInformation.RemovePatternElementReference(oldValue.Key, source);

    if (newValue.IsKey && newValue.Key.Key != 0)
      usedInformation.AddPatternElementReference(newValue.Key, source);
  }

  /// <summary>
  /// The whole YarnKey is passed on, while the zero test uses only its inner key.
  /// </summary>
  public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
  {
    if (oldValue.Key.Key != 0)
      usedInformation.RemoveYarnElementReference(oldValue, source);

    if (newValue.Key.Key != 0)
      usedInformation.AddYarnElementReference(newValue, source);
  }

  /// <summary>
  /// Table references are recorded per target table kind, so the same key under two kinds counts as
  /// two separate references.
  /// </summary>
  public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
  {
    if (oldKey.Key != 0)
      usedInformation.RemoveTableReference(targetTableKind, oldKey, source);

    if (newKey.Key != 0)
      usedInformation.AddTableReference(targetTableKind, newKey, source);
  }

  public bool IsChanged => isChanged;

  Guid id = Guid.Empty;
  /// <summary>
  /// Setting the current value returns early without marking or notifying. A new value marks the
  /// element modified, raises Changed for Id and, only when no colour has been set yet, derives the
  /// colour from the new Guid.
  /// </summary>
  public Guid Id
  {
    get => id;
    set
    {
      if (id == value)
        return;

      id = value;
      SetModified();
      FireChangeEvent(PatternElementDataProperties.Id);
      if (metaData.Color == DataColor.Empty)
        metaData.Color = value.ToColor();
    }
  }

  Key16 key = Key16.Empty;
  /// <summary>
  /// Equality is checked on the numeric Key only; a real change marks the element modified and
  /// raises Changed for Key.
  /// </summary>
  public Key16 Key
  {
    get => key;
    set
    {
      if (key.Key == value.Key)
        return;

      key = value;
      SetModified();
      FireChangeEvent(PatternElementDataProperties.Key);
    }
  }

  IStateDataBase IKnittingElementBaseData.StateData => stateData;

  IPatternElementStateData IPatternElementData.StateData => stateData;

  [NotNull]
  internal PatternElementStateData StateData => stateData;

  IKnittingElementMetaBaseData IKnittingElementBaseData.MetaData => metaData;

  IPatternElementMetaData IPatternElementData.MetaData => metaData;

  [NotNull]
  internal PatternElementMetaData MetaData => metaData;
  #endregion

  /// <summary>
  /// Builds a state grid of nrOfNeedles by nrOfRows, reasserts this element as presenter of the new
  /// state and logs a Created entry in the modification history.
  /// </summary>
  public void CreatePatternElement(int nrOfNeedles, int nrOfRows)
  {
    stateData.CreateStateData(nrOfNeedles, nrOfRows);

    stateData.Presenter = this;
    metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));
  }

  /// <summary>
  /// Like CreatePatternElement, but it also makes sure diamond data exists and marks the source as
  /// Diamond before logging Created.
  /// </summary>
  public void CreateDiamondPatternElement(int nrOfNeedles, int nrOfRows)
  {
    stateData.CreateStateData(nrOfNeedles, nrOfRows);
    stateData.Presenter = this;

    if (diamond == null)
      diamond = new(this);

    metaData.Source = PatternElementSource.Diamond;
    metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));
  }

#region clone
  /// <summary>
  /// Takes one of two paths. A stand-alone element without a key is cloned by serialising its whole
  /// project and loading that into a fresh element. Any other element gets a sibling created in the
  /// same collection and filled through CopyTo. In both cases the clone's state changes are reset
  /// before it is returned.
  /// </summary>
  public IPatternElementData PhxClone()
  {
    // McJacquard elements are cloned entirely by their own type's PhxClone.
    if (IsMcJacquard)
      return ((McJacquardPatternElementData)this).PhxClone();

    // The prior flag value is kept so that a clone started during an ongoing load leaves the flag
    // set when it returns.
    var isLoadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;
    if(!isLoadingOrCloningActive)
      IoStatus.IsLoadingOrCloningActive = true;

    PatternElementData clone;
    if (IsStandAlone && key.Key == 0)
    {
      clone = new PatternElementData();

      // The project is saved with the latest schema into a temporary Clone element, so the fresh
      // element's private project reloads everything, including tables, through the normal load
      // path.
      var schema = new StorageSchema();
      schema.LoadLatestSchema();
      var doc = new YElement("Clone");
      _ = patternProject.Save(schema, doc);

      clone.PatternProject.Load(doc);
      clone.StateData.UpdateUsedInformation();
    }
    else
    {
      if (IsMcJacquard)
      {
        clone = patternProject.PatternElementCollection.CreateMcJacquardPatternElement();
        clone.CreatePatternElement(stateData.NrOfNeedles, stateData.NrOfRows);
      }
      else
      {
        clone = patternProject.PatternElementCollection.CreatePatternElement();
        // Diamond-sourced elements are created through CreateDiamondPatternElement, so the clone
        // already has Source Diamond and diamond data before CopyTo fills them.
        if (MetaData.Source == PatternElementSource.Diamond)
          clone.CreateDiamondPatternElement(stateData.NrOfNeedles, stateData.NrOfRows);
        else
          clone.CreatePatternElement(stateData.NrOfNeedles, stateData.NrOfRows);
      }
      CopyTo(clone);
    }

    if (!isLoadingOrCloningActive)
      IoStatus.IsLoadingOrCloningActive = false;

    // Whichever path produced the clone, the change state of its grid is reset here.
    clone.StateData.ResetChanges();

    return clone;
  }


  /// <summary>
  /// Raises the load/clone flag so the copy does not mark anything modified, and clears it again
  /// afterwards. The target must be a PatternElementData, because the cast throws
  /// InvalidCastException for other implementations.
  /// </summary>
  void IPatternElementData.CopyTo(IPatternElementData targetPatternElement)
  {
    IoStatus.IsLoadingOrCloningActive = true;

    CopyTo((PatternElementData)targetPatternElement);
    targetPatternElement.StateData.UpdateUsedInformation();
    IoStatus.IsLoadingOrCloningActive = false;
  }

  /// <summary>
  /// Copies the four tables, the grid content, id and key, optional form info and diamond data,
  /// metadata, and predefined distortions into the target, then marks its thumbnail dirty. Form
  /// info and diamond data are copied only when this element has them; otherwise the target keeps
  /// whatever it already holds.
  /// </summary>
  public void CopyTo(PatternElementData targetPatternElement)
  {
    tableRowRangeMark.CopyTo(targetPatternElement.tableRowRangeMark);
    tableFormBorderColor.CopyTo(targetPatternElement.tableFormBorderColor);
    tableFormPiece.CopyTo(targetPatternElement.tableFormPiece);
    tableFormMarks.CopyTo(targetPatternElement.tableFormMarks);

    this.stateData.CopyContent(targetPatternElement.stateData, true);
    // The target's usage records are rebuilt from its newly copied grid, so references follow the
    // copied content.
    targetPatternElement.stateData.UpdateUsedInformation();

    // Id and key are written to the fields, not through the setters, so the target sees no
    // SetModified, no Changed event and no colour seeding from the Guid.
    targetPatternElement.id = id;
    targetPatternElement.key = key;
    if (formInfoCenter != null)
    {
      targetPatternElement.formInfoCenter ??= new();

      this.formInfoCenter.CopyTo(targetPatternElement.formInfoCenter);
    }

    if (diamond != null)
    {
      targetPatternElement.diamond ??= new(targetPatternElement);

      this.diamond.CopyTo(targetPatternElement.diamond);
    }

    metaData.CopyTo(targetPatternElement.metaData);
    // The thumbnail is marked dirty after the state and metadata copies, so it refers to the
    // copied content.
    targetPatternElement.UpdateThumbnail();
    predefinedDistortionCollection.CopyTo(targetPatternElement.predefinedDistortionCollection);
  }

  /// <summary>
  /// Unlike PhxClone, the copy's usage record is also linked into this element's project usage
  /// tree.
  /// </summary>
  IPatternElementData IPatternElementData.CreateCopy()
  {
    var copy = (PatternElementData)this.PhxClone();
    this.patternProject.UsedInformation.AddChild(copy.UsedInformation);

    return copy;
  }

#endregion Clone
  /// <summary>
  /// Turns the element into a new local item. It clears the firmware, database, out-of-date and
  /// hidden flags, assigns a new or given Guid and a new Variant, logs IdChanged only when history
  /// already exists, and recolours the element unless the caller opts out.
  /// </summary>
  public void ChangeIdentity(bool changeColor=true, Guid? newGuid = null)
  {
    // Name is assigned to itself, which runs the Name setter with the current value.
    metaData.Name = metaData.Name;

    metaData.IsFirmware = false;
    metaData.IsFromDb = false;
    metaData.IsOutOfDate = false;
    metaData.IsHiddenCps = false;
    metaData.IsHiddenCpsDesign = false;
    // If the repository still holds an item under the current id, the colour is changed even when
    // the caller passed false.
    if (!changeColor && DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(id) != null)
      changeColor = true;

    // The new Guid differs from the current id, so the Id setter marks the element modified and
    // raises Changed for Id.
    Id = newGuid ?? Guid.NewGuid();
    // DateTime.ToFileTime gives the current time as a Windows file time in 100-nanosecond ticks,
    // so each identity change gets a Variant larger than any earlier one made on the same clock.
    metaData.Variant = DateTime.Now.ToFileTime();
    if (metaData.ModificationHistory.Length > 0)
      metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.IdChanged));
    if (changeColor)
      metaData.Color = id.ToColor();
  }

  /// <summary>
  /// A lighter identity change: only Id and Variant are replaced, and flags, history and colour
  /// stay as they are unless the colour was still empty.
  /// </summary>
  public void ChangeIdentityByLocalEdit()
  {
    Id = Guid.NewGuid();
    metaData.Variant = DateTime.Now.ToFileTime();
  }

  public void UpdateThumbnail() => metaData.Thumbnail.SetDirty();

  /// <summary>
  /// Renders the current state grid into a 64 by 64 bitmap and stores it as the thumbnail bytes;
  /// the using declaration disposes the thumbnail service when the handler ends.
  /// </summary>
  void OnUpdateThumbnailRequest(object sender, EventArgs eventArgs)
  {
    using var imageThumbnail = DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>();
    imageThumbnail.SetStateAndFilter(stateData, null);
    WriteableBitmap bmp = imageThumbnail.CreateThumbnail(64, 64);
    metaData.Thumbnail.ThumbnailData = bmp.ToByteArray();
  }

  [Obsolete("Entfällt, Musterteile können prinzipiell im RasterForm-Daten")]
  public bool IsRasterFormActive => true;

  /// <summary>
  /// Every Changed notification from this class passes through here, with this element as sender.
  /// </summary>
  protected void FireChangeEvent(PatternElementDataProperties property) => changedEvent.FireEvent(this, new EventArgs<PatternElementDataProperties>(property));

  /// <summary>
  /// The base element does nothing for any process type; derived types may override it.
  /// </summary>
  virtual public void Process([NotNull] IDataTaskRef dataTaskRef, ProcessType processType)
  {
  }


  /// <summary>
  /// Callers append file names to this value by plain string concatenation, so it is used as if it
  /// ends with a path separator.
  /// </summary>
  public string WorkingDirectory => patternProject.WorkingDirectory;

  /// <summary>
  /// Writes the project XML and a metablock into the working directory, then zips that directory
  /// into fileName. Only PatternElement projects are saved; any other kind returns false. The
  /// method returns false if the project fails to serialise or the archive step throws, and it
  /// resets the project's modified state only after the archive is written.
  /// </summary>
  public bool SaveFile(string fileName, IStorageSchema schema, bool isModifyHistory)
  {
    if (patternProject.ProjectKind != PatternProjectKind.PatternElement && true /* patternProject.ProjectKind != PatternProjectKind.ChangeNorm: other version, no such kind here */)
      return false;

    if (!Directory.Exists(WorkingDirectory))
      DirectoryEx.CreateLockedDirectory(WorkingDirectory);

    if (isModifyHistory)
      metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));

    metaData.IsFromDb = false;
    // Without the firmware claim right, each save gives the element a new Id through the Id
    // setter.
    if (!AccessSecurity.IsRightGranted(SecurityRights.ClaimFirmware))
      Id = Guid.NewGuid();

    var doc = new YDocument();
    doc.WriteHeader();
    try
    {
      // A failure while serialising the project returns false before Project.xml, the metablock or
      // the target file are touched.
      doc.Root.Add(patternProject.Save(schema, new("PE")));
    }
    catch
    {
      return false;
    }

    // The file path is recorded before the archive is written, so it holds fileName even when the
    // archive step later fails.
    metaData.FilePath = fileName;

    doc.Save(WorkingDirectory + "Project" + ".xml");

    CreateMetaBlock(schema).Save(WorkingDirectory + "metablock.xml");

    // Part files from earlier layouts are removed so that only Project.xml, metablock.xml and
    // other remaining files end up in the archive.
    Directory.GetFiles(WorkingDirectory, "ModuleData*.xml").ForEach(File.Delete);
    Directory.GetFiles(WorkingDirectory, "PatternElementData*.xml").ForEach(File.Delete);
    Directory.GetFiles(WorkingDirectory, "TableData*.xml").ForEach(File.Delete);

    try
    {
      // With the backup feature on, an existing target is moved to a .bak file next to it,
      // replacing an older backup; for example, Rib.spef becomes Rib.spef.bak. Without the
      // feature, the existing file is deleted.
      if (File.Exists(fileName))
      {
        if(Features.IsFeatureEnabled(FeatureKind.SwBackup))
        {
          if (File.Exists(fileName + ".bak"))
            File.Delete(fileName + ".bak");
          File.Move(fileName, fileName + ".bak");
        }
        else
          File.Delete(fileName);
      }

      using var archive = ZipFile.Open(fileName, ZipArchiveMode.Create);
      // Every file in the working directory goes into the archive flat, under its bare file name,
      // except files whose name without extension is lock.
      foreach (var filePath in Directory.GetFiles(WorkingDirectory).Where(name => Path.GetFileNameWithoutExtension(name) != "lock").ToArray())
      {
        _ = archive.CreateEntryFromFile(filePath, Path.GetFileName(filePath), CompressionLevel.Fastest);
      }
    }
    catch (Exception ex)
    {
      Trace.TraceError(ex.ToString());
      return false;
    }

    patternProject.ResetModify();

    return true;
  }


  /// <summary>
  /// Serialises the same content as SaveFile into a caller-supplied stream. It does not change Id,
  /// IsFromDb, FilePath or backup files, and it does not reset the modified state. The metablock is
  /// optional, history is logged only when both flags are true, and exceptions from the project
  /// save reach the caller.
  /// </summary>
  public bool SaveAsFileStream(IStorageSchema schema, Stream stream, bool createMetaBlock = true, bool addHistory = true)
  {
    if (patternProject.ProjectKind != PatternProjectKind.PatternElement && true /* patternProject.ProjectKind != PatternProjectKind.ChangeNorm: other version, no such kind here */)
      return false;

    if (!Directory.Exists(WorkingDirectory))
      DirectoryEx.CreateLockedDirectory(WorkingDirectory);

    if (createMetaBlock && addHistory)
      metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));


    var doc = new YDocument();
    doc.WriteHeader();
    doc.Root.Add(patternProject.Save(schema, new("PE")));

    doc.Save(WorkingDirectory + "Project" + ".xml");

    if (createMetaBlock)
      CreateMetaBlock(schema).Save(WorkingDirectory + "metablock.xml");
    
    Directory.GetFiles(WorkingDirectory, "ModuleData*.xml").ForEach(File.Delete);
    Directory.GetFiles(WorkingDirectory, "PatternElementData*.xml").ForEach(File.Delete);
    Directory.GetFiles(WorkingDirectory, "TableData*.xml").ForEach(File.Delete);

    // Disposing the ZipArchive at the end of its using block writes the archive's central
    // directory, so ToArray afterwards returns a complete zip file; the bytes are written at the
    // stream's current position.
    using var memoryStream = new MemoryStream();
    using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create))
    {
      foreach (var filePath in Directory.GetFiles(WorkingDirectory).Where(name => Path.GetFileNameWithoutExtension(name) != "lock").ToArray())
      {
        _ = archive.CreateEntryFromFile(filePath, Path.GetFileName(filePath), CompressionLevel.Fastest);
      }
    }
    var archiveBytes = memoryStream.ToArray();
    stream.Write(archiveBytes, 0, archiveBytes.Length);

    return true;
  }

  /// <summary>
  /// Returns false when the file is missing or the archive holds no Project.xml. Otherwise it loads
  /// the project with the load/clone flag raised, and after a successful load it refreshes usage
  /// records, checks the schema version, may rename and re-identify the element, and records the
  /// file path.
  /// </summary>
  public bool LoadFile(string filename)
  {
    if (!File.Exists(filename))
      return false;

    DirectoryEx.CreateLockedDirectory(WorkingDirectory);
    using (var archive = ZipFile.OpenRead(filename))
    {
      foreach (var entry in archive.Entries)
      {
        // Only entry.Name is used, so folder structure inside the archive is flattened, and
        // existing files with the same name are overwritten.
        entry.ExtractToFile(WorkingDirectory + entry.Name, true);
      }
    }

    var projectXmlPath = WorkingDirectory + "Project" + ".xml";
    if (!File.Exists(projectXmlPath))
      return false;

    var isLoadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;
    if(!isLoadingOrCloningActive)
      IoStatus.IsLoadingOrCloningActive = true;

    if (patternProject.Load(YDocument.Load(projectXmlPath).Root!))
    {
      StateData.UpdateUsedInformation();
      if (!false /* StartupArguments.IsOption(StartOptions.Rebuild | StartOptions.SchemaUpdate): other version, no such start options here */)
      {
        var schema = new StorageSchema();
        // Versions are parsed with the invariant culture, so a file schema of 2.1 against a latest
        // known 2.0 compares as newer and queues a translated warning on the project.
        if (schema.LoadSchema(PatternProject.MetaData.LoadedSchemaVersion))
        {
          var currentSchemaVersion = double.Parse(PatternProject.MetaData.LoadedSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
          var latestSchemaVersion = double.Parse(schema.LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
          if (currentSchemaVersion > latestSchemaVersion)
            PatternProject.AddOutputMessage(new EvidenceMessageOutput(string.Format(Translation.TranslationManager.Translation["PatternProject_MsgBox_LoadNewerSchema"].ToString(), PatternProject.MetaData.LoadedSchemaVersion), false));
        }

        // For files other than .shpe, when a non-firmware element with a recorded path is loaded
        // under another file name, the element takes the new name and gets a fresh identity. For
        // example, saved as Rib.spef and loaded from Rib2.spef gives Name Rib2 and a new Id, while
        // RIB.spef matches because the comparison ignores case.
        if (Path.GetExtension(filename).ToLower() != ".shpe" && !string.IsNullOrEmpty(metaData.FilePath) && !(metaData.IsFirmware))
        {
          var oldName = Path.GetFileNameWithoutExtension(metaData.FilePath);
          var loadedName = Path.GetFileNameWithoutExtension(filename);
          if (string.Compare(loadedName, oldName, StringComparison.OrdinalIgnoreCase) != 0)
          {
            metaData.Name = loadedName;
            ChangeIdentity();
          }
        }

        metaData.FilePath = filename;
        metaData.IsFromDb = false;

        // The just-loaded project starts out unmodified, including the changes that ChangeIdentity
        // may have made.
        patternProject.ResetModify();
      }
      else
      {
        var backupFilePath = ApplicationSettings.Directories.TempDirectory + "patternelement" + ".rec";
        if (File.Exists(backupFilePath))
          metaData.FilePath = File.ReadAllText(backupFilePath);
      }
    }
    if (!isLoadingOrCloningActive)
      IoStatus.IsLoadingOrCloningActive = false;

    return true;
  }

  /// <summary>
  /// Reads only the Project.xml entry of an archive in the stream. It returns false only when that
  /// entry is present and the project rejects it; a stream without Project.xml returns true with
  /// nothing loaded.
  /// </summary>
  public bool LoadFromFileStream(Stream stream)
  {
    DirectoryEx.CreateLockedDirectory(WorkingDirectory);
    // The stream is rewound so an archive that the caller has just written into it is read from
    // the beginning.
    _ = stream.Seek(0, SeekOrigin.Begin);
    using (var archive = new ZipArchive(stream))
    {
      var entry = archive.Entries.FirstOrDefault(entry => entry.Name == "Project.xml");
      if (entry != null)
      {
        var fileStream = entry.Open();

        IoStatus.IsLoadingOrCloningActive = true;
        if (!patternProject.Load(YDocument.Load(fileStream).Root!))
        {
          IoStatus.IsLoadingOrCloningActive = false;
          return false;
        }

        stateData.UpdateUsedInformation();
      }
    }

    IoStatus.IsLoadingOrCloningActive = false;

    return true;
  }

  /// <summary>
  /// Saves the element into patternelement.spef in the temp directory without adding a history
  /// entry, then writes metaData.FilePath, as it stands after that SaveFile call, into
  /// patternelement.rec, and returns the backup path.
  /// </summary>
  public string SaveTopLevelDataOnFailure()
  {
    var schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
    schema.LoadLatestSchema();
    var backupFilePath = ApplicationSettings.Directories.TempDirectory + "patternelement" + (false /* MetaData.Source == PatternElementSource.NewPrfPatternElement: other version, no such member here */ ? ".sprf" : ".spef");
    _ = SaveFile(backupFilePath, schema, false);
    File.WriteAllText(ApplicationSettings.Directories.TempDirectory + "patternelement" + ".rec", metaData.FilePath);

    return backupFilePath;
  }

  #region IDataContract Members
  /// <summary>
  /// The element's format version comes from the schema entry dataset086, where -1 means this
  /// element is not stored and null is returned. Version 5 is the only one written, and any other
  /// version throws VersionNotFoundException.
  /// </summary>
  public YElement Save(IStorageSchema schema, YElement targetNode)
  {
    var version = schema[StorageDataIdentifier.dataset086];
    if (version == -1)
      return null!;

    if (patternProject.ProjectKind == PatternProjectKind.PatternElement)
    {
      // Only a stand-alone pattern element project stamps the schema version and the minimal
      // supported software version on its node.
      targetNode.SetAttributeValue("schema", schema.SchemaVersion);
      targetNode.SetAttributeValue("mssv", schema.MinimalSupportedSoftwareVersion);
    }
    // When the user holds the firmware claim right and the element is firmware, its default
    // control data is reset to transparent before the grid is written.
    if (AccessSecurity.IsRightGranted(SecurityRights.ClaimFirmware) && metaData.IsFirmware)
      stateData.DefaultControlData.ResetAllToTransparent();

    if (version == 5)
    {
      // Empty ids and zero keys are left out; Load then keeps the values the element already had
      // for those attributes.
      if (id != Guid.Empty) targetNode.SetAttributeValue("t0", id);
      if (key.Key != 0) targetNode.SetAttributeValue("t1", (int)key.Key);
      targetNode.Add(metaData.Save(schema, new("n0")));
      targetNode.Add(stateData.Save(schema, new("n2")));

      if (tableRowRangeMark.Count > 0)
      {
        var table = tableRowRangeMark.Save(schema, new("n3"));
        targetNode.Add(table);
      }

      if (formInfoCenter != null && metaData.Source == PatternElementSource.Form)
      {
        targetNode.Add(formInfoCenter.Save(schema, new("n4")));
      }

      if (tableFormBorderColor.Count > 0)
      {
        var table = tableFormBorderColor.Save(schema, new("n5"));
        targetNode.Add(table);
      }

      if (tableFormMarks.Count > 0)
      {
        var table = tableFormMarks.Save(schema, new("n6"));
        targetNode.Add(table);
      }

      if (tableFormPiece.Count > 0)
      {
        var table = tableFormPiece.Save(schema, new("n7"));
        targetNode.Add(table);
      }

      if (predefinedDistortionCollection.PredefinedDistortions.Any())
      {
        var data = predefinedDistortionCollection.Save(schema, new("n8"));
        targetNode.Add(data);
      }

      if (diamond != null && metaData.Source == PatternElementSource.Diamond)
      {
        var data = diamond.Save(schema, new("n9"));
        targetNode.Add(data);
      }

      // The version attribute v is added only when something was written. Since n0 and n2 are
      // always added on this path, the node is normally returned with v set.
      if (targetNode.HasAttributes || targetNode.HasElements)
        targetNode.SetAttributeValue("v", version);
    }
    else
    {
      throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
    }

    return targetNode.HasAttributes ? targetNode : null!;
  }

  /// <summary>
  /// Raises the load flag for the whole load and clears it when done, so state and metadata loading
  /// do not mark the element modified.
  /// </summary>
  bool IDataContract.Load(YElement node)
  {
    if (!IoStatus.IsLoadingOrCloningActive)
      IoStatus.IsLoadingOrCloningActive = true;

    bool result = Load(node);

    IoStatus.IsLoadingOrCloningActive = false;

    return result;
  }

  /// <summary>
  /// Reads any version from 1 to 5. Each version parses the id (fatal if invalid) and the key
  /// (reported but not fatal), then child nodes, where a failing child aborts with false and an
  /// unknown child is only warned about. Later versions add children: n5 to n7 from 3, n8 from 4,
  /// n9 from 5.
  /// </summary>
  internal bool Load(YElement node)
  {
    switch (node.VersionAttribute())
    {
      case -1:
        // A node whose version reads as -1 is reported as the wrong node and rejected.
        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
        return false;

      case 1:
        var versionStr = string.Empty;
        foreach (var attribute in node.AttribIterator())
        {
          switch (attribute)
          {
            case "t0":
              var idText = string.Empty;
              // Guid.TryParse writes straight into the id field, so loading bypasses the Id
              // setter's modification marking, event and colour seeding.
              if (!node.AttribIteratorValue(out idText) || !Guid.TryParse(idText, out id))
              {
                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                return false;
              }
              break;
            case "t1":
              var keyText = string.Empty;
              // An unreadable key is reported, but loading goes on.
              if (!node.AttribIteratorValue(out keyText) || !Key16.TryParse(keyText, out key))
                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
              break;
            case "schema":
              // Files older than schema 1.9 are rejected; for example, 1.8 fails here while 1.9
              // passes.
              if (node.AttribIteratorValue(out versionStr) && double.Parse(versionStr, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 1.9)
              {
                FileReportWriter.AddError(node.Name.LocalName, "schema", FileReport.ErrorType.VersionUnsupported, false);
                return false;
              }
              break;
            case "mssv":
              string mssv;
              if (node.AttribIteratorValue(out mssv))
              {
                var schema = new StorageSchema();
                var version = double.Parse(versionStr, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                var lastVersion = double.Parse(schema.LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                // A stamped schema version above the latest one this build knows is rejected, with
                // the stored minimal software version passed into the report.
                if (version > lastVersion)
                {
                  FileReportWriter.AddError(node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, mssv, true);
                  return false;
                }
              }
              break;
          }
        }

        foreach (var elementKind in node.ElementIterator(out var iteratorNode))
        {
          switch (elementKind)
          {
            case "n0":
              if (!metaData.Load(iteratorNode))
                return false;
              break;
            // Version 1 elements embed a drawing module, which is loaded and added to the
            // project's module collection; later versions skip n1.
            case "n1":
              var modules = patternProject.ModuleCollection;
              var module = modules.CreateModule(ModuleTypes.DrawingModule);
              if (!module.Load(iteratorNode))
                return false;

              modules.AddModule(module);
              break;
            case "n2":
              if (!stateData.Load(iteratorNode))
                return false;

              // The presenter is set again after loading, so the loaded grid points back to this
              // element.
              stateData.Presenter = this;
              break;
            case "n3":
              // In diesem Element-Format sind alle Tab-Format versionen zusammen
              var oldTables = new OldTableDataEmulator();
              if (!oldTables.Load(iteratorNode))
                return false;

              // Each old table kind is merged into the matching project table through AddOrCopyTo.
              oldTables.TableOfRef<ITableRefCarriageSpeed>(TableKind.CarriageSpeed).ForEach(item => patternProject.TableCarriageSpeed.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefCycle>(TableKind.Cycle).ForEach(item => patternProject.TableCycle.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefRackingCorrection>(TableKind.RackingCorrection).ForEach(item => patternProject.TableRackingCorrection.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefReclaiming>(TableKind.Reclaiming).ForEach(item => patternProject.TableReclaiming.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefStitchLength>(TableKind.StitchLength).ForEach(item => patternProject.TableStitchLength.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefStitchLengthSecond>(TableKind.StitchLengthSecond).ForEach(item => patternProject.TableStitchLengthSecond.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefTakeDownAuxiliary>(TableKind.TakeDownAuxiliary).ForEach(item => patternProject.TableTakeDownAuxiliary.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefTakeDownMain>(TableKind.TakeDownMain).ForEach(item => patternProject.TableTakeDownMain.AddOrCopyTo(item));
              // Ynci mit 2 Rows und NeedleCarrierStatus existiert nur in diesem Format
              oldTables.TableOfRef<ITableRefYci>(TableKind.Yci).ForEach(item => patternProject.TableYci.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefYdi>(TableKind.Ydi).ForEach(item => patternProject.TableYdi.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefYpi>(TableKind.Ypi).ForEach(item => patternProject.TableYpi.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefColor>(TableKind.Color).ForEach(item => patternProject.TableColor.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefMultiSystemColor>(TableKind.MultiSystemColor).ForEach(item => patternProject.TableMultiSystemColor.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefPlatingColor>(TableKind.PlatingColor).ForEach(item => patternProject.TablePlatingColor.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefSintralPrint>(TableKind.SintralPrint).ForEach(item => patternProject.TableSintralPrint.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefRowSintralFunctionCall>(TableKind.RowSintralFunctionCall).ForEach(item => patternProject.TableRowSintralFunctionCall.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefGlobalSintralFunctionCall>(TableKind.GlobalSintralFunctionCall).ForEach(item => patternProject.TableGlobalSintralFunctionCall.AddOrCopyTo(item));
              // man hält die Yarn-Tabellen nicht am Leben neben der Current-Ver, sondern implementiert ihre Daten möglichst immer hier.
              // dadurch entfällt ein vorhandenes Upgrade und die Abfragen auf versionsspezifische Tab-Formate.
              oldTables.TableOfRef<ITableRefYarn>(TableKind.Yarn).ForEach(item => patternProject.TableYarn.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefYarnToColorAssignment>(TableKind.YarnToColorAssignment).ForEach(item => patternProject.TableYarnToColorAssignment.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefYarnMeasureWheel>(TableKind.YarnMeasureWheel).ForEach(item => patternProject.TableYarnMeasureWheel.AddOrCopyTo(item));
              oldTables.TableOfRef<ITableRefJacquard>(TableKind.Jacquard).ForEach(item => patternProject.TableJacquard.AddOrCopyTo(item));

              break;
            case "n4":
              // Any existing form info is replaced by a fresh instance before loading.
              formInfoCenter = new();
              if (!formInfoCenter.Load(iteratorNode))
                return false;
              break;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
              break;
          }
        }
        break;
      // From version 2 on, n3 holds only the row range marks table, and the header attributes t2,
      // schema, mssv and v are skipped without warnings.
      case 2:
        foreach (var attribute in node.AttribIterator())
        {
          switch (attribute)
          {
            case "t0":
              var idText = string.Empty;
              if (!node.AttribIteratorValue(out idText) || !Guid.TryParse(idText, out id))
              {
                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                return false;
              }
              break;
            case "t1":
              var keyText = string.Empty;
              if (!node.AttribIteratorValue(out keyText) || !Key16.TryParse(keyText, out key))
                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
              break;
            case "t2":
              continue;
            case "schema":
              continue;
            case "mssv":
              continue;
            case "v":
              continue;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
              break;
          }
        }

        foreach (var elementKind in node.ElementIterator(out var iteratorNode))
        {
          switch (elementKind)
          {
            case "n1":
              continue;
            case "n0":
              if (!metaData.Load(iteratorNode))
                return false;
              break;
            case "n2":
              if (!stateData.Load(iteratorNode))
                return false;

              stateData.Presenter = this;
              break;
            case "n3":
              if (!tableRowRangeMark.Load(iteratorNode))
                return false;
              break;
            case "n4":
              formInfoCenter = new();
              if (!formInfoCenter.Load(iteratorNode))
                return false;
              break;

            default:
              FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
              break;
          }
        }
        break;
      // Version 3 adds the form border colour, form marks and form piece tables as n5, n6 and n7.
      case 3:
        foreach (var attribute in node.AttribIterator())
        {
          switch (attribute)
          {
            case "t0":
              var idText = string.Empty;
              if (!node.AttribIteratorValue(out idText) || !Guid.TryParse(idText, out id))
              {
                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                return false;
              }
              break;
            case "t1":
              var keyText = string.Empty;
              if (!node.AttribIteratorValue(out keyText) || !Key16.TryParse(keyText, out key))
                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
              break;
            case "schema":
              continue;
            case "mssv":
              continue;
            case "v":
              continue;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
              break;
          }
        }

        foreach (var elementKind in node.ElementIterator(out var iteratorNode))
        {
          switch (elementKind)
          {
            case "n0":
              if (!metaData.Load(iteratorNode))
                return false;
              break;
            case "n2":
              if (!stateData.Load(iteratorNode))
                return false;

              stateData.Presenter = this;
              break;
            case "n3":
              if (!tableRowRangeMark.Load(iteratorNode))
                return false;
              break;
            case "n4":
              formInfoCenter = new();
              if (!formInfoCenter.Load(iteratorNode))
                return false;
              break;
            case "n5":
              if (!tableFormBorderColor.Load(iteratorNode))
                return false;
              break;
            case "n6":
              if (!tableFormMarks.Load(iteratorNode))
                return false;
              break;
            case "n7":
              if (!tableFormPiece.Load(iteratorNode))
                return false;
              break;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
              break;
          }
        }
        break;
      // Version 4 adds the predefined distortions as n8.
      case 4:
        foreach (var attribute in node.AttribIterator())
        {
          switch (attribute)
          {
            case "t0":
              var idText = string.Empty;
              if (!node.AttribIteratorValue(out idText) || !Guid.TryParse(idText, out id))
              {
                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                return false;
              }
              break;
            case "t1":
              var keyText = string.Empty;
              if (!node.AttribIteratorValue(out keyText) || !Key16.TryParse(keyText, out key))
                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
              break;
            case "schema":
              continue;
            case "mssv":
              continue;
            case "v":
              continue;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
              break;
          }
        }

        foreach (var elementKind in node.ElementIterator(out var iteratorNode))
        {
          switch (elementKind)
          {
            case "n0":
              if (!metaData.Load(iteratorNode))
                return false;
              break;
            case "n2":
              if (!stateData.Load(iteratorNode))
                return false;

              stateData.Presenter = this;
              break;
            case "n3":
              if (!tableRowRangeMark.Load(iteratorNode))
                return false;
              break;
            case "n4":
              formInfoCenter = new();
              if (!formInfoCenter.Load(iteratorNode))
                return false;
              break;
            case "n5":
              if (!tableFormBorderColor.Load(iteratorNode))
                return false;
              break;
            case "n6":
              if (!tableFormMarks.Load(iteratorNode))
                return false;
              break;
            case "n7":
              if (!tableFormPiece.Load(iteratorNode))
                return false;
              break;
            case "n8":
              if (!predefinedDistortionCollection.Load(iteratorNode))
                return false;
              break;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
              break;
          }
        }
        break;
      // Version 5 adds diamond data as n9, reusing an existing diamond instance if there is one.
      case 5:
        foreach (var attribute in node.AttribIterator())
        {
          switch (attribute)
          {
            case "t0":
              var idText = string.Empty;
              if (!node.AttribIteratorValue(out idText) || !Guid.TryParse(idText, out id))
              {
                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                return false;
              }
              break;
            case "t1":
              var keyText = string.Empty;
              if (!node.AttribIteratorValue(out keyText) || !Key16.TryParse(keyText, out key))
                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
              break;
            case "schema":
              continue;
            case "mssv":
              continue;
            case "v":
              continue;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
              break;
          }
        }

        foreach (var elementKind in node.ElementIterator(out var iteratorNode))
        {
          switch (elementKind)
          {
            case "n0":
              if (!metaData.Load(iteratorNode))
                return false;
              break;
            case "n2":
              if (!stateData.Load(iteratorNode))
                return false;

              stateData.Presenter = this;
              break;
            case "n3":
              if (!tableRowRangeMark.Load(iteratorNode))
                return false;
              break;
            case "n4":
              formInfoCenter = new();
              if (!formInfoCenter.Load(iteratorNode))
                return false;
              break;
            case "n5":
              if (!tableFormBorderColor.Load(iteratorNode))
                return false;
              break;
            case "n6":
              if (!tableFormMarks.Load(iteratorNode))
                return false;
              break;
            case "n7":
              if (!tableFormPiece.Load(iteratorNode))
                return false;
              break;
            case "n8":
              if (!predefinedDistortionCollection.Load(iteratorNode))
                return false;
              break;
            case "n9":
              // The diamond object is created only when it is missing, so an element built by
              // CreateDiamondPatternElement keeps its instance and reloads into it.
              diamond ??= new(this);

              if (!diamond.Load(iteratorNode))
                return false;
              break;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
              break;
          }
        }
        break;
      default:
        // An unsupported version is recorded in the file report.
        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
        break;
    }

    return true;
  }
  #endregion

  /// <summary>
  /// Deletes the per-key part file PatternElementData_{key}.xml from the working directory if it
  /// exists.
  /// </summary>
  internal void RemovePatternElementBackupFile()
  {
    if (File.Exists(WorkingDirectory + TemporaryFileName))
      File.Delete(WorkingDirectory + TemporaryFileName);
  }


  private string TemporaryFileName => $"PatternElementData_{key}.xml";


  /// <summary>
  /// Fills the metablock with schema, lock name, grid size and source, the first and last
  /// modification history entries, and a thumbnail.
  /// </summary>
  private PatternElementMetaBlock CreateMetaBlock(IStorageSchema schema)
  {
    var result = new PatternElementMetaBlock() { FileSchema = schema.SchemaVersion, StreamLock = SchemaLock.StoryStreamLockName, Width = stateData.NrOfNeedles, Height = stateData.NrOfRows, Source = metaData.Source };

    result.Application = "CREATE PLUS";

    // With a single history entry, the first and last fields both come from that same entry; with
    // an empty history, both sets stay unset.
    var firstModification = metaData.ModificationHistory.FirstOrDefault();
    if (firstModification != null)
    {
      result.FirstProcessor = firstModification.Processor;
      result.FirstTimestamp = firstModification.Timestamp;
      result.FirstVersion = firstModification.Version;
      result.FirstModification = firstModification.Modification;
    }

    var lastModification = metaData.ModificationHistory.LastOrDefault();
    if (lastModification != null)
    {
      result.LastProcessor = lastModification.Processor;
      result.LastTimestamp = lastModification.Timestamp;
      result.LastVersion = lastModification.Version;
      // The last history entry fills the Last fields, so the metablock carries the latest
      // modification kind in LastModification.
      result.LastModification = lastModification.Modification;
    }

    // The thumbnail is chosen in order. An element without a user-defined thumbnail uses the
    // custom metadata bytes under MetaBlockThumbnailForSaveToStream, or else a freshly rendered
    // image; a user-defined thumbnail is converted from its stored bytes; a user-defined thumbnail
    // without data leaves the metablock without one.
    if (!metaData.Thumbnail.IsUserDefined)
    {
      var formThumbnail = MetaData.GetCustomMetaData("MetaBlockThumbnailForSaveToStream")?.Value as byte[];
      if (formThumbnail != null)
      {
        result.Thumbnail = formThumbnail;
      }
      else
      {
        // Renders the grid at 1000 by 1000, encodes it as interlaced PNG and converts that to JPEG
        // bytes; the thumbnail service is disposed explicitly because no using statement wraps it.
        void Action()
        {
          var imageThumbnail = DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>();
          if (imageThumbnail != null)
          {
            imageThumbnail.SetStateAndFilter(stateData, null);
            var bmp = imageThumbnail.CreateThumbnail(1000, 1000);
            PngBitmapEncoder encoder = new() { Interlace = PngInterlaceOption.On };
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            using (MemoryStream stream = new())
            {
              encoder.Save(stream);
              stream.Seek(0, SeekOrigin.Begin);
              result.Thumbnail = System.Drawing.Image.FromStream(stream).ImageAsJpeg();
            }
            imageThumbnail.Dispose();
          }
        }
        // WPF bitmaps are created on the UI thread. The work runs inline when there is no
        // dispatcher or the caller is already on it; otherwise Invoke runs it synchronously, so
        // result.Thumbnail is set before the method returns.
        if (ApplicationSettings.UIDispatcher == null || ApplicationSettings.UIDispatcher.CheckAccess())
          Action();
        else
          ApplicationSettings.UIDispatcher.Invoke(Action);
      }
    }
    else if (metaData.Thumbnail.ThumbnailData != null)
    {
      // The stored thumbnail bytes are converted to JPEG for the metablock.
      using var stream = new MemoryStream(metaData.Thumbnail.ThumbnailData);
      result.Thumbnail = System.Drawing.Image.FromStream(stream).ImageAsJpeg();
    }

    return result;
  }
}
