/*
 * Root report holding a header, pattern data and two machine data sections, filled from technic
 * state and saved to or loaded from a file given by name.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.MachineReport;

[Guid("C9DE95C5-F660-4F3C-BBF5-C0B7A9C0B675")]
public interface IMachineReport
{
    IHeader Header { get; }

    IPattern Pattern { get; }

    IMcData McDataRequirement { get; }

    IMcData McDataDescription { get; }

    void ReadXml([NotNull] string filename);

    void WriteXml([NotNull] string filename);

    void Fill(ITechnicStateData state);
}
