/*
 * Holds rasterization data: an array of shape-line keys, step positions in stitches and in
 * centimetres, and an end position in stitches. When a value differs, each setter records the old
 * and new value with the transaction manager, stores the value and raises Changed; there is no
 * owner to mark modified and no bare check. Process replays those tasks for undo or redo through
 * the setters. Save writes the arrays as comma-separated attributes t0 to t2 and the end position
 * as t3. Load parses them back directly into the fields, so nothing is recorded and no event
 * fires.
 */
namespace Phx.Components.Data.PatternData.Tables;

using System;
using System.Data;
using System.Xml.Linq;
using Infrastructure;
using Key16 = Phx.Components.Data.Key16;
using Position = Phx.Components.Data.Position<int>;

internal class RasterizeInformation : IRasterizeInformation, IDataContractRef, IDataContract
{
    private readonly WeakEvent changedEvent = new ("TableItemRefShapeLine.RasterizeInformation.Changed");

    public event EventHandler<EventArgs<RasterizeInformationProperties>> Changed
    {
        add => this.changedEvent.Add(value);
        remove => this.changedEvent.Remove(value);
    }

    private Key16[]? shapeLineKeys;
    private Phx.Components.Data.Position<int>[]? steppingsInStitches;
    private Phx.Components.Data.Position<double>[]? steppingsInCm;
    /// <summary>
    /// Save leaves this out while it equals Position.Empty.
    /// </summary>
    private Position endPosInStitches;

    /// <summary>
    /// Resets the three arrays through their setters, so each one that is not already null is
    /// recorded and raises its own Changed; EndPosInStitches is left as it is.
    /// </summary>
    public void Clear()
    {
        this.SteppingsInCm = null;
        this.ShapeLineKeys = null;
        this.SteppingsInStitches = null;
    }

    public Phx.Components.Data.Position<int>[]? SteppingsInStitches
    {
        get => this.steppingsInStitches;
        set
        {
            // Arrays compare by reference: assigning a new array with identical contents still
            // records a task and fires Changed, while editing elements of the current array in
            // place does neither.
            if (this.steppingsInStitches != value)
            {
                this.AddTransactionTask(this.steppingsInStitches, value, RasterizeInformationProperties.SteppingsInStitches);
                this.steppingsInStitches = value;
                this.FireChangedEvent(RasterizeInformationProperties.SteppingsInStitches);
            }
        }
    }

    public Position EndPosInStitches
    {
        get => this.endPosInStitches;
        set
        {
            if (this.endPosInStitches != value)
            {
                this.AddTransactionTask(this.endPosInStitches, value, RasterizeInformationProperties.EndPosInStitches);
                this.endPosInStitches = value;
                this.FireChangedEvent(RasterizeInformationProperties.EndPosInStitches);
            }
        }
    }

    public Phx.Components.Data.Position<double>[]? SteppingsInCm
    {
        get => this.steppingsInCm;
        set
        {
            if (this.steppingsInCm != value)
            {
                this.AddTransactionTask(this.steppingsInCm, value, RasterizeInformationProperties.SteppingsInCm);
                this.steppingsInCm = value;
                this.FireChangedEvent(RasterizeInformationProperties.SteppingsInCm);
            }
        }
    }

    public Key16[]? ShapeLineKeys
    {
        get => this.shapeLineKeys;
        set
        {
            if (this.shapeLineKeys != value)
            {
                this.AddTransactionTask(this.shapeLineKeys, value, RasterizeInformationProperties.ShapeLineKeys);
                this.shapeLineKeys = value;
                this.FireChangedEvent(RasterizeInformationProperties.ShapeLineKeys);
            }
        }
    }

    private void FireChangedEvent(RasterizeInformationProperties property)
    {
        this.changedEvent.FireEvent(this, new EventArgs<RasterizeInformationProperties>(property));
    }

