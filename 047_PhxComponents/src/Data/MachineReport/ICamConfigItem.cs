/*
 * Cam setup for one combination of knitting system, needle bed and carriage direction, holding the
 * read-only list of system functions used there; it is written to and read from XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface ICamConfigItem
{
    IControlDataEnums.KnittingSystem SysNum { get; set; }
    IControlDataEnums.NeedleBed NeedleBedType { get; set; }
    CarriageDirection Side { get; set; }

    IReadOnlyList<SysFunction> CamFunctions { get; set; }

    void WriteXml(XElement parentNode);

    void ReadXml(XmlReader reader);
}
