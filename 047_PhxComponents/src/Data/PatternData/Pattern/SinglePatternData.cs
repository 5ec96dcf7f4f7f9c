/*
 * Holds one single pattern of an order: its scalar settings, form and colour tables, start data,
 * knit program, 3D state and the design, technic and YC raster states, and keeps usage bookkeeping
 * in step with them. Most editable setters follow one path: ignore an equal value, record a
 * transaction task with old and new value, adjust used references where the value refers to a
 * table or module, mark the owning order modified, then raise Changed naming the property. The
 * Update…Used helpers turn a key change into dropping the old reference and adding the new one in
 * this pattern's UsedInformation, which the constructors link under the order's. CopyTo clones a
 * pattern by pushing its scalar values through the target's setters and rebuilding the target's
 * states.
 */
using Phx.Components.Data.PatternData.Yarn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Packaging;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Infrastructure;
using Phx.Translation;


namespace Phx.Components.Data.PatternData.Pattern
{
  [DebuggerDisplay( "SinglePatternData (Name: {TranslatedName}, Key: {Key})" )]
  internal partial class SinglePatternData : ISinglePatternData, IDataContractRef, IDataContract, IUsedInformationPresenter, IFormDataTablePresenter, IModifyEnqueue, ICleanup, IEventAggregatorConsumer<TableItemModifyMessage>
  {
    /// <summary>
    /// Storage behind the add and remove accessors of the Changed event.
    /// </summary>
    [NotNull]
    private readonly WeakEvent changedEvent = new WeakEvent();

    #region Fields

    [NotNull] private readonly ConfigurationData configurationData;
    [NotNull] private readonly KnitProgramData knitProgram;
    [NotNull] private readonly StartData startData;
    [NotNull] private readonly UsedInformation usedInformation;
    [NotNull] private readonly StateData3d state3d;
    [NotNull] private readonly YarnConsumptionData yarnConsumption;
    [NotNull] private readonly TableRefColorCombination tableColorCombination;
    [NotNull] private readonly TableRefFormBorderColor tableFormBorderColor;
    [NotNull] private readonly TableRefFormPiece tableFormPiece;
    [NotNull] private readonly TableRefFormMarks tableFormMarks;

    /// <summary>
    /// Not readonly because the Order setter can reassign it; every SetModified call goes to
    /// whichever order is held at that moment.
    /// </summary>
    [NotNull] private OrderData order;
    private string name;
    /// <summary>
    /// Starts as an empty string rather than null, as does description.
    /// </summary>
    private string sintralName = string.Empty;
    private Key16 key;
    private string description = string.Empty;
    private ushort sortIndexInOrder;
    private TimeSpan? runtime;
    private KnittingTechnology knittingTechnology;
    /// <summary>
    /// A new pattern knits one piece unless set otherwise.
    /// </summary>
    private int countOfPiecesToKnit = 1;
    private Key16 groupKey;
    private int sortIndexInGroup;
    private Key16 stitchDensityKey;
    private bool isMasterSetup;
    private UnionKeKeyOrId pickingUpElementKeyOrId;
    private bool isCurrent;

    private readonly Thumbnail designStateThumbnail;
    private DesignStateData designState;
    private ExpandedStateData expandedState;
    private XElement technicalProcessingWorkflow;
    private string technicalProcessingWorkflowCurrentPUName;
    private readonly Thumbnail technicStateThumbnail;
    private TechnicStateData technicState;
    private YcStateData ycStateData;

    /// <summary>
    /// Each instance gets its own id; CopyTo does not carry it or technicStateId over to the
    /// target.
    /// </summary>
    private Guid expandedStateId = Guid.NewGuid();
    private readonly WeakEvent kwStartTubesCollectionChangedEvent = new WeakEvent();
    /// <summary>
    /// CopyTo rebuilds every entry of pendingForms for the target instead of sharing the objects.
    /// </summary>
    private readonly List<KwStartTubeData> kwStartTubes = new List<KwStartTubeData>();
    private readonly WeakEvent kwStartTypesCollectionChangedEvent = new WeakEvent();
    private readonly List<KwStartTypeData> kwStartTypes = new List<KwStartTypeData>();
    private readonly WeakEvent pendingFormsCollectionChangedEvent = new WeakEvent();
    private readonly List<PendingFormData> pendingForms = new List<PendingFormData>();
    private Guid technicStateId = Guid.NewGuid();

