/*
 * Holds one pattern project of a single kind (pattern, design, shapes, knitting element, pattern
 * element, color or module arrangement), chosen by whichever constructor is used. Every public
 * constructor first runs the private one, which creates the owned collections and table
 * references, passes this instance to each as owner, and subscribes to the event aggregator. The
 * project then tracks a modified flag and raises ModifyChanged only when that flag actually flips.
 * It also forwards reference changes to a shared usage counter, and can snapshot and restore the
 * out-of-date flags of single patterns. When a color changes, it finds the thumbnails that depend
 * on that color and refreshes them or marks them dirty.
 */
using Phx.Components.PatternEngine.Checking;
namespace Phx.Components.Data.PatternData.PatternProject;

using System.Diagnostics;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using PatternData.KnittingElements;
using PatternData.Pattern;
using PatternData.Shape;
using PatternData.Tables;
using PatternData.UsedFlags;
using PatternData.Yarn;
using static Phx.Components.Infrastructure.EventAggregator;

[DebuggerDisplay("PatternProjectData: {this.projectKind}")]
internal partial class PatternProjectData : IPatternProjectData, IModifyEnqueue, IEventAggregatorConsumer<RepositoryItemBaseDataChangedMessage>
{
    /// <summary>
    /// Set once by a constructor and changed afterwards only by ChangeProjectKind; FabricType,
    /// SaveStatusFlags and RestoreStatusFlags all branch on it.
    /// </summary>
    private PatternProjectKind projectKind;
    [NotNull]
    private readonly PatternProjectMetaData metaData;


    /// <summary>
    /// Reference counter for the whole project; the Update*Used methods feed it, and the pattern
    /// and shape constructors add the shape collection's own counter as a child.
    /// </summary>
    [NotNull]
    private readonly ProjectUsedInformation usedInformation;

    /// <summary>
    /// The owned collections below are created in the private constructor and always exist,
    /// whatever the project kind; for editor kinds, FabricType reads its value from the first entry
    /// of one of them.
    /// </summary>
    [NotNull]
    private readonly ModuleCollection moduleCollection;

    [NotNull]
    private readonly ModuleCollectionForLargeBackup moduleCollectionForLargeBackup;

    [NotNull]
    private readonly ModuleCollectionInEditMode moduleCollectionInEditMode;

    [NotNull]
    private readonly PatternElementCollection patternElementCollection;

    [NotNull]
    private readonly PatternElementCollectionInEditMode patternElementCollectionInEditMode;

    [NotNull]
    private readonly ColorArrangementCollection colorArrangementCollection;

    [NotNull]
    private readonly ColorArrangementCollectionInEditMode colorArrangeElementCollectionInEditMode;

    [NotNull]
    private readonly ModuleArrangementCollection moduleArrangementCollection;

    [NotNull]
    private readonly ModuleArrangementCollectionInEditMode moduleArrangementCollectionInEditMode;

    [NotNull]
    private readonly YarnElementCollection yarnElementCollection;
    #region private fields

    /// <summary>
    /// Non-null only when the project is built from a PatternCollection; every other constructor
    /// leaves it null, so each use of it first checks for null.
    /// </summary>
    [CanBeNull]
    private readonly PatternCollection? patternCollection;
    /// <summary>
    /// Set by the pattern constructor, which creates a new one, and by the shape constructor, which
    /// takes the one passed in; null for every editor kind.
    /// </summary>
    [CanBeNull]
    private readonly ShapeCollection? shapeCollection;

    /// <summary>
    /// Snapshot of three out-of-date flags per single pattern, keyed by the single pattern's key,
    /// written by SaveStatusFlags and read by RestoreStatusFlags.
    /// </summary>
    private Dictionary<Key16, (bool tectOOD, bool knitOOD, bool knitSintralCheckOOD)>? savedFlags;




    /// <summary>
    /// Changed only through SetModified and ResetModify, so ModifyChanged fires exactly once per
    /// real transition.
    /// </summary>
    private bool isModified;

    private string? workingDirectory;

