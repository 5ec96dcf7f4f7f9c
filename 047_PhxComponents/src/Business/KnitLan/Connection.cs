using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Phx.Components.Business.KnitLan;

namespace Dalranix.Cps.Documents;

/// <summary>
/// One knitLAN TCP connection. Telegrams go over it as blocks: a 4-byte little-endian length that
/// counts itself, then the telegram's UTF-16LE text ending in '\0' (TelegramBase.CreateBuffer).
/// Read receives blocks until the partner closes, and raises TelegramReceived for each one and
/// ConnectionClosed when the partner ends the connection or a read fails; a close from this side
/// raises no ConnectionClosed.
/// </summary>
public abstract class Connection
{
	private readonly object writeLock = new();
	private EventHandler<TelegramBase>? telegramReceived;

	protected Connection(TcpClient tcpClient)
	{
		this.ConnectedTcpClient = tcpClient;
	}

	public TcpClient ConnectedTcpClient { get; }

	public event EventHandler<TelegramBase>? TelegramReceived
	{
		add
		{
			this.telegramReceived += value;
			this.OnTelegramReceivedAttached();
		}

		remove => this.telegramReceived -= value;
	}

	public event EventHandler<OnlineError>? ConnectionClosed;

	/// <summary>
	/// Sends the telegram's buffer; false when the socket cannot be written.
	/// </summary>
	public bool Write(TelegramBase telegram)
	{
		try
		{
			lock (this.writeLock)
			{
				var stream = this.ConnectedTcpClient.GetStream();
				stream.Write(telegram.TelegramBuffer!, 0, telegram.TelegramBuffer!.Length);
				stream.Flush();
			}

			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Receives telegrams on the calling thread until the connection ends.
	/// </summary>
	public void Read(object? state)
	{
		var error = OnlineError.ecOnlineError_None;
		try
		{
			var stream = this.ConnectedTcpClient.GetStream();
			var sizeBuffer = new byte[4];
			while (ReadBlock(stream, sizeBuffer))
			{
				var block = new byte[BitConverter.ToInt32(sizeBuffer, 0) - 4];
				if (!ReadBlock(stream, block))
				{
					break;
				}

				// A text without ';' names no telegram and is skipped.
				var text = Encoding.Unicode.GetString(block);
				if (text.IndexOf(';') >= 0)
				{
					this.telegramReceived?.Invoke(this, TelegramBase.Parse(text));
				}
			}
		}
		catch (Exception)
		{
			error = OnlineError.ecOnlineError_ReadSocketFailed;
		}

		if (!this.IsClosedHere)
		{
			this.ConnectionClosed?.Invoke(this, error);
		}
	}

	/// <summary>
	/// Closes the socket without telling the partner.
	/// </summary>
	public void Close()
	{
		this.ConnectedTcpClient.Close();
	}

	/// <summary>
	/// Called each time a TelegramReceived handler is attached.
	/// </summary>
	protected virtual void OnTelegramReceivedAttached()
	{
	}

	/// <summary>
	/// True once this side closed the socket, by Close or by closing ConnectedTcpClient.
	/// </summary>
	private bool IsClosedHere => this.ConnectedTcpClient.Client == null || !this.ConnectedTcpClient.Client.Connected;

	/// <summary>
	/// Fills the buffer; false when the partner closed the connection first.
	/// </summary>
	private static bool ReadBlock(Stream stream, byte[] buffer)
	{
		var count = 0;
		while (count < buffer.Length)
		{
			var read = stream.Read(buffer, count, buffer.Length - count);
			if (read == 0)
			{
				return false;
			}

			count += read;
		}

		return true;
	}
}
