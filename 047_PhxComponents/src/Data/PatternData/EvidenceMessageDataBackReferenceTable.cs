using JetBrains.Annotations;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// Class EvidenceMessageDataBackReferenceTable. Implements the <see cref="IEvidenceMessageDataBackReferenceTable" />.
    /// </summary>
    /// <seealso cref="IEvidenceMessageDataBackReferenceTable" />
    internal class EvidenceMessageDataBackReferenceTable : IEvidenceMessageDataBackReferenceTable, IDataContract
    {
        #region Members

        /// <summary>
        /// The table item keys
        /// </summary>
        private Key16[] tableItemKeys;

        /// <summary>
        /// The table kind
        /// </summary>
        private TableKind tableKind;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessageDataBackReferenceTable"/> class.
        /// </summary>
        public EvidenceMessageDataBackReferenceTable()
        {
            // The defaults write an empty key list and no table kind attribute, because None is
            // left out on save.
            tableKind = (TableKind)0 /* TableKind.None: other version; no member holds 0 */;
            tableItemKeys = new Key16[0];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessageDataBackReferenceTable" /> class.
        /// </summary>
        /// <param name="kind">The kind.</param>
        /// <param name="keys">The keys.</param>
        public EvidenceMessageDataBackReferenceTable(TableKind kind, [NotNull] IEnumerable<Key16> keys)
        {
            tableKind = kind;
            // Takes a snapshot of the keys, so later changes to the source sequence are not seen.
            tableItemKeys = keys.ToArray();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the kind of the table.
        /// </summary>
        /// <value>The kind of the table.</value>
        public TableKind TableKind
        {
            get => tableKind;
            set => tableKind = value;
        }

        /// <summary>
        /// Gets the keys.
        /// </summary>
        /// <value>The keys.</value>
        public Key16[] Keys
        {
            // The getter returns a copy, so callers cannot alter the stored keys through it. The
            // setter keeps the given array itself, and it may be null.
            get => tableItemKeys.ToArray();
            set => tableItemKeys = value;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Save data into given targetNode.
        /// </summary>
        /// <param name="schema">The schema.</param>
        /// <param name="targetNode">The targetNode.</param>
        /// <returns>YElement.</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            var version = schema[StorageDataIdentifier.dataset288];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    // The version is written before the optional attributes, so any saved node has
                    // attributes and is returned.
                    targetNode.SetAttributeValue("v", version);
                    // None is left out, and Load then keeps whatever kind it already holds.
                    if (tableKind != (TableKind)0 /* TableKind.None: other version */)
                    {
                        targetNode.SetAttributeValue("s0", tableKind);
                    }

                    // A null key array, which only the setter can produce, makes Load fall back to
                    // an empty array.
                    if (tableItemKeys != null)
                    {
                        targetNode.SetAttributeValue("s1", tableItemKeys.ToString(','));
                    }
                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Loads the specified node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>
        ///   <c>true</c> if successful; otherwise <c>false</c>.
        /// </returns>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    // Walks attributes rather than child elements. The version attribute is
                    // skipped because the outer switch already handled it.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NULL; kind = node.AttribIteratorXmlKindNext())
                        switch (kind)
                        {
                            case XmlKind.v:
                                break;
                            case XmlKind.s0:
                                // When the stored text is "None", the error is suppressed even if
                                // parsing fails. TryParse writes directly into the field.
                                if (!(node.AttribIteratorValue(out var sValue) && TableKind.TryParse(sValue, out tableKind)) && sValue != "None")
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.s1:
                                if (!node.AttribIteratorValue(out var sItemKeysText))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    // An empty or unparsable key list silently becomes an empty
                                    // array rather than being reported.
                                    if (string.IsNullOrEmpty(sItemKeysText) || !ArrayExtension.TryParse(sItemKeysText, ',', out tableItemKeys))
                                    {
                                        tableItemKeys = new Key16[0];
                                    }
                                }

                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }

                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            // Returns true after value errors and unsupported versions as well. Only a missing
            // version returns false.
            return true;
        }
    }
        #endregion
}