    /// <summary>
    /// Each table reference is created with this project as owner in the private constructor; none
    /// is ever reassigned.
    /// </summary>
    private readonly TableRefCarriageSpeed tableCarriageSpeed;
    private readonly TableRefCycle tableCycle;
    private readonly TableRefColumnCycle tableColumnCycle;
    private readonly TableRefRackingCorrection tableRackingCorrection;
    private readonly TableRefPresserFootCorrection tablePresserFootCorrection;
    private readonly TableRefReclaiming tableReclaiming;
    private readonly TableRefStitchLength tableStitchLength;
    private readonly TableRefStitchLengthGroup tableStitchLengthGroup;
    private readonly TableRefStitchLengthSecond tableStitchLengthSecond;
    private readonly TableRefTakeDownAuxiliary tableTakeDownAuxiliary;
    private readonly TableRefTakeDownMain tableTakeDownMain;
    private readonly TableRefSfo tableSfo;
    private readonly TableRefSfoInit tableSfoInit;
    private readonly TableRefYci tableYci;
    private readonly TableRefYcli tableYcli;
    private readonly TableRefYdi tableYdi;
    private readonly TableRefYpi tableYpi;
    private readonly TableRefYarnMeasureWheel tableYarnMeasureWheel;
    private readonly TableRefYarnMeasureNp tableYarnMeasureNp;
    private readonly TableRefColor tableColor;
    private readonly TableRefMultiSystemColor tableMultiSystemColor;
    private readonly TableRefColorParameter tableColorParameter;
    private readonly TableRefPlatingColor tablePlatingColor;
    private readonly TableRefSintralPrint tableSintralPrint;
    private readonly TableRefRowSintralFunctionCall tableRowSintralFunctionCall;
    private readonly TableRefGlobalSintralFunctionCall tableGlobalSintralFunctionCall;
    private readonly TableRefYarn tableYarn;
    private readonly TableRefYarnToColorAssignment tableYarnToColorAssignment;
    private readonly TableRefJacquard tableJacquard;
    private readonly TableRefSinglePatternGroup tableSinglePatternGroup;
    private readonly TableRefColorSchema tableColorSchema;
    private readonly TableRefFournisseurIndex tableFournisseurIndex;
    private readonly TableRefNeedleBedDistance tableNeedleBedDistance;
    #endregion private fields
    // ReSharper disable once MemberCanBeMadeStatic.Local
    private void ConvertProject()
    {
        // Walks the conversion kinds queued in IoStatus; only CpuCKCWithoutKnitInBeforeStart has
        // any effect here, and every other kind is skipped and then discarded by the Clear below.
        foreach (var targetKind in IoStatus.ConvertingDataKinds)
        {
            if (targetKind == IoStatus.ConvertDataKind.CpuCKCWithoutKnitInBeforeStart)
            {
                if (patternCollection is not null)
                {
                    // Only when the project-level KnitInBeforeStart is Off are the yc entries
                    // rewritten; then every entry in every order's TableYc gets
                    // IsKnitInBeforeStart false.
                    if (patternCollection.PatternConfiguration.KnitInBeforeStart == Config.KnitInBeforeStartKind.Off)
                    {
                        foreach (var order in patternCollection.Orders)
                        {
                            foreach (var yc in order.TableYc)
                            {
                                //CARE: Wenn der Typ des Eintrag 'onlyInSector2' hat, funktioniert der Type-Cast nicht
                                yc.IsKnitInBeforeStart = false;
                            }
                        }
                    }
                }
            }
        }
        // Emptying the shared queue means a second call does nothing until new kinds are queued.
        IoStatus.ConvertingDataKinds.Clear();
    }

