/*
 * Holds a set of Key16 values for a pattern's control state and saves them as one c0 attribute.
 * Keys come in through Add, Parse or Load. Add keeps the list sorted and free of repeats, and it
 * clears isAuto and isTransparent; while either flag is set, Save leaves c0 out. Load reads format
 * version 2, with one attribute per key fed through Add, and version 3, with a comma-separated
 * list appended in one step. GetWriteable and PhxClone give undo-capable instances a copy with its
 * own list, and IsEqual compares the lists element by element in order.
 */
namespace Phx.Components.Data.PatternData.State
{
    #region Usings

    using System;
    using System.Data;
    using System.Linq;
    using System.Xml.Linq;
    using Phx.Components.Data.PatternData;
    using System.Collections.Generic;
    #endregion

    #region ControlDataSintralPrint

    internal class ControlDataSintralPrint : ControlDataBase, IControlDataSintralPrint, IControlDataSintralPrintRw
    {
        /// <summary>
        /// Backing list. Add keeps it sorted ascending by Key16's default ordering and never stores
        /// a key twice. Load for version 3 appends without either check.
        /// </summary>
        private List<Key16> keys = new List<Key16>();

        #region ControlDataBase implementation

        public override IControlDataBaseRw PhxClone()
        {
            // MemberwiseClone copies only the reference to keys, so without the list copy below
            // the clone and the original would share one list, and an edit to either would show in
            // both.
            ControlDataSintralPrint result = (ControlDataSintralPrint)this.MemberwiseClone();
            // The clone is marked as not being the default buffer, whatever the original was.
            result.IsDefaultBuffer = false;
            // A fresh list with the same keys in the same order. Key16 is a value type, so the
            // elements are copied too.
            result.keys = new List<Key16>(this.keys);
            return result;
        }

        /// <summary>
        /// Hides the base GetWriteable and returns the typed interface. With IsUndoAbility set, the
        /// caller edits a clone and this instance stays unchanged; otherwise edits go straight to
        /// this object.
        /// </summary>
        public new IControlDataSintralPrintRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (IControlDataSintralPrintRw)this.PhxClone();
            }