    #endregion Fields

    #region Construction / Destruction

    /// <summary>
    /// Builds a pattern without a design state; designState stays null, which is why CopyTo creates
    /// the target's design state with ??= when it is missing.
    /// </summary>
    internal SinglePatternData( [NotNull] OrderData order, Key16 key )
    {
      // Registers this instance with the event aggregator as a consumer of TableItemModifyMessage.
      EventAggregator.Subscribe( this );

      // Order must be set first: ConfigurationData reads order.PatternCollection, and the
      // StitchDensityKey setter at the end calls order.SetModified.
      this.order = order;
      // Created before anything that records usage, in particular the StitchDensityKey assignment
      // below.
      usedInformation = new UsedInformation( this );

      this.key = key;

      startData			        = new StartData( this );
      knitProgram             = new KnitProgramData( this );
      state3d					      = new StateData3d( this );

      ColorsAndSettingsForExpandedState	= new ColorsAndSettingsForRasterViewsData( this );
      ColorsAndSettingsForTechnicState	= new ColorsAndSettingsForRasterViewsData( this );

      tableFormBorderColor = new TableRefFormBorderColor( this );
      tableFormPiece = new TableRefFormPiece( this );
      tableFormMarks = new TableRefFormMarks( this );

      // The default name is the translated text for the single-pattern column.
      name = TranslationManager.Translation["RegionManagement_Column_SinglePattern"].ToString();

      designStateThumbnail = new Thumbnail( this );
      designStateThumbnail.UpdateThumbnailRequest += OnDesignStateThumbnailOnUpdateRequest;

      technicStateThumbnail = new Thumbnail( this );
      technicStateThumbnail.UpdateThumbnailRequest += OnTechnicStateThumbnailOnUpdateRequest;

      // The configuration is seeded from the collection's pattern configuration, and its Changed
      // event is forwarded to OnConfigurationDataChanged.
      configurationData = new ConfigurationData( this, order.PatternCollection.PatternConfiguration );
      configurationData.Changed += OnConfigurationDataChanged;

      yarnConsumption = new YarnConsumptionData( this );

      tableColorCombination = new TableRefColorCombination( this );

      // Links this pattern's used information under the order's, so the order's usage data
      // includes it.
      this.order.UsedInformation.AddChild( usedInformation );

      // Assigned through the property, not the field, so unless the field already holds key 1 the
      // setter records a transaction, adds a StitchDensity table reference for key 1, marks the
      // order modified and raises Changed.
      StitchDensityKey = new( 1 );
    }

