/*
 * Holds one formula entry of a table: its expression, a user-format form of that expression, and
 * the measurement or formula entries it refers to. Each setter records an undo/redo task holding
 * the old and new value, marks the owning table modified and raises TableItemChanged, while
 * Process replays such tasks by assigning through those same setters. Changing the reference list
 * also moves the usage records through UpdateTableUsed. Save writes the strings as attributes, one
 * n0 child per reference and a pb child for base data, and Load reads them back, reporting bad
 * values through FileReportWriter instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;

using Phx.Components.Infrastructure;


namespace Phx.Components.Data.PatternData.Tables;

internal class TableItemRefFormula : TableItemRefMeasurementOrFormulaBase, ITableItemRefFormula
{
    /// <summary>
    /// Backs the TableItemChanged event; its add and remove accessors route subscribers here.
    /// </summary>
    private readonly WeakEvent                                      tableItemChangedEvent = new();
    private          string                                         formulaExpression = string.Empty;
    private          string                                         userFormatFormulaExpression = string.Empty;
    /// <summary>
    /// Null means no references; Save then writes no n0 child, and Load leaves the field unchanged
    /// when no n0 child parses.
    /// </summary>
    private          UsedMeasurementOrFormulaReference[]?           usedMeasurementOrFormula;

    /// <summary>
    /// The parent may be null, as for clones; the setters then skip SetModified.
    /// </summary>
    public TableItemRefFormula(TableRefBase? modifyParent)
        : base(modifyParent)
    {
    }

    /// <summary>
    /// The copy has no parent but keeps the key, and it is filled through its own setters, so for
    /// each copied reference UpdateTableUsed runs with the clone as owner.
    /// </summary>
    public override ITableItemRefBase PhxCloneIntern()
    {
        TableItemRefFormula clone = new TableItemRefFormula(null);
        CopyTo(clone, true);
        return clone;
    }

    public ITableItemRefFormula PhxClone()
    {
        return (ITableItemRefFormula)PhxCloneIntern();
    }

    public event EventHandler<EventArgs<TableItemRefFormulaProperties>>? TableItemChanged
    {
        add => tableItemChangedEvent.Add(value);
        remove => tableItemChangedEvent.Remove(value);
    }

    public override TableKind Kind => TableKind.Formula;

    public string FormulaExpression
    {
        get => formulaExpression;
        set
        {
            // Assigning an equal string records no task and raises no event.
            if (formulaExpression != value)
            {
                // The task is built before the field is overwritten, because Undo in Process
                // assigns the OldValue it captures.
                AddTransactionTask(formulaExpression, value, TableItemRefFormulaProperties.FormulaExpression);
                formulaExpression = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefFormulaProperties.FormulaExpression);
            }
        }
    }

    public string UserFormatFormulaExpression
    {
        get => userFormatFormulaExpression;
        set
        {
            if (userFormatFormulaExpression != value)
            {
                AddTransactionTask(userFormatFormulaExpression, value, TableItemRefFormulaProperties.UserFormatFormulaExpression);
                userFormatFormulaExpression = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefFormulaProperties.UserFormatFormulaExpression);
            }
        }
    }

    public UsedMeasurementOrFormulaReference[]? UsedMeasurementOrFormula
    {
        get => usedMeasurementOrFormula;
        set
        {
            // Arrays are compared by reference, so a new array with the same entries still counts
            // as a change and updates usage.
            if (usedMeasurementOrFormula != value)
            {
                AddTransactionTask(usedMeasurementOrFormula, value, TableItemRefFormulaProperties.UsedMeasurementOrFormula);

                // Every old reference is released first (its key to Key16.Empty) and every new one
                // is then registered (Key16.Empty to its key), with IsMeasurement choosing
                // Measurement2 or Formula as the kind. Example: replacing [A] with [A, B] releases
                // A, then registers A and B.
                if (usedMeasurementOrFormula is not null && usedMeasurementOrFormula.Length != 0)
                {
                    foreach (UsedMeasurementOrFormulaReference item in usedMeasurementOrFormula)
                    {
                        UpdateTableUsed(item.TableItemKey, Key16.Empty, item.IsMeasurement ? TableKind.Measurement2 : TableKind.Formula, this);
                    }
                }

                if (value is not null && value.Length != 0)
                {
                    foreach (UsedMeasurementOrFormulaReference item in value)
                    {
                        UpdateTableUsed(Key16.Empty, item.TableItemKey, item.IsMeasurement ? TableKind.Measurement2 : TableKind.Formula, this);
                    }
                }

                // The field is set only after both usage passes, so the loops above still see the
                // old array.
                usedMeasurementOrFormula = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefFormulaProperties.UsedMeasurementOrFormula);
            }
        }
    }

    /// <summary>
    /// The cast throws InvalidCastException when the item is not a TableItemRefFormula.
    /// </summary>
    public override void CopyTo(ITableItemRefBase item, bool withKey)
    {
        CopyTo((TableItemRefFormula)item, withKey);
    }

    public void CopyTo(TableItemRefFormula item, bool withKey = false)
    {
        base.CopyTo(item, withKey);

        item.FormulaExpression = formulaExpression;
        item.UserFormatFormulaExpression = userFormatFormulaExpression;
        // The array reference is assigned, so source and target share one array instance.
        item.UsedMeasurementOrFormula = usedMeasurementOrFormula;
    }

    /// <summary>
    /// Base property values are mapped to this class's enum by name, so each base property name
    /// must also exist in TableItemRefFormulaProperties, or Enum.Parse throws ArgumentException.
    /// </summary>
    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
    {
        FireTableItemChangedEvent((TableItemRefFormulaProperties)Enum.Parse(typeof(TableItemRefFormulaProperties), property.ToString()));
    }

    /// <summary>
    /// Maps properties of the intermediate base class by name in the same way.
    /// </summary>
    protected override void FireTableItemChangedEvent(TableItemRefMeasurementOrFormulaBaseProperties property)
    {
        FireTableItemChangedEvent((TableItemRefFormulaProperties)Enum.Parse(typeof(TableItemRefFormulaProperties), property.ToString()));
    }

    private void FireTableItemChangedEvent(TableItemRefFormulaProperties property)
    {
        tableItemChangedEvent.FireEvent([this, new EventArgs<TableItemRefFormulaProperties>(property)]);
    }

    /// <summary>
    /// The base class handles its own properties; this part acts only when the task's Property is a
    /// TableItemRefFormulaProperties value. Undo assigns OldValue and any other ProcessType assigns
    /// NewValue, going through the setters so that events and usage updates run again.
    /// </summary>
    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        base.Process(dataTaskRef, processType);

        if (dataTaskRef.Property is TableItemRefFormulaProperties property)
        {
            switch (property)
            {
                case TableItemRefFormulaProperties.FormulaExpression:
                    FormulaExpression = processType == ProcessType.Undo
                        ? dataTaskRef.CastDataTaskRef<string>().OldValue
                        : dataTaskRef.CastDataTaskRef<string>().NewValue;
                    break;

                case TableItemRefFormulaProperties.UserFormatFormulaExpression:
                    UserFormatFormulaExpression = processType == ProcessType.Undo
                        ? dataTaskRef.CastDataTaskRef<string>().OldValue
                        : dataTaskRef.CastDataTaskRef<string>().NewValue;
                    break;

                case TableItemRefFormulaProperties.UsedMeasurementOrFormula:
                    UsedMeasurementOrFormula = processType == ProcessType.Undo
                        ? dataTaskRef.CastDataTaskRef<UsedMeasurementOrFormulaReference[]?>().OldValue
                        : dataTaskRef.CastDataTaskRef<UsedMeasurementOrFormulaReference[]?>().NewValue;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public override YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema gives the format version for dataset218: -1 saves nothing, 1 is the only
        // format written, and any other value throws VersionNotFoundException.
        int versionValue = schema[StorageDataIdentifier.dataset218];
        if (versionValue == -1)
        {
            return null;
        }

        if (versionValue == 1)
        {
            // Empty strings are omitted, so Load leaves the field at its current value when t0 or
            // t1 is missing.
            if (!string.IsNullOrEmpty(formulaExpression))
            {
                targetNode.SetAttributeValue("t0", formulaExpression);
            }

            if (!string.IsNullOrEmpty(userFormatFormulaExpression))
            {
                targetNode.SetAttributeValue("t1", userFormatFormulaExpression);
            }

            if (usedMeasurementOrFormula is not null)
            {
                foreach (UsedMeasurementOrFormulaReference item in usedMeasurementOrFormula)
                {
                    // Each reference becomes an n0 child with the key's Key cast to int in t2 and
                    // the IsMeasurement flag in t3.
                    YElement tableRefKeysNode = new YElement("n0");
                    tableRefKeysNode.SetAttributeValue("t2", (int)item.TableItemKey.Key);
                    tableRefKeysNode.SetAttributeValue("t3", item.IsMeasurement);
                    targetNode.Add(tableRefKeysNode);
                }
            }

            // Base-class data is nested in its own pb child.
            targetNode.Add(base.Save(schema, new YElement("pb")));

            // v is added only when something else was written, so an item with nothing to store
            // gets no attributes and Save returns null.
            if (targetNode.HasAttributes || targetNode.HasElements)
            {
                targetNode.SetAttributeValue("v", versionValue);
            }
        }
        else
        {
            throw new VersionNotFoundException(GetType().FullName + ": " + versionValue);
        }

        if (!targetNode.HasAttributes)
        {
            return null!;
        }

        return targetNode;
    }

    public override bool Load(YElement node)
    {
        // A version of -1 is reported as WrongNode and stops the load with false.
        int version = node.VersionAttribute();
        if (version == -1)
        {
            FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
            return false;
        }

        if (version == 1)
        {
            // The strings are read straight into the fields, bypassing the setters; xmlns is
            // skipped and unknown attributes only produce a warning.
            for (XmlKind attributeEnumerator = node.AttribIteratorXmlKindFirst(); attributeEnumerator != XmlKind.END; attributeEnumerator = node.AttribIteratorXmlKindNext())
            {
                switch (attributeEnumerator)
                {
                    case XmlKind.xmlns:
                        break;

                    case XmlKind.t0:
                        if (!node.AttribIteratorValue(out formulaExpression))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attributeEnumerator, FileReport.ErrorType.InvalidValue);
                        }
                        break;

                    case XmlKind.t1:
                        if (!node.AttribIteratorValue(out userFormatFormulaExpression))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attributeEnumerator, FileReport.ErrorType.InvalidValue);
                        }
                        break;

                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, attributeEnumerator, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            // References are collected first and stored in one assignment after all children have
            // been read.
            List<UsedMeasurementOrFormulaReference> usedMeasurementList = [];

            for (XmlKind elementEnumerator = node.ElementIteratorXmlKindFirst(out var childNode); elementEnumerator != XmlKind.END; elementEnumerator = node.ElementIteratorXmlKindNext(childNode))
            {
                switch (elementEnumerator)
                {
                    case XmlKind.n0:
                        Key16 tempTableKey;
                        bool isMeasurement;

                        // An n0 child whose t2 or t3 does not parse is skipped with a warning, and
                        // the loop moves on to the next child.
                        if (!Key16.TryParse(childNode.Attribute("t2")!.Value, out tempTableKey))
                        {
                            FileReportWriter.AddWarning(node.Name.LocalName, XmlKind.t2, FileReport.WarningType.ValueIgnored);
                            continue;
                        }
                        if (!bool.TryParse(childNode.Attribute("t3")!.Value, out isMeasurement))
                        {
                            FileReportWriter.AddWarning(node.Name.LocalName, XmlKind.t3, FileReport.WarningType.ValueIgnored);
                            continue;
                        }
                        usedMeasurementList.Add(new UsedMeasurementOrFormulaReference(isMeasurement, tempTableKey));
                        break;

                    case XmlKind.pb:
                        // A failed base load aborts the whole load with false.
                        if (!base.Load(childNode))
                        {
                            return false;
                        }
                        break;

                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            if (usedMeasurementList.Count > 0)
            {
                // The field is assigned directly, so loading records no task, raises no event and
                // calls no UpdateTableUsed.
                usedMeasurementOrFormula = [.. usedMeasurementList];
            }
        }
        else
        {
            // An unsupported version is reported, yet the method still returns true with the
            // fields unchanged.
            FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
        }

        return true;
    }
}