    /// <summary>
    /// Applies only to CKC machines. The project-level TakeDownInEmptyStrokes is forced to
    /// LastValue, and so is the value on each single pattern that sets the property itself.
    /// </summary>
    private void ConvertProjectTo17()
    {
        if (patternCollection is not null && patternCollection.MachineData.Attrib.BaseData.CPU == "CKC")
        {
            if (patternCollection.PatternConfiguration.TakeDownInEmptyStrokes != Config.TakeDownInEmptyStrokesKind.LastValue)
            {
                patternCollection.PatternConfiguration.TakeDownInEmptyStrokes = Config.TakeDownInEmptyStrokesKind.LastValue;
            }
            foreach (var order in patternCollection.Orders)
            {
                foreach (var sp in order.SinglePatterns)
                {
                    // Only single patterns whose configuration lists TakeDownInEmptyStrokes among
                    // its non-inherited properties are rewritten; the others are left as they are.
                    if (sp.Configuration.GetNoneInheritProperties().Any(cfg => cfg == Config.ConfigurationProperties.TakeDownInEmptyStrokes))
                    {
                        sp.Configuration.TakeDownInEmptyStrokes = Config.TakeDownInEmptyStrokesKind.LastValue;
                    }
                }
            }
        }
    }
    #region PublicConstructors
    /// <summary>
    /// The collections and table references receive this before the constructor finishes, so they
    /// must not rely on projectKind, patternCollection or shapeCollection during their own
    /// construction, because those are set afterwards by the chaining constructor.
    /// </summary>
    private PatternProjectData()
    {
        this.metaData = new PatternProjectMetaData(this);
        this.moduleCollection = new ModuleCollection(this);
        this.moduleCollectionForLargeBackup = new ModuleCollectionForLargeBackup(this);
        this.moduleCollectionInEditMode = new ModuleCollectionInEditMode(this);
        this.patternElementCollection = new PatternElementCollection(this);
        this.patternElementCollectionInEditMode = new PatternElementCollectionInEditMode(this);
        this.colorArrangementCollection = new ColorArrangementCollection(this);
        this.colorArrangeElementCollectionInEditMode = new ColorArrangementCollectionInEditMode(this);
        this.moduleArrangementCollection = new ModuleArrangementCollection(this);
        this.moduleArrangementCollectionInEditMode = new ModuleArrangementCollectionInEditMode(this);
        this.yarnElementCollection = new YarnElementCollection(this);

        // Created after the collections; the pattern and shape constructors then attach the shape
        // collection's counter to it with AddChild.
        this.usedInformation = new ProjectUsedInformation(this);
        this.tableCarriageSpeed = new TableRefCarriageSpeed(this);
        this.tableCycle = new TableRefCycle(this);
        this.tableColumnCycle = new TableRefColumnCycle(this);
        this.tablePresserFootCorrection = new TableRefPresserFootCorrection(this);
        this.tableRackingCorrection = new TableRefRackingCorrection(this);
        this.tableReclaiming = new TableRefReclaiming(this);
        this.tableStitchLength = new TableRefStitchLength(this);
        this.tableStitchLengthGroup = new TableRefStitchLengthGroup(this);
        this.tableStitchLengthSecond = new TableRefStitchLengthSecond(this);
        this.tableTakeDownAuxiliary = new TableRefTakeDownAuxiliary(this);
        this.tableTakeDownMain = new TableRefTakeDownMain(this);
        this.tableSfo = new TableRefSfo(this);
        this.tableSfoInit = new TableRefSfoInit(this);
        this.tableYci = new TableRefYci(this);
        this.tableYcli = new TableRefYcli(this);
        this.tableYdi = new TableRefYdi(this);
        this.tableYpi = new TableRefYpi(this);
        this.tableColor = new TableRefColor(this);
        this.tableColorParameter = new TableRefColorParameter(this);
        this.tablePlatingColor = new TableRefPlatingColor(this);
        this.tableMultiSystemColor = new TableRefMultiSystemColor(this);
        this.tableSintralPrint = new TableRefSintralPrint(this);
        this.tableRowSintralFunctionCall = new TableRefRowSintralFunctionCall(this);
        this.tableGlobalSintralFunctionCall = new TableRefGlobalSintralFunctionCall(this);
        this.tableYarn = new TableRefYarn(this);
        this.tableYarnToColorAssignment = new TableRefYarnToColorAssignment(this);
        this.tableJacquard = new TableRefJacquard(this);
        this.tableYarnMeasureWheel = new TableRefYarnMeasureWheel(this);
        this.tableYarnMeasureNp = new TableRefYarnMeasureNp(this);
        this.tableSinglePatternGroup = new TableRefSinglePatternGroup(this);
        this.tableColorSchema = new TableRefColorSchema(this);
        this.tableFournisseurIndex = new TableRefFournisseurIndex(this);
        this.tableNeedleBedDistance = new TableRefNeedleBedDistance(this);

        #region EventAggregator Subscriptions
        // Runs last, once every readonly field is assigned. Because every public constructor
        // chains here, each instance subscribes exactly once.
        Subscribe(this);
        #endregion EventAggregator Subscriptions
    }

