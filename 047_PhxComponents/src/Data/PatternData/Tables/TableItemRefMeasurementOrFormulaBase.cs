/*
 * Serves as the shared base for table items that carry a measurement or a formula. It owns
 * description, colour, shape type control id, index, print flag and an ordered list of
 * size-specific value pairs. A setter or list change records a task through AddTransactionTask,
 * marks the parent table modified and raises either the subclass's item-changed event or the
 * collection-changed event. Process replays both kinds of task. CopyTo, Save and Load handle the
 * list pair by pair, and Relocate passes this item's parent down to each pair so their own changes
 * report to the same table.
 */
using System.Data;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables;

internal abstract class TableItemRefMeasurementOrFormulaBase : TableItemRefBase, ITableItemRefMeasurementOrFormulaBase
{
  private string description = string.Empty;

  /// <summary>
  /// DataColor.Empty stands for no colour chosen yet. InitItemColorPerKey replaces it with a colour
  /// taken from Key, and Save writes no attribute for it.
  /// </summary>
  private DataColor itemColor = DataColor.Empty;

  private Guid shapeTypeControlId;

  private int index;

  private bool isPrintOut;

  private readonly WeakEvent collectionChangedEvent = new();

  /// <summary>
  /// Pairs in this list share the item's parent through Relocate; outside code reaches the list
  /// only read-only, so it must use the add and remove methods to have changes recorded.
  /// </summary>
  private readonly List<SizeSpecificMeasurementOrFormulaData> sizeSpecificMeasurementOrFormulas = [];

  #region Constructor

  protected TableItemRefMeasurementOrFormulaBase(TableRefBase? modifyParent) : base(modifyParent)
  {
  }

  #endregion

  /// <summary>
  /// Subclasses turn the base enum into their own event type, for example TableItemRefMeasurement
  /// does it by matching member names.
  /// </summary>
  protected abstract void FireTableItemChangedEvent(TableItemRefMeasurementOrFormulaBaseProperties property);

  #region ITableItemRefMeasurementOrFormulaBase implementation

  public event EventHandler<EventArgs<SizeSpecificMeasurementOrFormulaDataChangeType, ISizeSpecificMeasurementOrFormulaData?>>? SizeSpecificMeasurementOrFormulaDataCollectionChanged
  {
    add => collectionChangedEvent.Add(value);
    remove => collectionChangedEvent.Remove(value);
  }

  public string Description
  {
    get => description;
    set
    {
      // String inequality compares by value, so assigning the same text again records nothing and
      // fires no event.
      if (description != value)
      {
        AddTransactionTask(description, value, TableItemRefMeasurementOrFormulaBaseProperties.Description);
        description = value;
        modifyParent?.SetModified();
        FireTableItemChangedEvent(TableItemRefMeasurementOrFormulaBaseProperties.Description);
      }
    }
  }

  public DataColor ItemColor
  {
    get => itemColor;
    set
    {
      if (itemColor != value)
      {
        AddTransactionTask(itemColor, value, TableItemRefMeasurementOrFormulaBaseProperties.ItemColor);
        itemColor = value;
        modifyParent?.SetModified();
        FireTableItemChangedEvent(TableItemRefMeasurementOrFormulaBaseProperties.ItemColor);
      }
    }
  }

  public Guid ShapeTypeControlId
  {
    get => shapeTypeControlId;
    set
    {
      if (shapeTypeControlId != value)
      {
        AddTransactionTask(shapeTypeControlId, value, TableItemRefMeasurementOrFormulaBaseProperties.ShapeTypeControlId);
        shapeTypeControlId = value;
        modifyParent?.SetModified();
        FireTableItemChangedEvent(TableItemRefMeasurementOrFormulaBaseProperties.ShapeTypeControlId);
      }
    }
  }

  public int Index
  {
    get => index;
    set
    {
      if (index != value)
      {
        AddTransactionTask(index, value, TableItemRefMeasurementOrFormulaBaseProperties.Index);
        index = value;
        modifyParent?.SetModified();
        FireTableItemChangedEvent(TableItemRefMeasurementOrFormulaBaseProperties.Index);
      }
    }
  }

  public bool IsPrintOut
  {
    get => isPrintOut;
    set
    {
      if (isPrintOut != value)
      {
        AddTransactionTask(isPrintOut, value, TableItemRefMeasurementOrFormulaBaseProperties.IsPrintOut);
        isPrintOut = value;
        modifyParent?.SetModified();
        FireTableItemChangedEvent(TableItemRefMeasurementOrFormulaBaseProperties.IsPrintOut);
      }
    }
  }

