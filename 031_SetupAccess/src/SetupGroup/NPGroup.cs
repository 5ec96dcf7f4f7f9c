/*
 * Converts each child element into an NPElement and records whether its Value carried a millimetre
 * suffix. For example, "12.5mm" yields 12.5 with IsMM true, while "12.5" yields 12.5 with IsMM
 * false.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class NPGroup : SetupGroupBase
    {
        internal override void Load(XElement loadData)
        {
            this.items.Clear();

            foreach (var item in loadData.Elements())
            {
                var setupEntry = new NPElement
                {
                    Name = item.Name.LocalName,
                    Comment = item.Attribute("Comment")!.Value,
                };

                if (item.Attribute("Value")!.Value.EndsWith("mm"))
                {
                    // Replace removes every "mm" in the text, not only the trailing one, before
                    // parsing with invariant culture.
                    setupEntry.Value = Convert.ToDouble(item.Attribute("Value")!.Value.Replace("mm", string.Empty), NumberFormatInfo.InvariantInfo);
                    setupEntry.IsMM = true;
                }
                else
                {
                    setupEntry.Value = Convert.ToDouble(item.Attribute("Value")!.Value, NumberFormatInfo.InvariantInfo);
                    setupEntry.IsMM = false;
                }

                this.items.Add(setupEntry);
            }
        }
    }
}
