/*
 * Holds online connection settings (type, network name, address, number) with a DataChanged event
 * keyed by OnlineProperties.
 */
namespace Phx.Components.Data.PatternData.Machine;

public interface IMcAttribOnline : IDataContractRef
{
  event EventHandler<EventArgs<OnlineProperties>> DataChanged;
  OnlineType Type { get; set; }
  string NetworkName { get; set; }
  string IpAddr { get; set; }
  int SelanNumber { get; set; }
  void CopyTo(IMcAttribOnline destination);
}
