/*
 * Collects the presser foot types a machine can have mounted and writes or reads them as a
 * "presserFoot" list of "type" elements. Fill maps machine type IDs to PresserFootType. WriteXml
 * turns those into names whose form depends on MachineReport.UsedVersion, and ReadXml maps names
 * back.
 */
#region Using Directives

using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

#endregion

namespace Phx.Components.Data.MachineReport;

internal class Presserfoot : IPresserfoot
{
    public List<PresserFootType> PresserFoot { get; set; }

    public Presserfoot()
    {
        PresserFoot = new();
    }

    /// <summary>
    /// Appends one entry per possible mounted type ID without clearing the list, so a second call
    /// adds the entries again. IDs not listed below become NoPresserFoot.
    /// </summary>
    public void Fill(ITechnicStateData state)
    {
        foreach (var footType in state.SinglePattern.Order.PatternCollection.MachineData.Attrib.PresserFoot
                    .PossibleMountedTypeIDs())
        {
            PresserFoot.Add(footType switch
            {
                Data.PatternData.Machine.PresserFootTypeId.Type_FlacheNut => PresserFootType.Flat_Nut,
                Data.PatternData.Machine.PresserFootTypeId.Type_UNut => PresserFootType.U_Nut,
                Data.PatternData.Machine.PresserFootTypeId.Type_AbweiserLinks => PresserFootType.Deflecting_Left,
                Data.PatternData.Machine.PresserFootTypeId.Type_AbweiserRechts => PresserFootType.Deflecting_Right,
                Data.PatternData.Machine.PresserFootTypeId.Type_Ketteln => PresserFootType.BindOff,
                Data.PatternData.Machine.PresserFootTypeId.Type_S => PresserFootType.TCS,
                Data.PatternData.Machine.PresserFootTypeId.Type10 => PresserFootType.Type_10,
                _ => PresserFootType.NoPresserFoot
            });
        }
    }

    public void WriteXml(XElement parentNode)
    {
        if (PresserFoot.Count == 0)
        {
            return;
        }

        // A list that is empty or holds only NoPresserFoot writes nothing at all.
        if (PresserFoot.TrueForAll(e => e == PresserFootType.NoPresserFoot))
        {
            return;
        }

        var element = new XElement("presserFoot");

        foreach (var presserFootType in PresserFoot)
        {
            if (presserFootType == PresserFootType.NoPresserFoot)
            {
                continue;
            }

            // For version 1.0 only TCS is written, under the name "S"; every other type is dropped
            // there, so a list without TCS produces no element.
            if (MachineReport.UsedVersion == MachineReport.Version_1_0)
            {
                if (presserFootType == PresserFootType.TCS)
                {
                    element.Add(new XElement("type", "S"));
                }
            }
            else
            {
                var type = presserFootType switch
                {
                    PresserFootType.Flat_Nut => "Flat_Nut",
                    PresserFootType.U_Nut => "U_Nut",
                    PresserFootType.Deflecting_Left => "Deflecting_Left",
                    PresserFootType.Deflecting_Right => "Deflecting_Right",
                    PresserFootType.BindOff => "BindOff",
                    PresserFootType.TCS => "TCS",
                    PresserFootType.Type_10 => "10",
                    _ => null
                };

                if (!string.IsNullOrEmpty(type))
                {
                    element.Add(new XElement("type", type));
                }
            }
        }

        // Attaching the element only at the end keeps an empty presserFoot element out of the
        // output.
        if (element.HasElements)
        {
            parentNode.Add(element);
        }
    }

    /// <summary>
    /// Appends to the existing list rather than replacing it. Names are matched after lower-casing,
    /// so "TCS" and "tcs" both map to TCS. Anything unknown, including the "S" written for version
    /// 1.0, becomes NoPresserFoot.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            var nodeType = reader.NodeType;

            if (nodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "presserFoot", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                break;
            }

            if (nodeType == XmlNodeType.Element && !reader.IsEmptyElement)
            {
                if (string.Compare("type", reader.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    _ = reader.Read();
                    PresserFoot.Add(reader.ReadContentAsString().ToLower() switch
                    {
                        "flat_nut" => PresserFootType.Flat_Nut,
                        "u_nut" => PresserFootType.U_Nut,
                        "deflecting_left" => PresserFootType.Deflecting_Left,
                        "deflecting_right" => PresserFootType.Deflecting_Right,
                        "bindoff" => PresserFootType.BindOff,
                        "tcs" => PresserFootType.TCS,
                        "10" => PresserFootType.Type_10,
                        _ => PresserFootType.NoPresserFoot
                    });
                }
            }
        }
    }
}
