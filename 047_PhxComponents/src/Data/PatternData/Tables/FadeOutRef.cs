/*
 * Holds the settings of one row fade-out that belongs to a TableItemRefShapeLine: two widths,
 * three filling element keys, an X offset and two flags. Every property setter follows one order:
 * it skips unchanged values, records an undo task unless the owning line is bare, updates the
 * owner's element-usage bookkeeping where a key is involved, stores the value, marks the owner
 * modified and raises Changed with the property that changed. Process replays recorded tasks back
 * through those same setters for undo and redo. Save writes only non-default values as attributes
 * in format 4. Load reads formats 1 to 4 straight into the fields, so loading records no undo
 * task, marks nothing modified and raises no event.
 */
using System;
using System.Data;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// ausblendung einer zeile
/// </summary>
// ReSharper disable once HollowTypeName
internal class FadeOutRef : IFadeOutRef
{
    /// <summary>
    /// The owning line. Every setter marks it modified, the key setters report to its usage
    /// bookkeeping and pass it back as the third argument, and its IsBare flag decides whether undo
    /// tasks are recorded.
    /// </summary>
    private readonly TableItemRefShapeLine tableItemShapeLine;
    /// <summary>
    /// Null means no width is set; Save then writes no attribute for it.
    /// </summary>
    private ushort? width;
    private ushort? jacquardWidth;
    /// <summary>
    /// Null means no filling key; the usage updates see a null as KeKey16.Empty.
    /// </summary>
    private UnionKeKeyOrId? fillingKnittingElementKeyOrId;
    private UnionKeKeyOrId? jacquardFillingKnittingElementKeyOrId;
    private UnionKeyOrId? fillingPatternElementKeyOrId;
    /// <summary>
    /// Not nullable, so zero is the unset state and Save omits it; the range is that of short,
    /// -32768 to 32767.
    /// </summary>
    private short knittingElementOffsetX;
    /// <summary>
    /// Both flags default to false, and Save writes each one only when it is true.
    /// </summary>
    private bool isNoFadeOutInJacquards;
    private bool isNoOverwriteOfCaColor;
    /// <summary>
    /// Holds the Changed subscribers; FireChangedEvent raises through it with this instance as the
    /// sender.
    /// </summary>
    private readonly WeakEvent changedEvent = new();

    /// <summary>
    /// The line is stored without a null check, since the NotNull attribute only informs analyzers;
    /// a null argument first fails when a setter dereferences the line.
    /// </summary>
    public FadeOutRef([NotNull] TableItemRefShapeLine tableItemShapeLine)
    {
        this.tableItemShapeLine = tableItemShapeLine;
    }

    #region IFadeOutRef Members

    /// <summary>Gets the table item shape line.</summary>
    /// <value>Die table item shape line.</value>
    ITableItemRefShapeLine IFadeOutRef.TableItemShapeLine => tableItemShapeLine;
    #endregion

    /// <summary>Gets the table item shape line.</summary>
    /// <value>Die table item shape line.</value>
    [NotNull]
    internal TableItemRefShapeLine TableItemShapeLine => tableItemShapeLine;

    #region IDataContractRef Members


    /// <summary>kopiert die Daten auf das angegebene Ziel</summary>
    /// <param name="target">The target.</param>
    public void CopyTo(IFadeOutRef target)
    {
        // Assigns through the target's interface setters. For a FadeOutRef target, each differing
        // value therefore goes through undo recording, usage update, the modified mark and
        // Changed, while equal values are skipped. The owner line is not copied; the target keeps
        // its own.
        target.Width = width;
        target.JacquardWidth = jacquardWidth;
        target.FillingKnittingElementKeyOrId = fillingKnittingElementKeyOrId;
        target.JacquardFillingKnittingElementKeyOrId = jacquardFillingKnittingElementKeyOrId;
        target.FillingPatternElementKeyOrId = fillingPatternElementKeyOrId;
        target.IsNoFadeOutInJacquards = isNoFadeOutInJacquards;
        target.IsNoOverwriteOfCaColor = isNoOverwriteOfCaColor;
        target.KnittingElementOffsetX = knittingElementOffsetX;
    }

