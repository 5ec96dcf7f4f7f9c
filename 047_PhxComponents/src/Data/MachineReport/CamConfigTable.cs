/*
 * Collects the cam functions the machine data allows for each knitting system, needle bed and
 * carriage direction, and the non-standard cam modifications in use. It writes and reads them as
 * the camConfig tree. Fill walks the machine data and adds an item only where cam functions exist.
 * Modification names go into a per-system set that Fill, WriteXml and ReadXml share. WriteXml
 * groups items by system and bed. ReadXml remembers the last system and bed element it saw and
 * attaches each left or right element to that pair.
 */
using System.Collections;
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// The cams of the machine as configured for the pattern: per knitting system, needle bed and
/// carriage direction the needle actions it can carry out, and per system its cam modifications
/// other than the standard. Written as a "camConfig" element with one "system" element per system,
/// one "bed" element per bed and its actions under "left" (the carriage moving to the left) and
/// "right".
/// </summary>
internal class CamConfigTable : ICamConfigTable
{
    private readonly List<ICamConfigItem> table = [];

    public IEnumerable<ICamConfigItem> Items => table;

    /// <summary>
    /// Keyed by system; the HashSet keeps each modification name once per system, however many beds
    /// and directions report it.
    /// </summary>
    public Dictionary<IControlDataEnums.KnittingSystem, HashSet<string>> CamModifictionsForSystem { get; set; } = [];

    public IEnumerator<ICamConfigItem> GetEnumerator() => table.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Add(ICamConfigItem item) => table.Add(item);

    public void Fill(ITechnicStateData state)
    {
        var attrib = state.SinglePattern.Order.PatternCollection.MachineData.Attrib;
        // Four needle beds add the two auxiliary beds; any other count is treated as front and
        // rear only.
        var beds = attrib.NeedleBed.Count == 4
            ? new[] { IControlDataEnums.NeedleBed.Front, IControlDataEnums.NeedleBed.Rear, IControlDataEnums.NeedleBed.AuxFront, IControlDataEnums.NeedleBed.AuxRear }
            : new[] { IControlDataEnums.NeedleBed.Front, IControlDataEnums.NeedleBed.Rear };
        // Runs from S1 upward and stops at S6 or once the system's number exceeds the machine's
        // SysCount, whichever comes first.
        for (var system = IControlDataEnums.KnittingSystem.S1; system <= IControlDataEnums.KnittingSystem.S6 && (int) system <= attrib.System.SysCount; system++)
        {
            foreach (var bed in beds)
            {
                foreach (var direction in new[] { CarriageDirection.RightToLeft, CarriageDirection.LeftToRight })
                {
                    var camFunctions = attrib.CamFunction.PossibleCamFunctions(system, bed, direction);
                    // A pair with no possible cam functions, or a null list, gets no item and is
                    // not written.
                    if (camFunctions is { Count: > 0 })
                        Add(new CamConfigItem { SysNum = system, NeedleBedType = bed, Side = direction, CamFunctions = camFunctions });

                    var camModifications = attrib.CamModification.UsedCamModifications(system, bed, direction);
                    // A null result counts as empty and the standard modification is left out, so
                    // a system with only standard cams gets no entry.
                    foreach (var camModification in camModifications?.Where(e => e != CamModification.Standard) ?? [])
                    {
                        if (!CamModifictionsForSystem.TryGetValue(system, out var names))
                            CamModifictionsForSystem[system] = names = [];
                        names.Add(camModification.ToString());
                    }
                }
            }
        }
    }

    public void WriteXml(XElement parentNode)
    {
        var element = new XElement("camConfig");
        parentNode.Add(element);
        // Every system that has items or modifications gets one system element, in ascending
        // order; a system with only modifications gets no bed elements.
        foreach (var system in table.Select(e => e.SysNum).Concat(CamModifictionsForSystem.Keys).Distinct().OrderBy(e => e))
        {
            var systemElement = new XElement("system", new XAttribute("id", (int) system));
            element.Add(systemElement);
            // Beds appear in the order their first item was added, and items keep their insertion
            // order within each bed.
            foreach (var bedItems in table.Where(e => e.SysNum == system).GroupBy(e => e.NeedleBedType))
            {
                var bedElement = new XElement("bed", new XAttribute("type", bedItems.Key.ToString().ToLower()));
                systemElement.Add(bedElement);
                foreach (var item in bedItems)
                {
                    // A right-to-left carriage move is written as left and anything else as right;
                    // ReadXml maps the names back the same way.
                    var sideElement = new XElement(item.Side == CarriageDirection.RightToLeft ? "left" : "right");
                    bedElement.Add(sideElement);
                    item.WriteXml(sideElement);
                }
            }

            if (CamModifictionsForSystem.TryGetValue(system, out var names))
            {
                foreach (var name in names)
                    systemElement.Add(new XElement("camModification", name));
            }
        }
    }

    public void ReadXml(XmlReader reader)
    {
        // System and bed carry over between elements: each left or right element takes the last
        // ones read, and a new system element does not reset the bed.
        var system = IControlDataEnums.KnittingSystem.None;
        var bed = IControlDataEnums.NeedleBed.Undefined;
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "camConfig", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType != XmlNodeType.Element)
                continue;
            switch (reader.Name.ToLowerInvariant())
            {
                case "system":
                    // A missing or non-numeric id gives None.
                    system = int.TryParse(reader.GetAttribute("id"), out var id) ? (IControlDataEnums.KnittingSystem) id : IControlDataEnums.KnittingSystem.None;
                    break;
                case "bed":
                    bed = Enum.TryParse(reader.GetAttribute("type"), true, out IControlDataEnums.NeedleBed needleBed) ? needleBed : IControlDataEnums.NeedleBed.Undefined;
                    break;
                case "left":
                case "right":
                    var item = new CamConfigItem
                    {
                        SysNum = system,
                        NeedleBedType = bed,
                        Side = reader.Name == "left" ? CarriageDirection.RightToLeft : CarriageDirection.LeftToRight,
                        CamFunctions = []
                    };
                    // An empty side element still adds an item, with no cam functions.
                    if (!reader.IsEmptyElement)
                        item.ReadXml(reader);
                    Add(item);
                    break;
                case "cammodification":
                    if (reader.IsEmptyElement)
                        break;
                    _ = reader.Read();
                    if (!CamModifictionsForSystem.TryGetValue(system, out var names))
                        CamModifictionsForSystem[system] = names = [];
                    names.Add(reader.ReadContentAsString());
                    break;
            }
        }
    }
}
