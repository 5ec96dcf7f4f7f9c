/*
 * Converts Yci yarn carrier values to and from an element for copy and paste. Save loads the
 * latest storage schema, then writes each item as a child node under a root element; Load turns
 * each child of a matching root into a value created from a fresh Yci table item's main node.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.UI.VmControls.Common.Tables.Yci.DetailView;

internal sealed class CopyPasteFormat
{
    private static readonly XName RootElementName = "TableCopyPasteFormat";
    private static readonly XName NodeElementName = "YciYarnCarrierValue";

    public IList<IYciYarnCarrierValue> Items { get; set; } = new List<IYciYarnCarrierValue>();

    public bool Load(YElement element)
    {
        var tableItem = DependencyInjectionFactory.GetInstance<IPatternCollection>().PatternProject.TableYci.CreateItem();

        // Names are compared by local name only; any other root adds nothing and still returns
        // true.
        if (element.Name.LocalName == RootElementName.LocalName)
        {
            foreach (var node in element.Elements())
            {
                var value = tableItem.MainNode.CreateValue(2);                
                // Loading stops at the first failing child and returns false, but values added
                // before it stay in Items, which Load never clears.
                if (!value.Load(node))
                    return false;
                
                Items.Add(value);
            }
        }
        return true;
    }

    public YElement Save()
    {
        var storageFactory = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        storageFactory.LoadLatestSchema();

        YElement element = new YElement(RootElementName.LocalName);

        foreach (var value in Items)
        {
            YElement node = new YElement(NodeElementName.LocalName);
            value.Save(storageFactory, node);
            element.Add(node);
        }
        return element;
    }
}
