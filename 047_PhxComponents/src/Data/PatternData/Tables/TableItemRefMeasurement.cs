/*
 * Implements the measurement kind of measurement-or-formula table item. The shared base keeps
 * description, colour, shape type control id, index, print flag and the size-specific list, and
 * this class adds one value, the difference to the next size in centimetres. Its setter follows
 * the base's pattern of recording a task, marking the table modified and firing an event. Change
 * notices raised with the base's property enums are translated into this class's own enum before
 * TableItemChanged fires. Process calls the base first, and Save and Load nest the base's data in
 * a pb child element, so the base's undo, storage and loading steps run along with this class's.
 */
using System.Data;
using Phx.Components.Infrastructure;
namespace Phx.Components.Data.PatternData.Tables;

internal class TableItemRefMeasurement : TableItemRefMeasurementOrFormulaBase, ITableItemRefMeasurement
{
  private double differenceToNextSizeInCm;

  private readonly WeakEvent tableItemChangedEvent = new();

  #region Constructor

  public TableItemRefMeasurement(TableRefBase? modifyParent) : base(modifyParent)
  {
  }

  public override ITableItemRefBase PhxCloneIntern()
  {
    // The clone starts without a parent, so copying values into it marks no table modified.
    TableItemRefMeasurement item = new(null);
    CopyTo(item, true);
    return item;
  }

  public ITableItemRefMeasurement PhxClone() => (ITableItemRefMeasurement)PhxCloneIntern();
 
  #endregion

  #region ITableItemRefMeasurement implementation

  public event EventHandler<EventArgs<TableItemRefMeasurementProperties>>? TableItemChanged
  {
    add => tableItemChangedEvent.Add(value);
    remove => tableItemChangedEvent.Remove(value);
  }

  public override TableKind Kind => TableKind.Measurement2;

  public double DifferenceToNextSizeInCm
  {
    get => differenceToNextSizeInCm;
    set
    {
      // Equal values return early, so no undo step or event results from re-assigning the same
      // difference.
      if (!differenceToNextSizeInCm.Equals(value))
      {
        AddTransactionTask(differenceToNextSizeInCm, value, TableItemRefMeasurementProperties.DifferenceToNextSizeInCm);
        differenceToNextSizeInCm = value;
        modifyParent?.SetModified();
        FireTableItemChangedEvent(TableItemRefMeasurementProperties.DifferenceToNextSizeInCm);
      }
    }
  }

  #endregion

  /// <summary>
  /// The cast throws InvalidCastException for any other item kind, so a measurement can be copied
  /// only into a measurement.
  /// </summary>
  public override void CopyTo(ITableItemRefBase item, bool withKey) => CopyTo((TableItemRefMeasurement)item, withKey);
  
  public void CopyTo(TableItemRefMeasurement item, bool withKey = false)
  {
    base.CopyTo(item, withKey);
    // Assigned through the setter, so a target that has a parent sees this as an ordinary change
    // with its task and event.
    item.DifferenceToNextSizeInCm = differenceToNextSizeInCm;
  }

  /// <summary>
  /// Maps a base property to the member of the same name in this class's enum through its string
  /// form. Enum.Parse throws ArgumentException if no member has that name, so every base property
  /// needs a namesake here.
  /// </summary>
  protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property) => FireTableItemChangedEvent((TableItemRefMeasurementProperties)Enum.Parse(typeof(TableItemRefMeasurementProperties), property.ToString()));

  protected override void FireTableItemChangedEvent(TableItemRefMeasurementOrFormulaBaseProperties property) => FireTableItemChangedEvent((TableItemRefMeasurementProperties)Enum.Parse(typeof(TableItemRefMeasurementProperties), property.ToString()));

  private void FireTableItemChangedEvent(TableItemRefMeasurementProperties property) => tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefMeasurementProperties>(property));

  #region IDataContractRef implementation

  public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
  {
    // The base applies tasks recorded with its own enums; this level applies only
    // TableItemRefMeasurementProperties tasks and passes over the rest.
    base.Process(dataTaskRef, processType);
    if (dataTaskRef.Property is TableItemRefMeasurementProperties tableItemRefMeasurementProperties)
    {
      switch (tableItemRefMeasurementProperties)
      {
        case TableItemRefMeasurementProperties.DifferenceToNextSizeInCm:
          DifferenceToNextSizeInCm = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }

  #endregion

  #region IDataContract implementation

  public override YElement? Save(IStorageSchema schema, YElement targetNode)
  {
    // The version attribute is set up front, so this node always has an attribute and Save never
    // returns null for version 1, even when all values are default.
    // Names chosen (no file gives this version's): t0 the difference to the next size, t1 the
    // print-out flag Load also takes here, pb the measurement-or-formula part, as the formula item
    // saves it.
    var version = schema[StorageDataIdentifier.dataset217];
    // Example: a difference of 0.0 writes no t0, yet the node still holds Version and the pb
    // child, whatever the base returns for it.
    switch (version)
    {
      case -1:
        return null;
      case 1:
        targetNode.SetAttributeValue(XmlKind.Version, version);
        if (!differenceToNextSizeInCm.Equals(0.0))
          targetNode.SetAttributeValue(XmlKind.t0, differenceToNextSizeInCm);
        // The base part always goes into a separate pb child rather than onto this node's
        // attributes.
        targetNode.Add(base.Save(schema, new YElement(XmlKind.pb)));
        if (targetNode.HasAttributes || targetNode.HasElements)
          targetNode.SetAttributeValue(XmlKind.Version, version);
        break;
      default:
        throw new VersionNotFoundException(GetType().FullName + ": " + version);
    }
    return targetNode.HasAttributes ? targetNode : null;
  }

  public override bool Load(YElement node)
  {
    // A missing version is reported as a wrong node and fails the load. An unknown version is only
    // reported, reads nothing and still returns true.
    var version = node.VersionAttribute();
    // if a node has no version it is broken and will be ignored, because the node got no version => without version is no success to expect
    if (version == -1)
    {
      FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
      return false;
    }
    switch (version)
    {
      case 1:
        for (var attribIterator = node.AttribIteratorXmlKindFirst(); attribIterator != XmlKind.Invalid; attribIterator = node.AttribIteratorXmlKindNext())
        {
          switch (attribIterator)
          {
            case XmlKind.Version:
              break;
            case XmlKind.t0:
              // Read straight into the field, so loading the difference records no task and fires
              // no event.
              if (!node.AttribIteratorValue(out differenceToNextSizeInCm))
                FileReportWriter.AddError(node.Name.LocalName, attribIterator, FileReport.ErrorType.InvalidValue, false);
              break;
            case XmlKind.t1:
              // Unlike t0, this value goes through the IsPrintOut setter, so it can record a task,
              // marks the parent modified and fires TableItemChanged.
              if (!node.AttribIteratorValue(out bool isPrintOutTemp))
                FileReportWriter.AddError(node.Name.LocalName, attribIterator, FileReport.ErrorType.InvalidValue, false);
              else
                IsPrintOut = isPrintOutTemp;
              break;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, attribIterator, FileReport.WarningType.ValueIgnored);
              break;
          }
        }

        for (var elementIterator = node.ElementIteratorXmlKindFirst(out var element); elementIterator != XmlKind.Invalid; elementIterator = node.ElementIteratorXmlKindNext(element))
        {
          switch (elementIterator)
          {
            case XmlKind.pb:
              // A failing base part aborts the whole load with false; attributes already read stay
              // set.
              if (!base.Load(element))
                return false;
              break;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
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