    /// <summary>
    /// Records whenever a transaction manager instance exists; there is no bare-state check here,
    /// so every real change is offered to it.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    /// <summary>
    /// Undo applies the old value and any other process type the new one. The casts use the
    /// non-nullable array types Position&lt;int&gt;[], Position&lt;double&gt;[] and Key16[], and
    /// they only succeed if the tasks carry those types. Tasks for other property enums pass
    /// through untouched, and an unhandled RasterizeInformationProperties member throws.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        switch (dataTaskRef.Property)
        {
            case RasterizeInformationProperties stitchPosGridLineProperty:
            {
                switch (stitchPosGridLineProperty)
                {
                    case RasterizeInformationProperties.SteppingsInStitches:
                        this.SteppingsInStitches = (processType == ProcessType.Undo) ? ((IDataTaskRef<Phx.Components.Data.Position<int>[]>)dataTaskRef).OldValue : ((IDataTaskRef<Phx.Components.Data.Position<int>[]>)dataTaskRef).NewValue;
                        break;
                    case RasterizeInformationProperties.EndPosInStitches:
                        this.EndPosInStitches = (processType == ProcessType.Undo) ? ((IDataTaskRef<Position>)dataTaskRef).OldValue : ((IDataTaskRef<Position>)dataTaskRef).NewValue;
                        break;
                    
                    case RasterizeInformationProperties.SteppingsInCm:
                        this.SteppingsInCm = (processType == ProcessType.Undo) ? ((IDataTaskRef<Phx.Components.Data.Position<double>[]>)dataTaskRef).OldValue : ((IDataTaskRef<Phx.Components.Data.Position<double>[]>)dataTaskRef).NewValue;
                        break;
                    
                    case RasterizeInformationProperties.ShapeLineKeys:
                        this.ShapeLineKeys = (processType == ProcessType.Undo) ? ((IDataTaskRef<Key16[]>)dataTaskRef).OldValue : ((IDataTaskRef<Key16[]>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                break;
            }
        }
    }

    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema supplies the storage version; -1 skips saving and returns null.
        var version = schema[StorageDataIdentifier.dataset276];
        if (version != -1)
        {
            switch (version)
            {
                case 1:
                {
                    if (this.shapeLineKeys != null)
                    {
                        // All keys are joined with commas into one attribute value, and Load
                        // splits it on the same separator, so the element format must not itself
                        // contain commas.
                        targetNode.SetAttributeValue("t0", this.shapeLineKeys.ToString(','));
                    }

                    if (this.steppingsInStitches != null)
                    {
                        targetNode.SetAttributeValue("t1", this.steppingsInStitches.ToString(','));
                    }

                    if (this.steppingsInCm != null)
                    {
                        targetNode.SetAttributeValue("t2", this.steppingsInCm.ToString(','));
                    }
                    
                    // An end position equal to Position.Empty is not stored, so on load the t3
                    // attribute is absent and the field keeps whatever value it already had.
                    if (this.endPosInStitches != Position.Empty)
                    {
                        targetNode.SetAttributeValue("t3", this.endPosInStitches);
                    }

                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        // The version attribute goes on only when something else was written, so
                        // an object with no arrays and an empty end position produces no node.
                        targetNode.SetAttributeValue("v", version);
                    }

                    break;
                }
                // Versions other than -1 and 1 throw instead of writing.
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
            }

            return targetNode.HasAttributes ? targetNode : null;
        }

        return null;
    }

    public bool Load(YElement node)
    {
        var version = node.VersionAttribute();
        // There is no -1 check here: a version of -1 falls into the default case and is reported
        // as unsupported rather than as a wrong node.
        switch (version)
        {
            case 1:
            {
                // Iterates the node's attributes until the kind comes back as -1; each value read
                // applies to the current attribute.
                for (var xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        case XmlKind.Version:
                            break;
                        case XmlKind.t0:
                            // TryParse writes straight into the field through its out parameter,
                            // so if the text is read but fails to parse, the error is reported and
                            // the field holds whatever TryParse assigned. If the attribute value
                            // itself can't be read, the field is untouched.
                            if (!node.AttribIteratorValue(out string? shapeLineKeysValue) || !ArrayExtension.TryParse<Key16>(shapeLineKeysValue, ',', out this.shapeLineKeys))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t1:
                            if (!node.AttribIteratorValue(out string? steppingsInStitchesValue) || !ArrayExtension.TryParse<Position>(steppingsInStitchesValue, ',', out this.steppingsInStitches))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out string? steppingsInCmValue) || !ArrayExtension.TryParse<Phx.Components.Data.Position<double>>(steppingsInCmValue, ',', out this.steppingsInCm))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t3:
                            // The end position is parsed the same way, directly into the field,
                            // with no transaction task and no Changed event.
                            if (!node.AttribIteratorValue(out string? posInStitchesValue) || !Position.TryParse(posInStitchesValue, out this.endPosInStitches))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        
                        // Unknown attributes only produce a warning, and the load still succeeds.
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                break;
            }
            // Versions other than 1 are reported as unsupported and fail the load with false.
            default:
                FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
                return false;
        }

        return true;
    }
}
