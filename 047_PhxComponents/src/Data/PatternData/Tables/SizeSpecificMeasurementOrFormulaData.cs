/*
 * Holds one size-specific value pair, a shape size id and a length in centimetres, as kept in the
 * list of a measurement-or-formula table item. When a setter changes a value, it records the old
 * and new value as a transaction task, marks the owning table modified and fires Changed. Process
 * replays those tasks for undo or redo by writing back through the same setters. The owner is set
 * through Relocate and is null while the pair is detached; then no task is recorded and no table
 * is marked. Save and Load map both values to and from a storage node under version 1.
 */
using System.Data;
using Phx.Components.Infrastructure;
namespace Phx.Components.Data.PatternData.Tables;

internal class SizeSpecificMeasurementOrFormulaData : ISizeSpecificMeasurementOrFormulaData
{
  /// <summary>
  /// Table told of every change; null while the pair is in no item's list, which also stops
  /// AddTransactionTask from recording anything.
  /// </summary>
  private TableRefBase? modifyParent;

  private Guid shapeSizeId;

  private double lengthInCm;

  private readonly WeakEvent changedEvent = new();

  #region Constructor

  public SizeSpecificMeasurementOrFormulaData(TableRefBase? modifyParent)
  {
    this.modifyParent = modifyParent;
  }

  #endregion

  #region ISizeSpecificMeasurementOrFormulaData implementation

  public void CopyTo(ISizeSpecificMeasurementOrFormulaData target)
  {
    target.ShapeSizeId = shapeSizeId;
    target.LengthInCm = lengthInCm;
  }

  public event EventHandler<EventArgs<SizeSpecificMeasurementOrFormulaDataProperties>>? Changed
  {
    add => changedEvent.Add(value);
    remove => changedEvent.Remove(value);
  }

  public Guid ShapeSizeId
  {
    get => shapeSizeId;
    set
    {
      // Equal values return early, so assigning the same id again records no undo step and fires
      // no Changed.
      if (!shapeSizeId.Equals(value))
      {
        // Called before the field is overwritten so the task captures the previous value.
        AddTransactionTask(shapeSizeId, value, SizeSpecificMeasurementOrFormulaDataProperties.ShapeSizeId);
        shapeSizeId = value;
        modifyParent?.SetModified();
        FireChangedEvent(SizeSpecificMeasurementOrFormulaDataProperties.ShapeSizeId);
      }
    }
  }

  public double LengthInCm
  {
    get => lengthInCm;
    set
    {
      // Double.Equals treats NaN as equal to NaN, so assigning NaN over NaN is also a no-op.
      if (!lengthInCm.Equals(value))
      {
        AddTransactionTask(lengthInCm, value, SizeSpecificMeasurementOrFormulaDataProperties.LengthInCm);
        lengthInCm = value;
        modifyParent?.SetModified();
        FireChangedEvent(SizeSpecificMeasurementOrFormulaDataProperties.LengthInCm);
      }
    }
  }

  #endregion 

  /// <summary>
  /// The owning item calls this when it adds or removes the pair, so later edits are reported to
  /// whichever table now holds it.
  /// </summary>
  internal void Relocate(TableRefBase? modifyEnqueue) =>
    modifyParent = modifyEnqueue;

  #region ChangedEvent

  private void FireChangedEvent(SizeSpecificMeasurementOrFormulaDataProperties property)
  {
    changedEvent.FireEvent(this, new EventArgs<SizeSpecificMeasurementOrFormulaDataProperties>(property));
  }

  #endregion

  #region AddTransactionTask

  private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
  {
    // The property enum stored with the task tells Process which setter to replay it through.
    if (modifyParent != null)
      TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
  }

  #endregion

  #region IDataContractRef implementation

  /// <summary>
  /// Undo writes OldValue and redo writes NewValue back through the public setter, so the table is
  /// marked modified and Changed fires again. A task whose Property belongs to another enum type is
  /// ignored, while an unknown member of this enum throws.
  /// </summary>
  public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
  {
    if (dataTaskRef.Property is SizeSpecificMeasurementOrFormulaDataProperties value)
    {
      switch (value)
      {
        case SizeSpecificMeasurementOrFormulaDataProperties.ShapeSizeId:
          // The cast holds because the ShapeSizeId setter always records its task with Guid
          // values.
          ShapeSizeId = processType == ProcessType.Undo ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
          break;
        case SizeSpecificMeasurementOrFormulaDataProperties.LengthInCm:
          LengthInCm = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }

  #endregion

  #region IDataContract implementation

  /// <summary>
  /// Default values are left out: an empty id or a length of exactly 0.0 writes no attribute.
  /// Example: empty id and length 12.5 give only t1 = 12.5 plus Version = 1. If neither value is
  /// written, no Version is added and null is returned, so a default pair leaves nothing in the
  /// file.
  /// </summary>
  public YElement? Save(IStorageSchema schema, YElement targetNode)
  {
    // Names chosen (no file gives this version's): t0 the shape size id, t1 the length in cm.
    var version = schema[StorageDataIdentifier.dataset223];
    switch (version)
    {
      // A schema version of -1 means this data is not stored at all.
      case -1:
        return null;
      case 1:
        if (shapeSizeId != Guid.Empty)
          targetNode.SetAttributeValue(XmlKind.t0, shapeSizeId);
        if (!lengthInCm.Equals(0.0))
          targetNode.SetAttributeValue(XmlKind.t1, lengthInCm);
        if (targetNode.HasAttributes || targetNode.HasElements)
          targetNode.SetAttributeValue(XmlKind.Version, version);
        break;
      default:
        throw new VersionNotFoundException(GetType().FullName + ": " + version);
    }
    return targetNode.HasAttributes ? targetNode : null;
  }

  public bool Load(YElement node)
  {
    // Any version other than 1, a missing one included, is reported as unsupported and makes Load
    // return false.
    if (node.VersionAttribute() == 1)
    {
      for (var attribIterator = node.AttribIteratorXmlKindFirst(); attribIterator != XmlKind.Invalid; attribIterator = node.AttribIteratorXmlKindNext())
      {
        switch (attribIterator)
        {
          case XmlKind.Version:
            break;
          case XmlKind.t0:
            // Values are parsed straight into the fields, bypassing the setters, so loading
            // records no task and fires no event. On a failed parse Guid.TryParse leaves the field
            // as Guid.Empty; the error is reported and loading goes on.
            if (!node.AttribIteratorValue(out string? strShapeSizeId) || !Guid.TryParse(strShapeSizeId, out shapeSizeId))
              FileReportWriter.AddError(node.Name.LocalName, attribIterator, FileReport.ErrorType.InvalidValue, false);
            break;
          case XmlKind.t1:
            if (!node.AttribIteratorValue(out lengthInCm))
              FileReportWriter.AddError(node.Name.LocalName, attribIterator, FileReport.ErrorType.InvalidValue, false);
            break;
          default:
            // Unknown attributes only raise a warning, so they do not stop the load.
            FileReportWriter.AddWarning(node.Name.LocalName, attribIterator, FileReport.WarningType.ValueIgnored);
            break;
        }
      }
    }
    else
    {
      FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
      return false;
    }
    return true;
  }

  #endregion 
}