    /// <summary>
    /// The kind follows the runtime type: PatternCollectionDesign gives Design, PatternCollectionKw
    /// gives PatternKw, and any other type gives Pattern. A new ShapeCollection owned by this
    /// project is then created and linked into the usage counter.
    /// </summary>
    internal PatternProjectData(PatternCollection patternCollection)
        : this()
    {
        if (patternCollection is PatternCollectionDesign)
        {
            this.projectKind = PatternProjectKind.Design;
        }
        else if (patternCollection is PatternCollectionKw)
        {
            this.projectKind = PatternProjectKind.PatternKw;
        }
        else
        {
            this.projectKind = PatternProjectKind.Pattern;
        }

        this.patternCollection = patternCollection;
        this.shapeCollection = new ShapeCollection(this);
        usedInformation.AddChild(this.shapeCollection.UsedInformation);
    }

    /// <summary>
    /// The kind follows the runtime shape type: grading, raster forms or Kw, and any other type
    /// falls back to LineShapes. The given collection is stored, its counter is linked, and the
    /// project gets no pattern collection.
    /// </summary>
    internal PatternProjectData([NotNull] ShapeCollection shapeCollection)
        : this()
    {
        if (shapeCollection is ShapeCollectionGrading)
        {
            this.projectKind = PatternProjectKind.GradingShapes;
        }
        else if (shapeCollection is ShapeCollectionRasterForms)
        {
            this.projectKind = PatternProjectKind.RasterForms;
        }
        else if (shapeCollection is ShapeCollectionKw)
        {
            this.projectKind = PatternProjectKind.LineShapesKw;
        }
        else
        {
            this.projectKind = PatternProjectKind.LineShapes;
        }

        this.shapeCollection = shapeCollection;
        usedInformation.AddChild(this.shapeCollection.UsedInformation);
        this.patternCollection = null;// stat analysis sagt in Vision, dass das schon vorher initialisiert wird
    }

    /// <summary>
    /// The editor constructors only set the kind and leave both shape and pattern collection null.
    /// Their data therefore lives in the owned collections created by the private constructor.
    /// </summary>
    internal PatternProjectData(ModuleData a) // damit IDataContractHost sein ProjectData aus ModuleEditor-Module ziehen kann.
        : this()
    {
        this.projectKind = PatternProjectKind.KnittingElement;
        this.shapeCollection = null;
        this.patternCollection = null;
    }

    /// <summary>
    /// isJacquardOnly true gives McJacquard and false gives PatternElement; the FabricType branch
    /// for pattern elements matches only the latter.
    /// </summary>
    internal PatternProjectData(PatternElementData a, bool isJacquardOnly) // damit IDataContractHost sein ProjectData aus PatternElementEditor-Module ziehen kann.
        : this()
    {
        if (isJacquardOnly)
        {
            this.projectKind = PatternProjectKind.McJacquard;
        }
        else
        {
            this.projectKind = PatternProjectKind.PatternElement;
        }
        this.shapeCollection = null;
        this.patternCollection = null;
    }

    internal PatternProjectData(ColorArrangementData a) // damit IDataContractHost sein ProjectData aus ColorArrangementEditor-Module ziehen kann.
        : this()
    {
        this.projectKind = PatternProjectKind.ColorArrangement;
        this.shapeCollection = null;
        this.patternCollection = null;
    }

    internal PatternProjectData(ModuleArrangementData a) // damit IDataContractHost sein ProjectData aus TilesEditor-Module ziehen kann.
        : this()
    {
        this.projectKind = PatternProjectKind.ModuleArrangement;
        this.shapeCollection = null;
        this.patternCollection = null;
    }
    #endregion
    #region IModifyEnqueue mmbers

