/*
 * Holds a list of back-reference rectangles and converts it to and from a versioned element. Save
 * writes one n0 child per rectangle as "X;Y;Width;Height" text and stamps the element with
 * attribute v. Load clears the list and parses those children back. Malformed entries are reported
 * through FileReportWriter and skipped rather than aborting the load. The dataset291 version taken
 * from the schema decides whether anything is written at all.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Tables;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// Class EvidenceMessageDataBackReferenceRectangles. Implements the <see cref="IEvidenceMessageDataBackReferenceRectangles" />.
    /// </summary>
    /// <seealso cref="IEvidenceMessageDataBackReferenceRectangles" />
    internal class EvidenceMessageDataBackReferenceRectangles : IEvidenceMessageDataBackReferenceRectangles, IDataContract
    {
        #region Members

        /// <summary>
        /// The rectangles
        /// </summary>
        private readonly List<BackReferenceRectangle> rectangles;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessageDataBackReferenceRectangles"/> class.
        /// </summary>
        public EvidenceMessageDataBackReferenceRectangles()
        {
            // Starts empty, so Save adds no children and Load has a list to fill.
            rectangles = new List<BackReferenceRectangle>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessageDataBackReferenceRectangles" /> class.
        /// </summary>
        /// <param name="newRectangles">The new rectangles.</param>
        public EvidenceMessageDataBackReferenceRectangles([NotNull] IEnumerable<BackReferenceRectangle> newRectangles)
        {
            // Copies the given sequence into a new list, so later changes to the source sequence
            // do not alter this instance.
            rectangles = new List<BackReferenceRectangle>(newRectangles);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the rectangles.
        /// </summary>
        /// <value>The rectangles.</value>
        IList<BackReferenceRectangle> IEvidenceMessageDataBackReferenceRectangles.Rectangles => rectangles;
        /// <summary>
        /// Gets the rectangles.
        /// </summary>
        /// <value>The rectangles.</value>
        [NotNull]
        internal List<BackReferenceRectangle> Rectangles => rectangles;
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
            // A version of -1 saves nothing and returns null. Version 1 is the only format
            // written, and any other value throws VersionNotFoundException.
            var version = schema[StorageDataIdentifier.dataset291];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    foreach (var rectangle in rectangles)
                    {
                        // A rectangle with X=10, Y=20, Width=5, Height=3 is written as
                        // "10;20;5;3", the same order Load expects.
                        targetNode.Add(new YElement("n0", $"{rectangle.X};{rectangle.Y};{rectangle.Width};{rectangle.Height}"));
                    }

                    // With an empty list no child and no v attribute are added, so the final
                    // return yields null unless targetNode already carried attributes.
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
            // A node without a version is treated as the wrong node. It is logged as a fatal error
            // and is the only case that returns false.
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    // Clearing first makes Load replace the contents rather than append to them. A
                    // node whose entries all fail leaves the list empty.
                    rectangles.Clear();
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out var n0); kind != XmlKind.NULL; kind = node.ElementIteratorXmlKindNext(n0))
                        if (kind == XmlKind.n0)
                        {
                            // The text must split into exactly four parts. "10;20;5" gives three,
                            // is logged as InvalidValue and is skipped.
                            var items = n0.Value.Split(";".ToCharArray());
                            if (items.Length != 4)
                            {
                                FileReportWriter.AddError(node.Name.LocalName, n0.Name.LocalName, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                // X and Y must parse as uint and Width and Height as short, so
                                // "-1" for X or "40000" for Width is rejected. Each failure logs
                                // InvalidValue and drops only that entry.
                                if (!uint.TryParse(items[0], out var referenceX))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, n0.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    if (!uint.TryParse(items[1], out var referenceY))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, n0.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                    }
                                    else
                                    {
                                        if (!short.TryParse(items[2], out var width))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, n0.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            if (!short.TryParse(items[3], out var height))
                                            {
                                                FileReportWriter.AddError(node.Name.LocalName, n0.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                            }
                                            else
                                            {
                                                rectangles.Add(BackReferenceRectangle.ConstructWithPointAndWidth(referenceX, referenceY, width, height));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Children of any other kind are ignored with a warning and do not
                            // stop the loop.
                            FileReportWriter.AddWarning(node.Name.LocalName, n0.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        }

                    break;
                default:
                    // An unsupported version is logged as a non-fatal error and leaves the list
                    // untouched.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            // Returns true even when entries were rejected, so those problems are visible only in
            // the file report.
            return true;
        }
    }
        #endregion
}
