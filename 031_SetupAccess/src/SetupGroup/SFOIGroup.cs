/*
 * Loads SFOI entries whose names must contain exactly one hyphen, as in "SFOI3-2", the form
 * Setup.GetSFOIElement builds. Value holds four comma-separated fields. An empty field means no
 * value for the three tensions and 1 for the feed-wheel tension.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Xml.Linq;
using System.Linq;
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class SFOIGroup : SetupGroupBase
    {
        internal override void Load(XElement loadData)
        {
            this.items.Clear();

            foreach (var item in loadData.Elements())
            {
                var name = item.Name.LocalName.Split('-');
                var values = item.Attribute("Value")!.Value.Split(',');
                if (name.Count() != 2 || values.Count() != 4)
                {
                    Trace.WriteLine("Setup-Error: invalid setup entry " + item.Name.LocalName);
                    continue;
                }

                var setupEntry = new SFOIElement
                {
                    Name = item.Name.LocalName,
                    Comment = item.Attribute("Comment")!.Value,
                };
                // For "12.5,,3," the split gives four fields, so WorkTension is 12.5, LowerTension
                // null, PendulumTension 3 and FeedWheelTension 1.
                setupEntry.WorkTension = values[0].Length == 0 ? null : Convert.ToDouble(values[0], NumberFormatInfo.InvariantInfo);
                setupEntry.LowerTension = values[1].Length == 0 ? null : Convert.ToDouble(values[1], NumberFormatInfo.InvariantInfo);
                setupEntry.PendulumTension = values[2].Length == 0 ? null : Convert.ToDouble(values[2], NumberFormatInfo.InvariantInfo);
                setupEntry.FeedWheelTension = values[3].Length == 0 ? 1 : Convert.ToInt32(values[3]);
                // BackCorr is optional. When it is absent, TensionReturnCorrection is not
                // assigned; when it is empty, the property becomes null.
                var backCorrection = item.Attribute("BackCorr");
                if (backCorrection != null)
                {
                    setupEntry.TensionReturnCorrection = backCorrection.Value.Length == 0 ? null : Convert.ToInt32(backCorrection.Value);
                }

                this.items.Add(setupEntry);
            }
        }
    }
}
