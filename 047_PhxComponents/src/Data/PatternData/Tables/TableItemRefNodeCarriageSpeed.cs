/*
 * Holds a table entry's optional description and carriage speed, linked to a single pattern by
 * key, with undo/redo and XML persistence. Each setter records a transaction task carrying the old
 * and new values, assigns the field, flags the owning table item as modified, raises NodeChanged
 * and then publishes a TableItemModifyMessage. Process replays recorded tasks through those same
 * setters. Save writes schema version 1 attributes t0, t1 and t2, plus v, and Load reads the same
 * attributes back.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Translation;
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Class represents a column of the table
/// </summary>
internal class TableItemRefNodeCarriageSpeed : TableItemRefNodeBase, ITableItemRefNodeCarriageSpeed
{
    /// <summary>
    /// Owning table item, which can be null. It is used to flag modification and to reach the
    /// pattern project. Relocate can replace it.
    /// </summary>
    private TableItemRefCarriageSpeed? tableItemCarriageSpeed;

    private string? description;
    /// <summary>
    /// A null speed means unset: Save omits it, and the difference checks never report it.
    /// </summary>
    private ushort? speed;

    /// <summary>
    /// Backs the NodeChanged accessors and is raised only through FireChangedEvent.
    /// </summary>
    [NotNull]
    private readonly WeakEvent changedEvent = new();

    public TableItemRefNodeCarriageSpeed(TableItemRefCarriageSpeed? tableItemCarriageSpeed,
                                         Key16 singlePatternKey)
    {
        this.tableItemCarriageSpeed = tableItemCarriageSpeed;
        this.singlePatternKey = singlePatternKey;
    }

    public event EventHandler<EventArgs<TableItemRefNodeCarriageSpeedProperties>>? NodeChanged
    {
        add => changedEvent.Add(value);
        remove => changedEvent.Remove(value);
    }

    [CanBeNull]
    internal TableItemRefCarriageSpeed? TableItemCarriageSpeed => tableItemCarriageSpeed;

    /// <summary>
    /// After this call Save skips the empty description but writes the speed of 100.
    /// </summary>
    internal void InitDefaults()
    {
        description = string.Empty;
        speed = 100;
    }

    public string? Description
    {
        get => description;
        set
        {
            // An unchanged value returns early, so no transaction task, modified flag, event or
            // message is produced.
            if (description != value)
            {
                // The old value is captured before assignment so that undo can restore it.
                AddTransactionTask(description, value, TableItemRefNodeCarriageSpeedProperties.Description);
                description = value;
                tableItemCarriageSpeed?.SetModified();
                FireChangedEvent(TableItemRefNodeCarriageSpeedProperties.Description);
                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public ushort? Speed
    {
        get => speed;
        set
        {
            if (speed != value)
            {
                AddTransactionTask(speed, value, TableItemRefNodeCarriageSpeedProperties.Speed);
                speed = value;
                tableItemCarriageSpeed?.SetModified();
                FireChangedEvent(TableItemRefNodeCarriageSpeedProperties.Speed);
                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    /// <summary>
    /// Returns null when the owner, its table, the project or the pattern collection is missing.
    /// Otherwise it returns the first pattern across all orders whose raw Key equals this node's
    /// key, or null if none matches.
    /// </summary>
    public ISinglePatternData? FindSinglePattern()
    {
        PatternProjectData? patternProject = tableItemCarriageSpeed?.Table?.PatternProject;
        if (patternProject == null)
        {
            return null;
        }

        PatternCollection? patternCollection = patternProject.PatternCollection;
        if (patternCollection == null)
        {
            return null;
        }

        return patternCollection.SinglePatternsOfAllOrders
            .FirstOrDefault(singlePatternData => singlePatternData.Key.Key == singlePatternKey.Key);
    }

    public override PatternProjectData? PatternProject => tableItemCarriageSpeed?.Table?.PatternProject;

    /// <summary>
    /// The description is copied only when it is non-empty or withEmptyDescription is set, but
    /// speed is always copied, including null. Both go through the target's setters, so they record
    /// transactions and raise events there.
    /// </summary>
    public void CopyTo(ITableItemRefNodeCarriageSpeed target, bool withEmptyDescription)
    {
        if (!string.IsNullOrEmpty(description) || withEmptyDescription)
        {
            target.Description = description;
        }

        target.Speed = speed;
    }

    /// <returns>True if attributes are different.</returns>
    public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
    {
        // The cast throws InvalidCastException if the main node is of another type.
        TableItemRefNodeCarriageSpeed mainNode = (TableItemRefNodeCarriageSpeed)mainNodeBase;

        // Descriptions are compared by their translated text, ordinally, so two different GIDs
        // that resolve to the same text count as equal. A null description on this node is never
        // reported as a difference.
        if (description != null)
        {
            if (string.CompareOrdinal(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(mainNode.Description)) != 0)
            {
                return true;
            }
        }

        // Speed null vs main 80 gives no difference, while speed 90 vs main 80 does.
        if (speed != null && speed != mainNode.Speed)
        {
            return true;
        }

        return false;
    }

    public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool withComment)
    {
        TableItemRefNodeCarriageSpeed mainNode = (TableItemRefNodeCarriageSpeed)mainNodeBase;

        // Identical to the overload above, except that descriptions are compared only when
        // withComment is true.
        if (withComment && description != null)
        {
            if (string.CompareOrdinal(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(mainNode.Description)) != 0)
            {
                return true;
            }
        }

        if (speed != null && speed != mainNode.Speed)
        {
            return true;
        }

        return false;
    }

    public bool IsEqual(ITableItemRefNodeBase other)
    {
        // A node of another type is never equal, and this cast avoids the exception thrown in
        // IsDifferentToMainNode.
        if (other is not TableItemRefNodeCarriageSpeed otherCasted)
        {
            return false;
        }

        if (IsDifferentToMainNode(otherCasted, withComment: true))
        {
            return false;
        }

        // The difference check skips a null description on this side, so this line catches the
        // case of this node being null while the other is "x". A null speed against a set speed
        // still counts as equal.
        if (description == null && otherCasted.Description != null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Equal when the node types match and the speeds do not differ; descriptions are ignored.
    /// </summary>
    public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
    {
        if (other is not TableItemRefNodeCarriageSpeed otherCasted)
        {
            return false;
        }

        if (IsDifferentToMainNode(otherCasted, withComment: false))
        {
            return false;
        }

        return true;
    }

    internal void Relocate(TableItemRefCarriageSpeed tableItemCarriageSpeed)
    {
        // Swaps the owner only, with no transaction task, event or modified flag.
        this.tableItemCarriageSpeed = tableItemCarriageSpeed;
    }

    private void FireChangedEvent(TableItemRefNodeCarriageSpeedProperties property)
    {
        changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeCarriageSpeedProperties>(property));
    }

    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        // When Instance is null, nothing is recorded and the change cannot be undone.
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    #region IDataContractRef

    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        // Tasks whose property belongs to another enum type are ignored.
        if (dataTaskRef.Property is not TableItemRefNodeCarriageSpeedProperties dataTaskRefProperties)
        {
            return;
        }

        switch (dataTaskRefProperties)
        {
            case TableItemRefNodeCarriageSpeedProperties.Description:
                // The cast requires the task to have been created with string, which matches the
                // AddTransactionTask call in the Description setter. Undo applies OldValue and
                // anything else applies NewValue, going through the setter so that events fire.
                IDataTaskRef<string> dataTaskRefString = (IDataTaskRef<string>)dataTaskRef;
                Description = processType == ProcessType.Undo
                    ? dataTaskRefString.OldValue
                    : dataTaskRefString.NewValue;

                break;
            case TableItemRefNodeCarriageSpeedProperties.Speed:
                // The task must be typed ushort?, as the Speed setter records it.
                IDataTaskRef<ushort?> dataTaskRefUshort = (IDataTaskRef<ushort?>)dataTaskRef;
                Speed = processType == ProcessType.Undo
                    ? dataTaskRefUshort.OldValue
                    : dataTaskRefUshort.NewValue;

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        // A version of -1 means nothing is saved and null is returned. Version 1 is the only one
        // written; any other version throws.
        int version = schema[StorageDataIdentifier.dataset227];

        if (version != -1)
        {
            switch (version)
            {
                case 1:
                    // A key of 0 is left out, and the attribute value is stored as an int.
                    if (singlePatternKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("t0", (int)singlePatternKey.Key);
                    }

                    if (speed != null)
                    {
                        targetNode.SetAttributeValue("t1", (object)speed);
                    }

                    if (!string.IsNullOrEmpty(description))
                    {
                        targetNode.SetAttributeValue("t2", description);
                    }

                    // The version is written only when the node already has attributes, so with
                    // key 0, a null speed and an empty description the method returns null.
                    if (targetNode.HasAttributes)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }

                    break;
                default:
                    throw new VersionNotFoundException($"{GetType().FullName}: {version}");
            }

            return targetNode.HasAttributes ? targetNode : null;
        }

        return null;
    }

    public bool Load(YElement node)
    {
        // Version 1 walks every attribute and logs an error for each invalid value without
        // stopping. Unknown attributes produce a warning. Any other version logs an error and
        // returns false. Attributes that are absent leave their fields unchanged.
        switch (node.VersionAttribute())
        {
            case 1:
                for (XmlKind value = node.AttribIteratorXmlKindFirst();
                     value != XmlKind.Invalid;
                     value = node.AttribIteratorXmlKindNext())
                {
                    switch (value)
                    {
                        case XmlKind.v:
                            break;
                        case XmlKind.t0:
                            // The out argument assigns singlePatternKey even when parsing fails.
                            if (!node.AttribIteratorValue(out singlePatternKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName,
                                                          value,
                                                          FileReport.ErrorType.InvalidValue,
                                                          false);
                            }

                            break;
                        case XmlKind.t1:
                            // Reads into a local so that a failed parse leaves the speed field
                            // unchanged.
                            if (node.AttribIteratorValue(out ushort speed))
                            {
                                this.speed = speed;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName,
                                                          value,
                                                          FileReport.ErrorType.InvalidValue,
                                                          false);
                            }

                            break;
                        case XmlKind.t2:
                            // The description is the out target directly, so a failed read still
                            // overwrites it. The error reports the attribute name instead of the
                            // kind.
                            if (!node.AttribIteratorValue(out description!))
                            {
                                FileReportWriter.AddError(node.Name.LocalName,
                                                          node.AttribIteratorName,
                                                          FileReport.ErrorType.InvalidValue,
                                                          false);
                            }

                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName,
                                                        value,
                                                        FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                break;
            default:
                FileReportWriter.AddError(node.Name.LocalName,
                                          nameof(node.VersionAttribute),
                                          FileReport.ErrorType.VersionUnsupported,
                                          false);
                return false;
        }

        return true;
    }

    #endregion
}