            return this;
        }

        public override ControlDataKind Kind
        {
            get { return ControlDataKind.SintralPrint; }
        }

        /// <summary>
        /// Empties the key list only; isAuto and isTransparent keep their values.
        /// </summary>
        public override void Reset()
        {
            keys.Clear();
        }

        #endregion

        #region Save/Load members

        /// <summary>
        /// The schema entry for dataset135 picks the format. -1 means nothing is written and null
        /// is returned, 3 is the only version written, and any other value throws
        /// VersionNotFoundException.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int version = schema[StorageDataIdentifier.dataset135];

            switch (version)
            {
                case -1:
                    return null;

                case 3:
                    {
                        this.Save(version, targetNode);

                        // The key list is written only when the value is explicit. In auto or
                        // transparent state no c0 is stored, even if keys remain in the list.
                        if (!isAuto && !isTransparent)
                        {
                            // ToArray gives the ToString overload a Key16[] with ',' as the
                            // separator, the same character Load version 3 splits on.
                            targetNode.SetAttributeValue("c0", this.keys.ToArray().ToString(','));
                        }

                        break;
                    }
                default:
                    {
                        throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
                    }
            }

            // When the node ends up with nothing but its v attribute, null is returned in place of
            // the node.
            if (targetNode.HasElementsOrAttributesExceptV == false)
            {
                return null;
            }

            return targetNode;
        }

        /// <summary>
        /// Reads the state from node according to its version attribute. Only a missing version
        /// (-1) returns false. An unknown version or a bad attribute value is reported to
        /// FileReportWriter, and the method still returns true with whatever was read.
        /// </summary>
        public override bool Load(YElement node)
        {
            int version = node.VersionAttribute();

            switch (version)
            {
                case -1:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                        return false;
                    }
                case 2:
                    {
                        // Version 2 has one attribute per key, each name beginning with c0, and
                        // they are read through the attribute iterator in document order.
                        for (bool cont = node.AttribIteratorFirst(); cont; cont = node.AttribIteratorNext())
                        {
                            if (node.AttribIteratorName.StartsWith("c0"))
                            {

                                Key16 key;
                                if (!node.AttribIteratorValue(out key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    // Add drops a repeated key and re-sorts. It also clears isAuto
                                    // and isTransparent, so a b0 or b1 value read before a c0
                                    // attribute is set back to false by this call.
                                    this.Add(key);
                                }

                            }
                            else
                            {
                                switch (node.AttribIteratorName)
                                {
                                    // These names are accepted and skipped without a report. Every
                                    // name not listed here or below gets a ValueIgnored warning.
                                    case "t0":
                                    case "b2":
                                    case "b3":
                                    case "b4":
                                    case "b5":
                                    case "b6":
                                    case "b7":
                                    case "b8":
                                    case "b9":
                                    case "v":
                                        break;

                                    case "b0":
                                        if (!node.AttribIteratorValue(out isAuto))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        break;

                                    case "b1":
                                        if (!node.AttribIteratorValue(out isTransparent))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        break;

                                    default:
                                        FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                        break;
                                }
                            }
                        }

                        break;
                    }
                case 3:
                    {
                        // Version 3 identifies attributes by XmlKind rather than by name, and all
                        // keys sit in one c0 value.
                        for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Nothing; xmlKind = node.AttribIteratorXmlKindNext())
                        {

                            string keysText;
                            Key16[] parsedKeys;

                            switch (xmlKind)
                            {
                                case XmlKind.t0:
                                case XmlKind.b2:
                                case XmlKind.b3:
                                case XmlKind.b4:
                                case XmlKind.b5:
                                case XmlKind.b6:
                                case XmlKind.b7:
                                case XmlKind.b8:
                                case XmlKind.b9:
                                case XmlKind.v:
                                    break;

                                case XmlKind.c0:
                                    // The attribute must read as a string and split on commas into
                                    // Key16 values. If either step fails, an error is reported and
                                    // no key from this attribute is added.
                                    if (!node.AttribIteratorValue(out keysText) || !keysText.TryParse(',', out parsedKeys))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }

                                    // Appended as parsed and on top of any keys already in the
                                    // list, without the repeat check, sorting or flag reset that
                                    // Add applies.
                                    this.keys.AddRange(parsedKeys);
                                    break;
                            
                                case XmlKind.b0:
                                    if (!node.AttribIteratorValue(out isAuto))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.b1:
                                    if (!node.AttribIteratorValue(out isTransparent))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        break;
                    }
                default:
                    {
                        // Unknown version: it is reported, nothing is read, and the method still
                        // returns true.
                        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
                        break;
                    }
            }

            return true;
        }
        #endregion

        #region IControlDataSintralPrint implementation
        /// <summary>
        /// Returns a new array on each call, so changing it does not affect the stored list.
        /// </summary>
        public Key16[] Keys
        {
            get
            {
                return this.keys.ToArray();
            }
        }

        /// <summary>
        /// Splits on commas and adds each parsed key through Add, on top of the current keys. It
        /// stops at the first part that fails. For three parts where the second fails, the first
        /// key stays added, the third is never read, and false is returned.
        /// </summary>
        public override bool Parse(string text)
        {
            string[] parts = text.Split(",".ToCharArray());
            foreach (var part in parts)
            {
                Key16 key;
                if (!Key16.TryParse(part, out key))
                {
                    return false;
                }

                Add(key);
            }

            return true;
        }

        #region IControlDataSintralPrintRw implementation
        [ThreadSafe]
        public void Add(Key16 key)
        {
            // A key already present changes nothing, not even the flags.
            if (!keys.Contains(key))
            {
                // Adding a key makes the value explicit, so both flags are cleared and Save will
                // write c0.
                this.isAuto = false;
                this.isTransparent = false;

                keys.Add(key);
                // Sorting after each insert keeps the list ordered. Two instances filled through
                // Add with the same keys in any order therefore compare equal in IsEqual.
                keys.Sort();
            }
        }

        /// <summary>
        /// Same as Reset: the keys are removed and the flags are kept.
        /// </summary>
        public void Clear()
        {
            this.Reset();
        }

        public int Count()
        {
            return keys.Count;
        }

        /// <summary>
        /// Returns false when key is absent; otherwise removes its first occurrence and returns
        /// true. The flags are not changed either way.
        /// </summary>
        public bool Remove(Key16 key)
        {
            if (keys.Contains(key))
            {
                keys.Remove(key);
                return true;
            }

            return false;
        }
        #endregion
        #endregion

        #region Equality

        /// <summary>
        /// BaseIsEqual settles the result unless it returns CheckForDetails. Only then is other
        /// cast to this type and the key lists compared.
        /// </summary>
        internal override bool IsEqual(ControlDataBase other)
        {
            CompareResult cr = BaseIsEqual(this, other);
            if (cr != CompareResult.CheckForDetails)
            {
                return cr == CompareResult.Equal;
            }

            var lo = (ControlDataSintralPrint)other;

            // SequenceEqual is order-sensitive. Lists holding the same keys in a different order,
            // which a version 3 load can produce, are not equal.
            return keys.SequenceEqual(lo.keys);
        }
        #endregion
    }
    #endregion
}
