using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dalranix.Cps.Documents;

namespace Phx.Components.Business.KnitLan;

/// <summary>
/// The client side of a knitLAN connection. Reading starts on a background thread when the first
/// TelegramReceived handler is attached, so the server's OPENOK cannot arrive before KnitLan.Open
/// listens for it.
/// </summary>
public class ClientConnection : Connection
{
	private Thread? readThread;

	public ClientConnection()
		: base(new TcpClient())
	{
	}

	/// <summary>
	/// The address the connection reached, e.g. "127.0.0.1".
	/// </summary>
	public string ConnectedIpAddress { get; private set; } = string.Empty;

	/// <summary>
	/// Connects to the server; false when nobody accepts at the target and port.
	/// </summary>
	public bool Connect(string target, int port)
	{
		try
		{
			this.ConnectedTcpClient.Connect(target, port);
		}
		catch (SocketException)
		{
			return false;
		}

		this.ConnectedIpAddress = ((IPEndPoint)this.ConnectedTcpClient.Client.RemoteEndPoint!).Address.ToString();
		return true;
	}

	protected override void OnTelegramReceivedAttached()
	{
		if (this.readThread == null)
		{
			this.readThread = new Thread(this.Read) { IsBackground = true };
			this.readThread.Start();
		}
	}
}
