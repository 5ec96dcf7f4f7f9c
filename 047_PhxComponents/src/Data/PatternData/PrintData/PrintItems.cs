/*
 * Keeps the ordered list of print items for one header, footer or body area of a layout and passes
 * every change up to its presenter. The CreateNew and CreateArrow methods build items without
 * adding them. Set adds or replaces items by Id, Remove deletes them, and CopyFrom merges in items
 * from another collection while keeping those customized here. Save writes each item under a tag
 * chosen by its concrete type, and Load rebuilds items from those tags.
 */
using JetBrains.Annotations;
using Phx;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.PrintData
{
    internal class PrintItems : IPrintItems, IDataContract
    {
        #region Constructor

        public PrintItems([NotNull] IPrintItemsPresenter presenter)
        {
            Presenter = presenter;
        }

        #endregion

        #region private member

        /// <summary>
        /// Holds the concrete items in order. The typed views below filter this list, and Items
        /// exposes it through a read-only interface.
        /// </summary>
        private readonly List<PrintItemBase> items = new List<PrintItemBase>();

        #endregion

        #region public member

        public IPrintItemsPresenter Presenter { get; private set; }

        #endregion

        #region public method

        /// <summary>
        /// Merges source items by Id. An Id not present here is added as a clone. A match that is
        /// not customized is replaced by a clone placed at the end. A customized match is kept, and
        /// items found only here stay. For example, here [A customized, B] with source [A', B', C]
        /// gives [A, B', C]. The merge itself raises no SetModified.
        /// </summary>
        public void CopyFrom([NotNull] PrintItems source)
        {
            foreach (var item in source.items)
            {
                PrintItemBase printItem = items.FirstOrDefault(a => a.Id == item.Id);
                if (printItem == null)
                {
                    // The clone is uncustomized and still points at the source collection until
                    // its Presenter is reassigned on the next line.
                    var newItem = (PrintItemBase)item.PhxClone();
                    newItem.Presenter = this;
                    items.Add(newItem);
                }
                //This item has been customized on the current print layout else its the invariant
                else if (!printItem.IsCustomized)
                {
                    items.Remove(printItem);
                    var newItem = (PrintItemBase)item.PhxClone();
                    newItem.Presenter = this;
                    items.Add(newItem);
                }
            }
        }

        /// <summary>
        /// Empties the list without calling SetModified.
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// Returns the live list behind a read-only interface, so callers see later additions and
        /// removals.
        /// </summary>
        public IReadOnlyList<IPrintItemBase> Items
        {
            get { return items; }
        }

        /// <summary>
        /// Each typed view is a lazy OfType filter that is evaluated again on every enumeration and
        /// follows the list's order.
        /// </summary>
        public IEnumerable<IPrintItemText> TextItems
        {
            get { return items.OfType<PrintItemText>(); }
        }

        public IEnumerable<IPrintItemImage> ImageItems
        {
            get { return items.OfType<PrintItemImage>(); }
        }

        public IEnumerable<IPrintItemTable> TableItems
        {
            get { return items.OfType<PrintItemTable>(); }
        }

        public IEnumerable<IPrintItemSingleShape> SingleShapeItems
        {
            get { return items.OfType<PrintItemSingleShape>(); }
        }

        public IEnumerable<IPrintItemArrow> ArrowItems
        {
            get { return items.OfType<PrintItemArrow>(); }
        }

        /// <summary>
        /// These factory methods only build an item tied to this collection; the item is not in the
        /// list until it is passed to Set.
        /// </summary>
        public IPrintItemTextRw CreateNewText(bool isCustomized = false)
        {
            return new PrintItemText(this, isCustomized);
        }

        public IPrintItemImageRw CreateNewImage(bool isCustomized = false)
        {
            return new PrintItemImage(this, isCustomized);
        }

        public IPrintItemTableRw CreateNewTable(bool isCustomized = false)
        {
            return new PrintItemTable(this, isCustomized);
        }

        public IPrintItemSingleShapeRw CreateNewSingleShape(bool isCustomized = false)
        {
            return new PrintItemSingleShape(this, isCustomized);
        }

        public IPrintItemArrowRw CreateArrow(bool isCustomized = false)
        {
            return new PrintItemArrow(this, isCustomized);
        }

        /// <summary>
        /// The item must be a PrintItemBase, otherwise the cast throws InvalidCastException.
        /// Removal matches by reference, since PrintItemBase does not override Equals. SetModified
        /// is raised even when the item was not in the list.
        /// </summary>
        public void Remove(IPrintItemBase item)
        {
            items.Remove((PrintItemBase)item);
            Presenter.SetModified();
        }

        /// <summary>
        /// Passes the factors to each item, which scales its own positions.
        /// </summary>
        public void Scale(double xScale, double yScale)
        {
            items.ForEach(a => a.Scale(xScale, yScale));
        }

        /// <summary>
        /// Removes the first item with the same Id, if there is one, and always appends the given
        /// item at the end, so an item edited through a writable copy moves to the last place. The
        /// argument must be a PrintItemBase, otherwise the cast throws InvalidCastException.
        /// </summary>
        public IPrintItemBase Set(IPrintItemBaseRw item)
        {
            var casted = ((PrintItemBase)item);
            var index = items.FindIndex(a => a.Id == item.Id);
            if (index != -1)
            {
                items.RemoveAt(index);
            }
            items.Add(casted);
            Presenter.SetModified();
            return casted;
        }

        public void SetModified()
        {
            Presenter.SetModified();
        }

        /// <summary>
        /// Schema version -1 returns null, so the collection is not written; only version 2 is
        /// written, and other versions throw. Each item goes into a child named by its concrete
        /// type: n0 text, n1 image, n2 table, n3 single shape, n4 arrow. The version attribute is
        /// set only when at least one child was added, so an empty collection returns null.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            var version = schema[StorageDataIdentifier.dataset165];
            switch (version)
            {
                case -1:
                    return null;
                case 2:
                    {
                        foreach (var item in items)
                        {
                            if (item is PrintItemText)
                            {
                                targetNode.Add(item.Save(schema, new YElement("n0")));
                            }
                            if (item is PrintItemImage)
                            {
                                targetNode.Add(item.Save(schema, new YElement("n1")));
                            }
                            if (item is PrintItemTable)
                            {
                                targetNode.Add(item.Save(schema, new YElement("n2")));
                            }
                            if (item is PrintItemSingleShape)
                            {
                                targetNode.Add(item.Save(schema, new YElement("n3")));
                            }
                            if (item is PrintItemArrow)
                            {
                                targetNode.Add(item.Save(schema, new YElement("n4")));
                            }
                        }
                        if (targetNode.HasElements)
                            targetNode.SetAttributeValue("v", version);
                        break;
                    }
                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version);
            }
            if (!targetNode.HasAttributes) return null;
            return targetNode;
        }

        /// <summary>
        /// Accepts versions 1 and 2 and, for each item type, both the n-prefixed tag and a
        /// one-letter tag; for example, "n4" and "r" both load an arrow. Items are appended to
        /// whatever the list already holds, without raising SetModified. A failing item ends the
        /// load with false and leaves earlier items in place. Unknown tags only raise a warning,
        /// and an unsupported version is reported but returns true.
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
                case 2:
                    {
                        foreach (var element in node.Elements())
                        {
                            switch (element.Name.LocalName)
                            {
                                case "n0":
                                case "t":
                                    PrintItemText printItemText = new PrintItemText(this);
                                    if (!printItemText.Load(element)) return false;
                                    items.Add(printItemText);
                                    break;
                                case "n1":
                                case "i":
                                    PrintItemImage printItemImage = new PrintItemImage(this);
                                    if (!printItemImage.Load(element)) return false;
                                    items.Add(printItemImage);
                                    break;
                                case "n2":
                                case "a":
                                    PrintItemTable printItemTable = new PrintItemTable(this);
                                    if (!printItemTable.Load(element)) return false;
                                    items.Add(printItemTable);
                                    break;
                                case "n3":
                                case "s":
                                    PrintItemSingleShape printItemSingleShape = new PrintItemSingleShape(this);
                                    if (!printItemSingleShape.Load(element)) return false;
                                    items.Add(printItemSingleShape);
                                    break;
                                case "n4":
                                case "r":
                                    PrintItemArrow printItemArrow = new PrintItemArrow(this);
                                    if (!printItemArrow.Load(element)) return false;
                                    items.Add(printItemArrow);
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
            return true;
        }

        #endregion
    }
}