    /// <summary>
    /// Same setup as the other constructor, plus a design state sized to nrOfNeedles by nrOfRows;
    /// for example 200 and 100 create a 200-needle, 100-row design state.
    /// </summary>
    public SinglePatternData( [NotNull] OrderData order, Key16 key, int nrOfNeedles, int nrOfRows )
    {
      EventAggregator.Subscribe( this );

      this.order = order;
      usedInformation = new UsedInformation( this );

      this.key = key;

      startData			        = new StartData( this );
      knitProgram             = new KnitProgramData( this );
      state3d					      = new StateData3d( this );

      ColorsAndSettingsForExpandedState = new ColorsAndSettingsForRasterViewsData( this );
      ColorsAndSettingsForTechnicState = new ColorsAndSettingsForRasterViewsData( this );

      tableFormBorderColor = new TableRefFormBorderColor( this );
      tableFormPiece = new TableRefFormPiece( this );
      tableFormMarks = new TableRefFormMarks( this );

      name = TranslationManager.Translation["RegionManagement_Column_SinglePattern"].ToString();

      designStateThumbnail = new Thumbnail( this );
      designStateThumbnail.UpdateThumbnailRequest += OnDesignStateThumbnailOnUpdateRequest;

      technicStateThumbnail = new Thumbnail( this );
      technicStateThumbnail.UpdateThumbnailRequest += OnTechnicStateThumbnailOnUpdateRequest;

      configurationData = new ConfigurationData( this, order.PatternCollection.PatternConfiguration );

      yarnConsumption = new YarnConsumptionData( this );

      tableColorCombination = new TableRefColorCombination( this );

      designState = new DesignStateData( this );

      // Template default control data is loaded only when the machine data has attributes;
      // otherwise the design state keeps its own defaults.
      if( (order.PatternCollection.MachineData.Attrib != null) )
      {
        IDefaultControlDataOfState? defaultControlData;

        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadDefaultControlDataOfRegion( this, out defaultControlData );

        designState.DefaultControlData.InitFrom( defaultControlData );
      }

      // Defaults are applied before the state data is created, so the new rows are built from
      // them.
      designState.CreateStateData( nrOfNeedles, nrOfRows );

      // Hangs the design state's usage under this pattern's, next to the link from pattern to
      // order.
      usedInformation.AddChild( designState.UsedInformation );

      // Marks the design state as present for the rest of the class.
      IsDesignStateExisting = true;

      StitchDensityKey = new( 1 );
    }
    #endregion Construction / Destruction

    /// <summary>
    /// Subscribers receive a SinglePatternProperties value telling which property changed.
    /// </summary>
    public event EventHandler<EventArgs<SinglePatternProperties>> Changed
    {
      add => changedEvent.Add( value );
      remove => changedEvent.Remove( value );
    }

    #region Properties

    /// <summary>
    /// The explicit interface members hand out the same objects as their internal counterparts,
    /// typed as interfaces.
    /// </summary>
    IOrderData ISinglePatternData.Order => order;
    [NotNull]
    internal OrderData Order
    {
      get => order;
      set => order = value;
    }

    IStateData3d ISinglePatternData.State3d => state3d;

    internal StateData3d State3d => state3d;

    IPatternProjectData ISinglePatternData.PatternProject => order.PatternProject;

    [NotNull]
    internal PatternProjectData PatternProject => order.PatternProject;

    ISinglePatternConfigurationData ISinglePatternData.Configuration => configurationData;

    [NotNull]
    internal ConfigurationData Configuration => configurationData;

    IUsedInformation IUsedInformationPresenter.UsedInformation => UsedInformation;

    [NotNull]
    internal UsedInformation UsedInformation => usedInformation;

    ITableRefFormBorderColor IFormDataTablePresenter.TableFormBorderColor => tableFormBorderColor;
    [NotNull] internal TableRefFormBorderColor TableFormBorderColor => tableFormBorderColor;

    ITableRefFormPiece IFormDataTablePresenter.TableFormPiece => tableFormPiece;
    [NotNull] internal TableRefFormPiece TableFormPiece => tableFormPiece;

    ITableRefFormMarks IFormDataTablePresenter.TableFormMarks => tableFormMarks;
    [NotNull] internal TableRefFormMarks TableFormMarks => tableFormMarks;

    /// <summary>
    /// Unlike the other setters, it neither records a transaction task nor marks the order
    /// modified; it only raises Changed.
    /// </summary>
    public bool IsCurrent
    {
      get => isCurrent;
      set
      {
        if( isCurrent == value )
          return;
        isCurrent = value;
        FireChangedEvent( SinglePatternProperties.IsCurrent );
      }
    }
    #endregion Properties

