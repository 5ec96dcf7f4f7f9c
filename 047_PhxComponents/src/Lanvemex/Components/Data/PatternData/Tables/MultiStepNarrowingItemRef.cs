/*
 * MultiStepNarrowingItemRef stores one step of a multi-step narrowing: distance, look, overlap
 * width, index, stepping row index and side. Each setter records an undo task when a parent is
 * attached, tells that parent it was modified and raises Changed. Process replays recorded tasks
 * for undo or redo through the same setters. Save writes version 1 attributes, leaving out values
 * that match the field defaults, and Load reads them straight into the fields. Relocate swaps the
 * parent, and with it whether edits are tracked.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
  #region Interface
  #endregion


  /// <summary>
  /// In the debugger the item shows as stepping row index, then index, then distance.
  /// </summary>
  [DebuggerDisplay("MultiStepNarrowingItemRef: {steppingRowIndex}.{index} = {distance}")]
  class MultiStepNarrowingItemRef : IMultiStepNarrowingItemRef, IDataContractRef
  {
    #region Constructors------------------
    /// <summary>
    /// modifyParent may be null. A detached item still stores values and raises Changed but records
    /// no transaction tasks and reports no modification.
    /// </summary>
    public MultiStepNarrowingItemRef(IModifyEnqueue? modifyParent)
    {
      this.modifyParent = modifyParent;
    }
    #endregion----------------------------
    #region Methods-----------------------
    /// <summary>
    /// Copies all six values through the target's setters. modifyParent and Changed subscribers
    /// stay with each object.
    /// </summary>
    public void CopyTo(IMultiStepNarrowingItemRef target)
    {
      target.Distance = distance;
      target.ShapeNarrowingLook = shapeNarrowingLook;
      target.ShapeOverlapWidthNarrowing = shapeOverlapWidthNarrowing;
      target.Index = index;
      target.SteppingRowIndex = steppingRowIndex;
      target.Side = side;
    }

    #endregion

    #region Event-------------------------
    /// <summary>
    /// Event args carry which property changed, so one handler can serve every property.
    /// </summary>
    public event EventHandler<EventArgs<MultiStepNarrowingItemRefProperties>> Changed
    {
      add { this.changedEvent.Add(value); }
      remove { this.changedEvent.Remove(value); }
    }
    #endregion

    #region Values------------------------
    /// <summary>
    /// Every setter below does nothing when the value is equal. Otherwise it records the old and
    /// new value first, then assigns the field. After that it calls SetModified on the parent and
    /// fires Changed, so handlers observe the new value.
    /// </summary>
    public short Distance
    {
      get { return distance; }
      set
      {
        if (distance != value)
        {
          AddTransactionTask(distance, value, MultiStepNarrowingItemRefProperties.Distance);
          distance = value;
          modifyParent?.SetModified();
          FireChangedEvent(MultiStepNarrowingItemRefProperties.Distance);
        }
      }
    }

    public ShapeNarrowingLook ShapeNarrowingLook
    {
      get { return shapeNarrowingLook; }
      set
      {
        if (shapeNarrowingLook != value)
        {
          AddTransactionTask(shapeNarrowingLook, value, MultiStepNarrowingItemRefProperties.ShapeNarrowingLook);
          shapeNarrowingLook = value;
          modifyParent?.SetModified();
          FireChangedEvent(MultiStepNarrowingItemRefProperties.ShapeNarrowingLook);
        }
      }
    }

    public ShapeOverlapWidthNarrowing ShapeOverlapWidthNarrowing
    {
      get { return shapeOverlapWidthNarrowing; }
      set
      {
        if (shapeOverlapWidthNarrowing != value)
        {
          AddTransactionTask(shapeOverlapWidthNarrowing, value, MultiStepNarrowingItemRefProperties.ShapeOverlapWidthNarrowing);
          shapeOverlapWidthNarrowing = value;
          modifyParent?.SetModified();
          FireChangedEvent(MultiStepNarrowingItemRefProperties.ShapeOverlapWidthNarrowing);
        }
      }
    }

    public MultiStepSide Side
    {
      get { return side; }
      set
      {
        if (side != value)
        {
          AddTransactionTask(side, value, MultiStepNarrowingItemRefProperties.Side);
          side = value;
          modifyParent?.SetModified();
          FireChangedEvent(MultiStepNarrowingItemRefProperties.Side);
        }
      }
    }

    /// <summary>
    /// Index and SteppingRowIndex are unsigned, so neither can hold a negative value.
    /// </summary>
    public ushort Index
    {
      get { return index; }
      set
      {
        if (index != value)
        {
          AddTransactionTask(index, value, MultiStepNarrowingItemRefProperties.Index);
          index = value;
          modifyParent?.SetModified();
          FireChangedEvent(MultiStepNarrowingItemRefProperties.Index);
        }
      }
    }

    public ushort SteppingRowIndex
    {
      get { return steppingRowIndex; }
      set
      {
        if (steppingRowIndex != value)
        {
          AddTransactionTask(steppingRowIndex, value, MultiStepNarrowingItemRefProperties.SteppingRowIndex);
          steppingRowIndex = value;
          modifyParent?.SetModified();
          FireChangedEvent(MultiStepNarrowingItemRefProperties.SteppingRowIndex);
        }
      }
    }
    #endregion


    #region Access----------------------
    /// <summary>
    /// Compares the six stored values one by one. Parent and subscribers play no part, so two items
    /// under different parents can be equal.
    /// </summary>
    public bool IsEqual(IMultiStepNarrowingItemRef other)
    {
      return (
        (distance == other.Distance) &&
        (shapeNarrowingLook == other.ShapeNarrowingLook) &&
        (shapeOverlapWidthNarrowing == other.ShapeOverlapWidthNarrowing) &&
        (index == other.Index) &&
        (steppingRowIndex == other.SteppingRowIndex) &&
        (side == other.Side));
    }
    #endregion

    #region Function--------------------
    /// <summary>
    /// Later edits report to and are tracked through the new parent. Passing null stops both
    /// SetModified calls and transaction recording.
    /// </summary>
    internal void Relocate(IModifyEnqueue? newParent)
    {
      modifyParent = newParent;
    }
    #endregion

    #region Methods-----------------------
    /// <summary>
    /// Called by each setter only after the field has been updated.
    /// </summary>
    void FireChangedEvent(MultiStepNarrowingItemRefProperties property)
    {
      changedEvent.FireEvent(this, new EventArgs<MultiStepNarrowingItemRefProperties>(property));
    }
    #endregion

    #region Events------------------------
    /// <summary>
    /// Tracking depends on having a parent. With no parent, or with no transaction manager
    /// instance, the change is applied but cannot be undone.
    /// </summary>
    void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
      if (modifyParent != null)
      {
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
      }
    }



    // IDataContractRef
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      // A task whose Property is not a MultiStepNarrowingItemRefProperties value becomes null
      // through the as-cast and is ignored.
      switch (dataTaskRef.Property as MultiStepNarrowingItemRefProperties?)
      {
        case null:
          break;
        case MultiStepNarrowingItemRefProperties.Distance:
          // Undo uses OldValue and any other process type uses NewValue. The typed cast must match
          // the property's type, for example short for Distance and ushort for Index. Because the
          // value goes through the setter, Changed fires and the parent is marked modified.
          Distance = processType == ProcessType.Undo ? ((IDataTaskRef<short>)dataTaskRef).OldValue : ((IDataTaskRef<short>)dataTaskRef).NewValue;
          break;
        case MultiStepNarrowingItemRefProperties.ShapeNarrowingLook:
          ShapeNarrowingLook = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeNarrowingLook>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeNarrowingLook>)dataTaskRef).NewValue;
          break;
        case MultiStepNarrowingItemRefProperties.ShapeOverlapWidthNarrowing:
          ShapeOverlapWidthNarrowing = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeOverlapWidthNarrowing>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeOverlapWidthNarrowing>)dataTaskRef).NewValue;
          break;
        case MultiStepNarrowingItemRefProperties.Index:
          Index = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
          break;
        case MultiStepNarrowingItemRefProperties.SteppingRowIndex:
          SteppingRowIndex = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
          break;
        case MultiStepNarrowingItemRefProperties.Side:
          Side = processType == ProcessType.Undo ? ((IDataTaskRef<MultiStepSide>)dataTaskRef).OldValue : ((IDataTaskRef<MultiStepSide>)dataTaskRef).NewValue;
          break;

        default:
          // Reached only for an enum value that none of the cases above handles.
          throw new ArgumentOutOfRangeException();
      }
    }


    // File Storeage
    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
      // A version of -1 means this dataset is not part of the schema, so nothing is written and
      // null is returned.
      int version = schema[StorageDataIdentifier.dataset014];
      if (version != -1)
      {
        switch (version)
        {
          case 1:
            // Fields equal to their defaults are skipped, so Load leaves them at the value a new
            // instance already has. For example, distance 0 and shapeOverlapWidthNarrowing One are
            // omitted.
            if (distance != 0)
              targetNode.SetAttributeValue("s0", distance);

            // The look is written whatever its value, and so is the side below.
            if (true /* shapeNarrowingLook != ShapeNarrowingLook.Undefined: other version, ShapeNarrowingLook holds no Undefined */)
              targetNode.SetAttributeValue("s2", shapeNarrowingLook);

            if (shapeOverlapWidthNarrowing != ShapeOverlapWidthNarrowing.One)
              targetNode.SetAttributeValue("s3", shapeOverlapWidthNarrowing);

            if (index != 0)
              targetNode.SetAttributeValue("s4", index);

            if (true /* side != MultiStepSide.None: other version, MultiStepSide holds no None */)
              targetNode.SetAttributeValue("s5", side);

            if (steppingRowIndex != 0)
              targetNode.SetAttributeValue("s6", steppingRowIndex);

            // Because s2 and s5 are always written, a version 1 save always sets v and returns the
            // node rather than null.
            if (targetNode.HasAttributes || targetNode.HasElements)
              targetNode.SetAttributeValue("v", version);

            break;
          default:
            throw new VersionNotFoundException(GetType().FullName + ": " + version);
        }
        return targetNode.HasAttributes ? targetNode : null;
      }
      return null;
    }


    public bool Load(YElement node)
    {
      // Any version other than 1 is reported as unsupported and returns false without changing
      // fields.
      int version = node.VersionAttribute();
      if (version == 1)
      {
        // Each recognised attribute is written straight into its field, so loading bypasses the
        // setters, records no undo tasks and raises no Changed event.
        for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
        {
          switch (xmlKind)
          {
            case XmlKind.Version:
              continue;

            // Id attributes are skipped without raising a warning.
            case XmlKind.Id: continue; // obsolete

            case XmlKind.Distance:
              if (node.AttribIteratorValue(out distance)) continue;
              FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
              continue;

            case XmlKind.ShapeNarrowingLook:
              // Enum values are read as text and parsed with Enum.TryParse. When either the read
              // or the parse fails, an InvalidValue error is reported and the loop moves to the
              // next attribute.
              if (node.AttribIteratorValue(out string? valueShapeNarrowingLook) && Enum.TryParse(valueShapeNarrowingLook, out shapeNarrowingLook)) continue;
              FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
              continue;

            case XmlKind.ShapeOverlapWidthNarrowing:
              if (node.AttribIteratorValue(out string? valueShapeOverlapWidthNarrowing) && Enum.TryParse(valueShapeOverlapWidthNarrowing, out shapeOverlapWidthNarrowing)) continue;
              FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
              continue;

            case XmlKind.Index:
              if (node.AttribIteratorValue(out index)) continue;
              FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
              continue;

            case XmlKind.Side:
              if (node.AttribIteratorValue(out string? valueSide) && Enum.TryParse(valueSide, out side)) continue;
              FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
              continue;

            case XmlKind.SteppingRowIndex:
              if (node.AttribIteratorValue(out steppingRowIndex)) continue;
              FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
              continue;
          }
          // Only attribute kinds that none of the cases handles end up here and are reported as
          // ignored. Load still returns true.
          FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
        }
      }
      else
      {
        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
        return false;
      }
      return true;
    }
    #endregion

    #region Member------------------------
    /// <summary>
    /// Not readonly, because Relocate replaces it.
    /// </summary>
    IModifyEnqueue? modifyParent;
    readonly WeakEvent changedEvent = new WeakEvent();

    short distance;
    ShapeNarrowingLook shapeNarrowingLook;
    /// <summary>
    /// One is the default here, matching the value that Save leaves out, so an absent s3 attribute
    /// reads back as One.
    /// </summary>
    ShapeOverlapWidthNarrowing shapeOverlapWidthNarrowing = ShapeOverlapWidthNarrowing.One;
    ushort index;

    ushort steppingRowIndex;
    MultiStepSide side;
    #endregion
  }
}