    private readonly WeakEvent modifyChangedEvent = new(); // Würde das so aussehen: `public event EventHandler<EventArgs<bool>>? ModifyChanged;` dann gäbe es große Probleme mit dem Speicher-Management da diese Eventhandler nie gelöst (`-=`) werden.

    /// <summary>
    /// Subscribers are stored in modifyChangedEvent instead of a compiler-generated delegate field;
    /// add and remove simply forward to it.
    /// </summary>
    public event EventHandler<EventArgs<bool>>? ModifyChanged
    {
        add
        {
            this.modifyChangedEvent.Add(value);
        }
        remove
        {
            this.modifyChangedEvent.Remove(value);
        }
    }

    public bool IsModified => this.isModified;


    /// <summary>
    /// Fires ModifyChanged with false only if the project was modified; calling it on a clean
    /// project raises nothing.
    /// </summary>
    public void ResetModify()
    {
        if (this.isModified)
        {
            this.isModified = false;
            FireModifyChangeEvent(false);
        }
    }

    /// <summary>
    /// Ignored while IoStatus reports loading or cloning, so filling a project during load or clone
    /// never marks it modified. Outside that, only the first call after a reset fires ModifyChanged
    /// with true.
    /// </summary>
    public void SetModified()
    {
        if (IoStatus.IsLoadingOrCloningActive)
        {
            return;
        }

        if (!this.isModified)
        {
            this.isModified = true;
            FireModifyChangeEvent(true);
        }
    }

