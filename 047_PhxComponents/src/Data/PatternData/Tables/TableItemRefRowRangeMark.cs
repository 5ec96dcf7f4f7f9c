namespace Phx.Components.Data.PatternData.Tables;

using System;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;

internal class TableItemRefRowRangeMark : TableItemRefBase, ITableItemRefRowRangeMark
{
    /// <summary>
    /// One of the defined variants from <see cref="TableItemRowRangeMarkType" />
    /// </summary>
    private TableItemRowRangeMarkType itemType;

    /// <summary>
    /// The "empty entry allowed" flag defaults to false. Save writes it only when it is true, so
    /// false is the stored default.
    /// </summary>
    private bool isEmptyItemPossible = false;

    /// <summary>
    /// A common event that is fired when any property is changed
    /// </summary>
    /// <seealso cref="TableItemRefBaseProperties"/>
    private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

    /// <summary>
    /// Color of the key in use for the row range mark.
    /// </summary>
    private DataColor itemColor = DataColor.Empty;
    /// <summary>
    /// External description
    /// </summary>
    private string description = string.Empty;

    public TableItemRefRowRangeMark(TableRefBase modifyParent)
        : base(modifyParent)
    {
    }

    public override ITableItemRefBase PhxCloneIntern()
    {
        // A clone has no parent, so changes to it never mark the source table as modified.
        TableItemRefRowRangeMark result = new TableItemRefRowRangeMark(null);
        this.CopyTo(result, true);
        return result;
    }

    public new ITableItemRefRowRangeMark PhxClone()
    {
        return (ITableItemRefRowRangeMark)this.PhxCloneIntern();
    }

    /// <summary>
    /// This event indicates that a property of the item has changed<br/>
    /// including the key of a term and new terms in the table which recivied a key
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefRowRangeMarkProperties>> TableItemChanged
    {
        add
        {
            this.tableItemChangedEvent.Add(value);
        }
        remove
        {
            this.tableItemChangedEvent.Remove(value);
        }
    }

    public override TableKind Kind
    {
        get
        {
            return TableKind.RowRangeMark;
        }
    }

    protected override void InitItemColorPerKey()
    {
        // A colour set explicitly or loaded from file is kept. Only an empty colour is derived
        // from the key.
        if (this.itemColor == DataColor.Empty)
        {
            this.itemColor = this.Key.ToColor();
        }
    }

