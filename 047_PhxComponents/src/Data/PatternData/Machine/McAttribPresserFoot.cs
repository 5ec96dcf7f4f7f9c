/*
 * Holds the presser-foot configuration of six knitting systems in two copies. The dalranixData
 * copy is filled from a JSON machine database and holds the catalogue of types, the types each
 * side of a system may hold, and the default mounted types. The client copy holds the mounted
 * types that users change and that Save and Load persist through YElement nodes. The JSON
 * constructor writes the defaults into both copies, so CompareClientDalranix can later report
 * whether the client still matches them. Changes go through SetTypeID or the MountedTypes setters,
 * which raise DataChanged; the setters also pass undo tasks to the transaction manager, and
 * Process replays those tasks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Machine
{
  /// <summary>
  /// Implements IDataContractRef so that recorded undo and redo tasks reach Process, and
  /// IDataContract so that Save and Load read and write the client copy; Save writes nothing from
  /// the dalranixData copy.
  /// </summary>
  internal class McAttribPresserFoot : IMcAttribPresserFoot, IDataContractRef, IDataContract
  {
    /// <summary>
    /// Set by the JSON constructor, the setters, SetTypeID and Load. While it is false, Save writes
    /// no attributes and the setters accept even the array they already hold.
    /// </summary>
    public bool HasClientData { get; set; }

    private readonly WeakEvent dataChangedEvent = new WeakEvent();

    /// <summary>
    /// Filled only by the JSON constructor and by CopyTo; queries for the catalogue and the
    /// possible types per side read from here.
    /// </summary>
    private readonly DalranixMcData dalranixData = new DalranixMcData();
    /// <summary>
    /// Mounted types that can change after construction; GetTypeID, the MountedTypes properties,
    /// Save and Load all use this copy.
    /// </summary>
    private readonly ClientMcData clientData = new ClientMcData();

    /// <summary>
    /// Leaves every slot at NoPresserFoot with no possible types, an empty catalogue and
    /// HasClientData false.
    /// </summary>
    public McAttribPresserFoot() { }

    public McAttribPresserFoot( JsonMcDbReader jsonMcDb )
    {
      var jsonValues = jsonMcDb.DalranixTables.TablePresserFoot;
      // Every catalogue entry gets a key for each enum member, so the indexer reads below always
      // find their key.
      var allowedOperationsEnums = (AllowedOperations[])Enum.GetValues( typeof( AllowedOperations ) );

      foreach ( var jsonItem in jsonValues.PresserFoots )
      {
        var presserFootTypeId = (PresserFootTypeId)jsonItem.ID;
        // NoPresserFoot never enters the catalogue, but SetTypeID still accepts it as a value.
        if ( presserFootTypeId == PresserFootTypeId.NoPresserFoot )
          continue;

        var allowedOperations = new Dictionary<AllowedOperations, bool>();
        foreach ( var allowedOperation in allowedOperationsEnums )
          allowedOperations.Add( allowedOperation, true );

        foreach ( var excludeMode in jsonItem.ExcludeMode )
        {
          // Exclusions match enum names ignoring case. A name that does not parse is skipped
          // without a report, and a repeated name only clears the same flag again.
          if ( Enum.TryParse( excludeMode, true, out AllowedOperations mode ) )
            allowedOperations[mode] = false;
        }

        // Only the rear-to-left, rear-to-right, weave-in and knitting-in bits are derived here;
        // the two front bits are never set by this constructor. Example: an item that excludes
        // only Left_Rear gets UsableRearToRight, UsableAsWeaveIn and UsableAsKnittingIn.
        var usableMask = PresserFootUsableMask.Undefined;
        usableMask |= allowedOperations[AllowedOperations.Left_Rear] ? PresserFootUsableMask.UsableRearToLeft : 0;
        usableMask |= allowedOperations[AllowedOperations.Right_Rear] ? PresserFootUsableMask.UsableRearToRight : 0;

        // Weave-in stays usable while any one of the twelve weave operations is allowed; it is
        // dropped only when all twelve are excluded.
        var usableForWeaveIn = allowedOperations[AllowedOperations.Left_Current_Front_Weave_Deliver] ||
                                 allowedOperations[AllowedOperations.Left_Current_Front_Weave_Receive] ||
                                 allowedOperations[AllowedOperations.Left_Current_Front_Weave_Knit] ||
                                 allowedOperations[AllowedOperations.Left_Current_Rear_Weave_Deliver] ||
                                 allowedOperations[AllowedOperations.Left_Current_Rear_Weave_Receive] ||
                                 allowedOperations[AllowedOperations.Left_Current_Rear_Weave_Knit] ||
                                 allowedOperations[AllowedOperations.Right_Current_Front_Weave_Deliver] ||
                                 allowedOperations[AllowedOperations.Right_Current_Front_Weave_Receive] ||
                                 allowedOperations[AllowedOperations.Right_Current_Front_Weave_Knit] ||
                                 allowedOperations[AllowedOperations.Right_Current_Rear_Weave_Deliver] ||
                                 allowedOperations[AllowedOperations.Right_Current_Rear_Weave_Receive] ||
                                 allowedOperations[AllowedOperations.Right_Current_Rear_Weave_Knit];
        usableMask |= usableForWeaveIn ? PresserFootUsableMask.UsableAsWeaveIn : 0;

        // Same rule for knitting in: the bit is lost only if all twelve KnitIn operations are
        // excluded.
        var usableForKnittingIn = allowedOperations[AllowedOperations.Left_Current_Front_KnitIn_Deliver] ||
                                  allowedOperations[AllowedOperations.Left_Current_Front_KnitIn_Receive] ||
                                  allowedOperations[AllowedOperations.Left_Current_Front_KnitIn_Knit] ||
                                  allowedOperations[AllowedOperations.Left_Current_Rear_KnitIn_Deliver] ||
                                  allowedOperations[AllowedOperations.Left_Current_Rear_KnitIn_Receive] ||
                                  allowedOperations[AllowedOperations.Left_Current_Rear_KnitIn_Knit] ||
                                  allowedOperations[AllowedOperations.Right_Current_Front_KnitIn_Deliver] ||
                                  allowedOperations[AllowedOperations.Right_Current_Front_KnitIn_Receive] ||
                                  allowedOperations[AllowedOperations.Right_Current_Front_KnitIn_Knit] ||
                                  allowedOperations[AllowedOperations.Right_Current_Rear_KnitIn_Deliver] ||
                                  allowedOperations[AllowedOperations.Right_Current_Rear_KnitIn_Receive] ||
                                  allowedOperations[AllowedOperations.Right_Current_Rear_KnitIn_Knit];

        usableMask |= usableForKnittingIn ? PresserFootUsableMask.UsableAsKnittingIn : 0;

        // The item keeps the dictionary built above, so GetIfFunctionIsPossible answers from these
        // flags.
        dalranixData.availableTypes.Add( new McAttribPresserFootItem()
        {
          TypeID = presserFootTypeId,
          DeltaA = jsonItem.DeltaA,
          DeltaB = jsonItem.DeltaB,
          DeltaC = jsonItem.DeltaC,
          UsableMask = usableMask,
          AllowedOperationsOfPresserFoot = allowedOperations
        } );
      }

      foreach ( var jsonItem in jsonMcDb.Stollmachine.PresserFoot.PresserFoots )
      {
        // System numbers are 1-based, so System 3 goes to slot 2. A number outside 1..6 throws
        // IndexOutOfRangeException, because every array has six slots.
        var sysIdx = jsonItem.System - 1;

        // Names pass through GetPresserFootID, so an unknown name becomes NoPresserFoot.
        var defaultTypeFront = GetPresserFootID( jsonItem.DefaultFront );
        var defaultTypeRear = GetPresserFootID( jsonItem.DefaultRear );
        // The defaults go into both copies, so CompareClientDalranix returns true until a user
        // changes a mounted type.
        dalranixData.mountedTypesFront[sysIdx] = defaultTypeFront;
        dalranixData.mountedTypesRear[sysIdx] = defaultTypeRear;
        clientData.mountedTypesFront[sysIdx] = defaultTypeFront;
        clientData.mountedTypesRear[sysIdx] = defaultTypeRear;
        // Setting HasClientData lets Save write these defaults even if nobody edits them.
        HasClientData = true;

        // Types are appended in JSON order and duplicates are kept. An unknown or None name adds
        // NoPresserFoot, which then allows SetTypeID to leave that side empty.
        foreach ( var presserFootTypeFront in jsonItem.Front )
          dalranixData.possibleTypesFront[sysIdx].Add( GetPresserFootID( presserFootTypeFront ) );

        foreach ( var presserFootTypeRear in jsonItem.Rear )
          dalranixData.possibleTypesRear[sysIdx].Add( GetPresserFootID( presserFootTypeRear ) );
      }
    }

    #region IMcAttribPresserFoot interface

    /// <summary>
    /// Raised with MountedTypesFront or MountedTypesRear after a setter or SetTypeID changes client
    /// data. Load and CopyTo change data without raising it.
    /// </summary>
    public event EventHandler<EventArgs<PresserFootProperties>> DataChanged
    {
      add { dataChangedEvent.Add( value ); }
      remove { dataChangedEvent.Remove( value ); }
    }

    /// <summary>
    /// Returns the distinct IDs in the catalogue, in HashSet enumeration order, which is not
    /// guaranteed to follow catalogue order. NoPresserFoot never appears here, since the
    /// constructor skips it.
    /// </summary>
    public ReadOnlyCollection<PresserFootTypeId> PossibleTypeIDs()
    {
      var tempList = new HashSet<PresserFootTypeId>();
      foreach ( var availableType in dalranixData.availableTypes )
        tempList.Add( availableType.TypeID );

      return new ReadOnlyCollection<PresserFootTypeId>( tempList.ToList() );
    }

    /// <summary>
    /// Returns the distinct types mounted on any system and side of the client copy. Example: front
    /// slots all Type_UNut and rear slots all NoPresserFoot give two entries, Type_UNut and
    /// NoPresserFoot.
    /// </summary>
    public ReadOnlyCollection<PresserFootTypeId> PossibleMountedTypeIDs()
    {
      var tempList = new HashSet<PresserFootTypeId>();
      foreach ( var frontType in clientData.mountedTypesFront )
      {
        if ( !tempList.Contains( frontType ) )
          tempList.Add( frontType );
      }
      foreach ( var rearType in clientData.mountedTypesRear )
      {
        if ( !tempList.Contains( rearType ) )
          tempList.Add( rearType );
      }

      return new ReadOnlyCollection<PresserFootTypeId>( tempList.ToList() );
    }

    /// <summary>
    /// Front maps to the front lists and Rear to the rear lists; any other side or a system outside
    /// 1..6 gives an empty list.
    /// </summary>
    public ReadOnlyCollection<PresserFootTypeId> PossibleTypeIDs( IControlDataEnums.KnittingSystem sysNum, IControlDataEnums.NeedleBed side )
    {
      if ( sysNum >= IControlDataEnums.KnittingSystem.S1 && sysNum <= IControlDataEnums.KnittingSystem.S6 )
      {
        // The slot index is the enum value minus one, matching the 1-based System numbers handled
        // in the JSON constructor.
        var sysIdx = (int)sysNum - 1;
        if ( side == IControlDataEnums.NeedleBed.Front )
          return new ReadOnlyCollection<PresserFootTypeId>( dalranixData.possibleTypesFront[sysIdx] );
        if ( side == IControlDataEnums.NeedleBed.Rear )
          return new ReadOnlyCollection<PresserFootTypeId>( dalranixData.possibleTypesRear[sysIdx] );
      }

      return new ReadOnlyCollection<PresserFootTypeId>( new List<PresserFootTypeId>() );
    }

    public ReadOnlyCollection<PresserFootTypeId> PossibleTypesFront( IControlDataEnums.KnittingSystem sysNum )
      => PossibleTypeIDs( sysNum, IControlDataEnums.NeedleBed.Front );

    public ReadOnlyCollection<PresserFootTypeId> PossibleTypesRear( IControlDataEnums.KnittingSystem sysNum )
      => PossibleTypeIDs( sysNum, IControlDataEnums.NeedleBed.Rear );

    /// <summary>
    /// Returns NoPresserFoot for a system outside 1..6 or a side other than Front or Rear.
    /// </summary>
    public PresserFootTypeId GetTypeID( IControlDataEnums.KnittingSystem sysNum,
                                        IControlDataEnums.NeedleBed side )
    {
      if ( sysNum < IControlDataEnums.KnittingSystem.S1 ||
           sysNum > IControlDataEnums.KnittingSystem.S6 ||
           ( side != IControlDataEnums.NeedleBed.Front && side != IControlDataEnums.NeedleBed.Rear ) )
        return PresserFootTypeId.NoPresserFoot;

      var sysIdx = (int)sysNum - 1;

      // Past the guard, any side that is not Front is Rear.
      if ( side == IControlDataEnums.NeedleBed.Front )
        return clientData.mountedTypesFront[sysIdx];
      return clientData.mountedTypesRear[sysIdx];
    }
    /// <summary>
    /// The getter hands out the live client array, so writes into its elements skip DataChanged and
    /// undo recording.
    /// </summary>
    public PresserFootTypeId[] MountedTypesFront
    {
      get => clientData.mountedTypesFront;
      set
      {
        // The comparison is by array reference. Assigning the same array again is skipped, while a
        // new array with equal contents still records a task and raises DataChanged.
        if ( HasClientData && clientData.mountedTypesFront == value )
          return;

        HasClientData = true;
        // The task is added before the field is replaced, so the old array is passed as the undo
        // value.
        AddTransactionTask( clientData.mountedTypesFront, value, PresserFootProperties.MountedTypesFront );

        // Stores the caller's array itself, so later changes the caller makes to that array show
        // up here.
        clientData.mountedTypesFront = value;

        dataChangedEvent.FireEvent( this, new EventArgs<PresserFootProperties>( PresserFootProperties.MountedTypesFront ) );
      }
    }
    /// <summary>
    /// Follows the same rules as MountedTypesFront, applied to the rear array and the
    /// MountedTypesRear property.
    /// </summary>
    public PresserFootTypeId[] MountedTypesRear
    {
      get => clientData.mountedTypesRear;
      set
      {
        if ( HasClientData && clientData.mountedTypesRear == value )
          return;

        HasClientData = true;
        AddTransactionTask( clientData.mountedTypesRear, value, PresserFootProperties.MountedTypesRear );

        clientData.mountedTypesRear = value;

        dataChangedEvent.FireEvent( this, new EventArgs<PresserFootProperties>( PresserFootProperties.MountedTypesRear ) );
      }
    }
    /// <summary>
    /// Changes one slot in place and raises DataChanged, but unlike the setters it calls no
    /// AddTransactionTask. The call does nothing if the system or side is out of range, the type is
    /// neither in the catalogue nor NoPresserFoot, the side's possible list lacks the type, or the
    /// type is already mounted. Example: NoPresserFoot passes the catalogue check but is stored
    /// only if the JSON listed None or an unknown name for that side.
    /// </summary>
    public void SetTypeID( IControlDataEnums.KnittingSystem sysNum,
                           IControlDataEnums.NeedleBed side,
                           PresserFootTypeId typeID )
    {
      if ( sysNum < IControlDataEnums.KnittingSystem.S1 ||
           sysNum > IControlDataEnums.KnittingSystem.S6 ||
           ( side != IControlDataEnums.NeedleBed.Front && side != IControlDataEnums.NeedleBed.Rear ) ||
           ( dalranixData.availableTypes.All( e => e.TypeID != typeID ) &&
             typeID != PresserFootTypeId.NoPresserFoot ) )
        return;

      var sysIdx = (int)sysNum - 1;

      // The two side tests exclude each other, so at most one branch runs.
      if ( side == IControlDataEnums.NeedleBed.Front && dalranixData.possibleTypesFront[sysIdx].Any( e => e == typeID )
                                                    && clientData.mountedTypesFront[sysIdx] != typeID )
      {
        clientData.mountedTypesFront[sysIdx] = typeID;
        HasClientData = true;
        dataChangedEvent.FireEvent( this, new EventArgs<PresserFootProperties>( PresserFootProperties.MountedTypesFront ) );
      }
      else if ( side == IControlDataEnums.NeedleBed.Rear && dalranixData.possibleTypesRear[sysIdx].Any( e => e == typeID )
                                                           && clientData.mountedTypesRear[sysIdx] != typeID )
      {
        clientData.mountedTypesRear[sysIdx] = typeID;
        HasClientData = true;
        dataChangedEvent.FireEvent( this, new EventArgs<PresserFootProperties>( PresserFootProperties.MountedTypesRear ) );
      }
    }

    /// <summary>
    /// Returns the first catalogue item with the ID, or null when none matches; NoPresserFoot
    /// always gives null.
    /// </summary>
    public IMcAttribPresserFootItem GetPresserFootInfo( PresserFootTypeId typeID )
    {
      if ( dalranixData.availableTypes.All( e => e.TypeID != typeID ) )
        return null;

      return dalranixData.availableTypes.First( e => e.TypeID == typeID );
    }

    #endregion

    /// <summary>
    /// Kopiert die Daten vom Objekt an dieser Position in das übergebene Zielobjekt.
    /// </summary>
    /// <param name="destination">Das Zielobjekt in das die Daten kopiert werden.</param>
    public void CopyTo( IMcAttribPresserFoot destination )
    {
      // A null destination is ignored; a destination of any other IMcAttribPresserFoot type makes
      // the cast throw InvalidCastException.
      if ( destination == null ) return;
      var target = (McAttribPresserFoot)destination;

      // Both copies are rebuilt with new arrays, lists and items, so the target shares no
      // collections with this object. DataChanged subscribers are not copied.
      target.HasClientData = HasClientData;
      dalranixData.CopyTo( target.dalranixData );
      clientData.CopyTo( target.clientData );
    }

    /// <summary>
    /// Returns true when all six front and rear client slots equal the dalranixData slots, which
    /// hold the JSON defaults; it stops at the first difference. Both client arrays must hold at
    /// least six entries.
    /// </summary>
    public bool CompareClientDalranix()
    {
      for ( int i = 0; i < 6; i++ )
      {
        if ( clientData.mountedTypesFront[i] != dalranixData.mountedTypesFront[i] ||
             clientData.mountedTypesRear[i] != dalranixData.mountedTypesRear[i] )
          return false;
      }
      return true;
    }

    #region Implementation of IDataContractRef

    /// <summary>
    /// Replays a recorded task: Undo applies OldValue and any other process type applies NewValue.
    /// A task whose Property is not a PresserFootProperties is ignored, and an unlisted
    /// PresserFootProperties value throws. The MountedTypes cases go through the setters, so they
    /// raise DataChanged and call AddTransactionTask again.
    /// </summary>
    public void Process( IDataTaskRef dataTaskRef, ProcessType processType )
    {
      if ( dataTaskRef.Property is PresserFootProperties )
      {
        switch ( (PresserFootProperties)dataTaskRef.Property )
        {
          case PresserFootProperties.HasClientData: HasClientData = ( processType == ProcessType.Undo ) ? ( (IDataTaskRef<bool>)dataTaskRef ).OldValue : ( (IDataTaskRef<bool>)dataTaskRef ).NewValue; break;
          case PresserFootProperties.MountedTypesFront: MountedTypesFront = ( processType == ProcessType.Undo ) ? ( (IDataTaskRef<PresserFootTypeId[]>)dataTaskRef ).OldValue : ( (IDataTaskRef<PresserFootTypeId[]>)dataTaskRef ).NewValue; break;
          case PresserFootProperties.MountedTypesRear: MountedTypesRear = ( processType == ProcessType.Undo ) ? ( (IDataTaskRef<PresserFootTypeId[]>)dataTaskRef ).OldValue : ( (IDataTaskRef<PresserFootTypeId[]>)dataTaskRef ).NewValue; break;
          default: throw new ArgumentOutOfRangeException();
        }
      }
    }

    protected void AddTransactionTask<T>( T oldValue, T newValue, Enum property )
    {
      // Does nothing when TransactionManagerAccess.Instance is null.
      TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen( this, oldValue, newValue, property );
    }

    protected PresserFootTypeId GetPresserFootID( string presserFoot )
    {
      // None and any unknown name both map to NoPresserFoot, so a misspelled name in the JSON
      // reads as an empty slot.
      switch ( presserFoot )
      {
        case "None": return PresserFootTypeId.NoPresserFoot;
        case "Flat_Nut": return PresserFootTypeId.Type_FlacheNut;
        case "U_Nut": return PresserFootTypeId.Type_UNut;
        case "Deflecting_Left": return PresserFootTypeId.Type_AbweiserLinks;
        case "Deflecting_Right": return PresserFootTypeId.Type_AbweiserRechts;
        case "BindOff": return PresserFootTypeId.Type_Ketteln;
        case "TCS": return PresserFootTypeId.Type_S;
        case "Help_Left_Type_10": return PresserFootTypeId.Type10;
        default: return PresserFootTypeId.NoPresserFoot;
      }
    }

    /// <summary>
    /// Writes the front mounted types to attribute a0 and the rear ones to b0, plus v with the
    /// format number the schema asks for. Format -1 writes nothing, formats 2 and 3 write only when
    /// HasClientData is true, and any other number throws VersionNotFoundException. Returns the
    /// node if it has attributes or child elements, otherwise null.
    /// </summary>
    public YElement Save( IStorageSchema schema, YElement targetNode )
    {
      var ds = schema[StorageDataIdentifier.dataset297];
      switch ( ds )
      {
        case -1: break;
        case 2:
          if ( HasClientData )
          {
            if ( clientData.mountedTypesFront != null )
            {
              // Format 2 writes Type10 as Type10A; loading format 2 turns Type10A and Type10B back
              // into Type10.
              var presserFootValues = clientData.mountedTypesFront.ToString( ',' ).Replace( "Type10", "Type10A" );
              targetNode.SetAttributeValue( "a0", presserFootValues );
            }
            if ( clientData.mountedTypesRear != null )
            {
              var presserFootValues = clientData.mountedTypesRear.ToString( ',' ).Replace( "Type10", "Type10A" );
              targetNode.SetAttributeValue( "b0", presserFootValues );
            }
            // v is added only when the node already has an attribute, so a node with nothing
            // written can still come back as null.
            if ( targetNode.HasAttributes )
              targetNode.SetAttributeValue( "v", ds );
          }
          break;
        case 3:
          if ( HasClientData )
          {
            if ( clientData.mountedTypesFront != null )
              targetNode.SetAttributeValue( "a0", clientData.mountedTypesFront.ToString( ',' ) );
            if ( clientData.mountedTypesRear != null )
              targetNode.SetAttributeValue( "b0", clientData.mountedTypesRear.ToString( ',' ) );
            if ( targetNode.HasAttributes )
              targetNode.SetAttributeValue( "v", ds );
          }
          break;
        default: throw new VersionNotFoundException( GetType().FullName + ": " + ds );
      }

      return targetNode.HasAttributes || targetNode.HasElements ? targetNode : null;
    }
    /// <summary>
    /// Reads client data according to the node's version attribute and reports problems through
    /// FileReportWriter instead of throwing. The return value is true for every version, including
    /// an unsupported one.
    /// </summary>
    public bool Load( YElement node )
    {
      var version = node.VersionAttribute();
      switch ( version )
      {
        case 1:
          {
            var typesFrontList = new List<PresserFootTypeId>();
            var typesRearList = new List<PresserFootTypeId>();

            foreach ( var childNode in node.Elements() )
            {
              // Format 1 handles child elements named a0 and b0; any other child name is reported
              // as ignored.
              switch ( childNode.Name.LocalName )
              {
                case "a0":
                  for ( var atribute = node.AttribIteratorXmlKindFirst(); atribute != XmlKind.Undefined; atribute = node.AttribIteratorXmlKindNext() )
                  {
                    switch ( atribute )
                    {
                      // other version: case PresserFootAttribute.DecreaseCharge: (no such attribute here)
                      // other version: if ( !node.AttribIteratorValue( out string value ) || !Enum.TryParse( value, out PresserFootTypeId presserFootTypeId ) )
                      // other version: FileReportWriter.AddError( node.Name.LocalName, atribute, FileReport.ErrorType.InvalidValue );
                      // other version: else
                      // other version: typesFrontList.Add( presserFootTypeId );
                      // other version: break;
                    }
                  }
                  break;
                case "b0":
                  for ( var atribute = node.AttribIteratorXmlKindFirst(); atribute != XmlKind.Undefined; atribute = node.AttribIteratorXmlKindNext() )
                  {
                    switch ( atribute )
                    {
                      // other version: case PresserFootAttribute.DecreaseCharge: (no such attribute here)
                      // other version: if ( !node.AttribIteratorValue( out string value ) || !Enum.TryParse( value, out PresserFootTypeId presserFootTypeId ) )
                      // other version: FileReportWriter.AddError( node.Name.LocalName, atribute, FileReport.ErrorType.InvalidValue );
                      // other version: else
                      // other version: typesRearList.Add( presserFootTypeId );
                      // other version: break;
                    }
                  }
                  break;
                default:
                  FileReportWriter.AddWarning( node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored );
                  break;
              }
            }

            if ( typesFrontList.Any() )
            {
              for ( int i = 1; i <= typesFrontList.Count; i++ )
              {
                if ( Enum.TryParse( i.ToString(), out IControlDataEnums.KnittingSystem ks ) )
                  clientData.mountedTypesFront[i - 1] = typesFrontList[i - 1];
              }
              HasClientData = true;
            }

            if ( typesRearList.Any() )
            {
              for ( int i = 1; i <= typesRearList.Count; i++ )
              {
                if ( Enum.TryParse( i.ToString(), out IControlDataEnums.KnittingSystem ks ) )
                  clientData.mountedTypesRear[i - 1] = typesRearList[i - 1];
              }
              HasClientData = true;
            }
          }
          break;
        case 2:
          // Walks the attributes in order: v is skipped, a0 and b0 are parsed, and any other
          // attribute is reported as ignored.
          for ( var atribute = node.AttribIteratorXmlKindFirst(); atribute != XmlKind.Undefined; atribute = node.AttribIteratorXmlKindNext() )
          {
            switch ( atribute )
            {
              case XmlKind.v:
                continue;
              case XmlKind.a0:
                if ( !node.AttribIteratorValue( out string values0 ) )
                {
                  FileReportWriter.AddError( node.Name.LocalName, atribute, FileReport.ErrorType.InvalidValue );
                  continue;
                }
                // The Type10A and Type10B spellings are turned back into Type10 before parsing.
                values0 = values0.Replace( "Type10A", "Type10" );
                values0 = values0.Replace( "Type10B", "Type10" );
                // The parse writes straight into the client field. Format 2 sets HasClientData
                // even after reporting a parse error.
                if ( !values0.TryParse( ',', out clientData.mountedTypesFront ) )
                  FileReportWriter.AddError( node.Name.LocalName, atribute, FileReport.ErrorType.InvalidValue );
                HasClientData = true;
                continue;
              case XmlKind.b0:
                if ( !node.AttribIteratorValue( out string values1 ) )
                {
                  FileReportWriter.AddError( node.Name.LocalName, atribute, FileReport.ErrorType.InvalidValue );
                  continue;
                }
                values1 = values1.Replace( "Type10A", "Type10" );
                values1 = values1.Replace( "Type10B", "Type10" );
                if ( !values1.TryParse( ',', out clientData.mountedTypesRear ) )
                  FileReportWriter.AddError( node.Name.LocalName, atribute, FileReport.ErrorType.InvalidValue );
                HasClientData = true;
                continue;
            }
            FileReportWriter.AddWarning( node.Name.LocalName, atribute, FileReport.WarningType.ValueIgnored );
          }
          break;
        case 3:
          for ( var atribute = node.AttribIteratorXmlKindFirst(); atribute != XmlKind.Undefined; atribute = node.AttribIteratorXmlKindNext() )
          {
            switch ( atribute )
            {
              case XmlKind.v:
                continue;
              case XmlKind.a0:
                // Format 3 keeps the names unchanged and, unlike format 2, leaves HasClientData
                // alone when reading or parsing fails.
                if ( !node.AttribIteratorValue( out string values0 ) || !values0.TryParse( ',', out clientData.mountedTypesFront ) )
                {
                  FileReportWriter.AddError( node.Name.LocalName, atribute, FileReport.ErrorType.InvalidValue );
                  continue;
                }
                HasClientData = true;
                continue;
              case XmlKind.b0:
                if ( !node.AttribIteratorValue( out string values1 ) || !values1.TryParse( ',', out clientData.mountedTypesRear ) )
                {
                  FileReportWriter.AddError( node.Name.LocalName, atribute, FileReport.ErrorType.InvalidValue );
                  continue;
                }
                HasClientData = true;
                continue;
            }
            // Only attributes that the switch does not handle reach this line, because every case
            // ends in continue.
            FileReportWriter.AddWarning( node.Name.LocalName, atribute, FileReport.WarningType.ValueIgnored );
          }
          break;
        default:
          // An unsupported version leaves client data untouched and is reported rather than
          // thrown.
          FileReportWriter.AddError( node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported );
          break;
      }

      return true;
    }

    #endregion

    /// <summary>
    /// Six mounted slots per side, one per knitting system, all starting as NoPresserFoot; these
    /// arrays are what the MountedTypes properties expose.
    /// </summary>
    internal class ClientMcData
    {
      public PresserFootTypeId[] mountedTypesFront;
      public PresserFootTypeId[] mountedTypesRear;

      public ClientMcData()
      {
        mountedTypesFront = new PresserFootTypeId[6];
        mountedTypesRear = new PresserFootTypeId[6];

        for ( int i = 0; i < 6; i++ )
        {
          mountedTypesFront[i] = PresserFootTypeId.NoPresserFoot;
          mountedTypesRear[i] = PresserFootTypeId.NoPresserFoot;
        }
      }

      public void CopyTo( ClientMcData target )
      {
        // Gives the target new six-slot arrays and copies the values in, so source and target
        // share no arrays; the source arrays need at least six entries.
        target.mountedTypesFront = new PresserFootTypeId[6];
        target.mountedTypesRear = new PresserFootTypeId[6];
        for ( int i = 0; i < 6; i++ )
        {
          target.mountedTypesFront[i] = this.mountedTypesFront[i];
          target.mountedTypesRear[i] = this.mountedTypesRear[i];
        }
      }
    }

    /// <summary>
    /// Holds the JSON defaults for mounted types, the per-system lists of types each side may hold,
    /// and the catalogue of available types.
    /// </summary>
    internal class DalranixMcData
    {
      public PresserFootTypeId[] mountedTypesFront;
      public PresserFootTypeId[] mountedTypesRear;
      public List<PresserFootTypeId>[] possibleTypesFront;
      public List<PresserFootTypeId>[] possibleTypesRear;
      public List<IMcAttribPresserFootItem> availableTypes;

      public DalranixMcData()
      {
        mountedTypesFront = new PresserFootTypeId[6];
        mountedTypesRear = new PresserFootTypeId[6];
        possibleTypesFront = new List<PresserFootTypeId>[6];
        possibleTypesRear = new List<PresserFootTypeId>[6];
        availableTypes = new List<IMcAttribPresserFootItem>();

        for ( int i = 0; i < 6; i++ )
        {
          mountedTypesFront[i] = PresserFootTypeId.NoPresserFoot;
          mountedTypesRear[i] = PresserFootTypeId.NoPresserFoot;
          possibleTypesFront[i] = new List<PresserFootTypeId>();
          possibleTypesRear[i] = new List<PresserFootTypeId>();
        }
      }

      public void CopyTo( DalranixMcData target )
      {
        target.mountedTypesFront = new PresserFootTypeId[6];
        target.mountedTypesRear = new PresserFootTypeId[6];
        target.possibleTypesFront = new List<PresserFootTypeId>[6];
        target.possibleTypesRear = new List<PresserFootTypeId>[6];
        target.availableTypes = new List<IMcAttribPresserFootItem>();
        this.mountedTypesFront.CopyTo( target.mountedTypesFront, 0 );
        this.mountedTypesRear.CopyTo( target.mountedTypesRear, 0 );
        for ( int i = 0; i < 6; i++ )
        {
          // Each per-system list is copied into a new List, so later additions to one object do
          // not show in the other.
          target.possibleTypesFront[i] = new List<PresserFootTypeId>( this.possibleTypesFront[i] );
          target.possibleTypesRear[i] = new List<PresserFootTypeId>( this.possibleTypesRear[i] );
        }
        // Items are rebuilt through McAttribPresserFootItem.CopyTo, which also copies
        // AllowedOperationsOfPresserFoot.
        foreach ( var available in this.availableTypes )
        {
          var item = new McAttribPresserFootItem();
          available.CopyTo( item );
          target.availableTypes.Add( item );
        }
      }
    }
  }
}