    /// <summary>
    /// Each event carries the single FadeOutRefProperties value that changed, so a handler gets one
    /// call per changed property; for example, CopyTo onto a target that differs in two fields
    /// raises two events on that target.
    /// </summary>
    public event EventHandler<EventArgs<FadeOutRefProperties>> Changed
    {
        add => changedEvent.Add(value);

        remove => changedEvent.Remove(value);
    }


    /// <summary>
    /// Breite einer Reihe bezogen auf das Ausgangsgarn
    /// </summary>
    public ushort? Width
    {
        get => width;
        set 
        {
            // Example: with width null, setting 12 records the pair (null, 12) for Width, stores
            // 12, marks the line modified and raises Changed(Width). Setting 12 again finds the
            // values equal and does nothing.
            if (width != value)
            {
                // The task is added before the field changes, so it captures the old value as it
                // was; Process restores that value on undo.
                AddTransactionTask(width, value, FadeOutRefProperties.Width);
                width = value;
                tableItemShapeLine.SetModified();
                FireChangedEvent(FadeOutRefProperties.Width);
            }
        }
    }



    /// <summary>
    /// Breite der Ausblendung im Jacquardteil
    /// </summary>
    public ushort? JacquardWidth
    {
        get => jacquardWidth;
        set
        {
            // Null and a value compare unequal under lifted comparison, so clearing a set width
            // back to null is recorded and raised like any other change.
            if (jacquardWidth != value)
            {
                AddTransactionTask(jacquardWidth, value, FadeOutRefProperties.JacquardWidth);
                jacquardWidth = value;
                tableItemShapeLine.SetModified();
                FireChangedEvent(FadeOutRefProperties.JacquardWidth);
            }
        }
    }

    /// <summary>
    /// Gestrickelement beim Ausfüllen liegender Ausblendungen
    /// </summary>
    public UnionKeKeyOrId? FillingKnittingElementKeyOrId
    {
        get => fillingKnittingElementKeyOrId;
        set 
        {
            if (fillingKnittingElementKeyOrId != value)
            {
                AddTransactionTask(fillingKnittingElementKeyOrId, value, FadeOutRefProperties.FillingKnittingElementKeyOrId);
                // The usage update runs before the field is overwritten and gets both the old and
                // the new key, with a null on either side passed as KeKey16.Empty. Setting the key
                // from null to K therefore reports the pair (Empty, K).
                tableItemShapeLine.UpdateModuleUsed(fillingKnittingElementKeyOrId ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemShapeLine);
                fillingKnittingElementKeyOrId = value;
                tableItemShapeLine.SetModified();
                FireChangedEvent(FadeOutRefProperties.FillingKnittingElementKeyOrId);
            }
        }
    }

    /// <summary>
    /// Gestrickelement beim Ausfüllen liegender Ausblendungen
    /// </summary>
    public UnionKeKeyOrId? JacquardFillingKnittingElementKeyOrId
    {
        get => jacquardFillingKnittingElementKeyOrId;
        set 
        {
            if (jacquardFillingKnittingElementKeyOrId != value)
            {
                AddTransactionTask(jacquardFillingKnittingElementKeyOrId, value, FadeOutRefProperties.JacquardFillingKnittingElementKeyOrId);
                // Same order as the non-jacquard filling key and the same UpdateModuleUsed call,
                // so the owner sees a change to either field as its own separate report.
                tableItemShapeLine.UpdateModuleUsed(jacquardFillingKnittingElementKeyOrId ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemShapeLine);
                jacquardFillingKnittingElementKeyOrId = value;
                tableItemShapeLine.SetModified();
                FireChangedEvent(FadeOutRefProperties.JacquardFillingKnittingElementKeyOrId);
            }
        }
    }

    /// <summary>
    /// Musterelement beim Ausfüllen liegender Ausblendungen
    /// </summary>
    public UnionKeyOrId? FillingPatternElementKeyOrId
    {
        get => fillingPatternElementKeyOrId;
        set
        {
            if (fillingPatternElementKeyOrId != value)
            {
                AddTransactionTask(fillingPatternElementKeyOrId, value, FadeOutRefProperties.FillingPatternElementKeyOrId);
                // Pattern element keys go to UpdatePatternElementUsed instead, with Key16.Empty
                // passed in place of null.
                tableItemShapeLine.UpdatePatternElementUsed(fillingPatternElementKeyOrId ?? Key16.Empty, value ?? Key16.Empty, tableItemShapeLine);
                fillingPatternElementKeyOrId = value;
                tableItemShapeLine.SetModified();
                FireChangedEvent(FadeOutRefProperties.FillingPatternElementKeyOrId);
            }
        }
    }

