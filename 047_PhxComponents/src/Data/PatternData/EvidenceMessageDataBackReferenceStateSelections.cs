using JetBrains.Annotations;
using System.Collections.Generic;
using System.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// Class EvidenceMessageDataBackReferenceStateSelections. Implements the <see cref="IEvidenceMessageDataBackReferenceStateSelections" />.
    /// </summary>
    /// <seealso cref="IEvidenceMessageDataBackReferenceStateSelections" />
    internal class EvidenceMessageDataBackReferenceStateSelections : IEvidenceMessageDataBackReferenceStateSelections
    {
        #region Members

        /// <summary>
        /// The selection queries
        /// </summary>
        private readonly List<string> selectionQueries;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessageDataBackReferenceStateSelections"/> class.
        /// </summary>
        public EvidenceMessageDataBackReferenceStateSelections()
        {
            selectionQueries = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessageDataBackReferenceStateSelections" /> class.
        /// </summary>
        /// <param name="queries">The queries.</param>
        public EvidenceMessageDataBackReferenceStateSelections([NotNull] IEnumerable<string> queries)
        {
            selectionQueries = new List<string>(queries);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the selection queries.
        /// </summary>
        /// <value>The selection queries.</value>
        IList<string> IEvidenceMessageDataBackReferenceStateSelections.SelectionQueries => selectionQueries;
        /// <summary>
        /// Gets the selection queries.
        /// </summary>
        /// <value>The selection queries.</value>
        [NotNull]
        internal List<string> SelectionQueries => selectionQueries;
        #endregion

        #region methods

        /// <summary>
        /// Save data into given targetNode.
        /// </summary>
        /// <param name="schema">The schema.</param>
        /// <param name="targetNode">The targetNode.</param>
        /// <returns>YElement.</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema yields -1 when it has no entry for this dataset, and then nothing is
            // saved.
            var version = schema[StorageDataIdentifier.dataset289];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    foreach (var selectionQuery in selectionQueries)
                    {
                        // Each query becomes one element, written in list order.
                        targetNode.Add(new YElement("n0", selectionQuery));
                    }

                    // The version attribute is set only when at least one query exists, so an
                    // empty list makes Save return null.
                    if (targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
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
            // A missing version attribute is a fatal wrong-node error. An unsupported version is
            // logged but still returns true.
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    // Unlike the rectangle loader, this does not clear the list first, so loaded
                    // queries are appended to any already present.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out var n0); kind != XmlKind.NULL; kind = node.ElementIteratorXmlKindNext(n0))
                        if (kind == XmlKind.n0)
                        {
                            // Values are taken as they stand, including empty strings, with no
                            // validation.
                            selectionQueries.Add(n0.Value);
                        }
                        else
                        {
                            FileReportWriter.AddWarning(node.Name.LocalName, n0.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        }

                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }
    }
        #endregion
}
