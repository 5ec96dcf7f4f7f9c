/*
 * Reads every child element as one MSECElement: its name, a single invariant-culture number from
 * Value, and the Comment text. Items from an earlier Load are discarded first, and a missing
 * attribute or unparsable number throws out of Load.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class MSECGroup : SetupGroupBase
    {
        internal override void Load(XElement loadData)
        {
            this.items.Clear();

            foreach (var item in loadData.Elements())
            {
                this.items.Add(
                    new MSECElement
                    {
                        Name = item.Name.LocalName,
                        Value = Convert.ToDouble(item.Attribute("Value")!.Value, NumberFormatInfo.InvariantInfo),
                        Comment = item.Attribute("Comment")!.Value
                    });
            }
        }
    }
}
