/*
 * Converts Ycli yarn carrier values to and from a YElement tree for copy and paste, with one child
 * element per value under the root.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.UI.VmControls.Common.Tables.Ycli.DetailView
{
  internal sealed class CopyPasteFormat
  {
    public IList<IYcliYarnCarrierValue> Items { get; set; } = new List<IYcliYarnCarrierValue>();

    /// <summary>
    /// Every child is loaded whatever its name. On the first failure it returns false and leaves
    /// the earlier values in Items. Items is never cleared, so repeated loads append. A root with
    /// another name loads nothing and still returns true.
    /// </summary>
    public bool Load(YElement element)
    {
      // A throwaway table item is created only so its main node can create the value objects.
      var tableRef = DependencyInjectionFactory.GetInstance<IPatternCollection>().PatternProject.TableYcli.CreateItem();
      if (element.Name.LocalName == RootElementName.LocalName)
      {
        foreach (var nodeElement in element.Elements())
        {
          var value = tableRef.MainNode.CreateValue(2);
          if (!value.Load(nodeElement))
          {
            return false;
          }
          Items.Add(value);
        }
      }
      return true;
    }

    /// <summary>
    /// Save object to YElement format. 
    /// </summary>
    public YElement Save()
    {
      // The latest storage schema is loaded and passed to every value's Save.
      var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
      storageSchema.LoadLatestSchema();
      var element = new YElement(RootElementName.LocalName);
      foreach (var tableItemNodeValue in Items)
      {
        var nodeElement = new YElement(NodeElementName.LocalName);
        tableItemNodeValue.Save(storageSchema, nodeElement);
        element.Add(nodeElement);
      }
      return element;
    }

    #region Static Fields

    private static readonly XName RootElementName = "TableCopyPasteFormat";

    private static readonly XName NodeElementName = "YcliYarnCarrierValue";

    #endregion
  }
}