    /// <summary>
    /// X-Offset zum Gestrickelement beim Abdecken liegender Ausblendungen
    /// </summary>
    public short KnittingElementOffsetX
    {
        get => knittingElementOffsetX;
        set 
        {
            if (knittingElementOffsetX != value)
            {
                AddTransactionTask(knittingElementOffsetX, value, FadeOutRefProperties.KnittingElementOffsetX);
                knittingElementOffsetX = value;
                tableItemShapeLine.SetModified();
                FireChangedEvent(FadeOutRefProperties.KnittingElementOffsetX);
            }
        }
    }

    /// <summary>
    /// Umbau Jacquard am Formrand - Datum entfällt
    /// </summary>
    [Obsolete("Umbau Jacquard am Formrand - Datum entfällt")]
    public bool IsNoFadeOutInJacquards
    {
        // Despite the Obsolete mark, CopyTo, Process, Save and Load still read and write this
        // value, so it continues to round-trip.
        get => isNoFadeOutInJacquards;
        set
        {
            if (isNoFadeOutInJacquards != value)
            {
                AddTransactionTask(isNoFadeOutInJacquards, value, FadeOutRefProperties.IsNoFadeOutInJacquards);
                isNoFadeOutInJacquards = value;
                tableItemShapeLine.SetModified();
                FireChangedEvent(FadeOutRefProperties.IsNoFadeOutInJacquards);
            }
        }
    }