    public void RemoveFormInformation()
    {
      foreach( RowData rowData in DesignState.Rows )
      {
        // other version: rowData.Set( NeedleDataKind.AllKlChangesForm, null ); (no such kind here, so nothing to clear)
        // other version: rowData.Set( NeedleDataKind.CombinedFormEncodingForC9To20, null ); (no such kind here, so nothing to clear)
        // other version: rowData.Set( NeedleDataKind.FormEncodingAnchor, null ); (no such kind here, so nothing to clear)
        // other version: rowData.Set( NeedleDataKind.FormEncodingCol, null ); (no such kind here, so nothing to clear)
        // other version: rowData.Set( NeedleDataKind.FormEncoding2nd, null ); (no such kind here, so nothing to clear)
        // other version: rowData.Set( NeedleDataKind.FormEncodingRow, null ); (no such kind here, so nothing to clear)
        // other version: rowData.Set( NeedleDataKind.Combinations, null ); (no such kind here, so nothing to clear)
      }
    }

    public bool CheckIsMcJacquard2()
    {
      ModuleCollection modCol = PatternProject.ModuleCollection;

      if( DesignState.UsedInformation.GetAllUsedKe().Any( pair => false /* modCol.GetModuleType( pair.Key ) == ModuleTypes.TransferPart: other version, no such member here */ ) )
        return true;

      return false;
    }

    #region Private Fields, Properties, Methods

    /// <summary>
    /// Equality is judged on the Key number alone, so a Key16 with the same number is ignored. The
    /// transaction task is added before the field is overwritten so it still sees the old value.
    /// </summary>
    public Key16 Key
    {
      get => key;
      set
      {
        if( key.Key == value.Key )
          return;

        this.AddTransactionTask( key, value, SinglePatternProperties.Key );

        key = value;
        order.SetModified();
        FireChangedEvent( SinglePatternProperties.Key );
      }
    }

    public Key16 GroupKey
    {
      get => groupKey;
      set
      {
        if( groupKey.Key == value.Key )
          return;

        this.AddTransactionTask( groupKey, value, SinglePatternProperties.GroupKey );

        groupKey = value;
        order.SetModified();
        FireChangedEvent( SinglePatternProperties.GroupKey );
      }
    }

    /// <summary>
    /// Returns null when the group key is not in the project's single-pattern group table, for
    /// example a group key that was never assigned or has been removed.
    /// </summary>
    ITableItemRefSinglePatternGroup? ISinglePatternData.GroupItem => PatternProject.TableSinglePatternGroup.ContainsKey( groupKey ) ? PatternProject.TableSinglePatternGroup[groupKey] : null;

    [CanBeNull]
    internal TableItemRefSinglePatternGroup? GroupItem => PatternProject.TableSinglePatternGroup.ContainsKey( groupKey ) ? (TableItemRefSinglePatternGroup)PatternProject.TableSinglePatternGroup[groupKey] : null;

    public int SortIndexInGroup
    {
      get => sortIndexInGroup;
      set
      {
        if( sortIndexInGroup == value )
          return;

        this.AddTransactionTask( sortIndexInGroup, value, SinglePatternProperties.SortIndexInGroup );

        sortIndexInGroup = value;
        order.SetModified();
        FireChangedEvent( SinglePatternProperties.SortIndexInGroup );
      }
    }

    public IStartData StartData => startData;

    public string Name
    {
      get => name;
      set
      {
        if( name == value )
          return;

        this.AddTransactionTask( name, value, SinglePatternProperties.Name );

        name = value;
        order.SetModified();
        FireChangedEvent( SinglePatternProperties.Name );
      }
    }

    public string SintralName
    {
      get => sintralName;
      set
      {
        if( sintralName == value )
          return;

        this.AddTransactionTask( sintralName, value, SinglePatternProperties.SintralName );

        sintralName = value;
        order.SetModified();
        FireChangedEvent( SinglePatternProperties.SintralName );
      }
    }

    /// <summary>
    /// Uses the stored name as the lookup text for the translation manager.
    /// </summary>
    internal string TranslatedName => TranslationManager.GetTextByGID( Name );

    public string Description
    {
      get => description;
      set
      {
        if( description == value )
          return;

        this.AddTransactionTask( description, value, SinglePatternProperties.Description );

        description = value;
        order.SetModified();
        FireChangedEvent( SinglePatternProperties.Description );
      }
    }

