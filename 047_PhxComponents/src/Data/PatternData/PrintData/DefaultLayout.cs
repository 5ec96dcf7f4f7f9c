/*
 * Holds the print page layout of a pattern: a paper id, header and footer heights, display flags,
 * the last selected fabric piece, user fabric pieces and graphic, and three item collections for
 * header, footer and body. It is filled in one of three ways: Create from an id, Create by copying
 * a customer layout, or Load from a stored element. Save writes it back. Changes travel up to the
 * owning shape collection, because the setters call SetModified on it and the item collections,
 * which get this object as their presenter, call SetModified here. Save first deletes every hidden
 * item, so saving also changes the in-memory collections.
 */
using JetBrains.Annotations;
using Phx;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.PrintData
{
    /// <summary>
    /// Acts as presenter for its three PrintItems collections, so an edit to any item ends in
    /// shapeCollection.SetModified through the SetModified method below.
    /// </summary>
    internal class DefaultLayout : IDefaultLayout, IDataContract, IPrintItemsPresenter
    {
        #region Constructor

        /// <summary>
        /// The shape collection is only stored here. It receives every modification notice and is
        /// returned through both ShapeCollection properties. Until Create or Load runs, the three
        /// item collections are null.
        /// </summary>
        public DefaultLayout([NotNull] ShapeCollection presenter)
        {
            shapeCollection = presenter;
        }

        #endregion

        #region private member

        /// <summary>
        /// Owner of this layout; every setter that actually changes a value forwards the change to
        /// it.
        /// </summary>
        [NotNull]
        private readonly ShapeCollection shapeCollection;
        /// <summary>
        /// Assigned only by Create or Load; the PaperId property has no setter.
        /// </summary>
        private string paperId;
        private string lastSelectedFabricPiece = string.Empty;
        private string lastSelectedUserFabricPieces = string.Empty;
        private string lastSelectedGraphic = string.Empty;
        /// <summary>
        /// The four display flags start as true, so an element that lacks them loads with them
        /// switched on.
        /// </summary>
        private bool isMeasurementKnitSpecifications = true;
        private bool isMeasurementWithMeasurementTable = true;
        private bool isMeasurementWithStitchDensityTable = true;
        private bool isMeasurementView = true;
        private PrintItems printItemsHeader;
        private PrintItems printItemsFooter;
        private PrintItems printItems;

        #endregion

        #region public member

        /// <summary>
        /// Explicit interface implementation that returns the same instance as the internal, typed
        /// property below.
        /// </summary>
        Components.Data.PatternData.Shape.IShapeCollection IDefaultLayout.ShapeCollection
        {
            get { return shapeCollection; }
        }

        [NotNull]
        internal Components.Data.PatternData.Shape.ShapeCollection ShapeCollection
        {
            get { return shapeCollection; }
        }

        public string PaperId
        {
            get { return paperId; }
        }

        /// <summary>
        /// Every setter in this region follows the same pattern. The field changes, and SetModified
        /// is raised, only when the new value differs, so assigning the current value leaves the
        /// owner unmarked. Strings are compared by value with ordinal equality.
        /// </summary>
        public string LastSelectedFabricPiece
        {
            get { return lastSelectedFabricPiece; }
            set
            {
                if (lastSelectedFabricPiece != value)
                {
                    lastSelectedFabricPiece = value;
                    shapeCollection.SetModified();
                }
            }
        }

        public string LastSelectedUserFabricPieces
        {
            get { return lastSelectedUserFabricPieces; }
            set
            {
                if (lastSelectedUserFabricPieces != value)
                {
                    lastSelectedUserFabricPieces = value;
                    shapeCollection.SetModified();
                }
            }
        }

        public string LastSelectedGraphic
        {
            get { return lastSelectedGraphic; }
            set
            {
                if (lastSelectedGraphic != value)
                {
                    lastSelectedGraphic = value;
                    shapeCollection.SetModified();
                }
            }
        }

        public bool IsMeasurementKnitSpecifications
        {
            get { return isMeasurementKnitSpecifications; }
            set
            {
                if (isMeasurementKnitSpecifications != value)
                {
                    isMeasurementKnitSpecifications = value;
                    shapeCollection.SetModified();
                }
            }
        }

        public bool IsMeasurementWithMeasurementTable
        {
            get { return isMeasurementWithMeasurementTable; }
            set
            {
                if (isMeasurementWithMeasurementTable != value)
                {
                    isMeasurementWithMeasurementTable = value;
                    shapeCollection.SetModified();
                }
            }
        }

        public bool IsMeasurementWithStitchDensityTable
        {
            get { return isMeasurementWithStitchDensityTable; }
            set
            {
                if (isMeasurementWithStitchDensityTable != value)
                {
                    isMeasurementWithStitchDensityTable = value;
                    shapeCollection.SetModified();
                }
            }
        }

        public bool IsMeasurementView
        {
            get { return isMeasurementView; }
            set
            {
                if (isMeasurementView != value)
                {
                    isMeasurementView = value;
                    shapeCollection.SetModified();
                }
            }
        }

        public IPrintItems PrintItemsHeader
        {
            get { return printItemsHeader; }
        }

        public IPrintItems PrintItemsFooter
        {
            get { return printItemsFooter; }
        }

        /// <summary>
        /// Unlike the setters above, assigning HeaderHeight or FooterHeight does not call
        /// SetModified.
        /// </summary>
        public double HeaderHeight
        {
            get;
            set;
        }

        public double FooterHeight
        {
            get;
            set;
        }

        public IPrintItems PrintItems
        {
            get { return printItems; }
        }

        /// <summary>
        /// Lets PrintItems and their items forward changes, through IPrintItemsPresenter, to the
        /// owning shape collection.
        /// </summary>
        public void SetModified() { shapeCollection.SetModified(); }

        #endregion

        #region public method

        /// <summary>
        /// Copies the customer layout's paper id and heights. It then builds three new, empty
        /// collections owned by this layout and fills each one with CopyFrom. Since each target
        /// starts empty, every source item is added as a clone with IsCustomized cleared and its
        /// presenter set to the new collection. The casts need the customer layout's collections to
        /// be concrete PrintItems; any other implementation throws InvalidCastException. Display
        /// flags and last selections keep their current values.
        /// </summary>
        public void Create(ICustomerLayout customerLayout)
        {
            paperId = customerLayout.PaperId;
            HeaderHeight = customerLayout.HeaderHeight;
            FooterHeight = customerLayout.FooterHeight;

            printItemsHeader = new PrintItems(this);
            printItemsHeader.CopyFrom((PrintItems)customerLayout.PrintItemsHeader);
            printItemsFooter = new PrintItems(this);
            printItemsFooter.CopyFrom((PrintItems)customerLayout.PrintItemsFooter);
            printItems = new PrintItems(this);
            printItems.CopyFrom((PrintItems)customerLayout.PrintItems);
        }

        /// <summary>
        /// Starts a layout with the given paper id and three empty collections. The heights stay at
        /// 0 and the flags keep their field defaults.
        /// </summary>
        public void Create(string id)
        {
            paperId = id;
            printItemsHeader = new PrintItems(this);
            printItemsFooter = new PrintItems(this);
            printItems = new PrintItems(this);
        }

        /// <summary>
        /// Writes format version 1 only. Any other version from the schema, including -1, throws
        /// VersionNotFoundException. Attributes a0 to a9 hold the scalar fields, and the child
        /// elements e0, e1 and e2 hold the header, footer and body collections.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Runs before anything is written, so hidden items are left out of the output and also
            // deleted from the live collections, each removal raising SetModified.
            RemoveHiddenItems();
            var version = schema[StorageDataIdentifier.dataset167];
            switch (version)
            {
                case 1:
                    {
                        targetNode.SetAttributeValue("v", version);
                        targetNode.SetAttributeValue("a0", paperId);
                        targetNode.SetAttributeValue("a1", lastSelectedFabricPiece);
                        targetNode.SetAttributeValue("a2", HeaderHeight);
                        targetNode.SetAttributeValue("a3", FooterHeight);
                        targetNode.SetAttributeValue("a4", isMeasurementKnitSpecifications);
                        targetNode.SetAttributeValue("a5", isMeasurementWithMeasurementTable);
                        targetNode.SetAttributeValue("a6", isMeasurementWithStitchDensityTable);
                        targetNode.SetAttributeValue("a7", lastSelectedGraphic);
                        targetNode.SetAttributeValue("a8", lastSelectedUserFabricPieces);
                        targetNode.SetAttributeValue("a9", isMeasurementView);

                        // Each collection writes its own child against the same schema; its Save
                        // can return null, for example for an empty collection.
                        targetNode.Add(printItemsHeader.Save(schema, new YElement("e0")));
                        targetNode.Add(printItemsFooter.Save(schema, new YElement("e1")));
                        targetNode.Add(printItems.Save(schema, new YElement("e2")));
                        break;
                    }
                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version);
            }
            return targetNode;
        }

        /// <summary>
        /// Reads a version-1 element. It returns false only when the node has no version, which is
        /// reported as a wrong node, or when a child collection fails to load. A bad attribute
        /// value is reported and loading goes on; unknown attributes or children only raise a
        /// warning. An unsupported version is reported but still returns true, with only the
        /// fallback at the end applied.
        /// </summary>
        public Boolean Load(YElement node)
        {
            int version = node.VersionAttribute();

            switch (version)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    {
                        // Attributes are visited as XmlKind values, and the version attribute,
                        // already read above, is skipped. Values go straight into the fields
                        // rather than through the setters, so loading does not mark the owner
                        // modified.
                        for (var attribute = node.AttribIteratorXmlKindFirst(); attribute != System.Xml.Linq.XmlKind.None; attribute = node.AttribIteratorXmlKindNext())
                        {
                            switch (attribute)
                            {
                                case System.Xml.Linq.XmlKind.YAttributeVersion:
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute263:
                                    if (!node.AttribIteratorValue(out paperId)) { FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false); continue; }
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute270:
                                    if (!node.AttribIteratorValue(out lastSelectedFabricPiece)) { FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false); continue; }
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute271:
                                    // Properties cannot be passed as out arguments, so the two
                                    // heights are read into locals and assigned only when parsing
                                    // succeeds.
                                    double attribute271Value;
                                    if (!node.AttribIteratorValue(out attribute271Value)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false); continue; }
                                    HeaderHeight = attribute271Value;
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute272:
                                    double attribute272Value;
                                    if (!node.AttribIteratorValue(out attribute272Value)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false); continue; }
                                    FooterHeight = attribute272Value;
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute273:
                                    if (!node.AttribIteratorValue(out isMeasurementKnitSpecifications)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false); continue; }
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute274:
                                    if (!node.AttribIteratorValue(out isMeasurementWithMeasurementTable)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false); continue; }
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute275:
                                    if (!node.AttribIteratorValue(out isMeasurementWithStitchDensityTable)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false); continue; }
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute276:
                                    if (!node.AttribIteratorValue(out lastSelectedGraphic)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false); continue; }
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute277:
                                    if (!node.AttribIteratorValue(out lastSelectedUserFabricPieces)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false); continue; }
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute278:
                                    if (!node.AttribIteratorValue(out isMeasurementView)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false); continue; }
                                    continue;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        YElement element;
                        // Each recognised child replaces its collection with a fresh one owned by
                        // this layout before loading into it, so a repeated child overrides an
                        // earlier one.
                        for (var kind = node.ElementIteratorXmlKindFirst(out element); kind != System.Xml.Linq.XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
                        {
                            switch (kind)
                            {
                                case System.Xml.Linq.XmlKind.element279:
                                    printItemsHeader = new PrintItems(this);
                                    // Returning here ends the whole load; collections already
                                    // loaded stay in place.
                                    if (!printItemsHeader.Load(element)) return false;
                                    break;
                                case System.Xml.Linq.XmlKind.element280:
                                    printItemsFooter = new PrintItems(this);
                                    if (!printItemsFooter.Load(element)) return false;
                                    break;
                                case System.Xml.Linq.XmlKind.element281:
                                    printItems = new PrintItems(this);
                                    if (!printItems.Load(element)) return false;
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        break;
                    }
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            // Makes sure all three collections exist after any load that returns true, for example
            // when a child was absent or the version was unsupported, because Save and
            // RemoveHiddenItems dereference them.
            if (printItemsHeader == null) printItemsHeader = new PrintItems(this);
            if (printItemsFooter == null) printItemsFooter = new PrintItems(this);
            if (printItems == null) printItems = new PrintItems(this);
            return true;
        }

        #endregion

        #region Implementation 

        /// <summary>
        /// Deletes every item flagged IsHidden from the header, footer and body collections. Each
        /// list is first copied with ToList because Remove changes the underlying list, and
        /// removing while enumerating it directly would throw InvalidOperationException. The null
        /// check on the header collection covers a layout on which neither Create nor Load has run.
        /// </summary>
        private void RemoveHiddenItems()
        {
            if (printItemsHeader != null)
            {
                var itemsh = printItemsHeader.Items.ToList();
                foreach (var item in itemsh)
                {
                    if (item.IsHidden)
                    {
                        printItemsHeader.Remove(item);
                    }
                }
                var itemsf = printItemsFooter.Items.ToList();
                foreach (var item in itemsf)
                {
                    if (item.IsHidden)
                    {
                        printItemsFooter.Remove(item);
                    }
                }
                var itemss = printItems.Items.ToList();
                foreach (var item in itemss)
                {
                    if (item.IsHidden)
                    {
                        printItems.Remove(item);
                    }
                }
            }
        }

        #endregion
    }
}
