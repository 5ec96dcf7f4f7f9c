/*
 * Holds a grading configuration: a fabric type, a shape id, and a map from shape-type control ids
 * to chosen control value ids. Every mutator follows the same order: hand the old and new value to
 * the transaction manager, store the value, mark the owning grading data modified, then raise
 * Changed naming the property. Process replays those recorded tasks for undo or redo by going back
 * through the same mutators. The Update...Used methods only pass through to the owning grading
 * data. Save writes the version-2 layout, and Load reads version 1 or 2, reporting bad values
 * through FileReportWriter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Grading;

internal class GradingConfiguration : IGradingConfiguration
{
    /// <summary>
    /// Owner that receives SetModified and every Update...Used call; each use goes through ?., so
    /// with no owner those calls are skipped.
    /// </summary>
    private readonly GradingData grading;
    /// <summary>
    /// A WeakEvent holds the Changed subscribers, so add and remove go through it rather than
    /// through a plain delegate field.
    /// </summary>
    private readonly WeakEvent changedEvent = new();
    /// <summary>
    /// Key is a shape-type control id and value the selected control value id, so each control
    /// holds at most one value.
    /// </summary>
    private readonly Dictionary<Guid, Guid> shapeTypeControlValues = [];
    private FabricType fabricType;
    private Guid shapeId;

    public GradingConfiguration([NotNull] GradingData grading)
    {
        this.grading = grading;
    }

    IGradingData IGradingConfiguration.Grading => grading;

    [NotNull]
    internal GradingData Grading => grading;

    public event EventHandler<EventArgs<GradingConfigurationProperties>> Changed
    {
        add => changedEvent.Add(value);
        remove => changedEvent.Remove(value);
    }

    public FabricType FabricType
    {
        get => fabricType;
        set
        {
            if (fabricType != value)
            {
                // The task is recorded before the field is overwritten, so the old value still in
                // the field is what undo restores.
                AddTransactionTask(fabricType, value, GradingConfigurationProperties.FabricType);

                fabricType = value;
                // Marking the owner modified happens before the event, so handlers already see the
                // owner flagged.
                grading?.SetModified();
                FireChangedEvent(GradingConfigurationProperties.FabricType);
            }
        }
    }

    public Guid ShapeId
    {
        get => shapeId;
        set
        {
            if (shapeId != value)
            {
                AddTransactionTask(shapeId, value, GradingConfigurationProperties.ShapeId);

                shapeId = value;
                grading?.SetModified();
                FireChangedEvent(GradingConfigurationProperties.ShapeId);
            }
        }
    }

    public IEnumerable<KeyValuePair<Guid, Guid>> ShapeTypeControlValues => shapeTypeControlValues.AsEnumerable();

    /// <summary>
    /// Returns null for an unknown control id rather than Guid.Empty, so callers can tell "not set"
    /// from a stored empty id.
    /// </summary>
    public Guid? GetShapeTypeControlValue(Guid shapeTypeControlId)
    {
        return shapeTypeControlValues.TryGetValue(shapeTypeControlId, out var shapeTypeValue) ? shapeTypeValue : null;
    }

    public void SetShapeTypeControlValue(Guid shapeTypeControlId, Guid controlValueId)
    {
        // An unchanged mapping exits early, so setting A→X when A already maps to X records no
        // task and fires no event.
        if (!shapeTypeControlValues.ContainsKey(shapeTypeControlId) || shapeTypeControlValues[shapeTypeControlId] != controlValueId)
        {
            // For a new key, FirstOrDefault yields a pair with both Guids empty, and Process reads
            // that as "no entry before", so undo removes the key instead of setting it.
            AddTransactionTask(
                shapeTypeControlValues.FirstOrDefault(a => a.Key == shapeTypeControlId), 
                new KeyValuePair<Guid, Guid>(shapeTypeControlId, controlValueId), 
                GradingConfigurationProperties.ShapeTypeControlValues);

            shapeTypeControlValues[shapeTypeControlId] = controlValueId;
            grading?.SetModified();
            FireChangedEvent(GradingConfigurationProperties.ShapeTypeControlValues);
        }
    }

    public void RemoveShapeTypeControlValue(Guid shapeTypeControlId)
    {
        if (shapeTypeControlValues.ContainsKey(shapeTypeControlId))
        {
            // An all-empty new pair marks a removal. Undo of this task sets the old pair again,
            // and redo removes the old key.
            AddTransactionTask<KeyValuePair<Guid, Guid>>(
                new(shapeTypeControlId, shapeTypeControlValues[shapeTypeControlId]), 
                new(Guid.Empty, Guid.Empty),
                GradingConfigurationProperties.ShapeTypeControlValues);

            shapeTypeControlValues.Remove(shapeTypeControlId);
            grading?.SetModified();
            FireChangedEvent(GradingConfigurationProperties.ShapeTypeControlValues);
        }
    }

    /// <summary>
    /// Fabric type and shape id go through the target's setters, so they record tasks and fire
    /// events. The map is emptied with recorded removals, then refilled directly in the target's
    /// dictionary, with no task, no SetModified and no Changed event for the added entries. The
    /// cast only runs when this map has entries, and it requires the target to be a
    /// GradingConfiguration.
    /// </summary>
    public void CopyTo(IGradingConfiguration targetGradingConfiguration)
    {
        targetGradingConfiguration.FabricType = fabricType;
        targetGradingConfiguration.ShapeId = ShapeId;

        // ToArray snapshots the target's entries first, because removing from the live dictionary
        // while enumerating it would throw.
        foreach (var shapeTypeConfigurationValue in targetGradingConfiguration.ShapeTypeControlValues.ToArray())
        {
            targetGradingConfiguration.RemoveShapeTypeControlValue(shapeTypeConfigurationValue.Key);
        }

        foreach (var shapeTypeValue in shapeTypeControlValues)
        {
            ((GradingConfiguration)targetGradingConfiguration).shapeTypeControlValues.Add(shapeTypeValue.Key, shapeTypeValue.Value);
        }
    }

    public void SetModified()
    {
        grading?.SetModified();
    }

    /// <summary>
    /// This method and the Update...Used methods below it only forward to the owning grading data
    /// and never touch this object's fields.
    /// </summary>
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
    {
        grading?.UpdateModuleUsed(oldValue, newValue, source);
    }

    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        grading?.UpdateColorArrangementUsed(oldValue, newValue, source);
    }

    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        grading?.UpdateModuleArrangementUsed(oldValue, newValue, source);
    }

    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        grading?.UpdatePatternElementUsed(oldValue, newValue, source);
    }

    public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
    {
        grading?.UpdateYarnElementUsed(oldValue, newValue, source);
    }

    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
    {
        grading?.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
    }

    /// <summary>
    /// The event arguments carry which property changed, so one handler can react to FabricType,
    /// ShapeId or ShapeTypeControlValues separately.
    /// </summary>
    private void FireChangedEvent(GradingConfigurationProperties property)
    {
        changedEvent.FireEvent(this, new EventArgs<GradingConfigurationProperties>(property));
    }

    /// <inheritdoc />
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        // Tasks whose property belongs to another enum fall through with nothing done; an unknown
        // GradingConfigurationProperties value throws.
        switch (dataTaskRef.Property)
        {
            case GradingConfigurationProperties property:
                switch (property)
                {
                    case GradingConfigurationProperties.FabricType:
                        // Replay goes through the public setter, so it records a new task and
                        // fires Changed again. When the value already matches, the setter does
                        // nothing.
                        FabricType = processType == ProcessType.Undo
                            ? ((IDataTaskRef<FabricType>)dataTaskRef).OldValue
                            : ((IDataTaskRef<FabricType>)dataTaskRef).NewValue;
                        break;
                    case GradingConfigurationProperties.ShapeId:
                        ShapeId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                        break;
                    case GradingConfigurationProperties.ShapeTypeControlValues:
                        var (oldId, oldValue) = ((IDataTaskRef<KeyValuePair<Guid, Guid>>)dataTaskRef).OldValue;
                        var (newId, newValue) = ((IDataTaskRef<KeyValuePair<Guid, Guid>>)dataTaskRef).NewValue;

                        // Decodes the empty-pair convention. Task empty→(A,X), from adding A: undo
                        // removes A, redo sets A→X. Task (A,X)→empty, from removing A: undo sets
                        // A→X, redo removes A. Task (A,X)→(A,Y): undo sets X, redo sets Y. A task
                        // with both ids empty is ignored.
                        if (oldId != Guid.Empty || newId != Guid.Empty)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                if (oldId != Guid.Empty)
                                {
                                    SetShapeTypeControlValue(oldId, oldValue);
                                }
                                else if (newId != Guid.Empty)
                                {
                                    RemoveShapeTypeControlValue(newId);
                                }
                            }
                            else
                            {
                                if (newId != Guid.Empty)
                                {
                                    SetShapeTypeControlValue(newId, newValue);
                                }
                                else if (oldId != Guid.Empty)
                                {
                                    RemoveShapeTypeControlValue(oldId);
                                }
                            }
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                break;
        }
    }

    /// <summary>
    /// With no transaction manager instance nothing is recorded. The property enum is what Process
    /// later switches on to choose the branch.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // v is the storage version for this dataset. -1 means skip saving and return null, 2 is
        // the only layout written, and any other value throws.
        var v = schema[StorageDataIdentifier.dataset065];
        if (v == -1)
        {
            return null;
        }

        if (v == 2)
        {
            // Default values are left out. On load, a missing attribute leaves the field as it is.
            if (fabricType != default)
            {
                targetNode.SetAttributeValue("s0", fabricType);
            }

            if (shapeId != Guid.Empty)
            {
                targetNode.SetAttributeValue("s1", shapeId);
            }

            // One n1 child per map entry, with c0 holding the control id and c1 the value id. The
            // n0 wrapper is attached only when the map has entries.
            var nodeSc = new YElement("n0");
            foreach (var (key, value) in shapeTypeControlValues)
            {
                var node = new YElement("n1");
                node.SetAttributeValue("c0", key);
                node.SetAttributeValue("c1", value);
                nodeSc.Add(node);
            }

            if (nodeSc.HasElements)
            {
                targetNode.Add(nodeSc);
            }

            // The version attribute is written only when something else was written, so an empty
            // configuration leaves targetNode bare.
            if (targetNode.HasAttributes || targetNode.HasElements)
            {
                targetNode.SetAttributeValue("v", v);
            }
        }
        else
        {
            throw new VersionNotFoundException($"{GetType().FullName!}: {v.ToString()}");
        }

        // A bare node yields null, which tells the caller there is nothing to store.
        return !targetNode.HasAttributes ? null : targetNode;
    }

    public bool Load(YElement node)
    {
        // A version of -1 is reported as a wrong node and fails the load. Versions other than 1
        // and 2 are logged but still return true.
        int v = node.VersionAttribute();
        switch (v)
        {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                {
                    // The map is cleared before reading, but fabricType and shapeId are not reset,
                    // so attributes missing from the file keep their current values.
                    shapeTypeControlValues.Clear();

                    for (var ok = node.AttribIteratorFirst(); ok; ok = node.AttribIteratorNext())
                    {
                        var str = node.AttribIteratorName;
                        switch (str)
                        {
                            case "S":
                            {
                                // The parse writes straight into the field. A failed Guid.TryParse
                                // leaves Guid.Empty, while a failed value read leaves the field
                                // unchanged. Either way only an error is logged and loading
                                // continues.
                                if (!(node.AttribIteratorValue(out string value) && Guid.TryParse(value, out shapeId)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            }
                            case "F":
                            {
                                if (!(node.AttribIteratorValue(out string value) && Enum.TryParse(value, out fabricType)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            }
                        }
                    }

                    foreach (var node2 in node.Elements())
                    {
                        var str = node2.Name.LocalName;
                        switch (str)
                        {
                            // Version-1 map entries sit under B, with K for the control id and W
                            // for the value id. A malformed Guid returns false with the map only
                            // partly filled.
                            case "B":
                            {
                                foreach (var node3 in node2.Elements())
                                {
                                    if (!Guid.TryParse(node3.Attribute("K").Value, out var key))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node2.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        return false;
                                    }

                                    if (!Guid.TryParse(node3.Attribute("W").Value, out var value))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node2.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        return false;
                                    }

                                    shapeTypeControlValues[key] = value;
                                }

                                break;
                            }
                            // S1, S2 and S3 are accepted and skipped, and other element names are
                            // ignored without a warning.
                            case "S1":
                                break;
                            case "S2":
                                break;
                            case "S3":
                                break;
                        }
                    }

                    break;
                }
            case 2:
                // read attributes
                for (var xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        // Season number and version attributes are known, so they are skipped
                        // without the ValueIgnored warning.
                        case XmlKind.XmlKind_Index_SeasonNumber:
                        case XmlKind.XmlKind_Index_Version:
                            continue;
                        case XmlKind.XmlKind_Index_FabricType:
                            // The same parse rules apply as in version 1: a failed Enum.TryParse
                            // stores the enum's default, and only an error is logged.
                            if (!(node.AttribIteratorValue(out string value1) && Enum.TryParse(value1, out fabricType)))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }

                            continue;
                        case XmlKind.XmlKind_Index_ShapeID:
                            if (!(node.AttribIteratorValue(out string value2) && Guid.TryParse(value2, out shapeId)))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }

                            continue;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                            continue;
                    }
                }

                // The map is cleared only after the attributes are read, so it is rebuilt purely
                // from this node's elements.
                shapeTypeControlValues.Clear();

                // read elements
                for (var node2 = node.ElementIteratorXmlKindFirst(out var node21); (int)node2 != -1; node2 = node.ElementIteratorXmlKindNext(node21))
                {
                    // node2 is the element's kind and node21 the element itself, both supplied by
                    // the iterator. The loop stops when the kind is -1.
                    switch (node2)
                    {
                        // These grading and boarding elements are recognised and skipped without a
                        // warning.
                        case XmlKind.XmlKind_Element_BasicShapeGradingValue:
                        case XmlKind.XmlKind_Element_ModuleGradingValue:
                        case XmlKind.XmlKind_Element_ModuleBoardingValue:
                            continue;
                        case XmlKind.XmlKind_Element_Additional:
                            // A child missing c0, or missing c1, is skipped silently. A malformed
                            // Guid in either attribute fails the whole load.
                            foreach (var node31 in node21.Elements())
                            {
                                var val0 = node31.Attribute("c0");
                                if (val0 != null)
                                {
                                    if (!Guid.TryParse(val0.Value, out var key))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, val0.Name, FileReport.ErrorType.InvalidValue);
                                        return false;
                                    }

                                    var val1 = node31.Attribute("c1");
                                    if (val1 != null)
                                    {
                                        if (!Guid.TryParse(val1.Value, out var val))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, val1.Name, FileReport.ErrorType.InvalidValue);
                                            return false;
                                        }

                                        // An indexer write, not Add, so a repeated control id
                                        // keeps the last value read rather than throwing.
                                        shapeTypeControlValues[key] = val;
                                    }
                                }
                            }

                            continue;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, node21.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            continue;
                    }
                }

                break;
            default:
                // An unsupported version is logged but falls through to return true, leaving the
                // fields unchanged.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
        }

        // True also covers scalar attributes that failed to parse, since those only log errors.
        // Only a wrong node or a malformed map entry returns false.
        return true;
    }
}
