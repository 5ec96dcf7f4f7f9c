using System.Xml.Linq;
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    /// <summary>
    /// A group whose entries are only looked up by name: each child element becomes one entry with
    /// its name and comment. A missing Comment attribute throws and ends the load, as in the other
    /// groups.
    /// </summary>
    internal abstract class NamedEntryGroup<TElement> : SetupGroupBase
        where TElement : SetupElementBase, new()
    {
        internal override void Load(XElement loadData)
        {
            this.items.Clear();
            this.Add(loadData);
        }

        /// <summary>
        /// Adds the child elements of <paramref name="loadData"/> to the entries already held.
        /// </summary>
        protected void Add(XElement loadData)
        {
            foreach (var item in loadData.Elements())
            {
                this.items.Add(
                    new TElement
                    {
                        Name = item.Name.LocalName,
                        Comment = item.Attribute("Comment")!.Value
                    });
            }
        }
    }
}