    public ushort SortIndexInOrder
    {
      get => sortIndexInOrder;
      set
      {
        if( sortIndexInOrder == value )
          return;

        this.AddTransactionTask( sortIndexInOrder, value, SinglePatternProperties.SortIndexInOrder );

        sortIndexInOrder = value;
        order.SetModified();
        FireChangedEvent( SinglePatternProperties.SortIndexInOrder );
      }
    }

    public TimeSpan? Runtime
    {
      get => runtime;
      set
      {
        if( runtime == value )
          return;

        this.AddTransactionTask( runtime, value, SinglePatternProperties.Runtime );

        runtime = value;
        order.SetModified();
        FireChangedEvent( SinglePatternProperties.Runtime );
      }
    }

    public KnittingTechnology KnittingTechnology
    {
      get => knittingTechnology;
      set
      {
        if( knittingTechnology == value )
          return;

        this.AddTransactionTask( knittingTechnology, value, SinglePatternProperties.KnittingTechnology );

        knittingTechnology = value;
        order.SetModified();
        FireChangedEvent( SinglePatternProperties.KnittingTechnology );
      }
    }

    public int CountOfPiecesToKnit
    {
      get => countOfPiecesToKnit;
      set
      {
        if( countOfPiecesToKnit == value )
          return;

        this.AddTransactionTask( countOfPiecesToKnit, value, SinglePatternProperties.CountOfPiecesToKnit );

        countOfPiecesToKnit = value;
        order.SetModified();
        FireChangedEvent( SinglePatternProperties.CountOfPiecesToKnit );
      }
    }

    /// <summary>
    /// Like Key, compares only the Key number.
    /// </summary>
    public Key16 StitchDensityKey
    {
      get => stitchDensityKey;
      set
      {
        if( stitchDensityKey.Key == value.Key )
          return;

        this.AddTransactionTask( stitchDensityKey, value, SinglePatternProperties.StitchDensityKey );

        // Moves the table reference from the old key to the new one before the field changes; with
        // old key 3 and new key 5, the StitchDensity reference to 3 is removed and one to 5 is
        // added.
        UpdateTableUsed( stitchDensityKey, value, TableKind.StitchDensity, this );

        stitchDensityKey = value;
        order.SetModified();
        FireChangedEvent( SinglePatternProperties.StitchDensityKey );
      }
    }

    ITableItemRefStitchDensity? ISinglePatternData.StitchDensityItem => StitchDensityItem;

    /// <summary>
    /// Null when the project has no shape collection or its grading stitch-density table has no
    /// entry for the current key.
    /// </summary>
    [CanBeNull]
    internal TableItemRefStitchDensity? StitchDensityItem
    {
      get
      {
        if( PatternProject.ShapeCollection == null )
          return null;

        TableRefStitchDensity tableStitchDensity = PatternProject.ShapeCollection.Grading.TableStitchDensity;

        if( !tableStitchDensity.ContainsKey( stitchDensityKey ) )
          return null;

        return (TableItemRefStitchDensity)tableStitchDensity[stitchDensityKey];
      }
    }

    [XmlIgnore]
    IYarnConsumptionData ISinglePatternData.YarnConsumption => yarnConsumption;

    [XmlIgnore]
    internal YarnConsumptionData YarnConsumption => yarnConsumption;

    ITableRefColorCombination ISinglePatternData.TableColorCombination => tableColorCombination;

    [NotNull]
    internal TableRefColorCombination TableColorCombination => tableColorCombination;

    public bool IsMasterSetup
    {
      get => isMasterSetup;
      set
      {
        if( isMasterSetup == value )
          return;

        this.AddTransactionTask( isMasterSetup, value, SinglePatternProperties.IsMasterSetup );

        isMasterSetup = value;
        order.SetModified();
        FireChangedEvent( SinglePatternProperties.IsMasterSetup );
      }
    }

    #region KeyElements

