/*
 * Writes and reads the technic state's XML node. Save writes data only when the schema gives
 * version 3 for dataset057. It then stores each field that differs from its default as a short
 * attribute, adds child elements for evidence messages, base data and used information, and
 * rewrites the content file when needed. Load dispatches on the node's version attribute: version
 * 2 reads the base data inline, marks the content loaded and modified and writes the content file
 * straight away, while version 3 also reads used information and leaves the content flags alone.
 * Unknown attributes produce warnings, bad values and unknown children produce errors, and a
 * failing child load makes Load return false.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.State;

#region Using Directives

using System.Linq;
using Phx.Extensions;

#endregion

internal partial class TechnicStateData
{
    #region public methods

    /// <summary>
    /// A schema value of -1 writes nothing. Any version other than -1 and 3 returns the untouched
    /// target node if it already has attributes, else null.
    /// </summary>
    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
        return schema[StorageDataIdentifier.dataset057] switch
        {
            -1 => null,
            3 => StoreVersion3(),
            _ => targetNode.HasAttributes ? targetNode : null
        };
        #region local methods

        YElement StoreVersion3()
        {
            // Each field is written only when it differs from its default (false, 0 or empty), so
            // a missing attribute stands for the default value.
            if (this.IsCompleteAndValid)
            {
                targetNode.SetAttributeValue("t0", this.isCompleteAndValid);
            }

            if (this.isModifiedByUser)
            {
                targetNode.SetAttributeValue("t1", this.isModifiedByUser);
            }

            if (this.isOutOfDate)
            {
                targetNode.SetAttributeValue("t2", this.isOutOfDate);
            }

            if (this.isError)
            {
                targetNode.SetAttributeValue("t3", this.isError);
            }

            // Carriers are joined with commas, the same separator Load passes to TryParse.
            if (this.usedYarnCarriers.Length != 0)
            {
                targetNode.SetAttributeValue("t5", this.usedYarnCarriers.ToString(','));
            }

            if (this.widthReducedCombHook != 0)
            {
                targetNode.SetAttributeValue("t6", this.widthReducedCombHook);
            }

            if (this.firstNeedle != 0)
            {
                targetNode.SetAttributeValue("t7", this.firstNeedle);
            }

            if (this.strokeGenKnittingTime != 0)
            {
                targetNode.SetAttributeValue("t8", this.strokeGenKnittingTime);
            }

            if (this.initialPatternMinWidth != 0)
            {
                // Both widths are widened to int here and read back into their ushort fields by
                // Load.
                targetNode.SetAttributeValue("t9", (int)this.initialPatternMinWidth);
            }

            if (this.initialPatternMaxWidth != 0)
            {
                targetNode.SetAttributeValue("u0", (int)this.initialPatternMaxWidth);
            }

            // Only a positive Key is stored, so a Key of 0 is not written.
            if (this.usedStartKey.Key > 0)
            {
                targetNode.SetAttributeValue("u1", (int)this.usedStartKey.Key);
            }

            foreach (var message in this.evidenceMessagesOfExpandedState)
            {
                targetNode.Add(message.Save(schema, new YElement("n1")));
            }

            // The false argument keeps row and column content out of this child; that content goes
            // to the file written by SaveContent.
            targetNode.Add(this.SaveWithOrWithoutContent(schema, new YElement("b"), false));
            targetNode.Add(this.usedInformation.Save(schema, new YElement("n2")));
            // Content in memory is rewritten when it was changed, or when saving with a schema
            // other than the one the project was loaded with.
            if (this.IsContentLoaded && (this.IsContentModified || schema.SchemaVersion != PatternProject.MetaData.LoadedSchemaVersion))
            {
                // The content file is written with the same schema as this node, so both use one
                // format.
                this.SaveContent(schema);
            }

            // The version attribute is added whenever anything was written, so a node with only
            // child elements still gets an attribute and is returned; an empty node returns null.
            if (targetNode.HasAttributes || targetNode.HasElements)
            {
                targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset057]);
            }

            return targetNode.HasAttributes ? targetNode : null;
        }
        #endregion
    }

    /// <summary>
    /// Returns false when the version attribute is missing or a child fails to load. An unsupported
    /// version is reported but still returns true without reading anything.
    /// </summary>
    public override bool Load(YElement node)
    {
        switch (node.VersionAttribute())
        {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 2:
                #region StorageDataIdentifier.dataset057V2
                // Attributes are parsed straight into the backing fields, bypassing the setters,
                // so loading records no tasks, fires no events and calls no SetModified. A value
                // that fails to parse is reported, and the loop goes on with the next attribute.
                for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.EOF; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        // The version attribute was already read by VersionAttribute.
                        case XmlKind.v:
                            break;
                        case XmlKind.t0:
                            if (!node.AttribIteratorValue(out this.isCompleteAndValid))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t1:
                            if (!node.AttribIteratorValue(out this.isModifiedByUser))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out this.isOutOfDate))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t3:
                            if (!node.AttribIteratorValue(out this.isError))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t5:
                            // Reported when reading the string fails or when the comma-separated
                            // list does not parse.
                            if (!node.AttribIteratorValue(out string usedYarnCarriersTemp) || !usedYarnCarriersTemp.TryParse(',', out this.usedYarnCarriers))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t6:
                            if (!node.AttribIteratorValue(out this.widthReducedCombHook))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t7:
                            if (!node.AttribIteratorValue(out this.firstNeedle))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t8:
                            if (!node.AttribIteratorValue(out this.strokeGenKnittingTime))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t9:
                            if (!node.AttribIteratorValue(out this.initialPatternMinWidth))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.u0:
                            if (!node.AttribIteratorValue(out this.initialPatternMaxWidth))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.u1:
                            if (!node.AttribIteratorValue(out this.usedStartKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, $"{xmlKind}Attribute", FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                List<EvidenceMessageData> evidenceMessages = new List<EvidenceMessageData>();
                // Children are read in document order, and n0 elements are skipped.
                for (var childKind = node.ElementIteratorXmlKindFirst(out YElement childElement); childKind != XmlKind.EOF; childKind = node.ElementIteratorXmlKindNext(childElement))
                {
                    switch (childKind)
                    {
                        case XmlKind.n0:
                            continue;
                        // In version 2 the base data, including its content, sits in this child.
                        case XmlKind.b:
                            if (!base.Load(childElement))
                            {
                                return false;
                            }
                            // After the base data loads, the content is flagged loaded and
                            // modified and then written to the separate content file that
                            // LoadContent later reads.
                            this.IsContentLoaded = true;
                            this.IsContentModified = true;

                            if (false /* ApplicationSettings.ApplicationKind == ApplicationKind.WpfApplication: other version, no such member here */ && ApplicationSettings.UIDispatcher != null)
                            {
                                System.Threading.Tasks.Task.Factory.StartNew(() => this.SaveContent());
                            }
                            else
                            {
                                this.SaveContent();
                            }

                            break;
                        case XmlKind.n1:
                            // Each message is loaded detached, with StateData set to null.
                            EvidenceMessageData message = new EvidenceMessageData { StateData = null };
                            if (!message.Load(childElement))
                            {
                                return false;
                            }

                            evidenceMessages.Add(message);
                            break;
                        default:
                            FileReportWriter.AddError(node.Name.LocalName, childElement.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                            break;
                    }
                }
                // The collected messages replace the earlier array only after every child has
                // loaded; an early return of false keeps the previous array.
                this.evidenceMessagesOfExpandedState = evidenceMessages.ToArray();

                // Version 2 nodes carry no used information, so it is recomputed. This takes
                // effect only when a b child set IsContentLoaded; otherwise the call does nothing.
                this.UpdateUsedInformation();
                break;
            #endregion
            // Version 3 accepts the same attributes as version 2 but handles its children
            // differently.
            case 3:
                #region StorageDataIdentifier.dataset057V3
                for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.EOF; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        case XmlKind.v:
                            break;
                        case XmlKind.t0:
                            if (!node.AttribIteratorValue(out this.isCompleteAndValid))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t1:
                            if (!node.AttribIteratorValue(out this.isModifiedByUser))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out this.isOutOfDate))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t3:
                            if (!node.AttribIteratorValue(out this.isError))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t5:
                            if (!node.AttribIteratorValue(out string usedYarnCarriersTemp) || !usedYarnCarriersTemp.TryParse(',', out this.usedYarnCarriers))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t6:
                            if (!node.AttribIteratorValue(out this.widthReducedCombHook))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t7:
                            if (!node.AttribIteratorValue(out this.firstNeedle))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t8:
                            if (!node.AttribIteratorValue(out this.strokeGenKnittingTime))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.t9:
                            if (!node.AttribIteratorValue(out this.initialPatternMinWidth))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.u0:
                            if (!node.AttribIteratorValue(out this.initialPatternMaxWidth))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        case XmlKind.u1:
                            if (!node.AttribIteratorValue(out this.usedStartKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, true);
                            }

                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, $"{xmlKind}Attribute", FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                List<EvidenceMessageData> evidenceMessages2 = new List<EvidenceMessageData>();
                for (var childKind = node.ElementIteratorXmlKindFirst(out YElement childElement); childKind != XmlKind.EOF; childKind = node.ElementIteratorXmlKindNext(childElement))
                {
                    switch (childKind)
                    {
                        case XmlKind.n0:
                            continue;
                        case XmlKind.n1:
                            EvidenceMessageData message = new EvidenceMessageData { StateData = null };
                            if (!message.Load(childElement))
                            {
                                return false;
                            }

                            evidenceMessages2.Add(message);
                            break;
                        // Used information is read from n2 here rather than recomputed.
                        case XmlKind.n2:
                            if (!this.usedInformation.Load(childElement))
                            {
                                return false;
                            }

                            break;
                        // Unlike version 2, loading the base data here leaves IsContentLoaded and
                        // IsContentModified unchanged and writes no content file.
                        case XmlKind.b:
                            if (!base.Load(childElement))
                            {
                                return false;
                            }

                            break;
                        default:
                            FileReportWriter.AddError(node.Name.LocalName, childElement.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                            break;
                    }
                }

                // As in version 2, the array is replaced only when every child loaded.
                this.evidenceMessagesOfExpandedState = evidenceMessages2.ToArray();

                break;
                #endregion
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                break;
        }

        return true;
    }

    #endregion
}
