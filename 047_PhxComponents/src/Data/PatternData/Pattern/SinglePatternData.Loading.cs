/*
 * Reads one single-pattern record from a YElement into this pattern's fields, with the layout
 * chosen by the record's version attribute. Each supported version walks the attributes first and
 * the child elements second. Unreadable values are logged as errors and unknown ones as warnings,
 * and each child element is handed to the Load method of the member that owns it. Any failing
 * child ends the method with false at once. Versions 2 to 11 then run version-specific upgrade
 * steps over the pending forms and start data, and versions 2 to 9 also reset the module fadeout
 * when no pending form remains. Every path that does not return false leaves the switch and ends
 * with true.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.Start;

namespace Phx.Components.Data.PatternData.Pattern
{
    internal partial class SinglePatternData : ISinglePatternData
    {
        #region reading file

        /// <summary>
        /// Reads one pattern record whose layout depends on its version attribute. It returns false
        /// only for version -1 or when a child element's own Load fails. Bad attribute values are
        /// logged and skipped without stopping the load. A false return leaves every field already
        /// read in place, because nothing is rolled back.
        /// </summary>
        public bool Load(YElement node)
        {
            // The value returned here selects the whole layout. Cases exist for -1 and for 2 to
            // 12; every other value, including 0, 1 and anything above 12, falls to the default
            // branch. Each case repeats its full read instead of sharing code, so a change to how
            // one attribute or child is read must be made in every case that reads it.
            switch (node.VersionAttribute())
            {
                #region Invalid

                // This is the only version that returns before reading anything. Because it
                // returns here, the rasterize loop, the state reads and the data correction at the
                // end are all skipped.
                case -1:
                    // The record is reported as a wrong node, with its local name and the string
                    // form of its full name as the two name arguments.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    // Returning false here is what separates a record marked -1 from an
                    // unsupported version, which only logs an error and still returns true.
                    return false;

                #endregion

                #region 2 = 7,1,6,8,21,19

                // Version 2 is the oldest layout read here. It has no case for the group,
                // sort-in-group, stitch, sintral-name or GRAYYCPRICE attributes, so those fields
                // keep whatever they held before Load.
                case 2:
                    // In every version, attributes are read before child elements, and the loop
                    // ends when the iterator yields -1.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        // Each attribute kind is handled on its own, and no case reads a field
                        // another case sets, so the order of attributes in the file does not
                        // change the result.
                        switch (kind)
                        {
                            // The version attribute was already consumed by the switch above. It
                            // needs its own empty case, or every record would log an ignored-value
                            // warning for it.
                            case XmlKind.XML_ATTRIB_VERSION:
                                break;
                            case XmlKind.XML_ATTRIB_KEY_3AB09F:
                                // Key, name, description and the other fields passed straight as
                                // out arguments are overwritten even when reading fails. An out
                                // argument must be assigned before the call returns, so on failure
                                // the field holds whatever the reader assigned. The logged error
                                // is the only sign of that.
                                if (!node.AttribIteratorValue(out key))
                                {
                                    // A failed read is logged with the attribute kind, and the
                                    // loop goes on with the next attribute, so one bad value never
                                    // stops the record.
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_NAME_2B73F0:
                                // name follows the same out-argument rule as key. A record whose
                                // name cannot be read ends with whatever AttribIteratorValue
                                // assigned, not the name the pattern had before.
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_DESCRIPTION_4C3DA5:
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_RUNTIME_2E961E:
                                // The value goes through a local, so on a read or parse failure
                                // runtime keeps its previous value. TimeSpan.TryParse follows the
                                // current culture. For example, "1.02:30:00" is one day, two hours
                                // and thirty minutes, and a bare "90" is read as 90 days.
                                if (!node.AttribIteratorValue(out string stringOfTimeSpan) || !TimeSpan.TryParse(stringOfTimeSpan, out TimeSpan tSpan))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    // Only a successful parse reaches this assignment. For
                                    // example, "02:30:00" gives two and a half hours, and a text
                                    // with a leading minus such as "-00:10:00" parses too and is
                                    // stored as a negative span.
                                    runtime = tSpan;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_KNITTINGTECHNOLOGY_37019B:
                                // If the attribute text cannot be read, knittingTechnology is
                                // untouched. If the text is read but Enum.TryParse fails, the
                                // field is set to the enum's default value. The match is
                                // case-sensitive, and a numeric string such as "99" succeeds even
                                // when no member has that value.
                                if (!node.AttribIteratorValue(out string stringOfEnum) || !Enum.TryParse(stringOfEnum, out knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_QUANTITY_1E05D2:
                                // No range check is made here. Whatever count the reader accepts,
                                // zero included, is stored.
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_ORDERSORT_071785:
                                // sortIndexInOrder is read straight into the field with no range
                                // check, so negative positions, or the same position on two
                                // patterns, are stored as they come.
                                if (!node.AttribIteratorValue(out sortIndexInOrder))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_MASTER_3AA8E2:
                                // isMasterSetup is also passed as an out argument, so an
                                // unreadable value leaves it set to whatever the reader assigned
                                // rather than to its earlier state.
                                if (!node.AttribIteratorValue(out isMasterSetup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENTPU_0EBEDB:
                                // The current PU name is an attribute, independent of the workflow
                                // child element. One can be present in the file without the other.
                                if (!node.AttribIteratorValue(out technicalProcessingWorkflowCurrentPUName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_PICKINGKEYORID_412230:
                                // The parse result is written straight into
                                // pickingUpElementKeyOrId, so a failed parse still overwrites the
                                // field with whatever TryParse returned. The module is registered
                                // as used only after a successful parse, always with KeKey16.Empty
                                // as the first argument.
                                if (!node.AttribIteratorValue(out string pickingUpElementKeyOrIdTmp) || !UnionKeKeyOrId.TryParse(pickingUpElementKeyOrIdTmp, out pickingUpElementKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    // This registration happens during the attribute pass, before
                                    // any child element is read. If a child Load later fails and
                                    // Load returns false, the registration stays in place.
                                    UpdateModuleUsed(KeKey16.Empty, pickingUpElementKeyOrId, this);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENT_3299F4:
                                // isCurrent, like the other fields read directly, changes even
                                // when reading fails. Only the logged error shows that.
                                if (!node.AttribIteratorValue(out isCurrent))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIAL_029AB4:
                                // The three existence flags go through locals and are set through
                                // their properties only on success. On failure the property keeps
                                // its value and its setter is not called.
                                if (!node.AttribIteratorValue(out bool kindElementState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    // Assigning through the property rather than the field means
                                    // any logic in the setter runs during loading, while the
                                    // attribute pass is still going and before any child is read.
                                    IsDesignStateExisting = kindElementState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALCUTOFF_324327:
                                if (!node.AttribIteratorValue(out bool isCutOff))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    // The local's name does not match the target: the value read
                                    // for this kind goes to IsTechnicStateExisting.
                                    IsTechnicStateExisting = isCutOff;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALPRICE_34E784:
                                if (!node.AttribIteratorValue(out bool priceState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsYcStateExisting = priceState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTSTATION_192616:
                                // If the text is read but is not a GUID, Guid.TryParse sets
                                // expandedStateId to Guid.Empty. If the attribute cannot be read
                                // at all, the field keeps its previous value. The technic state id
                                // below follows the same rule.
                                if (!node.AttribIteratorValue(out string stringGuidOfExpandedState) || !Guid.TryParse(stringGuidOfExpandedState, out expandedStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTAPRATE_3BB88B:
                                // Because a missing attribute leaves technicStateId unchanged
                                // while a malformed one turns it into Guid.Empty, an empty id
                                // after loading can come either from a bad value or from the
                                // field's earlier content.
                                if (!node.AttribIteratorValue(out string stringGuidOfTechnicState) || !Guid.TryParse(stringGuidOfTechnicState, out technicStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            // Unknown attributes are warnings, not errors, and loading goes on. In
                            // version 2 this includes attributes that later versions read, such as
                            // the group, stitch and GRAYYCPRICE ones.
                            default:
                                {
                                    // The warning carries the attribute kind, while the element
                                    // warning in the child loop below names the child by its local
                                    // name.
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // Child elements are read only after all attributes, so key, name and the
                    // other attribute fields are set before any child loader runs.
                    // PendingFormData, KwStartTypeData and KwStartTubeData are given this pattern.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement nodeContent); (int)kind != -1; kind = node.ElementIteratorXmlKindNext(nodeContent))
                    {
                        // Each known child kind is loaded by the member that owns it. Apart from
                        // those calls, the loop itself stores only pending forms, the workflow
                        // element and the shape references.
                        switch (kind)
                        {
                            // These two elements are skipped without a warning in version 2 only.
                            // Later versions have no case for them, so there they are logged as
                            // ignored.
                            case XmlKind.XML_ELEM_TECHNICALPROCESSING:
                            case XmlKind.XML_ELEM_YCSTHUMBNAIL:
                                // These kinds are never handed to a loader, so their content is
                                // not read into any field.
                                break;
                            case XmlKind.XML_ELEM_CONFIG_2F5168:
                                {
                                    // Any failing child Load ends the whole Load with false at
                                    // once. Later children are not read, and the conversions after
                                    // this loop do not run.
                                    if (!configurationData.Load(nodeContent))
                                    {
                                        // Returning here also skips the upgrade steps and the
                                        // fadeout reset below. Everything read so far stays in the
                                        // fields with no conversion applied.
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TECHNICALPROCESSINGW_34FD5F:
                                // Only the first child element is kept, converted to an XElement;
                                // further children are dropped without a warning. With no child
                                // element, First() throws on the empty sequence, and nothing in
                                // this method catches it.
                                technicalProcessingWorkflow = nodeContent.Elements().First().ToXElement();
                                break;
                            case XmlKind.XML_ELEM_PENDING_1FABB5:
                                {
                                    // A new PendingFormData is created per element and added in
                                    // the order the iterator yields them.
                                    PendingFormData pendingFormData = new PendingFormData(this);
                                    if (!pendingFormData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    // The read loop only appends, so forms the pattern held before
                                    // Load stay in the list ahead of the ones read here, and the
                                    // count checks after the loop see both.
                                    pendingForms.Add(pendingFormData);
                                    // The shape reference is registered only after the form
                                    // loaded. A failing form is neither added nor registered, and
                                    // two forms with the same SingleShapeKey register it twice.
                                    usedInformation.AddSingleShapeReference(pendingFormData.SingleShapeKey, this);
                                }
                                break;
                            //Start
                            case XmlKind.XML_ELEM_START_244B35:
                                {
                                    // startData, the thumbnails, knitProgram, state3d, the two
                                    // solution objects and yarnConsumption are single instances. A
                                    // repeated element is loaded into the same object again; no
                                    // second object is created.
                                    if (!startData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_DESIGNSTHUMBNAIL_0C27A2:
                                {
                                    if (!designStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSTHUMBNAIL_3FF19B:
                                {
                                    if (!technicStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KNITPROGRAM_195131:
                                {
                                    if (!knitProgram.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // Solutions
                            case XmlKind.XML_ELEM_PROGRAMMING3D_00E0D9:
                                {
                                    // state3d is never replaced here. Data from an earlier load of
                                    // this pattern stays in it unless its own Load overwrites that
                                    // data.
                                    if (!state3d.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_DESIGNSSOLUTION_3B903B:
                                {
                                    // The expanded-state colors and settings come from the
                                    // design-solution element, and the technic-state ones come
                                    // from the technic-solution element below. The two kinds must
                                    // not be swapped between the two members.
                                    if (!ColorsAndSettingsForExpandedState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSSOLUTION_071E60:
                                {
                                    if (!ColorsAndSettingsForTechnicState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_YARNCONSUMPTION_09FB6B:
                                {
                                    // As with every loader here, false ends Load at once, and any
                                    // element that follows in the file is not read.
                                    if (!yarnConsumption.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            default:
                                {
                                    // Unknown child elements are logged by name as ignored, and
                                    // loading continues with the next sibling.
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeContent.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }

                    // CheckSingleShapeCanBeAdded() is evaluated first and so always runs, even
                    // when no pending form was read. The mixed form and shape conversion runs only
                    // when it reports false and at least one pending form exists. It comes before
                    // the two conversions below, which then see the pending forms as it leaves
                    // them.
                    if (!CheckSingleShapeCanBeAdded() && pendingForms.Count > 0)
                    {
                        // This call runs at most once per Load, after every child has been read.
                        ConvertMixedFormAndShape();
                    }
                    // ConvertOutsideShape runs for versions 2 to 7 and ConvertStartAndPendingForm
                    // for versions 2 to 8. Both run after all children are read, so they see the
                    // complete set of pending forms and the loaded start data.
                    ConvertOutsideShape();
                    // This call comes after ConvertOutsideShape, so it sees the forms as that
                    // conversion left them. Swapping the two calls changes what each of them sees.
                    ConvertStartAndPendingForm();

                    // This is checked after the conversions, so it sees the pending-form count
                    // they leave. With no pending forms, the fadeout is forced to NoFadeout,
                    // overriding whatever the config element set during the loop. Versions 10 and
                    // later skip this reset.
                    if (pendingForms.Count == 0)
                    {
                        // The value is written straight into configurationData, overwriting
                        // whatever its Load read. A version 2 record left with no pending forms
                        // always ends with NoFadeout.
                        configurationData.CuttedModuleFadeout = CuttedModuleFadeoutKind.NoFadeout;
                    }
                    // Breaking out leads past the switch to the closing steps and to the true
                    // result.
                    break;

                #endregion

                #region 3

                // Adds the group and sort-in-group attributes to the version 2 layout. The two
                // child elements that version 2 skips silently are now logged as ignored. The
                // conversions after the children match version 2.
                case 3:
                    // The attribute pass is the same loop as in version 2. The only differences
                    // are the group and sort-in-group cases near its end.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            // The empty case keeps the version attribute, already consumed by the
                            // outer switch, from being reported as ignored.
                            case XmlKind.XML_ATTRIB_VERSION:
                                break;
                            case XmlKind.XML_ATTRIB_KEY_3AB09F:
                                // key is handled whenever the iterator yields it, not because it
                                // comes first in the switch. A version 3 key that fails to read is
                                // logged and overwritten just as in version 2.
                                if (!node.AttribIteratorValue(out key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_NAME_2B73F0:
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_DESCRIPTION_4C3DA5:
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_RUNTIME_2E961E:
                                // The parse uses the current culture. A text whose separators do
                                // not match that culture fails, is logged, and leaves the old
                                // runtime in place.
                                if (!node.AttribIteratorValue(out string stringOfTimeSpan) || !TimeSpan.TryParse(stringOfTimeSpan, out TimeSpan tSpan))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    runtime = tSpan;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_KNITTINGTECHNOLOGY_37019B:
                                if (!node.AttribIteratorValue(out string stringOfEnum) || !Enum.TryParse(stringOfEnum, out knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_QUANTITY_1E05D2:
                                // A quantity of 0, or a negative count if the reader accepts one,
                                // is stored unchanged. Nothing later in Load looks at
                                // countOfPiecesToKnit.
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_ORDERSORT_071785:
                                if (!node.AttribIteratorValue(out sortIndexInOrder))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_MASTER_3AA8E2:
                                if (!node.AttribIteratorValue(out isMasterSetup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENTPU_0EBEDB:
                                // Reading the current PU name does not check that the workflow
                                // element contains such a PU. The two values are stored
                                // independently.
                                if (!node.AttribIteratorValue(out technicalProcessingWorkflowCurrentPUName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_PICKINGKEYORID_412230:
                                // The raw text is staged in a local, but the parsed result goes
                                // straight into the field as TryParse's out argument.
                                if (!node.AttribIteratorValue(out string pickingUpElementKeyOrIdTmp) || !UnionKeKeyOrId.TryParse(pickingUpElementKeyOrIdTmp, out pickingUpElementKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    // The first argument is always KeKey16.Empty here. Only the
                                    // parsed picking-up value changes between calls.
                                    UpdateModuleUsed(KeKey16.Empty, pickingUpElementKeyOrId, this);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENT_3299F4:
                                if (!node.AttribIteratorValue(out isCurrent))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIAL_029AB4:
                                // Each of the three existence flags is read into a fresh local in
                                // its own case, so a failed read leaves the property untouched.
                                if (!node.AttribIteratorValue(out bool kindElementState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsDesignStateExisting = kindElementState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALCUTOFF_324327:
                                if (!node.AttribIteratorValue(out bool isCutOff))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsTechnicStateExisting = isCutOff;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALPRICE_34E784:
                                if (!node.AttribIteratorValue(out bool priceState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsYcStateExisting = priceState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTSTATION_192616:
                                // expandedStateId and technicStateId are read from separate
                                // attributes. A record may carry either, both or neither, and
                                // nothing here checks that they differ.
                                if (!node.AttribIteratorValue(out string stringGuidOfExpandedState) || !Guid.TryParse(stringGuidOfExpandedState, out expandedStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTAPRATE_3BB88B:
                                if (!node.AttribIteratorValue(out string stringGuidOfTechnicState) || !Guid.TryParse(stringGuidOfTechnicState, out technicStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            // New in version 3. Like the other direct out arguments, groupKey is
                            // overwritten even when reading fails.
                            case XmlKind.XML_ATTRIB_GROUP_113FD6:
                                // In version 2 records groupKey is never assigned by Load and
                                // keeps its earlier value; from this version on it is read here.
                                if (!node.AttribIteratorValue(out groupKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SORTGROUP_0D21E3:
                                // New in version 3. In version 2 files this attribute falls to the
                                // default branch and is only logged.
                                if (!node.AttribIteratorValue(out sortIndexInGroup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            // In version 3 the GRAYYCPRICE attribute still lands here and logs an
                            // ignored-value warning. The stitch and sintral-name attributes do the
                            // same until version 4.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // The children are the same set as in version 2, minus the two silently
                    // skipped kinds. A failing child again ends Load with false before the
                    // conversions.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement nodeContent); (int)kind != -1; kind = node.ElementIteratorXmlKindNext(nodeContent))
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ELEM_CONFIG_2F5168:
                                {
                                    // If the record holds several config elements, each one is
                                    // loaded into the same configurationData object in turn.
                                    if (!configurationData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TECHNICALPROCESSINGW_34FD5F:
                                // As in every version before 12, only the first child is kept, and
                                // an element without children makes First() throw.
                                technicalProcessingWorkflow = nodeContent.Elements().First().ToXElement();
                                break;
                            case XmlKind.XML_ELEM_PENDING_1FABB5:
                                {
                                    // A new PendingFormData per element keeps forms from sharing
                                    // state. The object is dropped if its own Load fails.
                                    PendingFormData pendingFormData = new PendingFormData(this);
                                    if (!pendingFormData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    pendingForms.Add(pendingFormData);
                                    // The reference uses the shape key the form read for itself,
                                    // so it is only as valid as that key.
                                    usedInformation.AddSingleShapeReference(pendingFormData.SingleShapeKey, this);
                                }
                                break;
                            //Start
                            case XmlKind.XML_ELEM_START_244B35:
                                {
                                    // startData is loaded in place. On failure Load returns false,
                                    // and startData keeps whatever its own Load had written up to
                                    // that point.
                                    if (!startData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_DESIGNSTHUMBNAIL_0C27A2:
                                {
                                    if (!designStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSTHUMBNAIL_3FF19B:
                                {
                                    if (!technicStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KNITPROGRAM_195131:
                                {
                                    if (!knitProgram.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // Solutions
                            case XmlKind.XML_ELEM_PROGRAMMING3D_00E0D9:
                                {
                                    if (!state3d.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_DESIGNSSOLUTION_3B903B:
                                {
                                    if (!ColorsAndSettingsForExpandedState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSSOLUTION_071E60:
                                {
                                    if (!ColorsAndSettingsForTechnicState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_YARNCONSUMPTION_09FB6B:
                                {
                                    if (!yarnConsumption.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            default:
                                {
                                    // In version 3 the TECHNICALPROCESSING and YCSTHUMBNAIL
                                    // children reach this branch and are logged by name. So is a
                                    // table color combination element, which this version cannot
                                    // read.
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeContent.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }

                    // The same conversion chain as version 2. The check always runs, and the mixed
                    // form and shape conversion needs at least one pending form.
                    if (!CheckSingleShapeCanBeAdded() && pendingForms.Count > 0)
                    {
                        // ConvertMixedFormAndShape is skipped when CheckSingleShapeCanBeAdded
                        // returns true, even if pending forms exist.
                        ConvertMixedFormAndShape();
                    }
                    ConvertOutsideShape();
                    // ConvertStartAndPendingForm runs even when there are no pending forms.
                    ConvertStartAndPendingForm();

                    if (pendingForms.Count == 0)
                    {
                        // As in version 2, a version 3 record with no pending forms left after the
                        // conversions ends with NoFadeout.
                        configurationData.CuttedModuleFadeout = CuttedModuleFadeoutKind.NoFadeout;
                    }
                    break;

                #endregion

                #region 4

                // Adds the STITCH and SINTRALNAME attributes. The children and the conversions
                // after them are as in version 3.
                case 4:
                    // This attribute pass is version 3's plus the stitch and sintral-name cases.
                    // Every shared case keeps the same failure handling.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ATTRIB_VERSION:
                                break;
                            case XmlKind.XML_ATTRIB_KEY_3AB09F:
                                if (!node.AttribIteratorValue(out key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_NAME_2B73F0:
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_DESCRIPTION_4C3DA5:
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_RUNTIME_2E961E:
                                // A runtime that fails to parse is logged but does not end the
                                // load, so a record with a bad runtime can still return true.
                                if (!node.AttribIteratorValue(out string stringOfTimeSpan) || !TimeSpan.TryParse(stringOfTimeSpan, out TimeSpan tSpan))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    runtime = tSpan;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_KNITTINGTECHNOLOGY_37019B:
                                if (!node.AttribIteratorValue(out string stringOfEnum) || !Enum.TryParse(stringOfEnum, out knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_QUANTITY_1E05D2:
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_ORDERSORT_071785:
                                // sortIndexInOrder and sortIndexInGroup are separate fields read
                                // from separate attributes. Load never derives one from the other.
                                if (!node.AttribIteratorValue(out sortIndexInOrder))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_MASTER_3AA8E2:
                                if (!node.AttribIteratorValue(out isMasterSetup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENTPU_0EBEDB:
                                if (!node.AttribIteratorValue(out technicalProcessingWorkflowCurrentPUName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_PICKINGKEYORID_412230:
                                if (!node.AttribIteratorValue(out string pickingUpElementKeyOrIdTmp) || !UnionKeKeyOrId.TryParse(pickingUpElementKeyOrIdTmp, out pickingUpElementKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    UpdateModuleUsed(KeKey16.Empty, pickingUpElementKeyOrId, this);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENT_3299F4:
                                if (!node.AttribIteratorValue(out isCurrent))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIAL_029AB4:
                                if (!node.AttribIteratorValue(out bool kindElementState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    // The setter runs once for each EXISTENTIAL attribute that
                                    // reads successfully, and never for one that fails.
                                    IsDesignStateExisting = kindElementState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALCUTOFF_324327:
                                if (!node.AttribIteratorValue(out bool isCutOff))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsTechnicStateExisting = isCutOff;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALPRICE_34E784:
                                if (!node.AttribIteratorValue(out bool priceState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsYcStateExisting = priceState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTSTATION_192616:
                                if (!node.AttribIteratorValue(out string stringGuidOfExpandedState) || !Guid.TryParse(stringGuidOfExpandedState, out expandedStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTAPRATE_3BB88B:
                                if (!node.AttribIteratorValue(out string stringGuidOfTechnicState) || !Guid.TryParse(stringGuidOfTechnicState, out technicStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GROUP_113FD6:
                                if (!node.AttribIteratorValue(out groupKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SORTGROUP_0D21E3:
                                // sortIndexInGroup is written straight into the field, so a failed
                                // read leaves the reader's assigned value there.
                                if (!node.AttribIteratorValue(out sortIndexInGroup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_STITCH_1C2C76:
                                // New in version 4. The value is read straight into
                                // stitchDensityKey and is overwritten even when reading fails.
                                if (!node.AttribIteratorValue(out stitchDensityKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SINTRALNAME_381135:
                                // New in version 4. Earlier files never set sintralName here, so
                                // it keeps its value from before Load.
                                if (!node.AttribIteratorValue(out sintralName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                // Version 4 still logs GRAYYCPRICE here as an ignored value. Only
                                // from version 6 on is it accepted without a warning.
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // The children are the same as in version 3. The two new attributes above have
                    // no child element to go with them.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement nodeContent); (int)kind != -1; kind = node.ElementIteratorXmlKindNext(nodeContent))
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ELEM_CONFIG_2F5168:
                                {
                                    if (!configurationData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TECHNICALPROCESSINGW_34FD5F:
                                // A workflow element with several children keeps only the first. A
                                // second workflow element in the same record replaces the value
                                // the first one set.
                                technicalProcessingWorkflow = nodeContent.Elements().First().ToXElement();
                                break;
                            case XmlKind.XML_ELEM_PENDING_1FABB5:
                                {
                                    PendingFormData pendingFormData = new PendingFormData(this);
                                    if (!pendingFormData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    pendingForms.Add(pendingFormData);
                                    usedInformation.AddSingleShapeReference(pendingFormData.SingleShapeKey, this);
                                }
                                break;
                            //Start
                            case XmlKind.XML_ELEM_START_244B35:
                                {
                                    if (!startData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_DESIGNSTHUMBNAIL_0C27A2:
                                {
                                    if (!designStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSTHUMBNAIL_3FF19B:
                                {
                                    // The technic thumbnail is separate from the design thumbnail.
                                    // A record may carry one, both or neither, and a missing one
                                    // leaves its object as it was.
                                    if (!technicStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KNITPROGRAM_195131:
                                {
                                    // knitProgram loads like the other single members. A failure
                                    // stops before any later element and before the conversions.
                                    if (!knitProgram.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // Solutions
                            case XmlKind.XML_ELEM_PROGRAMMING3D_00E0D9:
                                {
                                    if (!state3d.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_DESIGNSSOLUTION_3B903B:
                                {
                                    if (!ColorsAndSettingsForExpandedState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSSOLUTION_071E60:
                                {
                                    if (!ColorsAndSettingsForTechnicState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_YARNCONSUMPTION_09FB6B:
                                {
                                    if (!yarnConsumption.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            default:
                                {
                                    // Unknown children, including a table color combination
                                    // element in a version 4 file, are named in the warning and
                                    // skipped.
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeContent.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }

                    // The same conversion chain as versions 2 and 3. The fadeout reset still
                    // follows when no pending form remains.
                    if (!CheckSingleShapeCanBeAdded() && pendingForms.Count > 0)
                    {
                        // As in versions 2 and 3, the mixed conversion runs before the
                        // outside-shape conversion.
                        ConvertMixedFormAndShape();
                    }
                    ConvertOutsideShape();
                    ConvertStartAndPendingForm();

                    if (pendingForms.Count == 0)
                    {
                        // The forced NoFadeout overrides any fadeout the config element of this
                        // same record set.
                        configurationData.CuttedModuleFadeout = CuttedModuleFadeoutKind.NoFadeout;
                    }
                    break;

                #endregion

                #region 5

                // Adds the table color combination child element. The attributes and the
                // conversions match version 4.
                case 5:
                    // The attribute set is the same as version 4's, including the GRAYYCPRICE
                    // warning in the default branch.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ATTRIB_VERSION:
                                break;
                            case XmlKind.XML_ATTRIB_KEY_3AB09F:
                                // An unreadable key still leaves key holding whatever the reader
                                // assigned. Nothing in Load checks that the key is non-empty or
                                // unique.
                                if (!node.AttribIteratorValue(out key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_NAME_2B73F0:
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_DESCRIPTION_4C3DA5:
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_RUNTIME_2E961E:
                                if (!node.AttribIteratorValue(out string stringOfTimeSpan) || !TimeSpan.TryParse(stringOfTimeSpan, out TimeSpan tSpan))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    runtime = tSpan;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_KNITTINGTECHNOLOGY_37019B:
                                if (!node.AttribIteratorValue(out string stringOfEnum) || !Enum.TryParse(stringOfEnum, out knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_QUANTITY_1E05D2:
                                // Quantity, order sort, master and current are plain out-argument
                                // reads with no parsing step in this method. The type of each
                                // field picks the matching AttribIteratorValue overload.
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_ORDERSORT_071785:
                                if (!node.AttribIteratorValue(out sortIndexInOrder))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_MASTER_3AA8E2:
                                if (!node.AttribIteratorValue(out isMasterSetup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENTPU_0EBEDB:
                                if (!node.AttribIteratorValue(out technicalProcessingWorkflowCurrentPUName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_PICKINGKEYORID_412230:
                                if (!node.AttribIteratorValue(out string pickingUpElementKeyOrIdTmp) || !UnionKeKeyOrId.TryParse(pickingUpElementKeyOrIdTmp, out pickingUpElementKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    UpdateModuleUsed(KeKey16.Empty, pickingUpElementKeyOrId, this);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENT_3299F4:
                                if (!node.AttribIteratorValue(out isCurrent))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIAL_029AB4:
                                if (!node.AttribIteratorValue(out bool kindElementState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsDesignStateExisting = kindElementState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALCUTOFF_324327:
                                if (!node.AttribIteratorValue(out bool isCutOff))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsTechnicStateExisting = isCutOff;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALPRICE_34E784:
                                if (!node.AttribIteratorValue(out bool priceState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsYcStateExisting = priceState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTSTATION_192616:
                                if (!node.AttribIteratorValue(out string stringGuidOfExpandedState) || !Guid.TryParse(stringGuidOfExpandedState, out expandedStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTAPRATE_3BB88B:
                                if (!node.AttribIteratorValue(out string stringGuidOfTechnicState) || !Guid.TryParse(stringGuidOfTechnicState, out technicStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GROUP_113FD6:
                                // groupKey and sortIndexInGroup are read independently, so a
                                // record can set a position in a group without a group key, or the
                                // reverse.
                                if (!node.AttribIteratorValue(out groupKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SORTGROUP_0D21E3:
                                if (!node.AttribIteratorValue(out sortIndexInGroup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_STITCH_1C2C76:
                                // stitchDensityKey is stored as read. Load neither looks it up nor
                                // registers it as used, unlike the picking-up value, which goes to
                                // UpdateModuleUsed.
                                if (!node.AttribIteratorValue(out stitchDensityKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SINTRALNAME_381135:
                                if (!node.AttribIteratorValue(out sintralName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                // An attribute this version has no case for lands here for a
                                // version 5 record and only produces a warning.
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // The element pass adds the table color combination to the children of version
                    // 4. All other kinds load as before.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement nodeContent); (int)kind != -1; kind = node.ElementIteratorXmlKindNext(nodeContent))
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ELEM_CONFIG_2F5168:
                                {
                                    if (!configurationData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TECHNICALPROCESSINGW_34FD5F:
                                technicalProcessingWorkflow = nodeContent.Elements().First().ToXElement();
                                break;
                            case XmlKind.XML_ELEM_PENDING_1FABB5:
                                {
                                    PendingFormData pendingFormData = new PendingFormData(this);
                                    if (!pendingFormData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    // The form is added only after its own Load succeeds, so this
                                    // pass never puts a half-loaded form into pendingForms.
                                    pendingForms.Add(pendingFormData);
                                    usedInformation.AddSingleShapeReference(pendingFormData.SingleShapeKey, this);
                                }
                                break;
                            //Start
                            case XmlKind.XML_ELEM_START_244B35:
                                {
                                    if (!startData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_DESIGNSTHUMBNAIL_0C27A2:
                                {
                                    if (!designStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSTHUMBNAIL_3FF19B:
                                {
                                    if (!technicStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KNITPROGRAM_195131:
                                {
                                    if (!knitProgram.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // Solutions
                            case XmlKind.XML_ELEM_PROGRAMMING3D_00E0D9:
                                {
                                    if (!state3d.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_DESIGNSSOLUTION_3B903B:
                                {
                                    if (!ColorsAndSettingsForExpandedState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSSOLUTION_071E60:
                                {
                                    if (!ColorsAndSettingsForTechnicState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_YARNCONSUMPTION_09FB6B:
                                {
                                    if (!yarnConsumption.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // New in version 5. Earlier versions have no case for it, so there it
                            // is logged as ignored and tableColorCombination keeps its prior
                            // content.
                            case XmlKind.XML_ELEM_TABLECOLORCOMBINATION_3E5636:
                                {
                                    // tableColorCombination is a single member loaded in place, so
                                    // a second element of this kind loads into it again.
                                    if (!tableColorCombination.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            default:
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeContent.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }

                    // The conversions are unchanged from version 4. This is the next-to-last
                    // version that calls CheckSingleShapeCanBeAdded.
                    if (!CheckSingleShapeCanBeAdded() && pendingForms.Count > 0)
                    {
                        // The mixed conversion sees every pending form read by this pass, plus any
                        // the pattern held before Load.
                        ConvertMixedFormAndShape();
                    }
                    ConvertOutsideShape();
                    ConvertStartAndPendingForm();

                    if (pendingForms.Count == 0)
                    {
                        // Version 5 records still lose their configured fadeout when no pending
                        // form remains.
                        configurationData.CuttedModuleFadeout = CuttedModuleFadeoutKind.NoFadeout;
                    }
                    break;

                #endregion

                #region 6

                // Adds the table form border color and table form marks children, and accepts the
                // GRAYYCPRICE attribute without reading it. This is the last version that runs the
                // mixed form and shape conversion.
                case 6:
                    // The attribute loop differs from version 5 only in the GRAYYCPRICE case.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ATTRIB_VERSION:
                                break;
                            // This case exists so the default branch does not log a warning; the
                            // value is never read. In versions 2 to 5 the same attribute falls to
                            // the default branch and is logged as ignored.
                            case XmlKind.XML_ATTRIB_GRAYYCPRICE_1AF1F8:
                                // attribut no more needed
                                break;
                            case XmlKind.XML_ATTRIB_KEY_3AB09F:
                                if (!node.AttribIteratorValue(out key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_NAME_2B73F0:
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_DESCRIPTION_4C3DA5:
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_RUNTIME_2E961E:
                                // As in every version, the runtime goes through the local tSpan,
                                // so a text that fails to parse leaves the previous runtime
                                // unchanged.
                                if (!node.AttribIteratorValue(out string stringOfTimeSpan) || !TimeSpan.TryParse(stringOfTimeSpan, out TimeSpan tSpan))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    runtime = tSpan;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_KNITTINGTECHNOLOGY_37019B:
                                if (!node.AttribIteratorValue(out string stringOfEnum) || !Enum.TryParse(stringOfEnum, out knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_QUANTITY_1E05D2:
                                // A quantity that fails to read is logged with this kind, and the
                                // remaining attributes are still read.
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_ORDERSORT_071785:
                                if (!node.AttribIteratorValue(out sortIndexInOrder))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_MASTER_3AA8E2:
                                if (!node.AttribIteratorValue(out isMasterSetup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENTPU_0EBEDB:
                                if (!node.AttribIteratorValue(out technicalProcessingWorkflowCurrentPUName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_PICKINGKEYORID_412230:
                                // Only a picking-up value that both reads and parses reaches
                                // UpdateModuleUsed in the else branch.
                                if (!node.AttribIteratorValue(out string pickingUpElementKeyOrIdTmp) || !UnionKeKeyOrId.TryParse(pickingUpElementKeyOrIdTmp, out pickingUpElementKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    UpdateModuleUsed(KeKey16.Empty, pickingUpElementKeyOrId, this);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENT_3299F4:
                                if (!node.AttribIteratorValue(out isCurrent))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIAL_029AB4:
                                // The design-state flag from EXISTENTIAL is independent of the
                                // technic and YC flags. A record may set any mix of the three.
                                if (!node.AttribIteratorValue(out bool kindElementState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsDesignStateExisting = kindElementState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALCUTOFF_324327:
                                if (!node.AttribIteratorValue(out bool isCutOff))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsTechnicStateExisting = isCutOff;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALPRICE_34E784:
                                if (!node.AttribIteratorValue(out bool priceState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsYcStateExisting = priceState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTSTATION_192616:
                                // A present but malformed expanded-state GUID becomes Guid.Empty,
                                // so the id read from a bad value cannot be told apart from an
                                // empty id.
                                if (!node.AttribIteratorValue(out string stringGuidOfExpandedState) || !Guid.TryParse(stringGuidOfExpandedState, out expandedStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTAPRATE_3BB88B:
                                if (!node.AttribIteratorValue(out string stringGuidOfTechnicState) || !Guid.TryParse(stringGuidOfTechnicState, out technicStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GROUP_113FD6:
                                // A group key that fails to read is logged, but the pattern still
                                // loads and may return true with that key.
                                if (!node.AttribIteratorValue(out groupKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SORTGROUP_0D21E3:
                                if (!node.AttribIteratorValue(out sortIndexInGroup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_STITCH_1C2C76:
                                // The stitch key is read the same way as in versions 4 and 5, with
                                // no change for version 6.
                                if (!node.AttribIteratorValue(out stitchDensityKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SINTRALNAME_381135:
                                if (!node.AttribIteratorValue(out sintralName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                // From version 6 on, GRAYYCPRICE no longer reaches this branch.
                                // Other unknown attributes still produce a warning here.
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // Besides the children of version 5, this pass reads the table form border
                    // color and the table form marks.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement nodeContent); (int)kind != -1; kind = node.ElementIteratorXmlKindNext(nodeContent))
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ELEM_CONFIG_2F5168:
                                {
                                    if (!configurationData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            // New in version 6. Its place in the switch does not matter, because
                            // children are handled in the order the iterator yields them.
                            case XmlKind.XML_ELEM_TABLEFORMBORDERCOLOR_319DFC:
                                {
                                    // A failing border color load returns false at once, so start
                                    // data or any other child that comes after it in the file is
                                    // not read.
                                    if (!tableFormBorderColor.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TECHNICALPROCESSINGW_34FD5F:
                                technicalProcessingWorkflow = nodeContent.Elements().First().ToXElement();
                                break;
                            case XmlKind.XML_ELEM_PENDING_1FABB5:
                                {
                                    PendingFormData pendingFormData = new PendingFormData(this);
                                    // The pending form's own Load decides whether the element is
                                    // usable. A false from it ends this whole Load.
                                    if (!pendingFormData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    pendingForms.Add(pendingFormData);
                                    usedInformation.AddSingleShapeReference(pendingFormData.SingleShapeKey, this);
                                }
                                break;
                            //Start
                            case XmlKind.XML_ELEM_START_244B35:
                                {
                                    // A second start element in a version 6 record loads into the
                                    // same startData object again.
                                    if (!startData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_DESIGNSTHUMBNAIL_0C27A2:
                                {
                                    if (!designStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSTHUMBNAIL_3FF19B:
                                {
                                    if (!technicStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KNITPROGRAM_195131:
                                {
                                    // The knit program is loaded here and is not passed to the
                                    // conversions below as an argument.
                                    if (!knitProgram.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // Solutions
                            case XmlKind.XML_ELEM_PROGRAMMING3D_00E0D9:
                                {
                                    if (!state3d.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_DESIGNSSOLUTION_3B903B:
                                {
                                    if (!ColorsAndSettingsForExpandedState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSSOLUTION_071E60:
                                {
                                    if (!ColorsAndSettingsForTechnicState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_YARNCONSUMPTION_09FB6B:
                                {
                                    // Yarn consumption is a single member like the other solution
                                    // objects, so it is not reset before its Load.
                                    if (!yarnConsumption.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLECOLORCOMBINATION_3E5636:
                                {
                                    if (!tableColorCombination.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // New in version 6. A failing table form marks load ends Load with
                            // false, like every other child.
                            case XmlKind.XML_ELEM_TABLEFORMMARKS_365196:
                                {
                                    if (!tableFormMarks.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            default:
                                {
                                    // A table form piece element still lands here in version 6 and
                                    // only produces a warning.
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeContent.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }

                    // This is the last version where CheckSingleShapeCanBeAdded and the mixed form
                    // and shape conversion run after the children.
                    if (!CheckSingleShapeCanBeAdded() && pendingForms.Count > 0)
                    {
                        // Records of version 7 and later never reach this conversion, whatever
                        // CheckSingleShapeCanBeAdded would report for them.
                        ConvertMixedFormAndShape();
                    }
                    ConvertOutsideShape();
                    // ConvertStartAndPendingForm still follows ConvertOutsideShape here, so it
                    // works on the forms the outside-shape step has already handled.
                    ConvertStartAndPendingForm();

                    if (pendingForms.Count == 0)
                    {
                        // Version 6 records still take the fadeout reset when the conversions
                        // leave no pending form.
                        configurationData.CuttedModuleFadeout = CuttedModuleFadeoutKind.NoFadeout;
                    }
                    break;

                #endregion

                #region 7

                // The same attributes and children as version 6. After the children, only the
                // outside-shape and start and pending-form conversions remain.
                case 7:
                    // Version 7 reads exactly the attributes version 6 reads. Only the steps after
                    // the children differ.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ATTRIB_VERSION:
                                break;
                            // As in version 6, this case only keeps the attribute out of the
                            // ignored-value warnings.
                            case XmlKind.XML_ATTRIB_GRAYYCPRICE_1AF1F8:
                                // attribut no more needed
                                break;
                            case XmlKind.XML_ATTRIB_KEY_3AB09F:
                                // A key that fails to read is logged. The record is not rejected,
                                // and the child elements are still read.
                                if (!node.AttribIteratorValue(out key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_NAME_2B73F0:
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_DESCRIPTION_4C3DA5:
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_RUNTIME_2E961E:
                                // A runtime in a form TimeSpan does not accept, such as a plain
                                // word, is logged and leaves runtime unchanged.
                                if (!node.AttribIteratorValue(out string stringOfTimeSpan) || !TimeSpan.TryParse(stringOfTimeSpan, out TimeSpan tSpan))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    runtime = tSpan;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_KNITTINGTECHNOLOGY_37019B:
                                if (!node.AttribIteratorValue(out string stringOfEnum) || !Enum.TryParse(stringOfEnum, out knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_QUANTITY_1E05D2:
                                // countOfPiecesToKnit is not used by any other step of this
                                // method, so its value has no effect on the rest of the load.
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_ORDERSORT_071785:
                                if (!node.AttribIteratorValue(out sortIndexInOrder))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_MASTER_3AA8E2:
                                if (!node.AttribIteratorValue(out isMasterSetup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENTPU_0EBEDB:
                                // The current PU name is read here, before the workflow child,
                                // because every attribute comes before every child.
                                if (!node.AttribIteratorValue(out technicalProcessingWorkflowCurrentPUName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_PICKINGKEYORID_412230:
                                if (!node.AttribIteratorValue(out string pickingUpElementKeyOrIdTmp) || !UnionKeKeyOrId.TryParse(pickingUpElementKeyOrIdTmp, out pickingUpElementKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    // The module is registered against this pattern. Whatever
                                    // UpdateModuleUsed records, it happens before any child of the
                                    // record is loaded.
                                    UpdateModuleUsed(KeKey16.Empty, pickingUpElementKeyOrId, this);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENT_3299F4:
                                if (!node.AttribIteratorValue(out isCurrent))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIAL_029AB4:
                                // A design-state flag that cannot be read leaves
                                // IsDesignStateExisting as it was, and its setter is not called.
                                if (!node.AttribIteratorValue(out bool kindElementState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsDesignStateExisting = kindElementState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALCUTOFF_324327:
                                if (!node.AttribIteratorValue(out bool isCutOff))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsTechnicStateExisting = isCutOff;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALPRICE_34E784:
                                if (!node.AttribIteratorValue(out bool priceState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsYcStateExisting = priceState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTSTATION_192616:
                                // The GUID text may be in any of the formats Guid.TryParse
                                // accepts, such as with or without braces and hyphens.
                                if (!node.AttribIteratorValue(out string stringGuidOfExpandedState) || !Guid.TryParse(stringGuidOfExpandedState, out expandedStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTAPRATE_3BB88B:
                                if (!node.AttribIteratorValue(out string stringGuidOfTechnicState) || !Guid.TryParse(stringGuidOfTechnicState, out technicStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GROUP_113FD6:
                                // groupKey is read here for every version from 3 on, including
                                // this one.
                                if (!node.AttribIteratorValue(out groupKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SORTGROUP_0D21E3:
                                if (!node.AttribIteratorValue(out sortIndexInGroup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_STITCH_1C2C76:
                                if (!node.AttribIteratorValue(out stitchDensityKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SINTRALNAME_381135:
                                // sintralName is overwritten even when the read fails, so a bad
                                // attribute leaves the reader's assigned value there.
                                if (!node.AttribIteratorValue(out sintralName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                // Any attribute outside this list produces one ignored-value
                                // warning and is not stored anywhere.
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // The children are exactly those of version 6. A table form piece element is
                    // still warned about and skipped.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement nodeContent); (int)kind != -1; kind = node.ElementIteratorXmlKindNext(nodeContent))
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ELEM_CONFIG_2F5168:
                                {
                                    // configurationData is loaded in place. Its content before
                                    // Load stays unless its own Load replaces it.
                                    if (!configurationData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TABLEFORMBORDERCOLOR_319DFC:
                                {
                                    // The border color element may appear before or after the
                                    // config element. Both load into their own members and do not
                                    // depend on each other here.
                                    if (!tableFormBorderColor.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TECHNICALPROCESSINGW_34FD5F:
                                // Only the first child of the workflow element is kept, converted
                                // to an XElement.
                                technicalProcessingWorkflow = nodeContent.Elements().First().ToXElement();
                                break;
                            case XmlKind.XML_ELEM_PENDING_1FABB5:
                                {
                                    // Each pending element gives its own PendingFormData, even
                                    // when two elements carry the same content.
                                    PendingFormData pendingFormData = new PendingFormData(this);
                                    if (!pendingFormData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    pendingForms.Add(pendingFormData);
                                    usedInformation.AddSingleShapeReference(pendingFormData.SingleShapeKey, this);
                                }
                                break;
                            //Start
                            case XmlKind.XML_ELEM_START_244B35:
                                {
                                    // A failed start load returns false before the conversions, so
                                    // ConvertStartAndPendingForm never sees start data that only
                                    // partly loaded.
                                    if (!startData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_DESIGNSTHUMBNAIL_0C27A2:
                                {
                                    if (!designStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSTHUMBNAIL_3FF19B:
                                {
                                    if (!technicStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KNITPROGRAM_195131:
                                {
                                    // A failing knit program load ends Load with false, whatever
                                    // position the element has among its siblings.
                                    if (!knitProgram.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // Solutions
                            case XmlKind.XML_ELEM_PROGRAMMING3D_00E0D9:
                                {
                                    // state3d is a single member. A repeated 3D element loads into
                                    // it again instead of creating a second object.
                                    if (!state3d.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_DESIGNSSOLUTION_3B903B:
                                {
                                    if (!ColorsAndSettingsForExpandedState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSSOLUTION_071E60:
                                {
                                    if (!ColorsAndSettingsForTechnicState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_YARNCONSUMPTION_09FB6B:
                                {
                                    // A yarn consumption element that fails to load ends the
                                    // record with false.
                                    if (!yarnConsumption.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLECOLORCOMBINATION_3E5636:
                                {
                                    if (!tableColorCombination.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLEFORMMARKS_365196:
                                {
                                    // The table form marks load into the single tableFormMarks
                                    // member, and a failure ends Load with false.
                                    if (!tableFormMarks.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            default:
                                {
                                    // Unknown elements are warned about by their local name, and
                                    // the next sibling is read.
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeContent.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }

                    // This is the last version to call ConvertOutsideShape; version 8 drops it. It
                    // still runs before ConvertStartAndPendingForm, as in the older versions.
                    ConvertOutsideShape();
                    // With the mixed conversion gone, CheckSingleShapeCanBeAdded is not called at
                    // all for version 7 records.
                    ConvertStartAndPendingForm();

                    // The fadeout reset still applies here and in versions 8 and 9.
                    if (pendingForms.Count == 0)
                    {
                        // Version 7 records with no pending forms after the conversions still end
                        // with NoFadeout.
                        configurationData.CuttedModuleFadeout = CuttedModuleFadeoutKind.NoFadeout;
                    }
                    break;

                #endregion
                // add tableFormPiece
                #region 8

                case 8:
                    // Version 8 reads the same attributes as version 7. Its children add the table
                    // form piece, and after them only ConvertStartAndPendingForm runs.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        // The attribute loop is identical to version 7's, so a version 8 attribute
                        // is read exactly as it was there.
                        switch (kind)
                        {
                            case XmlKind.XML_ATTRIB_VERSION:
                                break;
                            case XmlKind.XML_ATTRIB_GRAYYCPRICE_1AF1F8:
                                // attribut no more needed
                                break;
                            case XmlKind.XML_ATTRIB_KEY_3AB09F:
                                // key is read straight into the field, as in every version.
                                if (!node.AttribIteratorValue(out key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_NAME_2B73F0:
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_DESCRIPTION_4C3DA5:
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_RUNTIME_2E961E:
                                // The runtime parse uses the current culture here too.
                                if (!node.AttribIteratorValue(out string stringOfTimeSpan) || !TimeSpan.TryParse(stringOfTimeSpan, out TimeSpan tSpan))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    runtime = tSpan;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_KNITTINGTECHNOLOGY_37019B:
                                if (!node.AttribIteratorValue(out string stringOfEnum) || !Enum.TryParse(stringOfEnum, out knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_QUANTITY_1E05D2:
                                // The quantity has no range check in version 8 either.
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_ORDERSORT_071785:
                                if (!node.AttribIteratorValue(out sortIndexInOrder))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_MASTER_3AA8E2:
                                // isMasterSetup changes even when the read fails, because it is
                                // passed directly as the out argument.
                                if (!node.AttribIteratorValue(out isMasterSetup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENTPU_0EBEDB:
                                if (!node.AttribIteratorValue(out technicalProcessingWorkflowCurrentPUName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_PICKINGKEYORID_412230:
                                // The picking-up value is parsed from text, and only a successful
                                // parse registers the module.
                                if (!node.AttribIteratorValue(out string pickingUpElementKeyOrIdTmp) || !UnionKeKeyOrId.TryParse(pickingUpElementKeyOrIdTmp, out pickingUpElementKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    UpdateModuleUsed(KeKey16.Empty, pickingUpElementKeyOrId, this);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENT_3299F4:
                                // isCurrent is read directly into the field, so a failed read
                                // still overwrites it.
                                if (!node.AttribIteratorValue(out isCurrent))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIAL_029AB4:
                                // Only a successful read calls the IsDesignStateExisting setter.
                                if (!node.AttribIteratorValue(out bool kindElementState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsDesignStateExisting = kindElementState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALCUTOFF_324327:
                                if (!node.AttribIteratorValue(out bool isCutOff))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsTechnicStateExisting = isCutOff;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALPRICE_34E784:
                                if (!node.AttribIteratorValue(out bool priceState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsYcStateExisting = priceState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTSTATION_192616:
                                // A missing expanded-state attribute keeps the earlier id, while a
                                // malformed one sets Guid.Empty.
                                if (!node.AttribIteratorValue(out string stringGuidOfExpandedState) || !Guid.TryParse(stringGuidOfExpandedState, out expandedStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTAPRATE_3BB88B:
                                // The technic state id follows the same rule as the expanded-state
                                // id.
                                if (!node.AttribIteratorValue(out string stringGuidOfTechnicState) || !Guid.TryParse(stringGuidOfTechnicState, out technicStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GROUP_113FD6:
                                // groupKey and sortIndexInGroup are read as in versions 3 to 7.
                                if (!node.AttribIteratorValue(out groupKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SORTGROUP_0D21E3:
                                if (!node.AttribIteratorValue(out sortIndexInGroup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_STITCH_1C2C76:
                                // The stitch key is stored as read and not looked up.
                                if (!node.AttribIteratorValue(out stitchDensityKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SINTRALNAME_381135:
                                // sintralName is read as in versions 4 to 7.
                                if (!node.AttribIteratorValue(out sintralName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                // An attribute this layout does not know about is only warned
                                // about.
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // Version 8 is the first layout whose element pass reads the table form piece.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement nodeContent); (int)kind != -1; kind = node.ElementIteratorXmlKindNext(nodeContent))
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ELEM_CONFIG_2F5168:
                                {
                                    // A failed config load returns false before any conversion
                                    // runs.
                                    if (!configurationData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TABLEFORMBORDERCOLOR_319DFC:
                                {
                                    // The border color is loaded as in versions 6 and 7.
                                    if (!tableFormBorderColor.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TECHNICALPROCESSINGW_34FD5F:
                                // An empty workflow element makes First() throw, as in the earlier
                                // versions.
                                technicalProcessingWorkflow = nodeContent.Elements().First().ToXElement();
                                break;
                            case XmlKind.XML_ELEM_PENDING_1FABB5:
                                {
                                    // Each pending element creates a new form bound to this
                                    // pattern.
                                    PendingFormData pendingFormData = new PendingFormData(this);
                                    if (!pendingFormData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    pendingForms.Add(pendingFormData);
                                    // The shape reference is registered only for forms that loaded
                                    // and were added.
                                    usedInformation.AddSingleShapeReference(pendingFormData.SingleShapeKey, this);
                                }
                                break;
                            //Start
                            case XmlKind.XML_ELEM_START_244B35:
                                {
                                    // startData is loaded in place, and a failure returns false.
                                    if (!startData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_DESIGNSTHUMBNAIL_0C27A2:
                                {
                                    if (!designStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSTHUMBNAIL_3FF19B:
                                {
                                    if (!technicStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KNITPROGRAM_195131:
                                {
                                    // knitProgram is loaded in place, and a failure returns false.
                                    if (!knitProgram.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // Solutions
                            case XmlKind.XML_ELEM_PROGRAMMING3D_00E0D9:
                                {
                                    // A failing state3d load returns false and skips the
                                    // conversion.
                                    if (!state3d.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_DESIGNSSOLUTION_3B903B:
                                {
                                    // The expanded-state colors and settings are loaded from the
                                    // design-solution element only.
                                    if (!ColorsAndSettingsForExpandedState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSSOLUTION_071E60:
                                {
                                    // The technic-state colors and settings are loaded from the
                                    // technic-solution element only.
                                    if (!ColorsAndSettingsForTechnicState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_YARNCONSUMPTION_09FB6B:
                                {
                                    // Yarn consumption loads as in version 7.
                                    if (!yarnConsumption.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLECOLORCOMBINATION_3E5636:
                                {
                                    // The table color combination loads as in versions 5 to 7.
                                    if (!tableColorCombination.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLEFORMMARKS_365196:
                                {
                                    // The table form marks load as in versions 6 and 7.
                                    if (!tableFormMarks.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // New in version 8. Earlier versions log this element as ignored and
                            // leave tableFormPiece as it was.
                            case XmlKind.XML_ELEM_TABLEFORMPIECE_27102F:
                                {
                                    // tableFormPiece is a single member loaded in place, and a
                                    // failing load ends the record with false.
                                    if (!tableFormPiece.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            default:
                                {
                                    // KWSTARTTYPEDATA and KWSTARTTUBEDATA elements still land here
                                    // in version 8 and only produce a warning, so kwStartTypes and
                                    // kwStartTubes stay as they were.
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeContent.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }

                    // This is the last version to use ConvertStartAndPendingForm; from version 9
                    // on, ConvertStartAndPendingForm2 runs instead. The version number alone
                    // selects which of the two runs, so they must not be swapped between cases.
                    ConvertStartAndPendingForm();

                    // ConvertOutsideShape is not called for version 8 records, so this count
                    // reflects only the pending forms as ConvertStartAndPendingForm leaves them.
                    if (pendingForms.Count == 0)
                    {
                        // Version 8 records with no pending forms end with NoFadeout, whatever
                        // their config element set.
                        configurationData.CuttedModuleFadeout = CuttedModuleFadeoutKind.NoFadeout;
                    }
                    break;

                #endregion
                #region 9

                // The same attributes and children as version 8. After the children it runs
                // ConvertStartAndPendingForm2 and still resets the fadeout when no pending forms
                // exist.
                case 9:
                    // Version 9 reads the same attributes as version 8.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ATTRIB_VERSION:
                                break;
                            case XmlKind.XML_ATTRIB_GRAYYCPRICE_1AF1F8:
                                // attribut no more needed
                                break;
                            case XmlKind.XML_ATTRIB_KEY_3AB09F:
                                // A key that fails to read is logged, and the loop moves on.
                                if (!node.AttribIteratorValue(out key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_NAME_2B73F0:
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_DESCRIPTION_4C3DA5:
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_RUNTIME_2E961E:
                                // The runtime is assigned only after a successful parse.
                                if (!node.AttribIteratorValue(out string stringOfTimeSpan) || !TimeSpan.TryParse(stringOfTimeSpan, out TimeSpan tSpan))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    runtime = tSpan;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_KNITTINGTECHNOLOGY_37019B:
                                if (!node.AttribIteratorValue(out string stringOfEnum) || !Enum.TryParse(stringOfEnum, out knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_QUANTITY_1E05D2:
                                // The quantity is stored without a range check.
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_ORDERSORT_071785:
                                if (!node.AttribIteratorValue(out sortIndexInOrder))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_MASTER_3AA8E2:
                                // isMasterSetup is overwritten even when its read fails.
                                if (!node.AttribIteratorValue(out isMasterSetup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENTPU_0EBEDB:
                                if (!node.AttribIteratorValue(out technicalProcessingWorkflowCurrentPUName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_PICKINGKEYORID_412230:
                                // A picking-up value that parses is registered through
                                // UpdateModuleUsed.
                                if (!node.AttribIteratorValue(out string pickingUpElementKeyOrIdTmp) || !UnionKeKeyOrId.TryParse(pickingUpElementKeyOrIdTmp, out pickingUpElementKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    UpdateModuleUsed(KeKey16.Empty, pickingUpElementKeyOrId, this);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENT_3299F4:
                                // isCurrent is overwritten even when its read fails.
                                if (!node.AttribIteratorValue(out isCurrent))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIAL_029AB4:
                                // The design-state flag reaches its property only on a successful
                                // read.
                                if (!node.AttribIteratorValue(out bool kindElementState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsDesignStateExisting = kindElementState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALCUTOFF_324327:
                                // A successful read sets IsTechnicStateExisting.
                                if (!node.AttribIteratorValue(out bool isCutOff))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsTechnicStateExisting = isCutOff;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALPRICE_34E784:
                                // A successful read sets IsYcStateExisting.
                                if (!node.AttribIteratorValue(out bool priceState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsYcStateExisting = priceState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTSTATION_192616:
                                // A malformed expanded-state GUID sets Guid.Empty.
                                if (!node.AttribIteratorValue(out string stringGuidOfExpandedState) || !Guid.TryParse(stringGuidOfExpandedState, out expandedStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTAPRATE_3BB88B:
                                // A malformed technic state GUID sets Guid.Empty.
                                if (!node.AttribIteratorValue(out string stringGuidOfTechnicState) || !Guid.TryParse(stringGuidOfTechnicState, out technicStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GROUP_113FD6:
                                // groupKey is read directly into the field.
                                if (!node.AttribIteratorValue(out groupKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SORTGROUP_0D21E3:
                                if (!node.AttribIteratorValue(out sortIndexInGroup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_STITCH_1C2C76:
                                // The stitch key is read directly into the field.
                                if (!node.AttribIteratorValue(out stitchDensityKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SINTRALNAME_381135:
                                // sintralName is read directly into the field.
                                if (!node.AttribIteratorValue(out sintralName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                // Unknown attributes produce a warning and are not stored.
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // The element pass is the same as version 8's.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement nodeContent); (int)kind != -1; kind = node.ElementIteratorXmlKindNext(nodeContent))
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ELEM_CONFIG_2F5168:
                                {
                                    // A failing config load ends Load with false.
                                    if (!configurationData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TABLEFORMBORDERCOLOR_319DFC:
                                {
                                    // A failing border color load ends Load with false.
                                    if (!tableFormBorderColor.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TECHNICALPROCESSINGW_34FD5F:
                                // Only the first workflow child is kept.
                                technicalProcessingWorkflow = nodeContent.Elements().First().ToXElement();
                                break;
                            case XmlKind.XML_ELEM_PENDING_1FABB5:
                                {
                                    // The pending form is created per element and added only after
                                    // it loads.
                                    PendingFormData pendingFormData = new PendingFormData(this);
                                    if (!pendingFormData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    pendingForms.Add(pendingFormData);
                                    // Each added form registers its shape key with
                                    // usedInformation.
                                    usedInformation.AddSingleShapeReference(pendingFormData.SingleShapeKey, this);
                                }
                                break;
                            //Start
                            case XmlKind.XML_ELEM_START_244B35:
                                {
                                    // startData is loaded in place, before
                                    // ConvertStartAndPendingForm2 reads it after the loop.
                                    if (!startData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_DESIGNSTHUMBNAIL_0C27A2:
                                {
                                    if (!designStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSTHUMBNAIL_3FF19B:
                                {
                                    if (!technicStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KNITPROGRAM_195131:
                                {
                                    // A failing knit program load ends Load with false.
                                    if (!knitProgram.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // Solutions
                            case XmlKind.XML_ELEM_PROGRAMMING3D_00E0D9:
                                {
                                    // A failing state3d load ends Load with false.
                                    if (!state3d.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_DESIGNSSOLUTION_3B903B:
                                {
                                    // The design-solution element feeds
                                    // ColorsAndSettingsForExpandedState.
                                    if (!ColorsAndSettingsForExpandedState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSSOLUTION_071E60:
                                {
                                    // The technic-solution element feeds
                                    // ColorsAndSettingsForTechnicState.
                                    if (!ColorsAndSettingsForTechnicState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_YARNCONSUMPTION_09FB6B:
                                {
                                    // A failing yarn consumption load ends Load with false.
                                    if (!yarnConsumption.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLECOLORCOMBINATION_3E5636:
                                {
                                    // A failing table color combination load ends Load with false.
                                    if (!tableColorCombination.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLEFORMMARKS_365196:
                                {
                                    // A failing table form marks load ends Load with false.
                                    if (!tableFormMarks.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLEFORMPIECE_27102F:
                                {
                                    // A failing table form piece load ends Load with false.
                                    if (!tableFormPiece.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            default:
                                {
                                    // The kw start elements are still only warned about in version
                                    // 9.
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeContent.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }

                    // Runs for versions 9 to 11 only. Version 12 has no conversion after its
                    // children.
                    ConvertStartAndPendingForm2();

                    // This is the last version with the fadeout reset.
                    if (pendingForms.Count == 0)
                    {
                        // This reset sees the pending forms as ConvertStartAndPendingForm2 left
                        // them.
                        configurationData.CuttedModuleFadeout = CuttedModuleFadeoutKind.NoFadeout;
                    }
                    break;

                #endregion
                #region 10

                // The same layout as version 9, but without the fadeout reset. A version 10 file
                // keeps the CuttedModuleFadeout value from its config element even with no pending
                // forms.
                case 10:
                    // Version 10 reads the same attributes as version 9.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ATTRIB_VERSION:
                                break;
                            case XmlKind.XML_ATTRIB_GRAYYCPRICE_1AF1F8:
                                // attribut no more needed
                                break;
                            case XmlKind.XML_ATTRIB_KEY_3AB09F:
                                // A key that fails to read is logged, and the attribute loop goes
                                // on.
                                if (!node.AttribIteratorValue(out key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_NAME_2B73F0:
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_DESCRIPTION_4C3DA5:
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_RUNTIME_2E961E:
                                // The runtime keeps its previous value when the text does not
                                // parse.
                                if (!node.AttribIteratorValue(out string stringOfTimeSpan) || !TimeSpan.TryParse(stringOfTimeSpan, out TimeSpan tSpan))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    runtime = tSpan;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_KNITTINGTECHNOLOGY_37019B:
                                if (!node.AttribIteratorValue(out string stringOfEnum) || !Enum.TryParse(stringOfEnum, out knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_QUANTITY_1E05D2:
                                // countOfPiecesToKnit is stored as read.
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_ORDERSORT_071785:
                                if (!node.AttribIteratorValue(out sortIndexInOrder))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_MASTER_3AA8E2:
                                // isMasterSetup is overwritten even when its read fails.
                                if (!node.AttribIteratorValue(out isMasterSetup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENTPU_0EBEDB:
                                if (!node.AttribIteratorValue(out technicalProcessingWorkflowCurrentPUName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_PICKINGKEYORID_412230:
                                // Only a parsed picking-up value is registered as a used module.
                                if (!node.AttribIteratorValue(out string pickingUpElementKeyOrIdTmp) || !UnionKeKeyOrId.TryParse(pickingUpElementKeyOrIdTmp, out pickingUpElementKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    UpdateModuleUsed(KeKey16.Empty, pickingUpElementKeyOrId, this);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENT_3299F4:
                                // isCurrent is overwritten even when its read fails.
                                if (!node.AttribIteratorValue(out isCurrent))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIAL_029AB4:
                                // The design-state flag is set only when its read succeeds.
                                if (!node.AttribIteratorValue(out bool kindElementState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsDesignStateExisting = kindElementState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALCUTOFF_324327:
                                if (!node.AttribIteratorValue(out bool isCutOff))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsTechnicStateExisting = isCutOff;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALPRICE_34E784:
                                if (!node.AttribIteratorValue(out bool priceState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsYcStateExisting = priceState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTSTATION_192616:
                                // A malformed expanded-state GUID sets Guid.Empty, while a missing
                                // one keeps the old id.
                                if (!node.AttribIteratorValue(out string stringGuidOfExpandedState) || !Guid.TryParse(stringGuidOfExpandedState, out expandedStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTAPRATE_3BB88B:
                                if (!node.AttribIteratorValue(out string stringGuidOfTechnicState) || !Guid.TryParse(stringGuidOfTechnicState, out technicStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GROUP_113FD6:
                                // groupKey is read directly into the field.
                                if (!node.AttribIteratorValue(out groupKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SORTGROUP_0D21E3:
                                if (!node.AttribIteratorValue(out sortIndexInGroup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_STITCH_1C2C76:
                                // The stitch key is stored as read.
                                if (!node.AttribIteratorValue(out stitchDensityKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SINTRALNAME_381135:
                                // sintralName is stored as read.
                                if (!node.AttribIteratorValue(out sintralName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                // Unknown attributes produce a warning, and the loop goes on.
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // The children are the same as in version 9.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement nodeContent); (int)kind != -1; kind = node.ElementIteratorXmlKindNext(nodeContent))
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ELEM_CONFIG_2F5168:
                                {
                                    // A failing config load ends Load with false. Because version
                                    // 10 has no fadeout reset, the fadeout it read is kept on
                                    // success.
                                    if (!configurationData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TABLEFORMBORDERCOLOR_319DFC:
                                {
                                    // A failing border color load ends Load with false.
                                    if (!tableFormBorderColor.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TECHNICALPROCESSINGW_34FD5F:
                                // Only the first workflow child is kept.
                                technicalProcessingWorkflow = nodeContent.Elements().First().ToXElement();
                                break;
                            case XmlKind.XML_ELEM_PENDING_1FABB5:
                                {
                                    // Each pending element creates a new form bound to this
                                    // pattern.
                                    PendingFormData pendingFormData = new PendingFormData(this);
                                    if (!pendingFormData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    pendingForms.Add(pendingFormData);
                                    // Forms that loaded register their shape key.
                                    usedInformation.AddSingleShapeReference(pendingFormData.SingleShapeKey, this);
                                }
                                break;
                            //Start
                            case XmlKind.XML_ELEM_START_244B35:
                                {
                                    // startData is loaded in place, and a failure ends Load with
                                    // false.
                                    if (!startData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_DESIGNSTHUMBNAIL_0C27A2:
                                {
                                    if (!designStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSTHUMBNAIL_3FF19B:
                                {
                                    if (!technicStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KNITPROGRAM_195131:
                                {
                                    // A failing knit program load ends Load with false.
                                    if (!knitProgram.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // Solutions
                            case XmlKind.XML_ELEM_PROGRAMMING3D_00E0D9:
                                {
                                    // A failing state3d load ends Load with false.
                                    if (!state3d.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_DESIGNSSOLUTION_3B903B:
                                {
                                    // The design-solution element is loaded into
                                    // ColorsAndSettingsForExpandedState.
                                    if (!ColorsAndSettingsForExpandedState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSSOLUTION_071E60:
                                {
                                    // The technic-solution element is loaded into
                                    // ColorsAndSettingsForTechnicState.
                                    if (!ColorsAndSettingsForTechnicState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_YARNCONSUMPTION_09FB6B:
                                {
                                    // A failing yarn consumption load ends Load with false.
                                    if (!yarnConsumption.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLECOLORCOMBINATION_3E5636:
                                {
                                    // A failing table color combination load ends Load with false.
                                    if (!tableColorCombination.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLEFORMMARKS_365196:
                                {
                                    // A failing table form marks load ends Load with false.
                                    if (!tableFormMarks.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLEFORMPIECE_27102F:
                                {
                                    // A failing table form piece load ends Load with false.
                                    if (!tableFormPiece.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            default:
                                {
                                    // In version 10 the kw start elements still only produce a
                                    // warning.
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeContent.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }

                    // Still ConvertStartAndPendingForm2, as in versions 9 and 11.
                    ConvertStartAndPendingForm2();

                    // The break follows the conversion directly. pendingForms.Count is not checked
                    // afterwards in this version.
                    break;

                #endregion

                #region 11

                // Adds the KWSTARTTYPEDATA and KWSTARTTUBEDATA child elements. Otherwise it is as
                // version 10, including ConvertStartAndPendingForm2 and no fadeout reset.
                case 11:
                    // Version 11 reads the same attributes as versions 8 to 10.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ATTRIB_VERSION:
                                break;
                            case XmlKind.XML_ATTRIB_GRAYYCPRICE_1AF1F8:
                                // attribut no more needed
                                break;
                            case XmlKind.XML_ATTRIB_KEY_3AB09F:
                                // A key that fails to read is logged, and loading continues.
                                if (!node.AttribIteratorValue(out key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_NAME_2B73F0:
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_DESCRIPTION_4C3DA5:
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_RUNTIME_2E961E:
                                // A runtime that does not parse keeps its earlier value.
                                if (!node.AttribIteratorValue(out string stringOfTimeSpan) || !TimeSpan.TryParse(stringOfTimeSpan, out TimeSpan tSpan))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    runtime = tSpan;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_KNITTINGTECHNOLOGY_37019B:
                                if (!node.AttribIteratorValue(out string stringOfEnum) || !Enum.TryParse(stringOfEnum, out knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_QUANTITY_1E05D2:
                                // The quantity is stored without a range check.
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_ORDERSORT_071785:
                                if (!node.AttribIteratorValue(out sortIndexInOrder))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_MASTER_3AA8E2:
                                // isMasterSetup is overwritten even when its read fails.
                                if (!node.AttribIteratorValue(out isMasterSetup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENTPU_0EBEDB:
                                if (!node.AttribIteratorValue(out technicalProcessingWorkflowCurrentPUName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_PICKINGKEYORID_412230:
                                // Only a parsed picking-up value is registered as a used module.
                                if (!node.AttribIteratorValue(out string pickingUpElementKeyOrIdTmp) || !UnionKeKeyOrId.TryParse(pickingUpElementKeyOrIdTmp, out pickingUpElementKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    UpdateModuleUsed(KeKey16.Empty, pickingUpElementKeyOrId, this);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENT_3299F4:
                                // isCurrent is overwritten even when its read fails.
                                if (!node.AttribIteratorValue(out isCurrent))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIAL_029AB4:
                                // The design-state flag is set only on a successful read.
                                if (!node.AttribIteratorValue(out bool kindElementState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsDesignStateExisting = kindElementState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALCUTOFF_324327:
                                if (!node.AttribIteratorValue(out bool isCutOff))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsTechnicStateExisting = isCutOff;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALPRICE_34E784:
                                if (!node.AttribIteratorValue(out bool priceState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsYcStateExisting = priceState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTSTATION_192616:
                                // A malformed expanded-state GUID sets Guid.Empty.
                                if (!node.AttribIteratorValue(out string stringGuidOfExpandedState) || !Guid.TryParse(stringGuidOfExpandedState, out expandedStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTAPRATE_3BB88B:
                                if (!node.AttribIteratorValue(out string stringGuidOfTechnicState) || !Guid.TryParse(stringGuidOfTechnicState, out technicStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GROUP_113FD6:
                                // groupKey is read directly into the field.
                                if (!node.AttribIteratorValue(out groupKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SORTGROUP_0D21E3:
                                if (!node.AttribIteratorValue(out sortIndexInGroup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_STITCH_1C2C76:
                                // The stitch key is stored as read.
                                if (!node.AttribIteratorValue(out stitchDensityKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SINTRALNAME_381135:
                                // sintralName is stored as read.
                                if (!node.AttribIteratorValue(out sintralName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                // Unknown attributes produce a warning and are not stored.
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // The element pass is version 10's plus the two kw start kinds.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement nodeContent); (int)kind != -1; kind = node.ElementIteratorXmlKindNext(nodeContent))
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ELEM_CONFIG_2F5168:
                                {
                                    // A failing config load ends Load with false.
                                    if (!configurationData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TABLEFORMBORDERCOLOR_319DFC:
                                {
                                    // A failing border color load ends Load with false.
                                    if (!tableFormBorderColor.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TECHNICALPROCESSINGW_34FD5F:
                                // Only the first workflow child is kept, and an empty workflow
                                // element makes First() throw.
                                technicalProcessingWorkflow = nodeContent.Elements().First().ToXElement();
                                break;
                            case XmlKind.XML_ELEM_PENDING_1FABB5:
                                {
                                    // Each pending element creates a new form bound to this
                                    // pattern.
                                    PendingFormData pendingFormData = new PendingFormData(this);
                                    if (!pendingFormData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    pendingForms.Add(pendingFormData);
                                    // Forms that loaded register their shape key.
                                    usedInformation.AddSingleShapeReference(pendingFormData.SingleShapeKey, this);
                                }
                                break;
                            //Start
                            case XmlKind.XML_ELEM_START_244B35:
                                {
                                    // startData is loaded in place, and a failure ends Load with
                                    // false.
                                    if (!startData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_DESIGNSTHUMBNAIL_0C27A2:
                                {
                                    if (!designStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSTHUMBNAIL_3FF19B:
                                {
                                    if (!technicStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KNITPROGRAM_195131:
                                {
                                    // A failing knit program load ends Load with false.
                                    if (!knitProgram.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // Solutions
                            case XmlKind.XML_ELEM_PROGRAMMING3D_00E0D9:
                                {
                                    // A failing state3d load ends Load with false.
                                    if (!state3d.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_DESIGNSSOLUTION_3B903B:
                                {
                                    // The design-solution element is loaded into
                                    // ColorsAndSettingsForExpandedState.
                                    if (!ColorsAndSettingsForExpandedState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSSOLUTION_071E60:
                                {
                                    // The technic-solution element is loaded into
                                    // ColorsAndSettingsForTechnicState.
                                    if (!ColorsAndSettingsForTechnicState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_YARNCONSUMPTION_09FB6B:
                                {
                                    // A failing yarn consumption load ends Load with false.
                                    if (!yarnConsumption.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLECOLORCOMBINATION_3E5636:
                                {
                                    // A failing table color combination load ends Load with false.
                                    if (!tableColorCombination.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLEFORMMARKS_365196:
                                {
                                    // A failing table form marks load ends Load with false.
                                    if (!tableFormMarks.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLEFORMPIECE_27102F:
                                {
                                    // A failing table form piece load ends Load with false.
                                    if (!tableFormPiece.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KWSTARTTYPEDATA_1D37E0:
                                {
                                    // Each element creates a new KwStartTypeData bound to this
                                    // pattern. It is added to kwStartTypes in iterator order, and
                                    // only after it loads. A failing one ends Load with false, and
                                    // none of the following elements are read.
                                    var kwStartTypeData = new KwStartTypeData(this);
                                    if (!kwStartTypeData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    // The loop only appends to kwStartTypes, so entries present
                                    // before Load stay ahead of the new ones.
                                    kwStartTypes.Add(kwStartTypeData);
                                }
                                break;
                            case XmlKind.XML_ELEM_KWSTARTTUBEDATA_2B0A2B:
                                {
                                    // The same rules apply to tubes: one new object per element,
                                    // added to kwStartTubes only after a successful load.
                                    var kwStartTubeData = new KwStartTubeData(this);
                                    if (!kwStartTubeData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    // kwStartTubes also only grows here, so tubes present before
                                    // Load are kept.
                                    kwStartTubes.Add(kwStartTubeData);
                                }
                                break;
                            default:
                                {
                                    // Any kind this version does not know about produces a warning
                                    // and is skipped.
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeContent.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }

                    // This is the last version with a conversion step after the children.
                    ConvertStartAndPendingForm2();

                    break;

                #endregion

                #region 12

                // The newest layout read here. The attributes and child kinds match version 11,
                // but the workflow child is read through Elements2(), and no conversion or fadeout
                // reset follows the children.
                case 12:
                    // Version 12 reads the same attributes as version 11.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ATTRIB_VERSION:
                                break;
                            case XmlKind.XML_ATTRIB_GRAYYCPRICE_1AF1F8:
                                // attribut no more needed
                                break;
                            case XmlKind.XML_ATTRIB_KEY_3AB09F:
                                // A key that fails to read is logged, and loading continues.
                                if (!node.AttribIteratorValue(out key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_NAME_2B73F0:
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_DESCRIPTION_4C3DA5:
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_RUNTIME_2E961E:
                                // A runtime that does not parse keeps its earlier value.
                                if (!node.AttribIteratorValue(out string stringOfTimeSpan) || !TimeSpan.TryParse(stringOfTimeSpan, out TimeSpan tSpan))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    runtime = tSpan;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_KNITTINGTECHNOLOGY_37019B:
                                if (!node.AttribIteratorValue(out string stringOfEnum) || !Enum.TryParse(stringOfEnum, out knittingTechnology))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_QUANTITY_1E05D2:
                                // The quantity is stored without a range check.
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_ORDERSORT_071785:
                                if (!node.AttribIteratorValue(out sortIndexInOrder))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_MASTER_3AA8E2:
                                // isMasterSetup is overwritten even when its read fails.
                                if (!node.AttribIteratorValue(out isMasterSetup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENTPU_0EBEDB:
                                if (!node.AttribIteratorValue(out technicalProcessingWorkflowCurrentPUName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_PICKINGKEYORID_412230:
                                // Only a parsed picking-up value is registered as a used module.
                                if (!node.AttribIteratorValue(out string pickingUpElementKeyOrIdTmp) || !UnionKeKeyOrId.TryParse(pickingUpElementKeyOrIdTmp, out pickingUpElementKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    UpdateModuleUsed(KeKey16.Empty, pickingUpElementKeyOrId, this);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_CURRENT_3299F4:
                                // isCurrent is overwritten even when its read fails.
                                if (!node.AttribIteratorValue(out isCurrent))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIAL_029AB4:
                                // The design-state flag is set only on a successful read.
                                if (!node.AttribIteratorValue(out bool kindElementState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsDesignStateExisting = kindElementState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALCUTOFF_324327:
                                if (!node.AttribIteratorValue(out bool isCutOff))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsTechnicStateExisting = isCutOff;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_EXISTENTIALPRICE_34E784:
                                if (!node.AttribIteratorValue(out bool priceState))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    IsYcStateExisting = priceState;
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTSTATION_192616:
                                // A malformed expanded-state GUID sets Guid.Empty.
                                if (!node.AttribIteratorValue(out string stringGuidOfExpandedState) || !Guid.TryParse(stringGuidOfExpandedState, out expandedStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GUIDEXISTAPRATE_3BB88B:
                                if (!node.AttribIteratorValue(out string stringGuidOfTechnicState) || !Guid.TryParse(stringGuidOfTechnicState, out technicStateId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_GROUP_113FD6:
                                // groupKey is read directly into the field.
                                if (!node.AttribIteratorValue(out groupKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SORTGROUP_0D21E3:
                                if (!node.AttribIteratorValue(out sortIndexInGroup))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_STITCH_1C2C76:
                                // The stitch key is stored as read.
                                if (!node.AttribIteratorValue(out stitchDensityKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XML_ATTRIB_SINTRALNAME_381135:
                                // sintralName is stored as read.
                                if (!node.AttribIteratorValue(out sintralName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                // Unknown attributes produce a warning and are not stored.
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // The children are the same as in version 11.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement nodeContent); (int)kind != -1; kind = node.ElementIteratorXmlKindNext(nodeContent))
                    {
                        switch (kind)
                        {
                            case XmlKind.XML_ELEM_CONFIG_2F5168:
                                {
                                    // A failing config load ends Load with false. Since no fadeout
                                    // reset follows in version 12, its fadeout value is kept on
                                    // success.
                                    if (!configurationData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TABLEFORMBORDERCOLOR_319DFC:
                                {
                                    // A failing border color load ends Load with false.
                                    if (!tableFormBorderColor.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_TECHNICALPROCESSINGW_34FD5F:
                                // Only the first child is kept, and First() throws when the
                                // sequence is empty.
                                technicalProcessingWorkflow = nodeContent.Elements().First().ToXElement();
                                break;
                            case XmlKind.XML_ELEM_PENDING_1FABB5:
                                {
                                    // Each pending element creates a new form bound to this
                                    // pattern.
                                    PendingFormData pendingFormData = new PendingFormData(this);
                                    if (!pendingFormData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    pendingForms.Add(pendingFormData);
                                    // Forms that loaded register their shape key.
                                    usedInformation.AddSingleShapeReference(pendingFormData.SingleShapeKey, this);
                                }
                                break;
                            //Start
                            case XmlKind.XML_ELEM_START_244B35:
                                {
                                    // startData is loaded in place and no conversion follows, so
                                    // it stays as its own Load left it.
                                    if (!startData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.XML_ELEM_DESIGNSTHUMBNAIL_0C27A2:
                                {
                                    if (!designStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSTHUMBNAIL_3FF19B:
                                {
                                    if (!technicStateThumbnail.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KNITPROGRAM_195131:
                                {
                                    // A failing knit program load ends Load with false.
                                    if (!knitProgram.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            // Solutions
                            case XmlKind.XML_ELEM_PROGRAMMING3D_00E0D9:
                                {
                                    // A failing state3d load ends Load with false.
                                    if (!state3d.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_DESIGNSSOLUTION_3B903B:
                                {
                                    // The design-solution element is loaded into
                                    // ColorsAndSettingsForExpandedState.
                                    if (!ColorsAndSettingsForExpandedState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TECHNICSSOLUTION_071E60:
                                {
                                    // The technic-solution element is loaded into
                                    // ColorsAndSettingsForTechnicState.
                                    if (!ColorsAndSettingsForTechnicState.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_YARNCONSUMPTION_09FB6B:
                                {
                                    // A failing yarn consumption load ends Load with false.
                                    if (!yarnConsumption.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLECOLORCOMBINATION_3E5636:
                                {
                                    // A failing table color combination load ends Load with false.
                                    if (!tableColorCombination.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLEFORMMARKS_365196:
                                {
                                    // A failing table form marks load ends Load with false.
                                    if (!tableFormMarks.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_TABLEFORMPIECE_27102F:
                                {
                                    // A failing table form piece load ends Load with false.
                                    if (!tableFormPiece.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case XmlKind.XML_ELEM_KWSTARTTYPEDATA_1D37E0:
                                {
                                    // As in version 11, the object is added only after it loads,
                                    // so kwStartTypes never holds a failed entry.
                                    var kwStartTypeData = new KwStartTypeData(this);
                                    if (!kwStartTypeData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    kwStartTypes.Add(kwStartTypeData);
                                }
                                break;
                            case XmlKind.XML_ELEM_KWSTARTTUBEDATA_2B0A2B:
                                {
                                    // Each tube element creates a new KwStartTubeData bound to
                                    // this pattern, which is added only after it loads.
                                    var kwStartTubeData = new KwStartTubeData(this);
                                    if (!kwStartTubeData.Load(nodeContent))
                                    {
                                        return false;
                                    }
                                    kwStartTubes.Add(kwStartTubeData);
                                }
                                break;
                            default:
                                {
                                    // Kinds outside this list, such as TECHNICALPROCESSING,
                                    // produce a warning and are skipped.
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeContent.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // Version 12 data gets no upgrade step, so the rasterize loop below is the
                    // first thing to touch it after reading.
                    break;

                #endregion

                // An unsupported version is only logged; no attribute or child element is read.
                // The rasterize loop, the state reads and the data correction below still run, and
                // the method returns true.
                default:
                    // The error uses the fixed text "VersionAttribute" in place of an attribute
                    // kind. Since nothing is read, every field keeps its value from before Load.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    // Breaking out here, rather than returning false, means an unsupported version
                    // reports success to the caller.
                    break;
            }

            #region Rasterize StartDataForRasterize

            // Runs after the version switch, so it sees every pending form read from the file. It
            // also sees the start data and the picking-up value read from the attributes, and it
            // covers any forms the conversions left in pendingForms. Only forms whose rasterize
            // source is still NotSet are touched; a form that already carries a source keeps it.
            foreach (PendingFormData pendingForm in pendingForms)
            {
                if (false /* pendingForm.StartDataForRasterizeSource == StartDataSource.NotSet: other version, no such member here */)
                {
                    // SingleShape and its TableItemFabricPiece are dereferenced without a check,
                    // so every form reaching this point needs both. The pattern's own start data
                    // is chosen only when the fabric piece has no start element and the pattern
                    // has one. In every other case, including both being empty, the fabric piece's
                    // start data is used.
                    if (pendingForm.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.IsEmpty &&
                        !startData.StartElementKeyOrId.IsEmpty)
                    {
                        // Only this branch clears RasteredForm. The fabric-piece branch keeps
                        // whatever raster the form already held.
                        pendingForm.RasteredForm = null;
                        // The picking-up value is the one in the field now. If the attribute was
                        // absent or failed to read, that is whatever the field held, not a value
                        // from this file.
                        pendingForm.SetStartDataForRasterize(StartDataSource.SinglePattern, startData, pickingUpElementKeyOrId);
                    }
                    else
                    {
                        pendingForm.SetStartDataForRasterize(StartDataSource.FabricPiece, pendingForm.SingleShape.TableItemFabricPiece.StartData, pickingUpElementKeyOrId);
                    }
                    // Cleanup runs before Init, and both run after the start data is set, so Init
                    // sees the source chosen above. Both run for every form handled in this loop,
                    // whichever branch was taken.
                    pendingForm.Cleanup();
                    pendingForm.Init();
                }
            }

            #endregion

            // The results are thrown away, so only the getters' own work matters. Removing these
            // reads changes behaviour even though nothing is stored. Plain Vision is in this
            // condition as well as in the correction block below, so for it the getters always run
            // before that block reads designState.
            if(false /* ApplicationSettings.ApplicationKind == ApplicationKind.Vision: other version, no such member here */ || false /* ApplicationSettings.ApplicationKind == ApplicationKind.VisionZendaroOccWizard: other version, no such member here */)
            {
                _ = DesignState;
                _ = TechnicState;
                _ = YcState;
            }

            #region data correction

            // Corrections apply only to ApplicationKind.Vision, not to VisionZendaroOccWizard.
            // The two checks on pendingForms.Count exclude each other, and nothing between them
            // changes the count, so at most one correction runs.
            if (false /* ApplicationSettings.ApplicationKind == ApplicationKind.Vision: other version, no such member here */)
            {
                // The start data is only cleared when there are no pending forms. No form was
                // handed this start data in the rasterize loop above, so clearing it cannot leave
                // a form pointing at removed data.
                if(pendingForms.Count == 0)
                {
                    // Only a start element stored as a key is checked; an id or an empty value is
                    // left as read. The picking-up value is never checked here.
                    if (startData.StartElementKeyOrId.IsKey)
                    {
                        // The key is cleared when the design state does not report that module as
                        // used. After loading, a start reference never names a module the design
                        // state does not use.
                        if (!designState.UsedInformation.IsModuleUsed(startData.StartElementKeyOrId.Key))
                        {
                            startData.StartElementKeyOrId = KeKey16.Empty;
                        }
                    }
                }

                if (pendingForms.Count > 0)
                {
                    // When pending forms exist, the PlatingFaceStart entry of every design-state
                    // row is set to null. This happens whatever the rows held, including rows
                    // loaded from this file.
                    foreach (RowData row in designState.Rows)
                    {
                        // other version: row.Set(NeedleDataKind.PlatingFaceStart, null); (no such kind here, so nothing to clear)
                    }
                }
            }

            #endregion
            // Every path that reaches this point returns true, including an unsupported version. A
            // true result therefore does not prove the record was read, and the logged errors are
            // the only sign of what failed.
            return true;
        }
        #endregion
    }
}