    /// <summary>
    /// A change here moves the module reference from the old key to the new one before storing it.
    /// </summary>
    public UnionKeKeyOrId PickingUpElementKeyOrId
    {
      get => pickingUpElementKeyOrId;
      set
      {
        if( pickingUpElementKeyOrId == value )
          return;

        this.AddTransactionTask( pickingUpElementKeyOrId, value, SinglePatternProperties.PickingUpElementKeyOrId );

        UpdateModuleUsed( pickingUpElementKeyOrId, value, this );

        pickingUpElementKeyOrId = value;
        // Goes through this class's SetModified, which forwards to the order exactly as the other
        // setters do directly.
        SetModified();
        FireChangedEvent( SinglePatternProperties.PickingUpElementKeyOrId );
      }
    }
    #endregion KeyElements

    public IKnitProgramData KnitProgram => knitProgram;

    /// <summary>
    /// Excluded from XML serialization and not copied by CopyTo.
    /// </summary>
    [XmlIgnore]
    public int[]? RowIndexsInRecolorSlimState { get; set; }

    #endregion Private Fields, Properties, Methods

    /// <summary>
    /// Lets parts of the pattern mark the owning order modified without holding the order
    /// themselves.
    /// </summary>
    public void SetModified()
    {
      order.SetModified();
    }

    #region UpdateModuleUsed

    /// <summary>
    /// A key number of zero means no reference on either side: changing 0 to 7 only adds module 7,
    /// and 7 to 0 only removes it. The same rule holds for the colour arrangement, module
    /// arrangement, yarn and table helpers.
    /// </summary>
    public void UpdateModuleUsed( UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source )
    {
      if( oldValue.Key.Key != 0 )
        usedInformation.RemoveModuleReference( oldValue.Key, source );

      if( newValue.Key.Key != 0 )
        usedInformation.AddModuleReference( newValue.Key, source );
    }

    #endregion

    #region UpdateColorArrangementUsed

    public void UpdateColorArrangementUsed( UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source )
    {
      if( oldValue.Key.Key != 0 )
        usedInformation.RemoveColorArrangementReference( oldValue.Key, source );

      if( newValue.Key.Key != 0 )
        usedInformation.AddColorArrangementReference( newValue.Key, source );
    }

    #endregion

    #region UpdateModuleArrangementUsed

    public void UpdateModuleArrangementUsed( UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source )
    {
      if( oldValue.Key.Key != 0 )
        usedInformation.RemoveModuleArrangementReference( oldValue.Key, source );

      if( newValue.Key.Key != 0 )
        usedInformation.AddModuleArrangementReference( newValue.Key, source );
    }

    #endregion

    #region UpdatePatternElementUsed

    /// <summary>
    /// Only values that carry a key take part; an id value never adds or removes a pattern element
    /// reference, even with a non-zero key number.
    /// </summary>
    public void UpdatePatternElementUsed( UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source )
    {
      if( oldValue.IsKey && (oldValue.Key.Key != 0) )
        usedInformation.RemovePatternElementReference( oldValue.Key, source );

      if( newValue.IsKey && (newValue.Key.Key != 0) )
        usedInformation.AddPatternElementReference( newValue.Key, source );
    }

    #endregion

    #region UpdateYarnElementUsed

    /// <summary>
    /// The zero test looks at the inner key number, but the whole YarnKey is passed on to the
    /// reference list.
    /// </summary>
    public void UpdateYarnElementUsed( YarnKey oldValue, YarnKey newValue, IDataContract source )
    {
      if( oldValue.Key.Key != 0 )
        usedInformation.RemoveYarnElementReference( oldValue, source );

      if( newValue.Key.Key != 0 )
        usedInformation.AddYarnElementReference( newValue, source );
    }

    #endregion

    #region UsedTableIndex

    /// <summary>
    /// Records which table entries of targetTableKind this pattern uses, with source identifying
    /// the referencing object so its reference can be removed later.
    /// </summary>
    public void UpdateTableUsed( Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source )
    {
      if( oldKey.Key != 0 )
        usedInformation.RemoveTableReference( targetTableKind, oldKey, source );

      if( newKey.Key != 0 )
        usedInformation.AddTableReference( targetTableKind, newKey, source );
    }

    #endregion

