/*
 * Holds a start element key-or-id and a minimal height in stitches, with undo support, change
 * notification and XML persistence. Each setter that sees a new value first records the old and
 * new values as a transaction task, then stores the value, marks the owning SinglePatternData
 * modified and raises Changed. Process replays a recorded task through those same setters. Save
 * writes only non-default values plus a version attribute, and Load reads them back attribute by
 * attribute, reporting bad or unknown ones to FileReportWriter.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using System;
using System.Diagnostics;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx;

namespace Phx.Components.Data.PatternData.Start;

[DebuggerDisplay("(KwStartTypeData = {StartElementKeyOrId})")]
internal class KwStartTypeData : IKwStartTypeData, IDataContractRef, IDataContract, IPhxCloneable<IKwStartTypeData>
{
    /// <summary>
    /// Leaves the owner null, so SetModified does nothing until Relocate supplies one; PhxClone
    /// builds its copy this way.
    /// </summary>
    public KwStartTypeData() : this(null!)
    {
    }

    [NotNull] private readonly WeakEvent changedEvent = new WeakEvent();

    public KwStartTypeData(SinglePatternData singlePattern)
    {
        this.singlePattern = singlePattern;
    }

    public event EventHandler<EventArgs<KwStartTypeDataProperties>>? Changed
    {
        add => changedEvent.Add(value);
        remove => changedEvent.Remove(value);
    }

    public UnionKeKeyOrId StartElementKeyOrId
    {
        get => startElementKeyOrId;
        set
        {
            // Assigning the current value records no task, sets no modified flag and raises no
            // event.
            if (startElementKeyOrId != value)
            {
                // ReSharper disable once ExplicitCallerInfoArgument
                AddTransactionTask(startElementKeyOrId, value, KwStartTypeDataProperties.StartElementKeyOrId);

                startElementKeyOrId = value;
                SetModified();
                FireChangedEvent(KwStartTypeDataProperties.StartElementKeyOrId);
            }
        }
    }

    public ushort MinimalHeightInStitches
    {
        get => minimalHeightInStitches;
        set
        {
            if (minimalHeightInStitches != value)
            {
                // ReSharper disable once ExplicitCallerInfoArgument
                AddTransactionTask(minimalHeightInStitches, value, KwStartTypeDataProperties.MinimalHeightInStitches);

                minimalHeightInStitches = value;
                SetModified();
                FireChangedEvent(KwStartTypeDataProperties.MinimalHeightInStitches);
            }
        }
    }

    /// <summary>
    /// The clone starts with no owner, and CopyTo assigns through the target's setters, so the
    /// clone records tasks and raises Changed as its values are set.
    /// </summary>
    public IKwStartTypeData PhxClone()
    {
        KwStartTypeData result = new KwStartTypeData();
        CopyTo(result);

        return result;
    }

    public void CopyTo(IKwStartTypeData target)
    {
        target.StartElementKeyOrId = StartElementKeyOrId;
        target.MinimalHeightInStitches = MinimalHeightInStitches;
    }

    public void SetModified()
    {
        singlePattern?.SetModified();
    }

    private void FireChangedEvent(KwStartTypeDataProperties property)
    {
        changedEvent.FireEvent(this, new EventArgs<KwStartTypeDataProperties>(property));
    }

    private Phx.Components.Data.PatternData.Pattern.SinglePatternData singlePattern;
    private UnionKeKeyOrId startElementKeyOrId;
    private ushort minimalHeightInStitches;

    public void Relocate(SinglePatternData newSinglePattern)
    {
        singlePattern = newSinglePattern;
    }

    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        // Tasks whose property is not a KwStartTypeDataProperties value are skipped; an unlisted
        // value of that enum throws.
        foreach (var enumType in new Enum[] { dataTaskRef.Property })
        {
            if (enumType is KwStartTypeDataProperties property)
            {
                switch (property)
                {
                    case KwStartTypeDataProperties.StartElementKeyOrId:
                        // Undo takes the old value and anything else takes the new one, e.g. a
                        // task from 0 to 5 stitches sets 0 on undo and 5 on redo; going through
                        // the setter keeps the modified flag and the Changed event in step.
                        StartElementKeyOrId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;
                    case KwStartTypeDataProperties.MinimalHeightInStitches:
                        MinimalHeightInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
    void AddTransactionTask<T>(T oldValue, T newValue, KwStartTypeDataProperties property)
    {
        // With no manager instance or no open transaction nothing is recorded, but the caller
        // still applies the change.
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        // A version of -1 means the schema has no version for this data, so nothing is written and
        // null is returned.
        int dataSetVersion = schema[StorageDataIdentifier.dataset372];
        if (dataSetVersion != -1)
        {
            switch (dataSetVersion)
            {
                case 1:
                    {
                        if (!startElementKeyOrId.IsEmpty)
                        {
                            targetNode.SetAttributeValue("s0", startElementKeyOrId);
                        }
                        if (minimalHeightInStitches != 0)
                        {
                            targetNode.SetAttributeValue("s1", (int)minimalHeightInStitches);
                        }
                        break;
                    }
                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + dataSetVersion);
            }
            // With an empty key and 5 stitches, only the stitch attribute is written, "v" is then
            // set to 1 and the node is returned; with both values at default nothing is written
            // and null comes back.
            if (targetNode.HasAttributes || targetNode.HasElements)
            {
                targetNode.SetAttributeValue("v", dataSetVersion);
            }
            if (targetNode.HasAttributes)
            {
                return targetNode;
            }
            return default;
        }
        return default;
    }

    public bool Load(YElement node)
    {
        switch (node.VersionAttribute())
        {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Invalid; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        case XmlKind.versionAttribute:
                            break;
                        // The when clauses make a failed read or parse fall through to default.
                        // Values are written straight into the fields, so loading records no task,
                        // marks nothing modified and raises no Changed event.
                        case XmlKind.elementKeyAttribute when node.AttribIteratorValue(out string? str) && UnionKeKeyOrId.TryParse(str, out startElementKeyOrId):
                            break;
                        case XmlKind.minimalHeightInStitchesAttribute when node.AttribIteratorValue(out minimalHeightInStitches):
                            break;
                        default:
                            // Only a bad minimal height counts as an error; any other unparsable
                            // or unknown attribute just gets a ValueIgnored warning.
                            if (xmlKind is XmlKind.minimalHeightInStitchesAttribute)
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                            }
                            break;
                    }
                }
                break;
            default:
                // An unsupported version is reported but still returns true; only a missing
                // version (-1) makes Load return false.
                FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported, false);
                break;
        }
        return true;
    }
}