    /// <summary>
    /// savedFlags is always replaced by a new empty dictionary, even for non-pattern kinds or a
    /// missing pattern collection, so any earlier snapshot is discarded.
    /// </summary>
    public void SaveStatusFlags()
    {
        this.savedFlags = [];
        if (this.projectKind == PatternProjectKind.Pattern || this.projectKind == PatternProjectKind.PatternKw)
        {
            if (this.patternCollection != null)
            {
                foreach (var order in this.patternCollection.Orders)
                {
                    foreach (var sp in order.SinglePatterns)
                    {
                        // A single pattern without a TechnicState is saved as not out of date. If
                        // two single patterns share a key, the indexer keeps the later one.
                        this.savedFlags[sp.Key] = (
                            sp.TechnicState?.IsOutOfDate ?? false,
                            sp.KnitProgram.IsKnitProgramOutOfDate,
                            sp.KnitProgram.IsKnitProgramSintralCheckOutOfDate);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores only single patterns that have an existing technic state. Each of those needs an
    /// entry saved under its key, because the dictionary indexer throws KeyNotFoundException for an
    /// unknown key.
    /// </summary>
    public void RestoreStatusFlags()
    {
        if (this.savedFlags is not null)
        {
            if (this.projectKind == PatternProjectKind.Pattern || this.projectKind == PatternProjectKind.PatternKw)
            {
                if (this.patternCollection != null)
                {
                    foreach (var order in this.patternCollection.Orders)
                    {
                        foreach (var sp in order.SinglePatterns)
                        {
                            if (sp.IsTechnicStateExisting && sp.TechnicState != null)
                            {
                                sp.TechnicState.IsOutOfDate = this.savedFlags[sp.Key].tectOOD;
                                sp.KnitProgram.IsKnitProgramOutOfDate = this.savedFlags[sp.Key].knitOOD;
                                sp.KnitProgram.IsKnitProgramSintralCheckOutOfDate = this.savedFlags[sp.Key].knitSintralCheckOOD;
                            }
                        }
                    }

                    // Cleared only in the pattern branch, so for other kinds the empty dictionary
                    // from SaveStatusFlags stays until the next save.
                    this.savedFlags = null;
                }
            }
        }
    }

    #endregion IModifyEnqueue mmbers

    #region IngenuityDataUsageCounter - Methodes

    public bool AreTemplatesLoaded { get; set; }

    /// <summary>
    /// A key value of 0 means no reference, so that side is skipped. The old reference is removed
    /// before the new one is added, so when old and new hold the same key, the count is unchanged
    /// overall. For example, old 5 and new 0 only removes the reference to 5.
    /// </summary>
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
    {
        if (oldValue.Key.Key != 0)
        {
            this.usedInformation.RemoveModuleReference(oldValue.Key, source);
        }
        if (newValue.Key.Key != 0)
        {
            this.usedInformation.AddModuleReference(newValue.Key, source);
        }
    }

    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        if (oldValue.Key.Key != 0)
        {
            this.usedInformation.RemoveColorArrangementReference(oldValue.Key, source);
        }
        if (newValue.Key.Key != 0)
        {
            this.usedInformation.AddColorArrangementReference(newValue.Key, source);
        }
    }

    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        if (oldValue.Key.Key != 0)
        {
            this.usedInformation.RemoveModuleArrangementReference(oldValue.Key, source);
        }
        if (newValue.Key.Key != 0)
        {
            this.usedInformation.AddModuleArrangementReference(newValue.Key, source);
        }
    }

    /// <summary>
    /// Unlike the others, this also requires IsKey, so a value holding an id instead of a key is
    /// never counted on either side.
    /// </summary>
    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        if (oldValue.IsKey && oldValue.Key.Key != 0)
        {
            this.usedInformation.RemovePatternElementReference(oldValue.Key, source);
        }
        if (newValue.IsKey && newValue.Key.Key != 0)
        {
            this.usedInformation.AddPatternElementReference(newValue.Key, source);
        }
    }

    /// <summary>
    /// The zero check reads the nested key, but the whole YarnKey is passed to the counter.
    /// </summary>
    public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
    {
        if (oldValue.Key.Key != 0)
        {
            this.usedInformation.RemoveYarnElementReference(oldValue, source);
        }
        if (newValue.Key.Key != 0)
        {
            this.usedInformation.AddYarnElementReference(newValue, source);
        }
    }

    /// <summary>
    /// Table references are counted per table kind, so the same Key16 in two kinds counts
    /// separately.
    /// </summary>
    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
    {
        if (oldKey.Key != 0)
        {
            this.usedInformation.RemoveTableReference(targetTableKind, oldKey, source);
        }
        if (newKey.Key != 0)
        {
            this.usedInformation.AddTableReference(targetTableKind, newKey, source);
        }
    }

    #endregion IngenuityDataUsageCounter - Methodes

    #region IPatternProjectData - Implementierung (member)
    public IYarnElementCollection YarnElementCollection => yarnElementCollection;

    #endregion IPatternProjectData - Implementierung (member)

    public PatternProjectKind ProjectKind => this.projectKind;

    /// <summary>
    /// The Kw kinds return Kw directly. Color arrangement, module arrangement, pattern element and
    /// knitting element projects read the fabric type from the metadata of the first entry in their
    /// collection, so that collection must not be empty. Every other kind, including Design,
    /// GradingShapes, RasterForms and McJacquard, returns FullyFashion.
    /// </summary>
    public FabricType FabricType
    {
        get
        {
            if (this.projectKind == PatternProjectKind.PatternKw || this.projectKind == PatternProjectKind.LineShapesKw)
            {
                return FabricType.Kw;
            }
            
            if (this.projectKind == PatternProjectKind.ColorArrangement)
            {
                return this.colorArrangementCollection.ColorArrangements[0].MetaData.FabricType;
            }
            
            if (this.projectKind == PatternProjectKind.ModuleArrangement)
            {
                return this.ModuleArrangementCollection.ModuleArrangements[0].MetaData.FabricType;
            }
            
            if (this.projectKind == PatternProjectKind.PatternElement)
            {
                return this.PatternElementCollection.PatternElements[0].MetaData.FabricType;
            }
            
            if (this.projectKind == PatternProjectKind.KnittingElement)
            {
                return this.ModuleCollection.ModuleRegionHosts[0].Module.MetaData.FabricType;
            }
            
            return FabricType.FullyFashion;
        }
    }

    /// <summary>
    /// Returns true and marks the project modified only for the transitions listed here; any other
    /// request returns false and changes nothing. The first three need a shape collection, and each
    /// rewrites its file path with string.Replace, which replaces every occurrence. For example,
    /// "a.slsf" becomes "a.sgsf" for grading, and "a.slsfkw" for Kw.
    /// </summary>
    public bool ChangeProjectKind(PatternProjectKind newProjectKind)
    {
        if (this.shapeCollection is not null)
        {
            if (this.projectKind == PatternProjectKind.LineShapes && newProjectKind == PatternProjectKind.GradingShapes)
            {
                this.projectKind = PatternProjectKind.GradingShapes;
                this.shapeCollection.MetaData.FilePath = this.shapeCollection.MetaData.FilePath.Replace(".slsf", ".sgsf");
                SetModified();
                return true;
            }
            if (this.projectKind == PatternProjectKind.LineShapes && newProjectKind == PatternProjectKind.LineShapesKw)
            {
                this.projectKind = PatternProjectKind.LineShapesKw;
                this.shapeCollection.MetaData.FilePath = this.shapeCollection.MetaData.FilePath.Replace(".slsf", ".slsfkw");
                SetModified();
                return true;
            }
            // The Pattern or PatternKw to Design switch also renames the shape collection's path,
            // from ".spf" to ".sdpf", not the pattern collection's.
            if (this.projectKind == PatternProjectKind.Pattern || ProjectKind == PatternProjectKind.PatternKw)
            {
                if (newProjectKind == PatternProjectKind.Design)
                {
                    this.projectKind = PatternProjectKind.Design;
                    this.shapeCollection.MetaData.FilePath = this.shapeCollection.MetaData.FilePath.Replace(".spf", ".sdpf");
                    SetModified();
                    return true;
                }
            }
        }
        // A knitting-element project can become a color or module arrangement; the module
        // collection is then emptied through RemoveModule before the change is marked.
        if (this.projectKind == PatternProjectKind.KnittingElement && newProjectKind == PatternProjectKind.ColorArrangement)
        {
            this.projectKind = newProjectKind;
            this.moduleCollection.RemoveModule(Key16.Empty); // Entweder eine Farbfolge, eine Modul-Folge oder Basis-Module! Beides zusammen geht nicht.
            SetModified();
            return true;
        }
        if (this.projectKind == PatternProjectKind.KnittingElement && newProjectKind == PatternProjectKind.ModuleArrangement)
        {
            this.projectKind = newProjectKind;
            this.moduleCollection.RemoveModule(Key16.Empty); // Entweder eine Farbfolge, eine Modul-Folge oder Basis-Module! Beides zusammen geht nicht.

            SetModified();
            return true;
        }
        return false;
    }

    #region OwnedResolvedEntities (teilweise auch public)
    /// <summary>
    /// Explicit interface members hand out interface types, while the internal properties give code
    /// in the same assembly the concrete types. Shape and pattern collection can both be null,
    /// depending on the constructor used.
    /// </summary>
    IShapeCollection IPatternProjectData.ShapeCollection => this.shapeCollection;
    [CanBeNull]
    internal ShapeCollection? ShapeCollection => this.shapeCollection;

    IPatternCollection? IPatternProjectData.PatternCollection => this.patternCollection;
    [CanBeNull]
    internal PatternCollection? PatternCollection => this.patternCollection;

    IModuleCollection IPatternProjectData.ModuleCollection => this.moduleCollection;
    [NotNull]
    internal ModuleCollection ModuleCollection => this.moduleCollection;

    IModuleCollectionForLargeBackup IPatternProjectData.ModuleCollectionForLargeBackup => this.moduleCollectionForLargeBackup;
    [NotNull]
    internal ModuleCollectionForLargeBackup ModuleCollectionForLargeBackup => this.moduleCollectionForLargeBackup;

    /// <summary>
    /// These edit-mode collections are exposed publicly with their interface type only, with no
    /// internal typed variant.
    /// </summary>
    public IModuleCollectionInEditMode ModuleCollectionInEditMode => this.moduleCollectionInEditMode;

    IPatternElementCollection IPatternProjectData.PatternElementCollection => this.patternElementCollection;
    [NotNull]
    internal PatternElementCollection PatternElementCollection => this.patternElementCollection;

    IPatternElementCollectionInEditMode IPatternProjectData.PatternElementCollectionInEditMode => this.patternElementCollectionInEditMode;
    [NotNull]
    internal PatternElementCollectionInEditMode PatternElementCollectionInEditMode => this.patternElementCollectionInEditMode;

    IColorArrangementCollection IPatternProjectData.ColorArrangementCollection => this.colorArrangementCollection;
    [NotNull]
    internal ColorArrangementCollection ColorArrangementCollection => this.colorArrangementCollection;

    public IColorArrangementCollectionInEditMode ColorArrangementCollectionInEditMode => this.colorArrangeElementCollectionInEditMode;

    IModuleArrangementCollection IPatternProjectData.ModuleArrangementCollection => this.moduleArrangementCollection;
    [NotNull]
    internal ModuleArrangementCollection ModuleArrangementCollection => this.moduleArrangementCollection;

    public IModuleArrangementCollectionInEditMode ModuleArrangementCollectionInEditMode => this.moduleArrangementCollectionInEditMode;

    #endregion OwnedResolvedEntities (teilweise auch public)
    #region IMetaDataHost - Implementierung (member)

    IPatternProjectMetaData IPatternProjectData.MetaData => this.metaData;
    [NotNull]
    internal PatternProjectMetaData MetaData => this.metaData;

    #endregion IMetaDataHost - Implementierung (member)

    #region IUsedInformationPresenter - Implementation
    IUsedInformation IUsedInformationPresenter.UsedInformation => this.usedInformation;
    [NotNull]
    internal ProjectUsedInformation UsedInformation => this.usedInformation;

    #endregion IUsedInformationPresenter - Implementation

    #region Ausgabemeldungen
    /// <summary>
    /// Filled during loading through AddOutputMessage, and emptied only by
    /// ClearOutputMessagesFromLoad.
    /// </summary>
    [NotNull]
    private readonly List<EvidenceMessageOutput> outputMessages = [];

    /// <summary>
    /// Returns the live list itself behind a read-only type, not a copy, so later adds or clears
    /// show up for anyone holding the result.
    /// </summary>
    public IReadOnlyList<EvidenceMessageOutput> OutputMessagesFromLoad()
    {
        return this.outputMessages; ;
    }

    public void ClearOutputMessagesFromLoad()
    {
        this.outputMessages.Clear();
    }

    internal void AddOutputMessage(EvidenceMessageOutput output)
    {
        this.outputMessages.Add(output);
    }
    #endregion Ausgabemeldungen

    // ReSharper disable once MemberCanBeMadeStatic.Local
    internal void OnColorChanged(Key16 changedColorKey)
    {
        // Module and pattern-element thumbnails that use the color are rebuilt at once.
        // Single-pattern thumbnails are only marked dirty, and the technic thumbnail only when a
        // technic state exists.
        foreach (var moduleRegionHost in this.moduleCollection.ModuleRegionHosts)
        {
            if (moduleRegionHost.Module.UsedInformation.IsTableKeyUsed(TableKind.Color, changedColorKey))
            {
                moduleRegionHost.UpdateThumbnails(); // trotzdem alle Miniaturansichten im Modul updaten
            }
        }
        foreach (var pe in this.patternElementCollection.PatternElements)
        {
            if (pe.UsedInformation.IsTableKeyUsed(TableKind.Color, changedColorKey))
            {
                pe.UpdateThumbnail(); // trotzdem Miniaturansicht in Musterbaustein updaten
            }
        }

        if (this.patternCollection != null)
        {
            foreach (var order in this.patternCollection.Orders)
            {
                foreach (var sp in order.SinglePatterns)
                {
                    if (sp.DesignState.UsedInformation.IsTableKeyUsed(TableKind.Color, changedColorKey))
                    {
                        sp.DesignStateThumbnail.SetDirty();
                    }
                    if (sp.TechnicState is not null && sp.TechnicState.UsedInformation.IsTableKeyUsed(TableKind.Color, changedColorKey))
                    {
                        sp.TechnicStateThumbnail.SetDirty();
                    }
                }
            }
        }
    }
}
