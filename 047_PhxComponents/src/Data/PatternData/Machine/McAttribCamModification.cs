/*
 * Tracks which cam modifications a machine supports and which ones the user has turned on, for
 * each combination of knitting system, needle bed and carriage direction. The machine-database
 * constructor fills the supported map. Every combination gets Standard, and newer databases add
 * the entries from the exclusion list. The Set methods first check a request against that
 * supported map. They then write to the user map, record an undo task, set the client-data flag,
 * mark the pattern collection modified and raise DataChanged. Process replays recorded tasks on
 * undo and redo through the same public methods. Save and Load persist only the user side, in
 * schema versions 1 to 3.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Framework;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.Data.PatternData.Machine
{
  /// <summary>
  /// Holds two maps keyed by the packed key from McAttribCamModificationItem.CreateKey:
  /// dalranixData lists what each system, needle bed and carriage direction can support, and
  /// clientData lists what the user has switched on. Valid checks read only dalranixData, and Has
  /// checks read only clientData.
  /// </summary>
  internal class McAttribCamModification : IMcAttribCamModification, IDataContractRef, IDataContract
  {
    /// <summary>
    /// Owning attribute object. It supplies DbVersion in the constructor and System.SysCount for
    /// the HasAny and CanMachine properties. Its own parent supplies the pattern collection that is
    /// marked modified. The Set and Remove paths reach it through null-conditional access, but the
    /// HasAny and CanMachine properties dereference it directly.
    /// </summary>
    private readonly McAttrib                   parent;
    /// <summary>
    /// Backing field for HasClientData. Remove, Load and the copy methods write it directly, which
    /// skips the undo task and the event that the property setter produces.
    /// </summary>
    private          bool                       hasClientData;
    private readonly DalranixMcData                dalranixData  = new DalranixMcData();
    private readonly ClientMcData               clientData = new ClientMcData();
    /// <summary>
    /// Stores the DataChanged handlers. Each change raises it with the CamModificationProperties
    /// value that describes what changed.
    /// </summary>
    private readonly WeakEvent                  dataChangedEvent = new WeakEvent();
    public           event EventHandler<EventArgs<CamModificationProperties>> DataChanged
    {
      add    => dataChangedEvent.Add(value);
      remove => dataChangedEvent.Remove(value);
    }

    /// <summary>
    /// Controls whether Save writes anything. Save emits nothing while this is false, even if the
    /// user map has entries.
    /// </summary>
    private bool HasClientData
    {
      get => hasClientData;
      set
      {
        // Assigning the current value is a no-op, so repeated assignments neither record duplicate
        // undo steps nor raise repeated events.
        if ( hasClientData == value )
          return;

        // The undo task is recorded before the field changes, so it captures the real old value.
        AddTransactionTask( hasClientData, value, CamModificationProperties.HasClientData );
        hasClientData = value;
        dataChangedEvent.FireEvent( this, new EventArgs<CamModificationProperties>( CamModificationProperties.HasClientData ) );
      }
    }

    /// <summary>
    /// With this constructor dalranixData stays empty, so every validity check returns false and
    /// SetCamModification refuses all input until CopyTo fills it.
    /// </summary>
    public McAttribCamModification( McAttrib mcAttrib )
    {
      parent = mcAttrib;
    }

    /// <summary>
    /// Builds the supported map from the machine database reader. Client data starts empty.
    /// </summary>
    public McAttribCamModification( JsonMcDbReader jsonMcDb, McAttrib parent )
    {
      this.parent = parent;

      // Systems and needle beds are numbered from 1 and cast straight to the enums, so the enum
      // values must match these 1-based counts.
      var exclusions = jsonMcDb.Stollmachine.CamModifications;
      var systems    = jsonMcDb.Stollmachine.Base.SysCount;
      var nebes      = jsonMcDb.Stollmachine.Base.NBCount;

      // For example, 2 systems and 2 needle beds produce 2 × 2 × 2 = 8 keys, each holding only
      // Standard.
      for ( var sys = 1; sys <= systems; sys++ )
      {
        for ( var neb = 1; neb <= nebes; neb++ )
        {
          // Despite the variable names, both keys use the same needle bed. keyFront is the
          // RightToLeft direction and keyRear is the LeftToRight direction.
          var keyFront = McAttribCamModificationItem.CreateKey( ( KnittingSystem )sys, ( NeedleBed )neb, CarriageDirection.RightToLeft );
          var keyRear  = McAttribCamModificationItem.CreateKey( ( KnittingSystem )sys, ( NeedleBed )neb, CarriageDirection.LeftToRight );

          var data = new McAttribCamModificationItem { Key = keyFront };
          data.AddCamModification( CamModification.Standard );
          dalranixData.camModifications[keyFront] = data;

          var dataRear = new McAttribCamModificationItem { Key = keyRear };
          dataRear.AddCamModification( CamModification.Standard );
          dalranixData.camModifications[keyRear] = dataRear;
        }
      }

      // Databases below this version stop here, so only Standard is supported and the exclusion
      // list is never read.
      if ( parent.DbVersion < new System.Version( 12, 1, 1 ) )
        return;

      // Each exclusion names one modification type and a list of (system, bed, side) string
      // triples that say where it applies.
      foreach ( var exclusion in exclusions.CamModifications )
      {
        foreach ( var camSystem in exclusion.CamSystems )
        {
          for ( var sys = 1; sys <= systems; sys++ )
          {
            // "SX" matches every system, and "S" followed by a number matches that one system. For
            // example, "S2" on a 3-system machine adds entries only when sys is 2.
            if ( camSystem.Item1 != "SX" && camSystem.Item1 != $"S{sys}" )
              continue;

            // Unknown bed or side strings leave these flags false, so no key is touched for that
            // triple.
            var front    = camSystem.Item2 == "Front" || camSystem.Item2 == "FrontRear";
            var rear     = camSystem.Item2 == "Rear" || camSystem.Item2 == "FrontRear";
            var left     = camSystem.Item3 == "Left" || camSystem.Item3 == "LeftRight";
            var right    = camSystem.Item3 == "Right" || camSystem.Item3 == "LeftRight";

            // When the feature flag is on, DevoreOneSystem is also added to the front bed, even
            // for triples that name only Rear.
            if ( exclusion.CamModificationType == CamModification.DevoreOneSystem && Features.IsFeatureEnabled( FeatureKind.FixMear10181FrontNeedleBed ) )
              front = true;

            // Left maps to CarriageDirection.RightToLeft and right maps to CarriageDirection.LeftToRight. Each
            // of the four blocks below creates its key if the first loop did not already add it.
            if ( front && left )
            {
              var key = McAttribCamModificationItem.CreateKey( ( KnittingSystem )sys, NeedleBed.Front, CarriageDirection.RightToLeft );
              if ( !dalranixData.camModifications.TryGetValue( key, out var data ) )
              {
                data            = new McAttribCamModificationItem { Key = key };
                dalranixData.camModifications[key] = data;
              }

              dalranixData.camModifications[key].AddCamModification( exclusion.CamModificationType );
            }
            if ( front && right )
            {
              var key = McAttribCamModificationItem.CreateKey( ( KnittingSystem )sys, NeedleBed.Front, CarriageDirection.LeftToRight );
              if ( !dalranixData.camModifications.TryGetValue( key, out var data ) )
              {
                data            = new McAttribCamModificationItem { Key = key };
                dalranixData.camModifications[key] = data;
              }

              dalranixData.camModifications[key].AddCamModification( exclusion.CamModificationType );
            }
            if ( rear && left )
            {
              var key = McAttribCamModificationItem.CreateKey( ( KnittingSystem )sys, NeedleBed.Rear, CarriageDirection.RightToLeft );
              if ( !dalranixData.camModifications.TryGetValue( key, out var data ) )
              {
                data            = new McAttribCamModificationItem { Key = key };
                dalranixData.camModifications[key] = data;
              }

              dalranixData.camModifications[key].AddCamModification( exclusion.CamModificationType );
            }
            if ( rear && right )
            {
              var key = McAttribCamModificationItem.CreateKey( ( KnittingSystem )sys, NeedleBed.Rear, CarriageDirection.LeftToRight );
              if ( !dalranixData.camModifications.TryGetValue( key, out var data ) )
              {
                data            = new McAttribCamModificationItem { Key = key };
                dalranixData.camModifications[key] = data;
              }

              dalranixData.camModifications[key].AddCamModification( exclusion.CamModificationType );
            }
          }
        }
      }

      // The constructor ends with both standard-knitting flags off, the same state that
      // ClearClientData leaves.
      clientData.UseDevore1SystemModificatedSystemsForStandardKnitting = false;
      clientData.UseFlexPlyModificatedSystemsForStandardKnitting       = false;
    }

    /// <summary>
    /// Builds a user map that has an entry for every supported key. Each entry is a clone of the
    /// supported item after ResetAllCamModifications. The map is installed through
    /// ReloadCamModifications, so the whole replacement is a single undo step and HasClientData
    /// ends up false.
    /// </summary>
    public void InitCamModifications()
    {
      var resetClientData = new Dictionary<int, McAttribCamModificationItem>();
      
      foreach ( var camExclusion in dalranixData.camModifications )
      {
        // Cloning keeps the supported items in dalranixData untouched by the reset.
        var copy = camExclusion.Value.PhxClone();
        copy.ResetAllCamModifications();
        resetClientData.Add( camExclusion.Key, copy );
      }
      
      ReloadCamModifications( resetClientData.ToArray() );
    }

    /// <summary>
    /// Empties the user map and turns off both flags. It records no undo task, raises no event and
    /// leaves hasClientData unchanged.
    /// </summary>
    public void ClearClientData()
    {
      clientData.Clear();
      clientData.UseDevore1SystemModificatedSystemsForStandardKnitting = false;
      clientData.UseFlexPlyModificatedSystemsForStandardKnitting       = false;
    }

    /// <summary>
    /// Copies only the user side and the client-data flag, leaving the target's supported map as it
    /// is. A target that is not a McAttribCamModification is silently ignored.
    /// </summary>
    public void CopyToCamModifications( IMcAttribCamModification camModifications )
    {
      if ( camModifications is McAttribCamModification mcAttribCamModification)
      {
        this.clientData.CopyTo( mcAttribCamModification.clientData );
        mcAttribCamModification.hasClientData = this.hasClientData;
      }

    }

    /// <summary>
    /// Returns the CamModifications of the user item stored for the key, or null when the user has
    /// never set anything on that system, bed and direction.
    /// </summary>
    [CanBeNull]
    public IReadOnlyList<CamModification> UsedCamModifications( KnittingSystem systemNumber, NeedleBed needleBed, CarriageDirection carriageDirection )
    {
      var key = McAttribCamModificationItem.CreateKey( systemNumber, needleBed, carriageDirection );

      if ( clientData.camModifications.TryGetValue( key, out var data ) )
        return data.CamModifications;

      return null;
    }

    /// <summary>
    /// Same lookup as UsedCamModifications, but it reads the supported map, so it returns null for
    /// combinations the machine database did not list.
    /// </summary>
    [CanBeNull]
    public IReadOnlyList<CamModification> ValidCamModifications( KnittingSystem systemNumber, NeedleBed needleBed, CarriageDirection carriageDirection )
    {
      var key = McAttribCamModificationItem.CreateKey( systemNumber, needleBed, carriageDirection );

      if ( dalranixData.camModifications.TryGetValue( key, out var data ) ) 
        return data.CamModifications;

      return null;
    }
    /// <summary>
    /// Returns true if either needle bed supports the modification. Through the next overload, this
    /// means any of the four bed and direction keys.
    /// </summary>
    public bool IsCamModificationValid( KnittingSystem systemNumber, CamModification camModification )
      => IsCamModificationValid( systemNumber, NeedleBed.Front, camModification ) || IsCamModificationValid( systemNumber, NeedleBed.Rear, camModification );
    public bool IsCamModificationValid( KnittingSystem systemNumber, NeedleBed needleBed, CamModification camModification )
      => IsCamModificationValid( systemNumber, needleBed, CarriageDirection.RightToLeft, camModification ) || IsCamModificationValid( systemNumber, needleBed, CarriageDirection.LeftToRight, camModification );
    public bool IsCamModificationValid( KnittingSystem systemNumber, NeedleBed needleBed, CarriageDirection carriageDirection, CamModification camModification )
    {
      // DevoreOneSystem on the front bed is rejected whatever the map holds, unless the feature
      // flag is on. This matches the extra front entries that the constructor adds under the same
      // flag.
      if ( camModification == CamModification.DevoreOneSystem && needleBed == NeedleBed.Front && !Features.IsFeatureEnabled( FeatureKind.FixMear10181FrontNeedleBed ) )
        return false;

      var          key = McAttribCamModificationItem.CreateKey( systemNumber, needleBed, carriageDirection );

      return dalranixData.camModifications.TryGetValue( key, out var data ) && data.HasCamModification( camModification );
    }
    /// <summary>
    /// Same fan-out as IsCamModificationValid, but it reads the user map and has no feature-flag
    /// check.
    /// </summary>
    public bool HasCamModification( KnittingSystem systemNumber, CamModification camModification )
      => HasCamModification( systemNumber, NeedleBed.Front, camModification ) || HasCamModification( systemNumber, NeedleBed.Rear, camModification );
    public bool HasCamModification( KnittingSystem systemNumber, NeedleBed needleBed, CamModification camModification )
      => HasCamModification( systemNumber, needleBed, CarriageDirection.RightToLeft, camModification ) || HasCamModification( systemNumber, needleBed, CarriageDirection.LeftToRight, camModification );
    public bool HasCamModification( KnittingSystem systemNumber, NeedleBed needleBed, CarriageDirection carriageDirection, CamModification camModification )
    {
      var key = McAttribCamModificationItem.CreateKey( systemNumber, needleBed, carriageDirection );
      
      return clientData.camModifications.TryGetValue( key, out var data ) && data.HasCamModification( camModification );
    }
    /// <summary>
    /// The non-short-circuit &amp; ensures both directions are attempted. The result is true only
    /// if both succeed; for example, if LeftToRight is supported but RightToLeft is not, the first
    /// is still set and false is returned.
    /// </summary>
    public bool SetCamModification( KnittingSystem systemNumber, NeedleBed needleBed, CamModification camModification )
    {
      var outcome0 = SetCamModification( systemNumber, needleBed, CarriageDirection.LeftToRight, camModification );
      var outcome1 = SetCamModification( systemNumber, needleBed, CarriageDirection.RightToLeft, camModification );

      return outcome0 & outcome1;
    }
    /// <summary>
    /// Covers all four bed and direction keys of the system. It returns true only if all four were
    /// set.
    /// </summary>
    public bool SetCamModification( KnittingSystem systemNumber, CamModification camModification )
    {
      var outcome0 = SetCamModification( systemNumber, NeedleBed.Front, camModification );
      var outcome1 = SetCamModification( systemNumber, NeedleBed.Rear, camModification );

      return outcome0 & outcome1;
    }

    public bool SetCamModification( KnittingSystem systemNumber, NeedleBed needleBed, CarriageDirection carriageDirection, CamModification camModification )
    {
      var          key = McAttribCamModificationItem.CreateKey( systemNumber, needleBed, carriageDirection );

      // CreateKey signals an unusable combination with -1, and such a combination is refused
      // before any lookup.
      if ( key == -1 )
        return false;
      
      // Only modifications listed in the supported map (and permitted by the front-bed devore
      // rule) can reach the user map.
      if ( !IsCamModificationValid( systemNumber, needleBed, carriageDirection, camModification ) )
        return false;

      // User items are created on first use, so a key that has never been set has no entry in
      // clientData.
      if ( !clientData.camModifications.TryGetValue( key, out var data ) )
      {
        data            = new McAttribCamModificationItem { Key = key };
        clientData.camModifications[key] = data;
      }

      // The key and modification pair is stored as the old value, with default as the new value.
      // Process reads OldValue for both undo and redo.
      AddTransactionTask( new KeyValuePair<int, CamModification>( key, camModification ), default, CamModificationProperties.AddCamModification );

      data.AddCamModification( camModification );
      // On the first change this also records its own HasClientData task, so undoing can turn the
      // flag off again.
      HasClientData = true;
      parent?.parent?.PatternCollection?.SetModified();
      dataChangedEvent.FireEvent( this, new EventArgs<CamModificationProperties>( CamModificationProperties.AddCamModification ) );

      return true;
    }

    /// <summary>
    /// Tries every modification in the list, because |= does not short-circuit. It returns true if
    /// at least one was accepted.
    /// </summary>
    public bool SetCamModification( KnittingSystem systemNumber, NeedleBed needleBed, CarriageDirection carriageDirection, IReadOnlyList<CamModification> camModifications )
    {
      var outcome = false;

      foreach ( var camModification in camModifications )
        outcome |= SetCamModification( systemNumber, needleBed, carriageDirection, camModification);

      if ( outcome )
        parent?.parent?.PatternCollection?.SetModified();

      return outcome;
    }

    /// <summary>
    /// Acts only when a user item exists and reports that it removed the modification. Otherwise it
    /// records nothing, raises nothing and does not mark the pattern modified. The emptied item
    /// stays in the map.
    /// </summary>
    public void RemoveCamModification( KnittingSystem systemNumber, NeedleBed needleBed, CarriageDirection carriageDirection, CamModification camModification )
    {
      var key = McAttribCamModificationItem.CreateKey( systemNumber, needleBed, carriageDirection );
      
      if ( clientData.camModifications.TryGetValue( key, out var data ) && data.RemoveCamModification( camModification ) )
      {
        AddTransactionTask( new KeyValuePair<int, CamModification>( key, camModification ), default, CamModificationProperties.RemoveCamModification );
        dataChangedEvent.FireEvent( this, new EventArgs<CamModificationProperties>( CamModificationProperties.RemoveCamModification ) );
        parent?.parent?.PatternCollection?.SetModified();
        // Sets the field directly, so this path records no HasClientData undo task and raises no
        // HasClientData event.
        hasClientData = true;
      }
    }
    /// <summary>
    /// Removes from both beds and, through the next overload, from both directions, which covers
    /// all four keys.
    /// </summary>
    public void RemoveCamModification( KnittingSystem systemNumber, CamModification camModification )
    {
      RemoveCamModification( systemNumber, NeedleBed.Front, camModification );
      RemoveCamModification( systemNumber, NeedleBed.Rear, camModification );
    }
    public void RemoveCamModification( KnittingSystem systemNumber, NeedleBed needleBed, CamModification camModification )
    {
      RemoveCamModification( systemNumber, needleBed, CarriageDirection.LeftToRight, camModification );
      RemoveCamModification( systemNumber, needleBed, CarriageDirection.RightToLeft, camModification );
    }
    /// <summary>
    /// Records an undo step and raises an event for every modification that was really removed.
    /// The modified flag is set only if at least one was really removed.
    /// </summary>
    public void RemoveCamModification( KnittingSystem systemNumber, NeedleBed needleBed, CarriageDirection carriageDirection, IEnumerable<CamModification> camModifications )
    {
      // Each element of the list is handled independently. Elements that are not present are
      // skipped without a task or an event.
      var key = McAttribCamModificationItem.CreateKey( systemNumber, needleBed, carriageDirection );

      if ( clientData.camModifications.TryGetValue( key, out var data ) )
      {
        var hasChanged = false;

        foreach ( var camModification in camModifications )
        {
          if ( !data.RemoveCamModification( camModification ) )
            continue;

          AddTransactionTask( new KeyValuePair<int, CamModification>( key, camModification ), default, CamModificationProperties.RemoveCamModification );
          dataChangedEvent.FireEvent( this, new EventArgs<CamModificationProperties>( CamModificationProperties.RemoveCamModification ) );

          hasChanged = true;
        }

        if ( hasChanged )
        {
          parent?.parent?.PatternCollection?.SetModified();
          hasClientData = true;
        }
      }
    }

    /// <summary>
    /// Replaces the whole user map as one undo step. It snapshots the old entries, clears the map,
    /// sets HasClientData to false, adds clones of the given entries, and records the before and
    /// after arrays.
    /// </summary>
    private void ReloadCamModifications( KeyValuePair<int, McAttribCamModificationItem>[] camModifications )
    {
      var currentData = clientData.camModifications.ToArray();
      clientData.camModifications.Clear();
      // This runs before the new entries are added, so after a reload the flag is false and Save
      // writes nothing until a later change sets it again.
      HasClientData                    = false;

      foreach ( var kvp in camModifications )
        clientData.camModifications.Add( kvp.Key, kvp.Value.PhxClone() );

      var newData = clientData.camModifications.ToArray();

      AddTransactionTask( currentData, newData, CamModificationProperties.ReloadCamModification );

      dataChangedEvent.FireEvent( this, new EventArgs<CamModificationProperties>( CamModificationProperties.ReloadCamModification ) );
    }

    /// <summary>
    /// Replays a recorded task in the given direction. Tasks whose Property is not a
    /// CamModificationProperties are ignored. The Add, Remove and HasClientData cases use direct
    /// casts, so a task with the wrong payload type throws. The other cases use pattern checks and
    /// skip such tasks.
    /// </summary>
    public void Process( IDataTaskRef dataTaskRef, ProcessType processType )
    {
      if ( !( dataTaskRef.Property is CamModificationProperties currentCamModificationProperty ) )
        return;

      if ( processType == ProcessType.Undo )
      {
        // ReSharper disable once UseDeconstructionOnParameter
        switch ( currentCamModificationProperty )
        {
          case CamModificationProperties.HasClientData:
            HasClientData = ( (IDataTaskRef<bool>)dataTaskRef ).OldValue;
            break;
          case CamModificationProperties.AddCamModification:
          case CamModificationProperties.RemoveCamModification:
            // The pair holds the packed key and the modification. The throwaway item exists only
            // so its SystemNumber, NeedleBed and CarriageDirection properties unpack that key.
            var camModification = ( (IDataTaskRef<KeyValuePair<int, CamModification>>)dataTaskRef ).OldValue;
            // ReSharper disable once UseDeconstruction
            var key        = new McAttribCamModificationItem { Key = camModification.Key };
            var camValue   = camModification.Value;
            // Undoing an add removes the modification. Undoing a remove sets it again, which
            // rechecks validity against the supported map.
            if ( currentCamModificationProperty == CamModificationProperties.AddCamModification )
              RemoveCamModification( key.SystemNumber, key.NeedleBed, key.CarriageDirection, camValue );
            else
              SetCamModification( key.SystemNumber, key.NeedleBed, key.CarriageDirection, camValue );

            break;
          case CamModificationProperties.ReloadCamModification:
            // Undo restores the snapshot taken before the reload. A missing snapshot leaves the
            // map unchanged.
            if ( ( dataTaskRef is IDataTaskRef<KeyValuePair<int, McAttribCamModificationItem>[]> tmpDataTaskRef3 ) && tmpDataTaskRef3.OldValue != null )
              ReloadCamModifications( tmpDataTaskRef3.OldValue );
            break;
          case CamModificationProperties.EnableDevoreSysForKnittingFlag:
            if ( ( dataTaskRef is IDataTaskRef<bool> tmpDataTaskRef5 ) )
              UseDevore1SystemModificatedSystemsForStandardKnitting = tmpDataTaskRef5.OldValue;

            break;
          case CamModificationProperties.EnableFlexPlyForKnittingFlag:
            if ( ( dataTaskRef is IDataTaskRef<bool> tmpDataTaskRef6 ) )
              UseFlexPlyModificatedSystemsForStandardKnitting = tmpDataTaskRef6.OldValue;

            break;
        }
      }
      else if ( processType == ProcessType.Redo )
      {
        // ReSharper disable once UseDeconstructionOnParameter
        switch ( currentCamModificationProperty )
        {
          case CamModificationProperties.HasClientData:
            HasClientData = ( (IDataTaskRef<bool>)dataTaskRef ).NewValue;
            break;
          case CamModificationProperties.AddCamModification:
          case CamModificationProperties.RemoveCamModification:
            // Redo also reads OldValue, because add and remove tasks keep their pair in the
            // old-value slot and store default as the new value.
            var camModification = ( (IDataTaskRef<KeyValuePair<int, CamModification>>)dataTaskRef ).OldValue;
            // ReSharper disable once UseDeconstruction
            var key        = new McAttribCamModificationItem { Key = camModification.Key };
            var camValue   = camModification.Value;
            if ( currentCamModificationProperty == CamModificationProperties.AddCamModification )
              SetCamModification( key.SystemNumber, key.NeedleBed, key.CarriageDirection, camValue );
            else
              RemoveCamModification( key.SystemNumber, key.NeedleBed, key.CarriageDirection, camValue );

            break;
          case CamModificationProperties.ReloadCamModification:
            if ( ( dataTaskRef is IDataTaskRef<KeyValuePair<int, McAttribCamModificationItem>[]> tmpDataTaskRef3 ) && tmpDataTaskRef3.NewValue != null )
              ReloadCamModifications( tmpDataTaskRef3.NewValue );
            break;
          case CamModificationProperties.EnableDevoreSysForKnittingFlag:
            if ( ( dataTaskRef is IDataTaskRef<bool> tmpDataTaskRef5 ) )
              UseDevore1SystemModificatedSystemsForStandardKnitting = tmpDataTaskRef5.NewValue;

            break;
          case CamModificationProperties.EnableFlexPlyForKnittingFlag:
            if ( ( dataTaskRef is IDataTaskRef<bool> tmpDataTaskRef6 ) )
              UseFlexPlyModificatedSystemsForStandardKnitting = tmpDataTaskRef6.NewValue;

            break;
        }
      }
    }

    /// <summary>
    /// Does nothing when TransactionManagerAccess.Instance is null. Otherwise the manager decides
    /// whether a transaction is open and stores the task with this object as its owner.
    /// </summary>
    protected void AddTransactionTask<T>( T oldValue, T newValue, Enum property )
    {
      TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen<T>( this, oldValue, newValue, property );
    }

    /// <summary>
    /// Deep-copies the supported items and the user items into the target. The target must
    /// be a McAttribCamModification, or the cast throws.
    /// </summary>
    public void CopyTo( IMcAttribCamModification destination )
    {
      if ( destination == null )
        return;

      var typedDestination = (McAttribCamModification)destination;
      typedDestination.hasClientData = hasClientData;
      // DalranixMcData.CopyTo uses Dictionary.Add, which throws on a duplicate key. The target's
      // supported map must therefore be empty, as it is after the single-argument constructor.
      dalranixData.CopyTo(typedDestination.dalranixData);
      // The target's user dictionary is replaced rather than merged, so its previous user entries
      // are dropped.
      clientData.CopyTo( typedDestination.clientData);
    }

    /// <summary>
    /// Applies to both carriage directions of the given bed.
    /// </summary>
    public bool SetDevore1System( KnittingSystem systemNumber, NeedleBed needleBed )
        => SetCamModification( systemNumber, needleBed, CamModification.DevoreOneSystem );
    public void RemoveDevore1System( KnittingSystem systemNumber, NeedleBed needleBed )
        => RemoveCamModification( systemNumber, needleBed, CamModification.DevoreOneSystem);
    public bool HasDevore1System( KnittingSystem systemNumber, NeedleBed needleBed )
        => HasCamModification( systemNumber, CamModification.DevoreOneSystem );

    /// <summary>
    /// The setter always records a task and raises the event, even when the value does not change.
    /// The event fires before the new value is stored, so a handler that reads this property sees
    /// the old value.
    /// </summary>
    public bool UseDevore1SystemModificatedSystemsForStandardKnitting 
    {
      get => clientData.UseDevore1SystemModificatedSystemsForStandardKnitting;
      set
      {
          AddTransactionTask(clientData.UseDevore1SystemModificatedSystemsForStandardKnitting, value, CamModificationProperties.EnableDevoreSysForKnittingFlag);
          dataChangedEvent.FireEvent(this, new EventArgs<CamModificationProperties>(CamModificationProperties.EnableDevoreSysForKnittingFlag));
          clientData.UseDevore1SystemModificatedSystemsForStandardKnitting = value;
          HasClientData = true;
      }
    }

    /// <summary>
    /// True if any system has DevoreOneSystem turned on for either direction of either bed.
    /// </summary>
    public bool HasAnyDevoreOneSystemModification => HasAnyDevoreOneSystemModificationFront || HasAnyDevoreOneSystemModificationRear;
    public bool HasAnyDevoreOneSystemModificationFront
    {
      get
      {
        // Systems are counted from 1 to SysCount, matching the numbering used when the supported
        // map was built.
        var systems = parent.System.SysCount;
        for ( var sys = 1; sys <= systems; sys++ )
        {
          if ( HasCamModification( (KnittingSystem)sys, NeedleBed.Front, CamModification.DevoreOneSystem ) )
            return true;
        }
        return false;
      }
    }
    public bool HasAnyDevoreOneSystemModificationRear
    {
      get
      {
        var systems = parent.System.SysCount;
        for ( var sys = 1; sys <= systems; sys++ )
        {
          if ( HasCamModification( (KnittingSystem)sys, NeedleBed.Rear, CamModification.DevoreOneSystem ) )
            return true;
        }
        return false;
      }
    }
    /// <summary>
    /// True if at least one system supports DevoreOneSystem on some bed and direction. This makes
    /// the front-bed feature-flag rule apply here too.
    /// </summary>
    public bool CanMachineBeModificatedToDevoreOneSystem
    {
      get
      {
        var systems = parent.System.SysCount;
        for ( var sys = 1; sys <= systems; sys++ )
        {
          if ( IsCamModificationValid( (KnittingSystem)sys, CamModification.DevoreOneSystem ) )
            return true;
        }

        return false;
      }
    }

    /// <summary>
    /// Sets FlexPly on all four bed and direction keys of the system. It returns true only if every
    /// key accepted it.
    /// </summary>
    public bool SetFlexPly( KnittingSystem systemNumber )
      => SetCamModification( systemNumber, CamModification.FlexPly );
    public void RemoveFlexPly( KnittingSystem systemNumber )
      => RemoveCamModification( systemNumber, CamModification.FlexPly );
    public bool HasFlexPly( KnittingSystem systemNumber )
      => HasCamModification( systemNumber, CamModification.FlexPly );

    /// <summary>
    /// Same pattern as the devore flag: it always records and raises the event, fires before the
    /// value is stored, then sets HasClientData.
    /// </summary>
    public bool UseFlexPlyModificatedSystemsForStandardKnitting
    {
      get => clientData.UseFlexPlyModificatedSystemsForStandardKnitting;
      set
      {
        AddTransactionTask( clientData.UseFlexPlyModificatedSystemsForStandardKnitting, value, CamModificationProperties.EnableFlexPlyForKnittingFlag );
        dataChangedEvent.FireEvent( this, new EventArgs<CamModificationProperties>( CamModificationProperties.EnableFlexPlyForKnittingFlag ) );
        clientData.UseFlexPlyModificatedSystemsForStandardKnitting = value;
        HasClientData = true;
      }
    }

    /// <summary>
    /// Uses the system-level Has overload, so a FlexPly entry on any bed or direction counts.
    /// </summary>
    public bool HasAnyFlexPlySystemModification
    {
      get
      {
        var systems = parent.System.SysCount;
        for ( var sys = 1; sys <= systems; sys++ )
        {
          if ( HasCamModification( (KnittingSystem)sys, CamModification.FlexPly ) )
            return true;
        }

        return false;
      }
    }

    /// <summary>
    /// True if any system supports FlexPly on some bed and direction.
    /// </summary>
    public bool CanMachineBeModificatedToFlexPly
    {
      get
      {
        var systems = parent.System.SysCount;
        for ( var sys = 1; sys <= systems; sys++ )
        {
          if ( IsCamModificationValid( (KnittingSystem)sys, CamModification.FlexPly ) )
            return true;
        }

        return false;
      }
    }

    /// <summary>
    /// Returns false as soon as a user item has no supported counterpart or is not Equal to it.
    /// Supported keys with no user item are not checked, so an empty user map returns true.
    /// </summary>
    public bool CompareClientDalranix()
    {
      foreach ( var kvp in clientData.camModifications )
      {
        if ( !dalranixData.camModifications.ContainsKey( kvp.Key ) || !dalranixData.camModifications[kvp.Key].Equals( kvp.Value ) )
          return false;
      }

      return true;
    }

    /// <summary>
    /// Supported modifications, keyed by the packed key. After the constructor they are changed
    /// only by CopyTo into an empty instance.
    /// </summary>
    internal class DalranixMcData
    {
      public Dictionary<int, McAttribCamModificationItem> camModifications = new Dictionary<int, McAttribCamModificationItem>();

      public void CopyTo( DalranixMcData target )
      {
        foreach ( var value in camModifications )
        {
          // Each item is copied into a fresh instance, so the two supported maps share no items.
          var copy = new McAttribCamModificationItem();
          camModifications[value.Key].CopyTo( copy );
          target.camModifications.Add( value.Key, copy );
        }
      }
    }

    /// <summary>
    /// The user's selections, plus two flags that Save writes in schema versions 2 and 3.
    /// </summary>
    internal class ClientMcData
    {
      public Dictionary<int, McAttribCamModificationItem> camModifications = new Dictionary<int, McAttribCamModificationItem>();

      public bool UseDevore1SystemModificatedSystemsForStandardKnitting { get; set; }
      public bool UseFlexPlyModificatedSystemsForStandardKnitting { get; set; }

      public void CopyTo( ClientMcData target )
      {
        // This copies the dictionary and clones each item, so the target is independent.
        target.camModifications                                          = camModifications.ToDictionary( kvp => kvp.Key, kvp => kvp.Value.PhxClone() );
        target.UseDevore1SystemModificatedSystemsForStandardKnitting     = UseDevore1SystemModificatedSystemsForStandardKnitting;
        target.UseFlexPlyModificatedSystemsForStandardKnitting           = UseFlexPlyModificatedSystemsForStandardKnitting;
      }

      /// <summary>
      /// Resets everything this object holds, both the dictionary and the two flags.
      /// </summary>
      public void Clear()
      {
        camModifications.Clear();
        UseDevore1SystemModificatedSystemsForStandardKnitting = false;
        UseFlexPlyModificatedSystemsForStandardKnitting       = false;
      }
    }

    #region Load/Save

    /// <summary>
    /// The schema value for this data set picks the layout. Each higher version adds one element:
    /// version 1 writes the n0 entries, version 2 adds n1 with the devore flag, and version 3 adds
    /// n2 with the FlexPly flag. Version -1 writes nothing, and any other value throws.
    /// </summary>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        switch (schema[StorageDataIdentifier.dataset312])
        {
            case 1:
                if (hasClientData == true)
                {
                    // Stores the schema version on the node, where Load's VersionAttribute reads
                    // it back to choose the matching branch.
                    targetNode.SetAttributeValue((XmlKind)17582, schema[StorageDataIdentifier.dataset312]);
                    foreach (var pair in clientData.camModifications)
                    {
                        // Each user entry becomes an n0 element that carries the packed key and
                        // contains an s0 child, which the item fills.
                        var elementName0 = new YElement("n0");
                        elementName0.SetAttributeValue("a0", pair.Key);
                        var elementName00 = new YElement("s0");
                        pair.Value.Save(schema, elementName00);
                        elementName0.Add(elementName00);
                        targetNode.Add(elementName0);
                    }
                }
                break;
            case 2:
                if (hasClientData == true)
                {
                    targetNode.SetAttributeValue((XmlKind)17582, schema[StorageDataIdentifier.dataset312]);
                    foreach (var pair in clientData.camModifications)
                    {
                        var elementName0 = new YElement("n0");
                        elementName0.SetAttributeValue("a0", pair.Key);
                        var elementName00 = new YElement("s0");
                        pair.Value.Save(schema, elementName00);
                        elementName0.Add(elementName00);
                        targetNode.Add(elementName0);
                    }
                    {
                        var elementName1 = new YElement("n1");
                        elementName1.SetAttributeValue("a1", clientData.UseDevore1SystemModificatedSystemsForStandardKnitting);
                        targetNode.Add(elementName1);
                    }
                }
                break;
            case 3:
                if (hasClientData == true)
                {
                    targetNode.SetAttributeValue((XmlKind)17582, schema[StorageDataIdentifier.dataset312]);
                    foreach (var pair in clientData.camModifications)
                    {
                        var elementName0 = new YElement("n0");
                        elementName0.SetAttributeValue("a0", pair.Key);
                        var elementName00 = new YElement("s0");
                        pair.Value.Save(schema, elementName00);
                        elementName0.Add(elementName00);
                        targetNode.Add(elementName0);
                    }
                    {
                        var elementName1 = new YElement("n1");
                        elementName1.SetAttributeValue("a1", clientData.UseDevore1SystemModificatedSystemsForStandardKnitting);
                        targetNode.Add(elementName1);
                    }
                    {
                        var elementName2 = new YElement("n2");
                        elementName2.SetAttributeValue("a2", clientData.UseFlexPlyModificatedSystemsForStandardKnitting);
                        targetNode.Add(elementName2);
                    }
                }
                break;
            case -1:
                break;
            default:
                throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset312].ToString());
        }
        // Returns null when nothing was written, for example when hasClientData is false, so the
        // caller can leave the node out.
        return (!targetNode.HasAttributes && !targetNode.HasElements) ? null : targetNode;
    }
    /// <summary>
    /// Every known version first clears the user data and then rebuilds it from the child elements.
    /// An unsupported version adds a report error and still returns true, leaving the current user
    /// data unchanged.
    /// </summary>
    public bool Load(YElement node)
    {
        switch (node.VersionAttribute())
        {
            case -1:
                // A node without a usable version is reported as a wrong node, and the load fails
                // with nothing changed.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                ClearClientData();
                foreach ( var element0 in node.Elements() )
                {
                    if ( element0.Name.LocalName == "n0" )
                    {
                        var modificationItem = new McAttribCamModificationItem();
                        var camItem = element0.Elements("s0");
                        // An n0 entry without an s0 child, or whose item fails to load, aborts the
                        // whole load with false. Entries read before it remain in the map.
                        if ( !( camItem.FirstOrDefault() is YElement firstOrDefault ) || !modificationItem.Load( firstOrDefault ) )
                            return false;

                        // The flag is set before the key is parsed, so an entry whose key is
                        // missing or is not an integer is dropped but still marks the data as
                        // present.
                        hasClientData = true;
                        var key = element0.Attribute( ( (XmlKind)2160649 ).ToString() );
                        if ( key != null && int.TryParse( key.Value, out var keyValue ) )
                            clientData.camModifications[keyValue] = modificationItem;
                    }
                    else
                        FileReportWriter.AddWarning(node.Name.LocalName, element0.Name.LocalName, FileReport.WarningType.ValueIgnored);
                }
                break;
            case 2:
                ClearClientData();
                foreach ( var element0 in node.Elements() )
                {
                    switch ( element0.Name.LocalName )
                    {
                        case "n0":
                            var modificationItem = new McAttribCamModificationItem();
                            var camItem = element0.Elements("s0");
                            if ( !( camItem.FirstOrDefault() is YElement firstOrDefault ) || !modificationItem.Load( firstOrDefault ) )
                                return false;

                            hasClientData = true;
                            var key = element0.Attribute( ( (XmlKind)2160649 ).ToString() );
                            if ( key != null && int.TryParse( key.Value, out var keyValue ) )
                                clientData.camModifications[keyValue] = modificationItem;
                            
                            break;
                        case "n1":
                            // Any n1 element marks the data as present, even if its attribute is
                            // missing or not a valid boolean. In that case the flag keeps the
                            // false value set by ClearClientData.
                            hasClientData = true;
                            var tmpAttribute5 = element0.Attribute( ( (XmlKind)2160798 ).ToString() );
                            if ( tmpAttribute5 != null && bool.TryParse( tmpAttribute5.Value, out var tmpValue5 ) )
                                clientData.UseDevore1SystemModificatedSystemsForStandardKnitting = tmpValue5;
                            break;
                        default:
                            FileReportWriter.AddWarning( node.Name.LocalName, element0.Name.LocalName, FileReport.WarningType.ValueIgnored );
                            break;
                    }
                }
                break;
            case 3:
                ClearClientData();
                foreach ( var element0 in node.Elements() )
                {
                    switch ( element0.Name.LocalName )
                    {
                        case "n0":
                            var modificationItem = new McAttribCamModificationItem();
                            var camItem = element0.Elements("s0");
                            if ( !( camItem.FirstOrDefault() is YElement firstOrDefault ) || !modificationItem.Load( firstOrDefault ) )
                                return false;

                            hasClientData = true;
                            var key = element0.Attribute( ( (XmlKind)2160649 ).ToString() );
                            if ( key != null && int.TryParse( key.Value, out var keyValue ) )
                                clientData.camModifications[keyValue] = modificationItem;
                            
                            break;
                        case "n1":
                            hasClientData = true;
                            var tmpAttribute5 = element0.Attribute( ( (XmlKind)2160798 ).ToString() );
                            if ( tmpAttribute5 != null && bool.TryParse( tmpAttribute5.Value, out var tmpValue5 ) )
                                clientData.UseDevore1SystemModificatedSystemsForStandardKnitting = tmpValue5;
                            break;
                        // Only version 3 reads n2. An n2 element under version 2 falls to the
                        // default case and is reported as ignored.
                        case "n2":
                            hasClientData = true;
                            var tmpAttribute6 = element0.Attribute( ( (XmlKind)2160947 ).ToString() );
                            if ( tmpAttribute6 != null && bool.TryParse( tmpAttribute6.Value, out var tmpValue6 ) )
                                clientData.UseFlexPlyModificatedSystemsForStandardKnitting = tmpValue6;
                            break;
                        default:
                            FileReportWriter.AddWarning( node.Name.LocalName, element0.Name.LocalName, FileReport.WarningType.ValueIgnored );
                            break;
                    }
                }
                break;
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                break;
        }
        return true;
    }

    #endregion
  }
}
