/*
 * Report header with editor, machine, title and version strings, filled from technic state and
 * stored as XML.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

public interface IHeader
{
    string Date { get; set; }
    string Time { get; set; }
    /// <summary>
    /// Date and time are kept as separate strings, while this method returns a single DateTime.
    /// </summary>
    DateTime DateAndTime();
    string Editor { get; set; }
    string McName { get; set; }
    string McSerialNo { get; set; }
    string Title { get; set; }
    string Version { get; set; }
    void Fill(ITechnicStateData state);

    void WriteXml(XElement node);

    void ReadXml(XmlReader reader);
}