    #region ISinglePatternData

    /// <summary>
    /// The target must be a SinglePatternData or the cast throws. IoStatus.IsLoadingOrCloningActive
    /// is set to true for the copy and back to false afterwards.
    /// </summary>
    void ISinglePatternData.CopyTo( ISinglePatternData targetItem )
    {
      IoStatus.IsLoadingOrCloningActive = true;

      CopyTo( (SinglePatternData)targetItem );

      IoStatus.IsLoadingOrCloningActive = false;
    }

    #endregion ISinglePatternData


    #region CopyTo

    /// <summary>
    /// Scalar values go through the target's setters, so each change is recorded as a transaction,
    /// updates the target's used references (stitch density, picking-up element), marks the order
    /// modified and raises Changed. Tables, yarn consumption, start data and knit program are then
    /// copied by their own CopyTo methods.
    /// </summary>
    internal void CopyTo( SinglePatternData targetItem )
    {
      targetItem.Name = name;
      targetItem.SintralName = sintralName;
      targetItem.Description = description;
      targetItem.SortIndexInOrder = sortIndexInOrder;

      targetItem.SortIndexInGroup = sortIndexInGroup;
      targetItem.GroupKey = groupKey;

      targetItem.StitchDensityKey = stitchDensityKey;

      targetItem.Runtime = runtime;

      targetItem.KnittingTechnology = knittingTechnology;
      targetItem.CountOfPiecesToKnit = countOfPiecesToKnit;

      targetItem.IsMasterSetup = isMasterSetup;
      targetItem.PickingUpElementKeyOrId = pickingUpElementKeyOrId;

      targetItem.Configuration.CopyFrom( Configuration, null );

      tableFormBorderColor.CopyTo( targetItem.TableFormBorderColor );
      tableFormPiece.CopyTo( targetItem.TableFormPiece );
      tableFormMarks.CopyTo( targetItem.TableFormMarks );

      yarnConsumption.CopyTo( targetItem.YarnConsumption );

      tableColorCombination.CopyTo( targetItem.TableColorCombination );

      startData.CopyTo( targetItem.startData );

      knitProgram.CopyTo( (KnitProgramData)targetItem.KnitProgram );

      // The target's design state is rebuilt: defaults first, then fresh state data with the
      // source dimensions, then content.
      targetItem.designState ??= new( targetItem );
      targetItem.designState.DefaultNeedleData.InitFrom( DesignState.DefaultNeedleData, true );
      targetItem.designState.DefaultControlData.InitFrom( designState.DefaultControlData );
      targetItem.designState.CreateStateData( designState.NrOfNeedles, designState.NrOfRows );

      // Fresh rows are stamped with the target's key so they belong to the target pattern, not to
      // the source.
      foreach( RowData rowData in targetItem.designState.Rows )
      {
        ((IRowData)rowData).RegionOrSinglePatternKey = targetItem.Key;
      }

      // Each pending form is recreated for the target with the same shape key, anchor column and
      // row, and with the source's start data, its source kind and pickup element for rasterizing.
      foreach( PendingFormData pendingForm in pendingForms )
      {
        PendingFormData newPendingFormItem = new( targetItem, pendingForm.SingleShapeKey, pendingForm.ColumnIndexOfAnchor, pendingForm.RowIndexOfAnchor );

        IStartData startData = pendingForm.StartDataForRasterize;
        UnionKeKeyOrId pickup = pendingForm.PickupAfterPressOffForRasterize;
        StartDataSource source = pendingForm.StartDataForRasterizeSource;

        newPendingFormItem.SetStartDataForRasterize( source, startData, pickup );

        targetItem.AddPendingFormItem( newPendingFormItem );
      }

      // Content is copied only after the rows exist, and used information is recomputed from the
      // copied content.
      designState.CopyContent( targetItem.designState, true );
      targetItem.DesignState.UpdateUsedInformation();

      // One schema, loaded once, serves the temporary saves of both the technic and the YC state.
      StorageSchema storageSchema = new();
      storageSchema.LoadLatestSchema();

      #region Technic State
      // Runs only when the source has a technic state; otherwise the target's technic state is
      // left as it was.
      if( IsTechnicStateExisting )
      {
        bool unloadContent = false;

        // If the source content is not in memory it is loaded for the copy and the flag makes sure
        // it is unloaded again, leaving the source as it was found.
        if( !technicState.IsContentLoaded )
        {
          technicState.LoadContent();
          unloadContent = true;
        }

        // Same rebuild order as for the design state: create if missing, copy defaults, create
        // state data with the source size, copy content.
        targetItem.technicState ??= new( targetItem );
        targetItem.technicState.DefaultNeedleData.InitFrom( technicState.DefaultNeedleData, true );
        targetItem.technicState.DefaultControlData.InitFrom( technicState.DefaultControlData );
        targetItem.technicState.CreateStateData( technicState.NrOfNeedles, technicState.NrOfRows );

        technicState.CopyContent( targetItem.technicState, true );

        // The target is marked loaded and modified before it is saved temporarily to the project's
        // working directory and unloaded, so after the copy the target holds its technic content
        // on disk rather than in memory.
        targetItem.technicState.IsOutOfDate = technicState.IsOutOfDate;
        targetItem.technicState.IsContentLoaded = true;
        targetItem.technicState.IsContentModified = true;

        targetItem.IsTechnicStateExisting = IsTechnicStateExisting;

        targetItem.technicState.UpdateUsedInformation();
        targetItem.technicState.SaveTemporary( storageSchema, PatternProject.WorkingDirectory );
        targetItem.technicState.UnloadContent();
        // The workflow element is assigned, so source and target refer to the same XElement
        // object.
        targetItem.technicalProcessingWorkflow = technicalProcessingWorkflow;
        targetItem.technicalProcessingWorkflowCurrentPUName = technicalProcessingWorkflowCurrentPUName;
        targetItem.UsedInformation.AddChild( targetItem.TechnicState.UsedInformation );
        targetItem.TechnicState.UpdateUsedInformation();

        if( unloadContent )
          technicState.UnloadContent();

        // Raised on the target because its technic state appeared without going through a setter.
        targetItem.FireChangedEvent( SinglePatternProperties.TechnicState );
      }
      #endregion

      #region YC-State
      // Follows the technic-state steps: temporary load of the source, rebuild of the target,
      // temporary save and unload of the target, and unload of the source if it was loaded here.
      if( IsYcStateExisting )
      {
        bool unloadContent = false;

        if( !ycStateData.IsContentLoaded )
        {
          ycStateData.LoadContent();
          unloadContent = true;
        }

        targetItem.ycStateData ??= new( targetItem );
        targetItem.ycStateData.DefaultNeedleData.InitFrom( ycStateData.DefaultNeedleData, true );
        targetItem.ycStateData.DefaultControlData.InitFrom( ycStateData.DefaultControlData );
        targetItem.ycStateData.CreateStateData( ycStateData.NrOfNeedles, ycStateData.NrOfRows );

        ycStateData.CopyContent( targetItem.ycStateData, true );

        targetItem.ycStateData.IsContentLoaded = true;
        targetItem.ycStateData.IsContentModified = true;
        // Uses the shared schema and the source project's working directory, as the technic block
        // does.
        targetItem.ycStateData.SaveTemporary( storageSchema, PatternProject.WorkingDirectory );
        targetItem.ycStateData.UnloadContent();

        targetItem.IsYcStateExisting = IsYcStateExisting;

        if( unloadContent )
          ycStateData.UnloadContent();
      }
      #endregion

    }
    #endregion CopyTo

    /// <summary>
    /// Releases the design, expanded and technic states, cleans up the 3D state, removes the YC
    /// state and deletes the knit program, in that order.
    /// </summary>
    public void Cleanup()
    {
      UnloadDesignState();
      UnloadExpandedState();
      UnloadTechnicState();
      state3d.Cleanup();
      RemoveYcState();
      KnitProgram.DeleteKnitProgram();
    }
  }
}
