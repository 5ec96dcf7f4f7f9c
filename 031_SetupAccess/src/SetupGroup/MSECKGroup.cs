/*
 * Builds MSECKElement entries from a Value of the form "number,count"; for example, "2.5,10" gives
 * Value 2.5 and Rows 10. Entries without exactly two fields are traced and skipped.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Xml.Linq;
using System.Linq;
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class MSECKGroup : SetupGroupBase
    {
        internal override void Load(XElement loadData)
        {
            this.items.Clear();

            foreach (var item in loadData.Elements())
            {
                var values = item.Attribute("Value")!.Value.Split(',');
                if (values.Count() != 2)
                {
                    Trace.WriteLine("Setup-Error: invalid setup entry " + item.Name.LocalName);
                    continue;
                }

                var setupEntry = new MSECKElement
                {
                    Name = item.Name.LocalName,
                    Comment = item.Attribute("Comment")!.Value,
                };
                setupEntry.Value = Convert.ToDouble(values[0], NumberFormatInfo.InvariantInfo);
                // Convert.ToInt32 here takes no culture argument, and fractional text such as
                // "10.5" throws instead of rounding.
                setupEntry.Rows = Convert.ToInt32(values[1]);
                this.items.Add(setupEntry);
            }
        }
    }
}
