/*
 * Writes and reads the node's value, description and single pattern key as attributes of a
 * YElement, for storage version 1 only. Save asks the schema which version to use and writes only
 * the attributes that hold data. It returns null when nothing was written, so an empty node
 * produces no element. Load walks the element's attributes by kind and assigns the fields
 * directly, so it adds no transaction task and fires no change event. Bad or unknown attributes
 * are logged to the file report rather than stopping the load.
 */
using System;
using System.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Single element (reference) inside the parent element <see cref="TableItemRefCycle"/>
    /// </summary>
    internal partial class TableItemRefNodeCycle
    {

        #region Methods

        /// <summary>
        /// Serialize table pattern to XML
        /// </summary>
        /// <param name="schema">Storage schema</param>
        /// <param name="targetNode">Target node to store data</param>
        public YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            // A version of -1 means the schema stores nothing for this dataset, so no attributes
            // are written.
            int storageVersion = schema[StorageDataIdentifier.dataset224];

            if (storageVersion == -1)
                return null;
            else if (storageVersion == 1)
            {
                // Each attribute is written only when it carries data; a key of 0 counts as no
                // single pattern, matching the setters' rule that a zero key needs a value or
                // description.
                if (value.HasValue)
                    targetNode.SetAttributeValue("t0", value);

                if (!String.IsNullOrEmpty(description))
                    targetNode.SetAttributeValue("t1", description);

                if (singlePatternKey.Key != 0)
                    targetNode.SetAttributeValue("t2", singlePatternKey.Key);

                // Save element only when having attributes
                if (targetNode.HasAttributes)
                    targetNode.SetAttributeValue("v", storageVersion);
            }
            else
                throw new VersionNotFoundException($"{GetType().FullName}: {storageVersion}");

            // This also catches version 1 with nothing to write, e.g. no value, empty description
            // and key 0, so "v" alone is never stored.
            if (!targetNode.HasAttributes)
                return null;

            return targetNode;
        }


        /// <summary>
        /// Deserialize table pattern from XML
        /// </summary>
        /// <param name="node">Storage node that could be decoded by this instance</param>
        /// <returns>True = Success, False = Failed</returns>
        public bool Load(YElement node)
        {
            if (node.VersionAttribute() == 1)
            {
                // The iterator moves over the element's attributes by kind until
                // XmlKind.LastValue; each case reads the current attribute.
                for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.LastValue; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        // The version was already checked before the loop, so it is skipped here.
                        case XmlKind.VersionAttribute:
                            {
                                break;
                            }
                        case XmlKind.FirstValueAttribute:
                            {
                                // On a parse failure the error is reported, the field keeps its
                                // previous value and the loop goes on.
                                if(node.AttribIteratorValue(out ushort value) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                
                                this.value = value;

                                break;
                            }
                        case XmlKind.DescriptionElement:
                            {
                                // The text is read straight into the description field through the
                                // out parameter.
                                if (node.AttribIteratorValue(out description) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                break;
                            }

                        case XmlKind.SinglePatternAttribute:
                            {
                                if (node.AttribIteratorValue(out string text) == false || Key16.TryParse(text, out singlePatternKey) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                break;
                            }

                        default:
                            {
                                // Unknown attribute kinds only raise a warning, so loading
                                // continues past them.
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                    }
                }
            }
            else
            {
                // Any version other than 1 rejects the whole node before any field is touched.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                return false;
            }

            // Returns true even when single attributes were reported as invalid.
            return true;
        }


        #endregion

    }
}
