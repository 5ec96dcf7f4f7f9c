/*
 * Converts table items to and from an element tree for copy and paste. Save writes a
 * TableCopyPasteFormat root with one child per item, named after the item's Kind. Load rebuilds
 * the items through the table's CreateItemFromBase factory. For SinglePatternItem wrappers, each
 * child also carries a SinglePatternKey attribute. CurrentSinglePatternNode holds those keys in
 * the same order as Items, so both lists must stay index-aligned.
 */
using System.Collections.Generic;
using System.Xml.Linq;
// ReSharper disable UnusedAutoPropertyAccessor.Global
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.UI.VmControls.Common.Tables.Base
{
    public class CopyPasteFormat<TDataTableItem> where TDataTableItem : ITableItemRefBase
    {
		private static readonly XName RootElementName = "TableCopyPasteFormat";
		private static readonly XName SinglePatternKeyElementName = "SinglePatternKey";

		public IList<ushort> CurrentSinglePatternNode { get; set; } = new List<ushort>();

        public IList<TDataTableItem> Items { get; set; } = new List<TDataTableItem>();

        public CopyPasteFormat(WrapperType wrapperType)
        {
            WrapperType = wrapperType;
        }

        #region Properties
        public WrapperType WrapperType { get; set; }
        #endregion

		#region Methods
	    /// <summary>
	    /// Returns false as soon as one child fails to load, keeping the items already read in
	    /// Items. A root with another name is skipped, and the method still returns true.
	    /// </summary>
	    public bool Load(YElement element, ITableRefBase tableRefBase)
	    {
		    if (element.Name.LocalName == RootElementName)
		    {
			    foreach (var itemElement in element.Elements())
			    {
				    var newItem = tableRefBase.CreateItemFromBase();
					if (!newItem.Load(itemElement))
						return false;
				    // The cast assumes the factory produced a TDataTableItem; any other type
				    // throws InvalidCastException here.
				    Items.Add((TDataTableItem) newItem);
				    if (WrapperType == WrapperType.SinglePatternItem)
				    {
					    var key = itemElement.Attribute(SinglePatternKeyElementName.LocalName);
						// The attribute text is parsed as an unsigned 16-bit key; for example, "7"
						// becomes 7.
						CurrentSinglePatternNode.Add(System.Convert.ToUInt16(key.Value));
				    }
			    }
		    }
		    return true;
	    }
	    public YElement Save()
		{
			// The latest storage schema is loaded from the dependency container so that every item
			// is written against it.
			IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
			schema.LoadLatestSchema();
			var element = new YElement(RootElementName.LocalName);
			for (int i = 0; i < Items.Count; i++)
			{
				var item = Items[i];
			    var itemElement = new YElement(item.Kind.ToString());
				item.Save(schema, itemElement);
				if (WrapperType == WrapperType.SinglePatternItem)
				{
					// CurrentSinglePatternNode needs at least as many entries as Items, because
					// entry i is paired with item i.
					itemElement.SetAttributeValue(SinglePatternKeyElementName, CurrentSinglePatternNode[i]);
				}

				element.Add(itemElement);
			}

			return element;
		}
		#endregion
    }
}