    /// <summary>
    /// Ausblendung überschreibt die Korrekturanweisungsfarben nicht.
    /// </summary>
    public bool IsNoOverwriteOfCaColor
    {
        get => isNoOverwriteOfCaColor;
        set 
        {
            if (isNoOverwriteOfCaColor != value)
            {
                AddTransactionTask(isNoOverwriteOfCaColor, value, FadeOutRefProperties.IsNoOverwriteOfCaColor);
                isNoOverwriteOfCaColor = value;
                tableItemShapeLine.SetModified();
                FireChangedEvent(FadeOutRefProperties.IsNoOverwriteOfCaColor);
            }
        }
    }
    /// <summary>
    /// Raised after the field is stored and the owner is marked, so handlers that read the property
    /// see the new value.
    /// </summary>
    private void FireChangedEvent(FadeOutRefProperties property) => changedEvent.FireEvent(this, new EventArgs<FadeOutRefProperties>(property));
    /// <summary>
    /// The property is typed as Enum so that any enum can travel with the task; Process later
    /// accepts it only as a FadeOutRefProperties.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        // A bare owner line records no undo tasks, but the calling setter still stores the value,
        // marks the line modified and raises Changed.
        if (tableItemShapeLine.IsBare) return;
        // When no transaction manager instance exists, the null-conditional call is skipped and
        // the change is not recorded at all.
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    /// <summary>
    /// Processes the specified data task reference.
    /// </summary>
    /// <param name="dataTaskRef">The data task reference.</param>
    /// <param name="processType">Type of the process.</param>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        // Tasks whose property is not a FadeOutRefProperties are ignored silently; a
        // FadeOutRefProperties value without a case below throws ArgumentOutOfRangeException.
        if (!(dataTaskRef.Property is FadeOutRefProperties property)) return;
        // Each case casts the task to the generic form with the property's own type, matching the
        // T that the setter passed to AddTransactionTask. A Width task must be
        // IDataTaskRef<ushort?>, or the cast throws InvalidCastException.
        switch (property)
        {
            case FadeOutRefProperties.Width:
                // Undo takes OldValue, and every other process type takes NewValue. Because the
                // value is assigned through the setter, the replay itself passes through
                // AddTransactionTask, usage updates and Changed just like an edit.
                Width = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                break;
            case FadeOutRefProperties.JacquardWidth:
                JacquardWidth = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                break;
            case FadeOutRefProperties.FillingKnittingElementKeyOrId:
                FillingKnittingElementKeyOrId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                break;
            case FadeOutRefProperties.JacquardFillingKnittingElementKeyOrId:
                JacquardFillingKnittingElementKeyOrId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                break;
            case FadeOutRefProperties.FillingPatternElementKeyOrId:
                FillingPatternElementKeyOrId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeyOrId?>)dataTaskRef).NewValue;
                break;
            case FadeOutRefProperties.IsNoFadeOutInJacquards:
                IsNoFadeOutInJacquards = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                break;
            case FadeOutRefProperties.IsNoOverwriteOfCaColor:
                IsNoOverwriteOfCaColor = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                break;
            case FadeOutRefProperties.KnittingElementOffsetX:
                KnittingElementOffsetX = processType == ProcessType.Undo ? ((IDataTaskRef<short>)dataTaskRef).OldValue : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Speichert die Daten in ein XML-Format.
    /// </summary>
    /// <param name="schema">Das Schema.</param>
    /// <param name="targetNode">Der Zielknoten.</param>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema supplies the format version for this data set. Only 4 is written, and -1
        // means this data is not stored at all.
        var version = schema[StorageDataIdentifier.dataset190];
        switch (version)
        {
            // Returns null without touching targetNode.
            case -1: return null;
            // Each attribute is written only when it differs from its default, so null widths and
            // keys, false flags and a zero offset leave no trace. Example: width 12 with
            // everything else default yields t0=12 and then v=4. With all defaults no attribute is
            // written, v is not added either, and the method returns null.
            case 4:
                //Breite
                if (width.HasValue)
                    targetNode.SetAttributeValue("t0", width.Value);
                //Gestrickelement beim Ausfüllen liegender Ausblendungen
                if (fillingKnittingElementKeyOrId.HasValue)
                    targetNode.SetAttributeValue("t3", fillingKnittingElementKeyOrId.Value);
                //Umbau Jacquard am Formrand
                if (isNoFadeOutInJacquards)
                    targetNode.SetAttributeValue("t5", isNoFadeOutInJacquards);
                //Ausblendung überschreibt die Korrekturanweisungsfarben nicht
                if (isNoOverwriteOfCaColor)
                    targetNode.SetAttributeValue("t6", isNoOverwriteOfCaColor);
                //X-Offset zum Gestrickelement beim Abdecken liegender Ausblendungen
                if (knittingElementOffsetX != default)
                    targetNode.SetAttributeValue("t8", knittingElementOffsetX);
                //Musterelement beim Ausfüllen liegender Ausblendungen
                if (fillingPatternElementKeyOrId.HasValue)
                    targetNode.SetAttributeValue("t9", fillingPatternElementKeyOrId);
                //Gestrickelement im Jacquardteil beim Ausfüllen liegender Ausblendungen
                if (jacquardFillingKnittingElementKeyOrId.HasValue)
                    targetNode.SetAttributeValue("u0", jacquardFillingKnittingElementKeyOrId);
                //Breite der Ausblendung im Jacquardteil
                if (jacquardWidth.HasValue)
                    targetNode.SetAttributeValue("u1", jacquardWidth.Value);

                //Format only add if at least one attrib is present
                if (targetNode.HasAttributes) targetNode.SetAttributeValue("v", version);
                break;
            default:
                // Any other version from the schema throws VersionNotFoundException, with a
                // message that names this type and the version.
                throw new VersionNotFoundException($"{GetType().FullName}: {version}");
        }
        // The v check and this return both test the whole node. A targetNode that arrives already
        // carrying attributes therefore gets v=4 and is returned even if no field was written
        // here.
        return !targetNode.HasAttributes ? null : targetNode;
    }

    /// <summary>
    /// Lädt die Daten aus einem XML-Format
    /// </summary>
    /// <param name="node">Der Quellknoten.</param>
    public bool Load(YElement node)
    {
        // The format comes from the node's version attribute, and each supported version has its
        // own attribute loop. Nothing is reset first, so a field whose attribute is absent keeps
        // its current value.
        var version = node.VersionAttribute();
        switch (version)
        {
            case 1:
                // Attributes are walked with the node's own iterator: First starts it, Next
                // advances, and XmlKind.None ends the loop; AttribIteratorValue reads the value of
                // the current attribute.
                for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind!=XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        // In format 1 these kinds are accepted and dropped without a warning; in
                        // the later formats they fall to the default branch and are reported as
                        // ignored.
                        case XmlKind.XMLA_v://Format
                        case XmlKind.XMLA_FadeOutRef_t1:
                        case XmlKind.XMLA_FadeOutRef_t2:
                        case XmlKind.XMLA_FadeOutRef_t4:
                        case XmlKind.XMLA_FadeOutRef_t7:
                            break;

                        case XmlKind.XMLA_ws_92A://Breite
                        {
                            // A value that does not read as ushort is reported as invalid, and
                            // width keeps its previous value.
                            if (!node.AttribIteratorValue(out ushort value))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else width = value;
                            break;
                        }

                        case XmlKind.XMLA_FadeOutRef_fillingKnittingElementKeyOrId:
                        {//Gestrickelement beim Ausfüllen liegender Ausblendungen
                            // This fails when the raw string cannot be read or when it does not
                            // parse as a UnionKeKeyOrId, and both cases are reported the same way.
                            // The parsed key goes straight into the field, so UpdateModuleUsed is
                            // not called while loading.
                            if (!node.AttribIteratorValue(out string value) ||  !UnionKeKeyOrId.TryParse(value, out var keKeyOrId))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else fillingKnittingElementKeyOrId = keKeyOrId;
                            break;
                        }
                        
                        case XmlKind.XMLA_FadeOutRef_isNoFadeOutInJacquards:
                        {//Umbau Jacquard am Formrand
                            // The field itself is the out argument, so it takes whatever the read
                            // writes, even when the read reports failure and an error is logged.
                            if (!node.AttribIteratorValue(out isNoFadeOutInJacquards))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_isNoOverwriteOfCaColor:
                        {//Ausblendung überschreibt die Korrekturanweisungsfarben nicht
                            if (!node.AttribIteratorValue(out isNoOverwriteOfCaColor))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }

                        case XmlKind.XMLA_FadeOutRef_knittingElementOffsetX:
                        {//X-Offset zum Gestrickelement beim Abdecken liegender Ausblendungen
                            // As with the flags, the offset field is the out argument and is
                            // overwritten by the read whether or not it succeeds.
                            if (!node.AttribIteratorValue(out knittingElementOffsetX))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                        default:
                            // Unknown attribute kinds do not stop the load; each one produces a
                            // ValueIgnored warning and the loop continues.
                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            // Format 2 reads the same attributes as format 1 but no longer silently skips the four
            // legacy kinds.
            case 2:
                for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind!=XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        case XmlKind.XMLA_v://Format
                            break;

                        case XmlKind.XMLA_ws_92A://Breite
                        {
                            if (!node.AttribIteratorValue(out ushort value))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else width = value;
                            break;
                        }

                        case XmlKind.XMLA_FadeOutRef_fillingKnittingElementKeyOrId:
                        {//Gestrickelement beim Ausfüllen liegender Ausblendungen
                            if (!node.AttribIteratorValue(out string value) ||  !UnionKeKeyOrId.TryParse(value, out var keKeyOrId))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else fillingKnittingElementKeyOrId = keKeyOrId;
                            break;
                        }
                        
                        case XmlKind.XMLA_FadeOutRef_isNoFadeOutInJacquards:
                        {//Umbau Jacquard am Formrand
                            if (!node.AttribIteratorValue(out isNoFadeOutInJacquards))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_isNoOverwriteOfCaColor:
                        {//Ausblendung überschreibt die Korrekturanweisungsfarben nicht
                            if (!node.AttribIteratorValue(out isNoOverwriteOfCaColor))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }

                        case XmlKind.XMLA_FadeOutRef_knittingElementOffsetX:
                        {//X-Offset zum Gestrickelement beim Abdecken liegender Ausblendungen
                            if (!node.AttribIteratorValue(out knittingElementOffsetX))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            // Format 3 adds the pattern element key and the jacquard filling key; in formats 1 and
            // 2 those attributes end in the ignored-value warning.
            case 3:
                for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind!=XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        case XmlKind.XMLA_v://Format
                            break;
                        case XmlKind.XMLA_ws_92A://Breite
                        {
                            if (!node.AttribIteratorValue(out ushort value))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else width = value;
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_fillingKnittingElementKeyOrId:
                        {//Gestrickelement beim Ausfüllen liegender Ausblendungen
                            if (!node.AttribIteratorValue(out string value) ||  !UnionKeKeyOrId.TryParse(value, out var keKeyOrId))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else fillingKnittingElementKeyOrId = keKeyOrId;
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_isNoFadeOutInJacquards:
                        {//Umbau Jacquard am Formrand
                            if (!node.AttribIteratorValue(out isNoFadeOutInJacquards))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_isNoOverwriteOfCaColor:
                        {//Ausblendung überschreibt die Korrekturanweisungsfarben nicht
                            if (!node.AttribIteratorValue(out isNoOverwriteOfCaColor))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_knittingElementOffsetX:
                        {//X-Offset zum Gestrickelement beim Abdecken liegender Ausblendungen
                            if (!node.AttribIteratorValue(out knittingElementOffsetX))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_fillingPatternElementKeyOrId:
                        {//Musterelement beim Ausfüllen liegender Ausblendungen
                            // Pattern keys parse as UnionKeyOrId, not as UnionKeKeyOrId like the
                            // knitting element keys.
                            if (!node.AttribIteratorValue(out string value) ||  !UnionKeyOrId.TryParse(value, out var keKeyOrId))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else fillingPatternElementKeyOrId = keKeyOrId;
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_jacquardFillingKnittingElementKeyOrId:
                        {//Gestrickelement im Jacquardteil beim Ausfüllen liegender Ausblendungen
                            if (!node.AttribIteratorValue(out string value) ||  !UnionKeKeyOrId.TryParse(value, out var keKeyOrId))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else jacquardFillingKnittingElementKeyOrId = keKeyOrId;
                            break;
                        }
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            // Format 4 is the one Save writes, and it is the only format that reads the jacquard
            // width.
            case 4:
                for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind!=XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        case XmlKind.XMLA_v://Format
                            break;
                        case XmlKind.XMLA_ws_92A://Breite
                        {
                            if (!node.AttribIteratorValue(out ushort value))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else width = value;
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_fillingKnittingElementKeyOrId:
                        {//Gestrickelement beim Ausfüllen liegender Ausblendungen
                            if (!node.AttribIteratorValue(out string value) ||  !UnionKeKeyOrId.TryParse(value, out var keKeyOrId))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else fillingKnittingElementKeyOrId = keKeyOrId;
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_isNoFadeOutInJacquards:
                        {//Umbau Jacquard am Formrand
                            if (!node.AttribIteratorValue(out isNoFadeOutInJacquards))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_isNoOverwriteOfCaColor:
                        {//Ausblendung überschreibt die Korrekturanweisungsfarben nicht
                            if (!node.AttribIteratorValue(out isNoOverwriteOfCaColor))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_knittingElementOffsetX:
                        {//X-Offset zum Gestrickelement beim Abdecken liegender Ausblendungen
                            if (!node.AttribIteratorValue(out knittingElementOffsetX))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_fillingPatternElementKeyOrId:
                        {//Musterelement beim Ausfüllen liegender Ausblendungen
                            if (!node.AttribIteratorValue(out string value) ||  !UnionKeyOrId.TryParse(value, out var keKeyOrId))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else fillingPatternElementKeyOrId = keKeyOrId;
                            break;
                        }
                        case XmlKind.XMLA_FadeOutRef_jacquardFillingKnittingElementKeyOrId:
                        {//Gestrickelement im Jacquardteil beim Ausfüllen liegender Ausblendungen
                            if (!node.AttribIteratorValue(out string value) ||  !UnionKeKeyOrId.TryParse(value, out var keKeyOrId))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else jacquardFillingKnittingElementKeyOrId = keKeyOrId;
                            break;
                        }
                        // The jacquard width reads like the main width: a value that is not a
                        // ushort is reported, and the field keeps its previous value.
                        case XmlKind.XMLA_FadeOutRef_jacquardWidth:
                        {//Breite der Ausblendung im Jacquardteil
                            if (!node.AttribIteratorValue(out ushort value))
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            else jacquardWidth = value;
                            break;
                        }
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            default:
                // An unsupported version is reported and false is returned before any attribute is
                // read, so all fields stay as they were.
                FileReportWriter.AddError(node.Name.LocalName, nameof(XmlKind.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
                return false;
        }
        // Returns true even when single attributes produced errors or warnings; those are only
        // reported through FileReportWriter.
        return true;
    }
    #endregion
}
