/*
 * Records which keyed entries a presenter uses and round-trips that record through a YElement
 * tree. Save takes a format version from the storage schema and writes one child per key: t0
 * children carry a TableKind in s0 and the key in s1, while t1 to t4 carry only s1, one tag per
 * inherited collection. Load reads the version back from the node, dispatches each child on its
 * packed name and registers the key again against the same presenter through the base class Add
 * methods. Obsolete and unknown versions on load are reported to FileReportWriter rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.UsedFlags
{
    #region Storage Classes

    /// <summary>
    /// Declares no fields of its own; the dictionaries Save walks and the Add methods Load calls
    /// come from the UsedInformation base.
    /// </summary>
    internal class StateUsedInformation : UsedInformation
    {
        public StateUsedInformation(IUsedInformationPresenter thePresenter)
            : base(thePresenter) { }
        
        #region ISerializable Members

        /// <summary>
        /// Appends children to targetNode and returns it, or null when the schema excludes this
        /// dataset or nothing gave the node an attribute.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode) 
        {
            // A value of -1 means the schema does not store this dataset, so nothing is written
            // and the caller gets null.
            int version = schema[StorageDataIdentifier.dataset360];
            if (version == -1) return null;

            switch (version)
            {
                #region Version 1

                case 1:

                    // tableEntries is keyed first by TableKind and then by Key16, so a key used
                    // under two table kinds produces two t0 children. Only the keys are written;
                    // the IDataContract lists are not saved.
                    foreach (KeyValuePair<TableKind, Dictionary<Key16, List<IDataContract>>> uiKvp in tableEntries)
                    {
                        foreach (KeyValuePair<Key16, List<IDataContract>> kvp in uiKvp.Value)
                        {
                            YElement targetNode2 = new YElement("t0");
                            targetNode2.SetAttributeValue("s0", uiKvp.Key);
                            // The key is stored as an int; Load reads it back with Key16.TryParse.
                            targetNode2.SetAttributeValue("s1", (int) kvp.Key.Key);
                            targetNode.Add(targetNode2);
                        }
                    }

                    foreach (KeyValuePair<Key16, List<IDataContract>> kvp in keEntries)
                    {
                        YElement targetNode2 = new YElement("t1");
                        targetNode2.SetAttributeValue("s1", (int)kvp.Key.Key);
                        targetNode.Add(targetNode2);
                    }

                    foreach (KeyValuePair<Key16, List<IDataContract>> kvp in caEntries)
                    {
                        YElement targetNode2 = new YElement("t2");
                        targetNode2.SetAttributeValue("s1", (int)kvp.Key.Key);
                        targetNode.Add(targetNode2);
                    }

                    foreach (KeyValuePair<Key16, List<IDataContract>> kvp in maEntries)
                    {
                        YElement targetNode2 = new YElement("t3");
                        targetNode2.SetAttributeValue("s1", (int)kvp.Key.Key);
                        targetNode.Add(targetNode2);
                    }

                    foreach (KeyValuePair<Key16, List<IDataContract>> kvp in peEntries)
                    {
                        YElement targetNode2 = new YElement("t4");
                        targetNode2.SetAttributeValue("s1", (int)kvp.Key.Key);
                        targetNode.Add(targetNode2);
                    }

                    // The version stamp is added only when something was written, so an empty
                    // record gets no "v" and, unless targetNode already had attributes, makes the
                    // method return null.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                        targetNode.SetAttributeValue("v", version);

                    break;

                #endregion Version 1

                default:

                    // Save writes version 1 only; any other schema value throws instead of
                    // producing a node.
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // The test is HasAttributes, so children alone do not make the result non-null; the
            // "v" stamp added above is what does.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Returns false only in the -1 case; every other version, including unsupported ones,
        /// returns true after any report.
        /// </summary>
        public bool Load(YElement node)
        {
            int version = node.VersionAttribute();

            switch (version)
            {
                // A -1 result is handled as a wrong node: an error is reported and nothing is
                // loaded.
                case -1:

                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                #region Version 1

                case 1:

                    // A child with a missing or unparsable attribute is skipped by continue, which
                    // moves on to the next child without any report.
                    foreach (YElement children in node.ElementsXmlKind())
                    {
                        switch (children.Name.Item)
                        {
                            #region t0

                            // Item packs the letter above bit 16 and the number below it: 't' is
                            // 116, so t0 is 116 << 16 = 7602176 and t4 is 7602180.
                            case ('t' << 16) + 0: // e=t, n=0 => YElement
                                TableKind tableKind;
                                // Enum.TryParse accepts either a member name or a numeric string,
                                // so s0 parses in both forms.
                                if (!Enum.TryParse(children.Attribute("s0")?.Value, out tableKind))
                                    continue;

                                Key16 rKey;
                                if (!Key16.TryParse(children.Attribute("s1")?.Value, out rKey))
                                    continue;

                                // The presenter is cast to IDataContract and attached to each
                                // loaded key, so the restored lists hold this presenter.
                                AddTableReference(tableKind, rKey, (IDataContract)Presenter);
                                break;

                            #endregion t0
                            #region t1

                            case ('t' << 16) + 1: // e=t, n=1 => YElement

                                // rKey was declared in the t0 case; case sections share the switch
                                // block's scope, so it is reused here without a new declaration.
                                if (!Key16.TryParse(children.Attribute("s1")?.Value, out rKey))
                                    continue;

                                AddModuleReference(rKey, (IDataContract)Presenter);
                                break;

                            #endregion t1
                            #region t2

                            case ('t' << 16) + 2: // e=t, n=2 => YElement
                                if (!Key16.TryParse(children.Attribute("s1")?.Value, out rKey))
                                    continue;

                                AddColorArrangementReference(rKey, (IDataContract)Presenter);
                                break;

                            #endregion t2
                            #region t3

                            case ('t' << 16) + 3: // e=t, n=3 => YElement

                                if (!Key16.TryParse(children.Attribute("s1")?.Value, out rKey))
                                    continue;

                                AddModuleArrangementReference(rKey, (IDataContract)Presenter);
                                break;

                            #endregion t3
                            #region t4

                            case ('t' << 16) + 4: // e=t, n=4 => YElement
                                if (!Key16.TryParse(children.Attribute("s1")?.Value, out rKey))
                                    continue;

                                AddPatternElementReference(rKey, (IDataContract)Presenter);
                                break;

                            #endregion t4

                            // A child whose name matches none of t0 to t4 is reported as an
                            // ignored value, and the loop goes on to the next child.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, children.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;

                #endregion Version 1
#region Obsoletes

                // Versions 2 through 8 are reported as unsupported with an error whose last
                // argument is false, and nothing is loaded for them.
                case 2:

                    FileReportWriter.AddError(node.Name.LocalName, "raRef_12572234_5", FileReport.ErrorType.VersionUnsupported, false);
                    break;

                case 3:

                    FileReportWriter.AddError(node.Name.LocalName, "raRef_12572234_6", FileReport.ErrorType.VersionUnsupported, false);
                    break;

                case 4:

                    FileReportWriter.AddError(node.Name.LocalName, "raRef_97718_3", FileReport.ErrorType.VersionUnsupported, false);
                    break;

                case 5:

                    FileReportWriter.AddError(node.Name.LocalName, "raRef_98024_5", FileReport.ErrorType.VersionUnsupported, false);
                    break;

                case 6:

                    FileReportWriter.AddError(node.Name.LocalName, "raRef_100118_3", FileReport.ErrorType.VersionUnsupported, false);
                    break;

                case 7:

                    FileReportWriter.AddError(node.Name.LocalName, "raRef_100520_a", FileReport.ErrorType.VersionUnsupported, false);
                    break;

                case 8:

                    FileReportWriter.AddError(node.Name.LocalName, "raRef_100914_3", FileReport.ErrorType.VersionUnsupported, false);
                    break;

#endregion Obsoletes

                // Any version not listed above is reported the same way, under the
                // VersionAttribute name.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            // Reaching here means the version was not -1, even when nothing was loaded.
            return true;
        }

        #endregion
    }
    #endregion
}
