using System.Globalization;
using System.Xml;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

/// <summary>
/// The tandem mode the knit program runs in, as the knit program's MachineData section gives it: no
/// tandem when the machine's tandem is off, asynchronous when a comb or the clamp is used, else
/// synchronous; with the coupling width. Nothing is written without tandem.
/// </summary>
internal class Tandem : ITandem
{
    public TandemMode Mode { get; set; }
    public double CouplingWidth { get; set; }

    public void Fill(ITechnicStateData state)
    {
        var tandem = state.SinglePattern.Order.PatternCollection.MachineData.Attrib.Tandem;
        var configurationData = state.SinglePattern.Configuration;
        if (!tandem.IsEnabled)
        {
            Mode = TandemMode.Undef;
            return;
        }

        Mode = configurationData.CombUsage != CombUsage.None || configurationData.UseClamp ? TandemMode.Asynchron : TandemMode.Synchron;
        CouplingWidth = tandem.CouplingWidth;
    }

    public void WriteXml(XElement parentNode)
    {
        if (Mode == TandemMode.Undef)
            return;
        parentNode.Add(new XElement("tandem",
            new XElement("mode", Mode.ToString().ToLower()),
            new XElement("couplingWidth", CouplingWidth.ToString(NumberFormatInfo.InvariantInfo))));
    }

    public void ReadXml(XmlReader reader)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.EndElement && string.Compare(reader.Name, "tandem", StringComparison.InvariantCultureIgnoreCase) == 0)
                break;
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                continue;
            var name = reader.Name.ToLowerInvariant();
            _ = reader.Read();
            if (name == "mode")
                Mode = Enum.TryParse(reader.ReadContentAsString(), true, out TandemMode mode) ? mode : TandemMode.Undef;
            else if (name == "couplingwidth")
                CouplingWidth = reader.ReadContentAsDouble();
        }
    }
}