  /// <summary>
  /// The live list is handed out behind IReadOnlyList, so callers see later additions and removals
  /// as they happen.
  /// </summary>
  public IReadOnlyList<ISizeSpecificMeasurementOrFormulaData> SizeSpecificMeasurementOrFormulaDataCollection => sizeSpecificMeasurementOrFormulas;

  #endregion

  #region ISizeSpecificMeasurementOrFormulaData implementation

  /// <summary>
  /// The new pair has no parent, so filling in its values records nothing until it is added to an
  /// item.
  /// </summary>
  public ISizeSpecificMeasurementOrFormulaData CreateSizeSpecificMeasurementOrFormulaData() => new SizeSpecificMeasurementOrFormulaData(null);

  /// <summary>
  /// Other ISizeSpecificMeasurementOrFormulaData implementations are silently ignored. The pair is
  /// relocated first so that its own later edits report to this item's table. List.Add accepts
  /// duplicates, so adding the same object twice puts it in the list twice.
  /// </summary>
  public void AddSizeSpecificMeasurementOrFormulaData(ISizeSpecificMeasurementOrFormulaData value)
  {
    if (value is SizeSpecificMeasurementOrFormulaData sizeSpecificMeasurementOrFormula)
    {
      sizeSpecificMeasurementOrFormula.Relocate(modifyParent);
      // Recorded with old value null and the pair as new value; Process reads NewValue back,
      // removing the pair on undo and adding it again on redo.
      AddTransactionTask(null, sizeSpecificMeasurementOrFormula, SizeSpecificMeasurementOrFormulaDataChangeType.Added);
      sizeSpecificMeasurementOrFormulas.Add(sizeSpecificMeasurementOrFormula);
      modifyParent?.SetModified();
      FireCollectionChangedEvent(SizeSpecificMeasurementOrFormulaDataChangeType.Added, sizeSpecificMeasurementOrFormula);
    }
  }

