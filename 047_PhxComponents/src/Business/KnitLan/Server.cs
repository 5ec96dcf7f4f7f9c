namespace Phx.Components.Business.KnitLan;

using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// KnitLAN Server which opens a listener for client connection
/// </summary>
internal class Server
{
	private readonly ConfigurationBlock configuration;
	private readonly KnitLan knitLan;

	private TcpListener? listener;
	private Thread? listenThread;
	private bool isRunning;

	public Server([System.Diagnostics.CodeAnalysis.NotNull] ConfigurationBlock configuration, [System.Diagnostics.CodeAnalysis.NotNull] KnitLan knitLan)
	{
		this.configuration = configuration;
		this.knitLan = knitLan;
	}

	/// <summary>
	/// Starts the knitLAN server.
	/// </summary>
	/// <returns>Whether the server was successfully started.</returns>
	public bool Start()
	{
		// Explicitly define the binding address and port
		IPAddress bindingAddress = configuration.ServerBindingAddress;
		int port = configuration.ServerPort;

		// Binding uses the configured address, so the listener may be reachable only on one
		// interface.
		this.listener = new TcpListener(bindingAddress, port);
		this.listener.Start();
		this.isRunning = true;

		listenThread = new Thread(ListenForClients)
		{
			IsBackground = true
		};
		listenThread.Start();

		return true;
	}

	/// <summary>
	/// Stops the knitLAN server from listening
	/// </summary>
	public void Stop()
	{
		this.isRunning = false;
		// Stop unblocks AcceptTcpClient with a SocketException. The loop exits because isRunning
		// is already false. Calling Stop before Start throws.
		this.listener!.Stop();
	}

	private void ListenForClients()
	{
		while (this.isRunning)
		{
			try
			{
				var client = this.listener!.AcceptTcpClient();
				Console.WriteLine("Client verbunden per " + client.Client.RemoteEndPoint!.ToString());

				var thread = new Thread(this.HandleClient)
				{
					IsBackground = true
				};
				// Each accepted client gets its own background thread, so a blocking Read never
				// stalls the accept loop.
				thread.Start(client);
			}
			catch (SocketException)
			{
				// A socket error while still running is ignored and accepting continues.
				if (!this.isRunning)
				{
					break;
				}
			}
		}
	}

	private void HandleClient(object? obj)
	{
		var client = (TcpClient)obj!;

		var connection = new ServerConnection(client, this.configuration);
		// The connection is registered with KnitLan before reading starts, so the first received
		// telegram already has a handler.
		this.knitLan.FireConnectionReceived(connection);
		connection.Read(null);
	}
}
