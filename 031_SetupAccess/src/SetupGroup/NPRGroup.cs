/*
 * Reads entries whose Value holds four comma-separated numbers and stores them as FrontLeft,
 * BackLeft, FrontRight and BackRight, in that order. For example, "1,2,3,4" sets FrontLeft to 1
 * and BackRight to 4.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Xml.Linq;
using System.Linq;
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class NPRGroup : SetupGroupBase
    {
        internal override void Load(XElement loadData)
        {
            this.items.Clear();

            foreach (var item in loadData.Elements())
            {
                // Anything other than exactly four fields is traced and skipped, including an
                // empty Value, which splits into one field. Missing attributes or non-numeric
                // fields throw instead.
                var values = item.Attribute("Value")!.Value.Split(',');
                if (values.Count() != 4)
                {
                    Trace.WriteLine("Setup-Error: invalid setup entry " + item.Name.LocalName);
                    continue;
                }

                var setupEntry = new NPRElement
                {
                    Name = item.Name.LocalName,
                    Comment = item.Attribute("Comment")!.Value,
                };
                setupEntry.FrontLeft = Convert.ToDouble(values[0], NumberFormatInfo.InvariantInfo);
                setupEntry.BackLeft = Convert.ToDouble(values[1], NumberFormatInfo.InvariantInfo);
                setupEntry.FrontRight = Convert.ToDouble(values[2], NumberFormatInfo.InvariantInfo);
                setupEntry.BackRight = Convert.ToDouble(values[3], NumberFormatInfo.InvariantInfo);
                this.items.Add(setupEntry);
            }
        }
    }
}
