/*
 * Parses each child element into an ESCIElement whose comma-separated Value holds four numbers.
 * These are assigned in order to WInCorrection, WOutCorrection, EInCorrection and EOutCorrection.
 * Parsing uses invariant culture, so "1.5,-2,0,3" gives 1.5, -2, 0 and 3 on any locale.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Xml.Linq;
using System.Linq;
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class ESCIGroup : SetupGroupBase
    {
        internal override void Load(XElement loadData)
        {
            this.items.Clear();

            foreach (var item in loadData.Elements())
            {
                var values = item.Attribute("Value")!.Value.Split(',');
                if (values.Count() != 4)
                {
                    Trace.WriteLine("Setup-Error: invalid setup entry " + item.Name.LocalName);
                    continue;
                }

                var setupEntry = new ESCIElement
                {
                    Name = item.Name.LocalName,
                    Comment = item.Attribute("Comment")!.Value,
                };
                setupEntry.WInCorrection = Convert.ToDouble(values[0], NumberFormatInfo.InvariantInfo);
                setupEntry.WOutCorrection = Convert.ToDouble(values[1], NumberFormatInfo.InvariantInfo);
                setupEntry.EInCorrection = Convert.ToDouble(values[2], NumberFormatInfo.InvariantInfo);
                setupEntry.EOutCorrection = Convert.ToDouble(values[3], NumberFormatInfo.InvariantInfo);
                this.items.Add(setupEntry);
            }
        }
    }
}
