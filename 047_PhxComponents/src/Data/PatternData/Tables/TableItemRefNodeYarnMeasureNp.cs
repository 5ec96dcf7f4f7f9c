/*
 * Holds the yarn-measure settings for one single pattern inside a TableItemRefYarnMeasureNp item:
 * front and rear stitch-length keys, a wheel number and an active flag. Each setter stores a new
 * value only when it differs from the current one, then raises NodeChanged through a weak event
 * that names the changed property. Save writes only non-default fields as attributes and returns
 * null when nothing was written. Load reads them back attribute by attribute and reports bad or
 * unknown values to FileReportWriter. The owning item rebinds the node through Relocate, and
 * FindSinglePattern climbs from that owner to the pattern collection to resolve the key.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using System;
using System.Data;
using System.Linq;
using System.Runtime;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables;

internal class TableItemRefNodeYarnMeasureNp : ITableItemRefNodeYarnMeasureNp
{
  [NotNull]
  private readonly WeakEvent changedEvent = new WeakEvent();
  /// <summary>
  /// Key of the pattern whose settings this node holds; the owning item's main node uses
  /// Key16.Empty. Every comparison in this class uses only the ushort Key.
  /// </summary>
  private Key16 singlePatternKey;
  /// <summary>
  /// Owner of this node; it is null for nodes created detached or removed from an item, and only
  /// Relocate changes it.
  /// </summary>
  private TableItemRefYarnMeasureNp tableItemYarnMeasureNp;
  private Key16 stitchLengthKeyFront;
  private Key16 stitchLengthKeyRear;
  private byte wheelNumber;
  private bool isActive;
  public event EventHandler<EventArgs<TableItemRefNodeYarnMeasureNpProperties>> NodeChanged
  {
    add => changedEvent.Add((Delegate)value);
    remove => changedEvent.Remove((Delegate)value);
  }

  public TableItemRefNodeYarnMeasureNp(
    TableItemRefYarnMeasureNp tableItemYarnMeasureNp,
    Key16 singlePatternKey)
  {
    this.tableItemYarnMeasureNp = tableItemYarnMeasureNp;
    this.singlePatternKey = singlePatternKey;
  }

  [CanBeNull]
  internal TableItemRefYarnMeasureNp TableItemYarnMeasureNp => tableItemYarnMeasureNp;

  /// <summary>
  /// Writes the fields directly, so resetting to these zero values raises no NodeChanged event.
  /// </summary>
  internal void InitDefaults()
  {
    stitchLengthKeyFront = Key16.Empty;
    stitchLengthKeyRear = Key16.Empty;
    wheelNumber = (byte)0;
    isActive = false;
  }

  public string Description { get; set; }

  public Key16 SinglePatternKey => singlePatternKey;

  /// <summary>
  /// Walks owner, table, project and collection to find the pattern whose Key matches this node's
  /// key. Any null link on the way, or no match, yields null.
  /// </summary>
  public ISinglePatternData FindSinglePattern()
  {
    return tableItemYarnMeasureNp?.Table?.PatternProject?.PatternCollection?.SinglePatternsOfAllOrders.FirstOrDefault<SinglePatternData>((Func<SinglePatternData, bool>) (singlePatternData => (int) singlePatternData.Key.Key == (int) singlePatternKey.Key));
  }

  /// <summary>
  /// Copies only the four settings, and does so through the target's setters, so the target raises
  /// one event for each value that differs. The pattern key and Description are not copied.
  /// </summary>
  public void CopyTo(ITableItemRefNodeYarnMeasureNp target)
  {
    target.StitchLengthKeyFront = stitchLengthKeyFront;
    target.StitchLengthKeyRear = stitchLengthKeyRear;
    target.WheelNumber = wheelNumber;
    target.IsActive = isActive;
  }

  public Key16 StitchLengthKeyFront
  {
    get => stitchLengthKeyFront;
    set
    {
      // Compares only Key, so assigning an equal key raises no event.
      if (stitchLengthKeyFront.Key == value.Key)
        return;
      stitchLengthKeyFront = value;
      FireChangedEvent(TableItemRefNodeYarnMeasureNpProperties.StitchLengthKeyFront);
    }
  }

  public Key16 StitchLengthKeyRear
  {
    get => stitchLengthKeyRear;
    set
    {
      if (stitchLengthKeyRear.Key == value.Key)
        return;
      stitchLengthKeyRear = value;
      FireChangedEvent(TableItemRefNodeYarnMeasureNpProperties.StitchLengthKeyRear);
    }
  }

  public byte WheelNumber
  {
    get => wheelNumber;
    set
    {
      if ((int) wheelNumber == (int) value)
        return;
      wheelNumber = value;
      FireChangedEvent(TableItemRefNodeYarnMeasureNpProperties.WheelNumber);
    }
  }

  public bool IsActive
  {
    get => isActive;
    set
    {
      if (isActive == value)
        return;
      isActive = value;
      FireChangedEvent(TableItemRefNodeYarnMeasureNpProperties.IsActive);
    }
  }

  /// <summary>
  /// Returns true as soon as any of the four settings differs; the pattern key and Description are
  /// ignored. The argument is cast directly, so a different implementation throws
  /// InvalidCastException.
  /// </summary>
  public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
  {
    TableItemRefNodeYarnMeasureNp yarnMeasureNpNode = (TableItemRefNodeYarnMeasureNp) mainNodeBase;
    if (stitchLengthKeyFront.Key != yarnMeasureNpNode.stitchLengthKeyFront.Key)
      return true;
    if (stitchLengthKeyRear.Key != yarnMeasureNpNode.stitchLengthKeyRear.Key || (int) wheelNumber != (int) yarnMeasureNpNode.wheelNumber || isActive != yarnMeasureNpNode.IsActive)
      return true;
    return false;
  }

  public bool IsEqual(ITableItemRefNodeBase other)
  {
    // Unlike IsDifferentToMainNode, this returns false for a node of any other type instead of
    // throwing.
    return !(other is TableItemRefNodeYarnMeasureNp mainNodeBase) ? false : !this.IsDifferentToMainNode((ITableItemRefNodeBase) mainNodeBase);
  }

  /// <summary>
  /// Passing null detaches the node, after which FindSinglePattern returns null.
  /// </summary>
  internal void Relocate(TableItemRefYarnMeasureNp modifyEnqueue)
  {
    tableItemYarnMeasureNp = modifyEnqueue;
  }

  private void FireChangedEvent(TableItemRefNodeYarnMeasureNpProperties property)
  {
    changedEvent.FireEvent(new object[2]
    {
      (object) this,
      (object) new EventArgs<TableItemRefNodeYarnMeasureNpProperties>(property)
    });
  }

  public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
  {
  }

  public YElement Save(IStorageSchema schema, YElement targetNode)
  {
    // A version of -1 means this data is not stored, so no element is produced; any version other
    // than -1 or 1 throws.
    int version = schema[StorageDataIdentifier.dataset336];
    switch (version)
    {
      case -1:
        return (YElement) null;
      case 1:
        // Zero and false values are left out. For example, key 5, front key 0, rear key 2, wheel 3
        // and inactive give t0=5, t2=2, t3=3 and v=1.
        if (singlePatternKey.Key != (ushort) 0)
          targetNode.SetAttributeValue("t0", (int) singlePatternKey.Key);
        if (stitchLengthKeyFront.Key != (ushort) 0)
          targetNode.SetAttributeValue("t1", (int) stitchLengthKeyFront.Key);
        if (stitchLengthKeyRear.Key != (ushort) 0)
          targetNode.SetAttributeValue("t2", (int) stitchLengthKeyRear.Key);
        if (wheelNumber > (byte) 0)
          targetNode.SetAttributeValue("t3", (int) wheelNumber);
        if (isActive)
          targetNode.SetAttributeValue("t4", isActive);
        // "v" is added only when some value was written, so a node with all-default values
        // produces no attributes and Save returns null.
        if (targetNode.HasAttributes)
          targetNode.SetAttributeValue("v", version);
        break;
      default:
        throw new VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
    }
    return !targetNode.HasAttributes ? (YElement) null : targetNode;
  }

  /// <summary>
  /// A missing version reports a wrong node and returns false, and an unknown version is reported
  /// as unsupported. For version 1, an unparsable attribute is reported but loading continues, and
  /// unknown attributes only raise warnings. Fields that have no attribute keep their current
  /// values.
  /// </summary>
  public bool Load(YElement node)
  {
    switch (node.VersionAttribute())
    {
      case -1:
        FileReportWriter.AddError(node.Name.LocalName, ((object) node.Name).ToString(), FileReport.ErrorType.WrongNode, true);
        return false;
      case 1:
        for (XmlKind type = node.AttribIteratorXmlKindFirst(); (int) type != -1; type = node.AttribIteratorXmlKindNext())
        {
          switch (type)
          {
            case XmlKind.v:
              continue;
            case XmlKind.t0:
              if (!node.AttribIteratorValue(out singlePatternKey))
                FileReportWriter.AddError(node.Name.LocalName, (Enum) type, FileReport.ErrorType.InvalidValue, false);
              continue;
            case XmlKind.t1:
              if (!node.AttribIteratorValue(out stitchLengthKeyFront))
                FileReportWriter.AddError(node.Name.LocalName, (Enum) type, FileReport.ErrorType.InvalidValue, false);
              continue;
            case XmlKind.t2:
              if (!node.AttribIteratorValue(out stitchLengthKeyRear))
                FileReportWriter.AddError(node.Name.LocalName, (Enum) type, FileReport.ErrorType.InvalidValue, false);
              continue;
            case XmlKind.t3:
              if (!node.AttribIteratorValue(out wheelNumber))
                FileReportWriter.AddError(node.Name.LocalName, (Enum) type, FileReport.ErrorType.InvalidValue, false);
              continue;
            case XmlKind.t4:
              if (!node.AttribIteratorValue(out isActive))
                FileReportWriter.AddError(node.Name.LocalName, (Enum) type, FileReport.ErrorType.InvalidValue, false);
              continue;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, (Enum) type, FileReport.WarningType.ValueIgnored);
              continue;
          }
        }
        break;
      default:
        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
        return false;
    }
    return true;
  }
}
