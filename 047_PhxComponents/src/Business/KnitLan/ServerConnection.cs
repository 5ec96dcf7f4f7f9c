using System.Net.Sockets;
using Dalranix.Cps.Documents;

namespace Phx.Components.Business.KnitLan;

/// <summary>
/// The server side of a knitLAN connection: a client the Server accepted. The Server's thread for
/// this client reads its telegrams (Read).
/// </summary>
public class ServerConnection : Connection
{
	public ServerConnection(TcpClient client, ConfigurationBlock configuration)
		: base(client)
	{
	}
}
