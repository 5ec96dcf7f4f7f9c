/*
 * Loads each child element as an RSElement with an integer Value parsed by Convert.ToInt32, so
 * decimal text throws. Earlier items are cleared first.
 */
using System;
using System.Xml.Linq;
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class RSGroup : SetupGroupBase
    {
        internal override void Load(XElement loadData)
        {
            this.items.Clear();

            foreach (var item in loadData.Elements())
            {
                this.items.Add(
                    new RSElement
                    {
                        Name = item.Name.LocalName,
                        Value = Convert.ToInt32(item.Attribute("Value")!.Value),
                        Comment = item.Attribute("Comment")!.Value
                    });
            }
        }
    }
}