  public bool RemoveSizeSpecificMeasurementOrFormulaData(ISizeSpecificMeasurementOrFormulaData value)
  {
    // List.Remove drops only the first occurrence; if the pair is not in the list, nothing is
    // recorded, no event fires and false is returned.
    if (value is SizeSpecificMeasurementOrFormulaData sizeSpecificMeasurementOrFormula && sizeSpecificMeasurementOrFormulas.Remove(sizeSpecificMeasurementOrFormula))
    {
      AddTransactionTask(sizeSpecificMeasurementOrFormula, null, SizeSpecificMeasurementOrFormulaDataChangeType.Removed);
      // Detached after removal, so edits to the removed pair neither record tasks nor mark this
      // table modified.
      sizeSpecificMeasurementOrFormula.Relocate(null);
      modifyParent?.SetModified();
      FireCollectionChangedEvent(SizeSpecificMeasurementOrFormulaDataChangeType.Removed, sizeSpecificMeasurementOrFormula);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Works on a ToList snapshot because each removal changes the live list. Each removal is
  /// recorded on its own, so a clear can be undone pair by pair.
  /// </summary>
  public void ClearAllSizeSpecificMeasurementOrFormulaData() => sizeSpecificMeasurementOrFormulas.ToList().ForEach(a => RemoveSizeSpecificMeasurementOrFormulaData(a));

  #endregion

  #region ITableItemRefBase implementation

  public override void CopyTo(ITableItemRefBase item, bool withKey) => CopyTo((TableItemRefMeasurementOrFormulaBase)item, withKey);

  #endregion

  /// <summary>
  /// Scalars go through the target's setters, and the list is rebuilt from fresh copies, so source
  /// and target never share pair objects. Example: a source with two pairs and a target with three
  /// leave the target with two new copies after its three originals are removed.
  /// </summary>
  public void CopyTo(TableItemRefMeasurementOrFormulaBase targetItem, bool withKey)
  {
    base.CopyTo(targetItem, withKey);
    targetItem.Description = description;
    targetItem.ItemColor = itemColor;
    targetItem.ShapeTypeControlId = shapeTypeControlId;
    targetItem.Index = index;
    targetItem.IsPrintOut = isPrintOut;
    targetItem.ClearAllSizeSpecificMeasurementOrFormulaData();
    foreach (var sizeSpecificMeasurementOrFormulaData in sizeSpecificMeasurementOrFormulas)
    {
      var targetSizeSpecificMeasurementOrFormulaData = targetItem.CreateSizeSpecificMeasurementOrFormulaData();
      sizeSpecificMeasurementOrFormulaData.CopyTo(targetSizeSpecificMeasurementOrFormulaData);
      targetItem.AddSizeSpecificMeasurementOrFormulaData(targetSizeSpecificMeasurementOrFormulaData);
    }
  }

  #region Relocate

  internal override void Relocate(TableRefBase? tableRefBase)
  {
    // The pairs must follow the item, or their edits would still be reported to the old table.
    base.Relocate(tableRefBase);
    foreach (var sizeSpecificMeasurementOrFormulaData in sizeSpecificMeasurementOrFormulas)
      sizeSpecificMeasurementOrFormulaData.Relocate(tableRefBase);
  }

  protected override void InitItemColorPerKey()
  {
    // Fills in only a missing colour and writes the field directly, so no task or event results; a
    // colour already set by a setter or by Load is kept.
    if (itemColor == DataColor.Empty)
      itemColor = Key.ToColor();
  }

  #endregion 

  #region CollectionChangedEvent

  /// <summary>
  /// Passes the change type and the pair concerned to every subscriber of the collection event.
  /// </summary>
  private void FireCollectionChangedEvent(SizeSpecificMeasurementOrFormulaDataChangeType type, ISizeSpecificMeasurementOrFormulaData? data) => collectionChangedEvent.FireEvent(this, new EventArgs<SizeSpecificMeasurementOrFormulaDataChangeType, ISizeSpecificMeasurementOrFormulaData?>(type, data));

  #endregion

  #region IDataContractRef implementation

  /// <summary>
  /// Tasks are told apart by the type of their Property enum. Scalar tasks go back through the
  /// setters, and list tasks call Add or Remove, which update list, parent and events just as an
  /// edit would. A task of neither enum type is left to the base alone.
  /// </summary>
  public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
  {
    base.Process(dataTaskRef, processType);
    if (dataTaskRef.Property is TableItemRefMeasurementOrFormulaBaseProperties tableItemRefMeasurementOrFormulaBaseProperties)
    {
      switch (tableItemRefMeasurementOrFormulaBaseProperties)
      {
        case TableItemRefMeasurementOrFormulaBaseProperties.Description:
          Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
          break;
        case TableItemRefMeasurementOrFormulaBaseProperties.ItemColor:
          ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
          break;
        case TableItemRefMeasurementOrFormulaBaseProperties.ShapeTypeControlId:
          ShapeTypeControlId = processType == ProcessType.Undo ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
          break;
        case TableItemRefMeasurementOrFormulaBaseProperties.Index:
          Index = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
          break;
        case TableItemRefMeasurementOrFormulaBaseProperties.IsPrintOut:
          IsPrintOut = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
    else if (dataTaskRef.Property is SizeSpecificMeasurementOrFormulaDataChangeType sizeSpecificMeasurementOrFormulaDataChangeType)
    {
      switch (sizeSpecificMeasurementOrFormulaDataChangeType)
      {
        case SizeSpecificMeasurementOrFormulaDataChangeType.Added:
          // Added tasks keep the pair in NewValue, so undo removes and redo re-adds the very same
          // object.
          if (((IDataTaskRef<SizeSpecificMeasurementOrFormulaData?>)dataTaskRef).NewValue != null)
          {
            if (processType == ProcessType.Undo)
              RemoveSizeSpecificMeasurementOrFormulaData(((IDataTaskRef<SizeSpecificMeasurementOrFormulaData?>)dataTaskRef).NewValue!);
            else
              AddSizeSpecificMeasurementOrFormulaData(((IDataTaskRef<SizeSpecificMeasurementOrFormulaData?>)dataTaskRef).NewValue!);
          }
          break;
        case SizeSpecificMeasurementOrFormulaDataChangeType.Removed:
          // Removed tasks keep the pair in OldValue, and the two directions are swapped.
          if (((IDataTaskRef<SizeSpecificMeasurementOrFormulaData?>)dataTaskRef).OldValue != null)
          {
            if (processType == ProcessType.Undo)
              AddSizeSpecificMeasurementOrFormulaData(((IDataTaskRef<SizeSpecificMeasurementOrFormulaData?>)dataTaskRef).OldValue!);
            else
              RemoveSizeSpecificMeasurementOrFormulaData(((IDataTaskRef<SizeSpecificMeasurementOrFormulaData?>)dataTaskRef).OldValue!);
          }
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }

  #endregion

  #region IDataContract implementation

  /// <summary>
  /// Defaults are skipped: an empty description, no colour, an empty id, index 0 and a print flag
  /// that is off write no attribute. Each pair becomes an n0 child in list order, followed by the
  /// base part as pb. Version is added whenever there are attributes or children, so a node holding
  /// only children still returns non-null.
  /// </summary>
  public override YElement? Save(IStorageSchema schema, YElement targetNode)
  {
    // Names chosen (no file gives this version's): t0 description, t1 colour, t2 shape type control
    // id, t3 index, t4 print-out flag, n0 each size's value, pb the TableItemRefBase part, as the
    // other table items save it.
    var version = schema[StorageDataIdentifier.dataset216];
    switch (version)
    {
      case -1:
        return null;
      case 1:
        if (!string.IsNullOrEmpty(description))
          targetNode.SetAttributeValue(XmlKind.t0, description);
        if (itemColor != DataColor.Empty)
          targetNode.SetAttributeValue(XmlKind.t1, itemColor.ToHex());
        if (shapeTypeControlId != Guid.Empty)
          targetNode.SetAttributeValue(XmlKind.t2, shapeTypeControlId);
        if (index != 0)
          targetNode.SetAttributeValue(XmlKind.t3, index);
        if (isPrintOut)
          targetNode.SetAttributeValue(XmlKind.t4, isPrintOut);
        // Each pair saves into its own n0 child, and a pair with all default values may produce no
        // content of its own.
        foreach (var sizeSpecificMeasurementOrFormulaData in sizeSpecificMeasurementOrFormulas)
          targetNode.Add(sizeSpecificMeasurementOrFormulaData.Save(schema, new YElement(XmlKind.n0)));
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
    // reported, reads nothing and returns true.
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
        // Attributes are read into the fields directly, bypassing the setters, so these values
        // record no tasks and fire no events.
        for (var attribIterator = node.AttribIteratorXmlKindFirst(); attribIterator != XmlKind.Invalid; attribIterator = node.AttribIteratorXmlKindNext())
        {
          switch (attribIterator)
          {
            case XmlKind.Version:
              break;
            case XmlKind.t0:
              if (!node.AttribIteratorValue(out string? strDescription))
                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
              description = strDescription!;
              break;
            case XmlKind.t1:
              if (!node.AttribIteratorValue(out string? strItemColor))
                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
              else
                try
                {
                  // Any exception from reading the colour text is caught and reported, and
                  // itemColor keeps its previous value.
                  itemColor = new DataColor(strItemColor!);
                }
                catch (Exception)
                {
                  FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                }
              break;
            case XmlKind.t2:
              if (!node.AttribIteratorValue(out string? strShapeTypControlId) || !Guid.TryParse(strShapeTypControlId, out shapeTypeControlId))
                FileReportWriter.AddError(node.Name.LocalName, attribIterator, FileReport.ErrorType.InvalidValue, true);
              break;
            case XmlKind.t3:
              if (!node.AttribIteratorValue(out index))
                FileReportWriter.AddError(node.Name.LocalName, attribIterator, FileReport.ErrorType.InvalidValue, true);
              break;
            case XmlKind.t4:
              if (!node.AttribIteratorValue(out isPrintOut))
                FileReportWriter.AddError(node.Name.LocalName, attribIterator, FileReport.ErrorType.InvalidValue, true);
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
              if (!base.Load(element))
                return false;
              break;
            case XmlKind.n0:
              // Each n0 child becomes a new pair appended through
              // AddSizeSpecificMeasurementOrFormulaData, so it takes this item's parent and the
              // addition goes through AddTransactionTask like an edit. Pairs already in the list
              // stay, and a pair that fails to load aborts with false, keeping the pairs added
              // before it.
              var sizeSpecificMeasurementOrFormula = CreateSizeSpecificMeasurementOrFormulaData();
              if (!sizeSpecificMeasurementOrFormula.Load(element))
                return false;
              AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormula);
              break;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
              break;
          }
        }
        break;
      default:
        FileReportWriter.AddError("TableItemBase", "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
        break;
    }
    return true;
  }

  #endregion
}