    /// <summary>
    /// Defines which type of marker it is.
    /// </summary>
    public TableItemRowRangeMarkType ItemType
    {
        get
        {
            return this.itemType;
        }

        private set
        {
            if (this.itemType != value)
            {
                // The old value is recorded before the field changes, so undo can restore it. The
                // event is fired last, so handlers see the new value and the parent already marked
                // modified.
                this.AddTransactionTask(this.itemType, value, TableItemRefRowRangeMarkProperties.ItemType);
                this.itemType = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefRowRangeMarkProperties.ItemType);
            }
        }
    }
    /// <summary>
    /// Defines if for the output an empty item is possible for the row range mark.
    /// </summary>
    public bool IsEmptyItemPossible
    {
        get
        {
            return this.isEmptyItemPossible;
        }

        set
        {
            if (this.isEmptyItemPossible != value)
            {
                this.AddTransactionTask(this.isEmptyItemPossible, value, TableItemRefRowRangeMarkProperties.IsEmptyItemPossible);
                this.isEmptyItemPossible = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefRowRangeMarkProperties.IsEmptyItemPossible);
            }
        }
    }

    /// <summary>
    /// define whether item is start element of a new group.<br/>
    /// For multilingual texts all languages within a group are treated as one combined element.<br/>
    /// There are two different use cases for row range marks.
    /// The first one is to express subordination between different texts.
    /// In this use case it is quite possible to have only a single language,
    /// an empty item, per lower key. In this case OutputHandling or Commands
    /// are important. Also in this case it could be necessary to have different
    /// group heads for different subheads.
    /// The second use case is for different supplier.
    /// In this case even for only one language per lower key we have more than
    /// one entry per key. Because of this ambiguity it is decided to use a basic
    /// key ending with zero to expresse that this row reange mark is the start
    /// of a group.
    /// </summary>
    public virtual bool IsStartElementValue
    {
        get
        {
            //BasicStartEnd, BasicStart, SupplierStartEnd and SupplierStart is treatet as a group head
            return false /* this.itemType == TableItemRowRangeMarkType.BasicStartEnd: other version */ ||
                   false /* this.itemType == TableItemRowRangeMarkType.BasicStart: other version */ ||
                   false /* this.itemType == TableItemRowRangeMarkType.SupplierStartEnd: other version */ ||
                   false /* this.itemType == TableItemRowRangeMarkType.SupplierStart: other version */;
        }
    }

    public ushort MainIndex
    {
        get
        {
            return this.Key.GetRowRangeMarkMainNumber();
        }
    }

    public ushort SubIndex
    {
        get
        {
            // The boolean result is discarded. If the key cannot be split, subNumber is whatever
            // the extension method leaves in it.
            _ = this.Key.GetRowRangeMarkMainAndSubNumber(out ushort mainNumber, out ushort subNumber);
            return subNumber;
        }
    }

    private bool IsSubItem
    {
        get
        {
            // A sub number above 0 marks an entry below a main number, and such an entry can never
            // be a group head.
            if (this.SubIndex > 0)
            {
                return true;
            }

            return false;
        }
    }

    public bool IsGroupHeadValue
    {
        get
        {
            // Start types are heads only when they are not sub items, meaning their key yields a
            // sub number of 0. A start type with sub number 2 is therefore a group item.
            if (this.IsStartElementValue)
            {
                //OK sind nur KeyS,KeyC
                return !this.IsSubItem;
            }
            else
            {
                // Any item that isn't a start type counts as a group head only when its key is a
                // multiple of 10, e.g. key 120 is a head and key 123 is a group item.
                return this.Key.Key % 10 == 0;// EndKeyMain ist auch eine Kopfzeile. Und auch ein Beispiel für StartKeyMain und EndKeyMain mit identischem Key
            }
        }
    }

    public bool IsGroupItemValue
    {
        get
        {
            return !this.IsGroupHeadValue;
        }
    }

    public DataColor ItemColor
    {
        get
        {
            return this.itemColor;
        }
        set
        {
            if (this.itemColor != value)
            {
                this.AddTransactionTask(this.itemColor, value, TableItemRefRowRangeMarkProperties.ItemColor);
                this.itemColor = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefRowRangeMarkProperties.ItemColor);
            }
        }
    }

    /// <summary>
    /// Expresses the usage external description of content 
    /// </summary>
    public string Description
    {
        get
        {
            return this.description;
        }
        set
        {
            if (this.description != value)
            {
                this.AddTransactionTask(this.description, value, TableItemRefRowRangeMarkProperties.Description);
                this.description = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefRowRangeMarkProperties.Description);
            }
        }
    }

    public override void CopyTo(ITableItemRefBase item, bool withKey)
    {
        this.CopyTo((TableItemRefRowRangeMark)item, withKey);
    }

    public void CopyTo(TableItemRefRowRangeMark target, bool withKey = false)
    {
        base.CopyTo(target, withKey);

        // The setters are used here, so every changed value is recorded as a transaction on the
        // target and raises its event. A clone has a null parent, so it is never marked modified.
        target.ItemType = this.itemType;
        target.ItemColor = this.itemColor;
        target.Description = this.description;
        target.IsEmptyItemPossible = this.isEmptyItemPossible;
    }

    public override bool IsEqual(ITableItemRefBase other)
    {
        var rr = other as TableItemRefRowRangeMark;
        // IsEmptyItemPossible and the key are not compared. Two items differing only in those
        // values count as equal.
        return rr != null &&
            rr.ItemType == this.ItemType &&
            rr.Description.CompareDescriptions(this.Description) &&
            rr.ItemColor == this.ItemColor;
    }

    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
    {
        // The base property is mapped onto this class's property enum by its name. A base value
        // whose name has no counterpart here makes Enum.Parse throw.
        this.FireTableItemChangedEvent((TableItemRefRowRangeMarkProperties)Enum.Parse(typeof(TableItemRefRowRangeMarkProperties), property.ToString()));
    }

    /// <summary>
    /// fire event that a property is changed
    /// </summary>
    /// <param name="property">property that is changed</param>
    private void FireTableItemChangedEvent(TableItemRefRowRangeMarkProperties property)
    {
        this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefRowRangeMarkProperties>(property));
    }

    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        base.Process(dataTaskRef, processType);

        if (dataTaskRef.Property is TableItemRefRowRangeMarkProperties property)
        {
            switch (property)
            {
                case TableItemRefRowRangeMarkProperties.ItemColor:
                    // Assigning through the property setters records a new transaction, sets the
                    // parent modified and fires the change event on every undo or redo.
                    this.ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowRangeMarkProperties.Description:
                    this.Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowRangeMarkProperties.ItemType:
                    this.ItemType = processType == ProcessType.Undo ? ((IDataTaskRef<TableItemRowRangeMarkType>)dataTaskRef).OldValue : ((IDataTaskRef<TableItemRowRangeMarkType>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowRangeMarkProperties.IsEmptyItemPossible:
                    this.IsEmptyItemPossible = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                default:
                    // Properties that are not handled here are expected to be handled by
                    // base.Process. An unknown property of this enum is an error.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public override YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        int dataLayout = schema[PatternData.StorageDataIdentifier.dataset038];

        if (dataLayout == -1)
        {
            return null;
        }

        if (dataLayout == 2)
        {
            if (this.itemColor != DataColor.Empty)
            {
                targetNode.SetAttributeValue("t0", this.itemColor.ToHex());
            }

            if (!string.IsNullOrEmpty(this.description))
            {
                targetNode.SetAttributeValue("t1", this.description);
            }

            // None, false, an empty colour and an empty description are never written. Load keeps
            // these defaults when the attributes are missing.
            if (true /* this.itemType != TableItemRowRangeMarkType.None: other version */)
            {
                targetNode.SetAttributeValue("t2", this.itemType);
            }

            if (this.isEmptyItemPossible)
            {
                targetNode.SetAttributeValue("t3", this.isEmptyItemPossible);
            }

            targetNode.Add(base.Save(schema, new YElement("pb")));

            // The version is written only when something else was written, so an item with every
            // value at its default saves nothing.
            if (targetNode.HasAttributes || targetNode.HasElements)
            {
                targetNode.SetAttributeValue("v", dataLayout);
            }
        }
        else
        {
            // Only layout 2 can be written, and any other layout from the schema fails loudly. A
            // value of -1 means this data set is not stored, and the method returns null.
            throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + dataLayout.ToString());
        }

        // Only attributes are checked here, so an item carrying only a base element is not stored.
        // Whenever any attribute was written, "v" is added as well, so the result can still be
        // read back.
        if (!targetNode.HasAttributes)
        {
            return null;
        }

        return targetNode;
    }

    public override bool Load(YElement node)
    {
        switch (node.VersionAttribute())
        {
            case 2:
                break;
            case -1:
                // A node with no version attribute is rejected as a wrong node, and false stops
                // the caller.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                // An unknown layout version is reported, but the method returns true without
                // reading any attribute. The caller therefore treats the node as loaded, with
                // every value left at its default.
                return true;
        }

        for (XmlKind attribute = node.AttribIteratorXmlKindFirst(); attribute != XmlKind.Undefined; attribute = node.AttribIteratorXmlKindNext())
        {
            switch (attribute)
            {
                case XmlKind.VersionAttribute:
                    continue;
                case XmlKind.ColorAttribute:
                    if (!node.AttribIteratorValue(out string? itemColor))
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                        continue;
                    }

                    try
                    {
                        // DataColor rejects a malformed string by throwing. That failure is
                        // reported as an invalid value and the previous colour is kept.
                        this.itemColor = new DataColor(itemColor);
                    }
                    catch (Exception)
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                    }

                    continue;
                case XmlKind.DescriptionAttribute:
                    // The description is written straight into the field. Loading therefore never
                    // records an undo step, sets the parent modified or fires the change event.
                    if (!node.AttribIteratorValue(out this.description))
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                    }

                    continue;
                case XmlKind.ItemTypeAttribute:
                    // Enum.TryParse writes straight into the field, so a failed parse leaves
                    // itemType at its default value rather than the earlier value. The error is
                    // reported and loading goes on.
                    if (node.AttribIteratorValue(out string? type) && Enum.TryParse(type, out this.itemType))
                    {
                        continue;
                    }

                    FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                    continue;
                case XmlKind.IsEmptyItemPossibileAttribute:
                    // This field is also written directly, so loading adds no transaction and
                    // fires no event.
                    if (node.AttribIteratorValue(out this.isEmptyItemPossible))
                    {
                        continue;
                    }

                    FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                    continue;
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
                    continue;
            }
        }

        for (XmlKind element = node.ElementIteratorXmlKindFirst(out YElement subNode); element != XmlKind.Undefined; element = node.ElementIteratorXmlKindNext(subNode))
        {
            switch (element)
            {
                case XmlKind.PatternBaseDataElement:
                    if (!base.Load(subNode))
                    {
                        // A failed base load aborts the whole item. Values read from the
                        // attributes above have already been assigned by this point.
                        return false;
                    }

                    continue;
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                    continue;
            }
        }

        return true;
    }
}
