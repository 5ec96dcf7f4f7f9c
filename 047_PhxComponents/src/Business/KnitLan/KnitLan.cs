namespace Phx.Components.Business.KnitLan;

using System;
using System.Diagnostics;
using System.IO;
using FluentFTP;
using Newtonsoft.Json;
using Dalranix.Cps.Documents;

/// <summary>
/// Handles the network and file transfers between knitLAN client and knitLAN server.
/// </summary>
public class KnitLan : IKnitLanServer, IKnitLanClient
{
	/// <summary>
	/// Trace switch used for Debugging.
	/// </summary>
	public static TraceSwitch KnitLanTraceSwitch = new("KnitLan.TraceSwitch", "Trace Switch for KnitLan", "4");

	/// <summary>
	/// Replaced wholesale by the ConfigurationSerializeText setter, so the server must be restarted
	/// to pick up a new port or binding address.
	/// </summary>
	private ConfigurationBlock configuration = new();
	/// <summary>
	/// Non-null only while this side is a client. OnConnectionClosed resets it to null together
	/// with the server connection.
	/// </summary>
	private ClientConnection? activeClientConnection;

	private Server? server;
	/// <summary>
	/// Holds at most one accepted connection. FireConnectionReceived rejects a second client while
	/// this one's socket is still connected.
	/// </summary>
	private ServerConnection? activeServerConnection;

	#region IKnitLanClient Member

	/// <summary>
	/// Opens the connection to a given host
	/// If connection is already established returns error code.
	/// </summary>
	/// <param name="target">Host cname or Ip-Address</param>
	/// <param name="onlineId">The OnlineId which is used.</param>
	/// <returns>OK</returns>
	public OnlineError Open(string target, ushort onlineId)
	{
		// Only one client connection is allowed. A second Open returns an error and keeps the
		// existing connection.
		if (this.activeClientConnection != null)
		{
			return OnlineError.ecOnlineError_ClientAlreadyConnected;
		}

		try
		{
			// Set before connecting, because the OPENOK reply is checked against this id in
			// OnTelegramReceived.
			this.ServerOnlineID = onlineId;
			this.activeClientConnection = new ClientConnection();
			if (this.activeClientConnection.Connect(target, this.configuration.ServerPort))
			{
				// Handlers are attached only after a successful Connect, so a failed attempt
				// raises no events.
				this.activeClientConnection.TelegramReceived += this.OnTelegramReceived;
				this.activeClientConnection.ConnectionClosed += this.OnConnectionClosed;
			}
			else
			{
				// The failed ClientConnection is dropped here, so IsClient reports false again.
				this.activeClientConnection = null;
				return OnlineError.ecOnlineError_ConnectFailed;
			}
		}
		catch (Exception)
		{
			this.activeClientConnection = null;
			return OnlineError.ecOnlineError_ConnectFailed;
		}

		// The FTP probe uses the address the TCP connection actually reached, not the target name
		// passed in.
		string ipAddress = this.activeClientConnection.ConnectedIpAddress;
		try
		{
			// Connects once to check the FTP credentials and disconnects straight away. The TCP
			// connection stays open if this fails.
			using var ftpClient = new FtpClient($"ftp://{ipAddress}")
			{
				Credentials = new System.Net.NetworkCredential(this.configuration.FtpUserName, this.configuration.FtpPassword),
			};
			ftpClient.Connect();
			ftpClient.Disconnect();
		}
		catch (Exception)
		{
			return OnlineError.ecOnlineError_FtpConnectFailed;
		}

		return OnlineError.ecOnlineError_None;
	}

	/// <summary>
	/// Closes the connection to the host.
	/// </summary>
	public void Close()
	{
		if (this.activeClientConnection != null)
		{
			// Only the socket is closed and the reference dropped. No close telegram is sent to
			// the partner.
			this.activeClientConnection.ConnectedTcpClient?.Close();
			this.activeClientConnection = null;
		}
	}

	/// <summary>
	/// Gets a value indicating whether a connection to a host is established.
	/// </summary>
	public bool IsClient => this.activeClientConnection != null;

	/// <summary>
	/// Requests a direction command from the server.
	/// </summary>
	/// <param name="directCommand">the command string</param>
	/// <returns>OK</returns>
	public OnlineError RequestDirectCommand(string directCommand)
	{
		if (this.activeClientConnection == null)
		{
			return OnlineError.ecOnlineError_NotConnected;
		}

		// The request only queues the telegram. The answer comes back later through
		// OnTelegramReceived as a TRANSFERFILE telegram.
		return this.activeClientConnection.Write(new RequestTelegram(RequestType.ecReqTyp_Cmd, directCommand)) ? OnlineError.ecOnlineError_None : OnlineError.ecOnlineError_WriteSocketFailed;
	}

	/// <summary>
	/// Requests a Sintral file from the server.
	/// </summary>
	/// <returns>Whether the request was accepted.</returns>
	public OnlineError RequestSintral()
	{
		if (this.activeClientConnection == null)
		{
			return OnlineError.ecOnlineError_NotConnected;
		}

		return this.activeClientConnection.Write(new RequestTelegram(RequestType.ecReqTyp_Sin)) ? OnlineError.ecOnlineError_None : OnlineError.ecOnlineError_WriteSocketFailed;
	}

	/// <summary>
	/// Requests a Jacquard file from the server.
	/// </summary>
	/// <returns>Whether the request was accepted.</returns>
	public OnlineError RequestJacquard()
	{
		if (this.activeClientConnection == null)
		{
			return OnlineError.ecOnlineError_NotConnected;
		}

		return this.activeClientConnection.Write(new RequestTelegram(RequestType.ecReqTyp_Jac)) ? OnlineError.ecOnlineError_None : OnlineError.ecOnlineError_WriteSocketFailed;
	}

	/// <summary>
	/// Requests a Setup-File from the server.
	/// </summary>
	/// <returns>Whether the request was accepted.</returns>
	public OnlineError RequestSetup()
	{
		if (this.activeClientConnection == null)
		{
			return OnlineError.ecOnlineError_NotConnected;
		}

		return this.activeClientConnection.Write(new RequestTelegram(RequestType.ecReqTyp_Set)) ? OnlineError.ecOnlineError_None : OnlineError.ecOnlineError_WriteSocketFailed;
	}

	/// <summary>
	/// Requests a pattern (=sintral+jacquard+setup) from the server.
	/// </summary>
	/// <returns>Whether the request was accepted.</returns>
	public OnlineError RequestPattern()
	{
		if (this.activeClientConnection == null)
		{
			return OnlineError.ecOnlineError_NotConnected;
		}

		return this.activeClientConnection.Write(new RequestTelegram(RequestType.ecReqTyp_Pat)) ? OnlineError.ecOnlineError_None : OnlineError.ecOnlineError_WriteSocketFailed;
	}

	/// <summary>
	/// Gets or sets the configuration writen as a Json string.
	/// </summary>
	public string ConfigurationSerializeText
	{
		get => JsonConvert.SerializeObject(this.configuration);
		set
		{
			// The new configuration is not handed to an existing client connection. Only a running
			// server is restarted with it.
			this.configuration = JsonConvert.DeserializeObject<ConfigurationBlock>(value);

			if (this.server != null)
			{
				// The server holds its own reference to the old configuration block, so it is
				// rebuilt with the new one under the same online id.
				this.StopServer();
				this.StartServer(this.ServerOnlineID);
			}

			if (this.activeServerConnection != null)
			{
				// StopServer has already closed and nulled the server connection while a server
				// was running. This branch only runs when no server was enabled.
				this.activeServerConnection.Close();
			}
		}
	}

	/// <summary>
	/// Occurs when the state of the connection changed.
	/// </summary>
	public event EventHandler<ConnectionStateChangedEventArgs>? ConnectionStateChanged;

	/// <summary>
	/// Occurs when a request without file is received.
	/// </summary>
	public event EventHandler<RequestType>? RequestReceived;

	/// <summary>
	/// Occurs when a directcommand (tjf) is received.
	/// </summary>
	public event EventHandler<string>? RequestDirectCommandReceived;

	/// <summary>
	/// Occurs when a requested file is received.
	/// </summary>
	public event EventHandler<RequestFileReadyEventArgs>? RequestFileReadyReceived;

	/// <summary>
	/// Occurs when the answer to a direct command is received.
	/// </summary>
	public event EventHandler<RequestDirectCommandReadyEventArgs>? RequestDirectCommandReadyReceived;

	/// <summary>
	/// Occurs when a transferred file is received.
	/// </summary>
	public event EventHandler<TransferFileEventArgs>? TransferFileReceived;

	/// <summary>
	/// Occurs when a transfer of a binary file was successfully finished.
	/// </summary>
	public event EventHandler<OnlineError>? TransferBinaryReadyReceived;

	/// <summary>
	/// Occurs when the file transfer progress is beeing reported.
	/// </summary>
	public event EventHandler<ProgressState>? TransferPatternProgressReceived;

	/// <summary>
	/// Occurs when the server finished transfering a file.
	/// </summary>
	public event EventHandler<TransferFileReadyEventArgs>? TransferFileReadyReceived;

	/// <summary>
	/// Occurs when the client receives a unknown telegram.
	/// </summary>
	public event EventHandler<string>? UnknownReplyTelegramReceived;

	private void OnConnectionClosed(object? sender, OnlineError e)
	{
		// The sender is the Connection that closed. It is passed on to the state-change handlers.
		var connection = (Connection)sender!;

		this.ConnectionStateChanged?.Invoke(connection, new ConnectionStateChangedEventArgs(ConnectionState.ecClose));

		// Both roles are cleared, whichever one the closed connection belonged to.
		this.activeClientConnection = null;
		this.activeServerConnection = null;
	}

	/// <summary>
	/// Transfers a Sintral-File to a knitlan client/server.
	/// </summary>
	/// <param name="name">The name of the file.</param>
	/// <param name="filePath">The file-path</param>
	/// <returns>Whether the transfer was started.</returns>
	public OnlineError TransferSintral(string name, string filePath)
	{
		// The server role is checked first. On the server side a missing file is also reported to
		// the client as a failed request.
		if (this.activeServerConnection != null)
		{
			if (!File.Exists(filePath))
			{
				// The client is waiting for a TRANSFERFILE answer, so the failure is sent as one
				// with an empty name and empty content.
				this.WriteAnswerRequestFileFailed(FileType.ecFileTyp_Sin, OnlineError.ecOnlineError_FileNotFound);
				return OnlineError.ecOnlineError_FileNotFound;
			}

			var content = File.ReadAllText(filePath);
			return this.activeServerConnection.Write(new TransferFileTelegram(name, FileType.ecFileTyp_Sin, OnlineError.ecOnlineError_None, content)) ? OnlineError.ecOnlineError_None : OnlineError.ecOnlineError_WriteSocketFailed;
		}

		// The client role sends the file without notifying the partner when the file is missing.
		if (this.activeClientConnection != null)
		{
			if (!File.Exists(filePath))
			{
				return OnlineError.ecOnlineError_FileNotFound;
			}

			var content = File.ReadAllText(filePath);
			return this.activeClientConnection.Write(new TransferFileTelegram(name, FileType.ecFileTyp_Sin, OnlineError.ecOnlineError_None, content)) ? OnlineError.ecOnlineError_None : OnlineError.ecOnlineError_WriteSocketFailed;
		}

		return OnlineError.ecOnlineError_NotConnected;
	}

	/// <summary>
	/// Transfers a Jacquard-File to a knitlan client/server.
	/// </summary>
	/// <param name="name">The name of the file.</param>
	/// <param name="filePath">The file-path</param>
	/// <returns>Whether the transfer was started.</returns>
	public OnlineError TransferJacquard(string name, string filePath)
	{
		if (this.activeServerConnection != null)
		{
			if (!File.Exists(filePath))
			{
				this.WriteAnswerRequestFileFailed(FileType.ecFileTyp_Jac, OnlineError.ecOnlineError_FileNotFound);
				return OnlineError.ecOnlineError_FileNotFound;
			}

			var content = File.ReadAllText(filePath);
			return this.activeServerConnection.Write(new TransferFileTelegram(name, FileType.ecFileTyp_Jac, OnlineError.ecOnlineError_None, content)) ? OnlineError.ecOnlineError_None : OnlineError.ecOnlineError_WriteSocketFailed;
		}

		if (this.activeClientConnection != null)
		{
			if (!File.Exists(filePath))
			{
				return OnlineError.ecOnlineError_FileNotFound;
			}

			var content = File.ReadAllText(filePath);
			return this.activeClientConnection.Write(new TransferFileTelegram(name, FileType.ecFileTyp_Jac, OnlineError.ecOnlineError_None, content)) ? OnlineError.ecOnlineError_None : OnlineError.ecOnlineError_WriteSocketFailed;
		}

		return OnlineError.ecOnlineError_NotConnected;
	}

	/// <summary>
	/// Transfers a Setup-File to a knitlan client/server.
	/// </summary>
	/// <param name="name">The name of the file.</param>
	/// <param name="filePath">The file-path</param>
	/// <returns>Whether the transfer was started.</returns>
	public OnlineError TransferSetup(string name, string filePath)
	{
		if (this.activeServerConnection != null)
		{
			if (!File.Exists(filePath))
			{
				this.WriteAnswerRequestFileFailed(FileType.ecFileTyp_Set, OnlineError.ecOnlineError_FileNotFound);
				return OnlineError.ecOnlineError_FileNotFound;
			}

			var content = File.ReadAllText(filePath);
			return this.activeServerConnection.Write(new TransferFileTelegram(name, FileType.ecFileTyp_Set, OnlineError.ecOnlineError_None, content)) ? OnlineError.ecOnlineError_None : OnlineError.ecOnlineError_WriteSocketFailed;
		}

		if (this.activeClientConnection != null)
		{
			if (!File.Exists(filePath))
			{
				return OnlineError.ecOnlineError_FileNotFound;
			}

			var content = File.ReadAllText(filePath);
			return this.activeClientConnection.Write(new TransferFileTelegram(name, FileType.ecFileTyp_Set, OnlineError.ecOnlineError_None, content)) ? OnlineError.ecOnlineError_None : OnlineError.ecOnlineError_WriteSocketFailed;
		}

		return OnlineError.ecOnlineError_NotConnected;
	}

	/// <summary>
	/// Transfers a Pattern (Sintral-,Jacquard- and Setup-File) to a knitlan client/server.
	/// </summary>
	/// <param name="name">The name of the file.</param>
	/// <param name="sintralFilePath">The Sintral file-path</param>
	/// <param name="jacquardFilePath">The jacquard file-path</param>
	/// <param name="setupFilePath">The Setup file-path</param>
	/// <returns>Whether the transfer was started.</returns>
	public OnlineError TransferPattern(string name, string sintralFilePath, string jacquardFilePath, string setupFilePath)
	{
		// Pattern transfer works only from client to server. On the server side it returns
		// FileNotFound without sending anything.
		if (this.activeServerConnection != null)
		{
			return OnlineError.ecOnlineError_FileNotFound;
		}

		if (this.activeClientConnection != null)
		{
			// All three files must exist before anything is sent, so a missing file never leaves a
			// partial pattern on the partner.
			if (!File.Exists(sintralFilePath) || !File.Exists(jacquardFilePath) || !File.Exists(setupFilePath))
			{
				return OnlineError.ecOnlineError_FileNotFound;
			}

			// The parts are sent as Sintral, Jacquard and Setup in that order. The first write
			// that fails stops the sequence.
			if (!this.activeClientConnection.Write(new TransferPatternTelegram(name, FileType.ecFileTyp_Sin, OnlineError.ecOnlineError_None, File.ReadAllText(sintralFilePath))))
			{
				return OnlineError.ecOnlineError_WriteSocketFailed;
			}

			if (!this.activeClientConnection.Write(new TransferPatternTelegram(name, FileType.ecFileTyp_Jac, OnlineError.ecOnlineError_None, File.ReadAllText(jacquardFilePath))))
			{
				return OnlineError.ecOnlineError_WriteSocketFailed;
			}

			if (!this.activeClientConnection.Write(new TransferPatternTelegram(name, FileType.ecFileTyp_Set, OnlineError.ecOnlineError_None, File.ReadAllText(setupFilePath))))
			{
				return OnlineError.ecOnlineError_WriteSocketFailed;
			}

			return OnlineError.ecOnlineError_None;
		}

		return OnlineError.ecOnlineError_NotConnected;
	}

	/// <summary>
	/// Transfers a zip-File to a knitlan server.
	/// </summary>
	/// <param name="name">The name of the pattern.</param>
	/// <param name="zipFilePath">The file-path</param>
	/// <returns>Whether the transfer was started.</returns>
	public OnlineError TransferZip(string name, string zipFilePath)
	{
		// Zip upload works only from the client side. The server side returns FileNotFound.
		if (this.activeServerConnection != null)
		{
			return OnlineError.ecOnlineError_FileNotFound;
		}
		else if (this.activeClientConnection != null)
		{
			if (!File.Exists(zipFilePath))
			{
				return OnlineError.ecOnlineError_FileNotFound;
			}

			// Upload Zip-File to PCE via FTP
			string ipAddress = this.activeClientConnection.ConnectedIpAddress;
			// Connect is not wrapped in a try block here, unlike the probe in Open, so a
			// connection failure throws to the caller.
			using var client = new FtpClient($"ftp://{ipAddress}")
			{
				Credentials = new System.Net.NetworkCredential(this.configuration.FtpUserName, this.configuration.FtpPassword),
			};
			client.Connect();
			var uploaded = false;
			if (client.IsConnected)
			{
				try
				{
					// The zip is always stored under the same configured temporary directory and
					// file name. A previous upload is overwritten.
					client.SetWorkingDirectory(this.configuration.TempFtpDirectory);
				}
				catch (Exception)
				{
					return OnlineError.ecOnlineError_FtpCdFailed;
				}

				try
				{
					uploaded = client.UploadFile(zipFilePath, this.configuration.TempBinFilename, FtpRemoteExists.Overwrite) == FtpStatus.Success;
				}
				catch (Exception)
				{
					return OnlineError.ecOnlineError_FtpUploadFailed;
				}
			}
			else
			{
				return OnlineError.ecOnlineError_FtpConnectFailed;
			}

			if (uploaded)
			{
				// The telegram is sent only after the upload succeeded, so the server finds the
				// file in place when it handles the telegram.
				var req = new TransferBinaryTelegram(BinaryOperation.UploadPattern, name);
				if (!this.activeClientConnection.Write(req))
				{
					return OnlineError.ecOnlineError_WriteSocketFailed;
				}

				return OnlineError.ecOnlineError_None;
			}
			else
			{
				return OnlineError.ecOnlineError_CallFailed;
			}
		}

		return OnlineError.ecOnlineError_NotConnected;
	}

	private void OnTelegramReceived(object? sender, TelegramBase e)
	{
		var con = (Connection)sender!;

		switch (e)
		{
			case OpenTelegram:
				this.ConnectionStateChanged?.Invoke(sender, new ConnectionStateChangedEventArgs(ConnectionState.ecOpenByPartner));
				break;
			case OpenFailedTelegram telegram:
				{
					// The server already has a partner. The partner's address is passed to the
					// handlers.
					this.ConnectionStateChanged?.Invoke(sender, new ConnectionStateChangedEventArgs(ConnectionState.ecOpenFailedAlreadyConnected, null, telegram.GetConnectedIp()));
				}

				break;
			case OpenOkTelegram telegram:
				{
					// check the server-Id of knitLAN client
					if (telegram.GetKnitTPServerVersion() != TelegramBase.KnitTPServerVersion)
					{
						// IDs are different we close the connection
						con.Close();
						this.ConnectionStateChanged?.Invoke(sender, new ConnectionStateChangedEventArgs(ConnectionState.ecOpenFailedWrongVersion, null, telegram.GetKnitTPServerVersion()));
					}
					else if (telegram.GetOnlineId() != this.ServerOnlineID)
					{
						con.Close();
						this.ConnectionStateChanged?.Invoke(sender, new ConnectionStateChangedEventArgs(ConnectionState.ecOpenFailedWrongOnlineID, telegram.GetOnlineId(), null));
					}
					else
					{
						// Let's confirm it
						var ok = new OpenTelegram();
						// OPEN is sent back to confirm the handshake. The server side raises
						// ecOpenByPartner when it receives it.
						con.Write(ok);
						this.ConnectionStateChanged?.Invoke(sender, new ConnectionStateChangedEventArgs(ConnectionState.ecOpenOk));
					}
				}

				break;
			case RequestTelegram telegram:
				{
					var requestType = telegram.GetRequestType();
					switch (requestType)
					{
						// These request types carry no parameter and are forwarded only by their
						// type. Request types not listed here are dropped.
						case RequestType.ecReqTyp_Sin:
						case RequestType.ecReqTyp_Jac:
						case RequestType.ecReqTyp_Set:
						case RequestType.ecReqTyp_Pat:
						case RequestType.ecReqTyp_Lib:
						case RequestType.ecReqTyp_Ord:
						case RequestType.ecReqTyp_Seq:
						case RequestType.ecReqTyp_Sel:
						case RequestType.ecReqTyp_Ylc5:
							this.RequestReceived?.Invoke(sender, telegram.GetRequestType());
							break;
						case RequestType.ecReqTyp_Cmd:
							this.RequestDirectCommandReceived?.Invoke(sender, telegram.GetParam());
							break;
						default:
							break;
					}
				}

				break;
			case TransferFileTelegram telegram:
				{
					// GetTempPath ends with a directory separator, so the file name can be
					// appended directly.
					var tmpPath = Path.GetTempPath();
					var fileName = telegram.GetFileName();

					var error = telegram.GetError();

					// create a temp file
					if (error == OnlineError.ecOnlineError_None)
					{
						// The file name comes from the partner. IsInsideTempPath rejects names
						// that resolve outside the temp directory, such as "..\x".
						tmpPath += fileName;
						try
						{
							if (IsInsideTempPath(tmpPath))
							{
								File.WriteAllText(tmpPath, telegram.GetContent());
							}
							else
							{
								error = OnlineError.ecOnlineError_CreateTmpFile;
							}
						}
						catch (Exception)
						{
							error = OnlineError.ecOnlineError_CreateTmpFile;
						}
					}

					// On the client this is the answer to a request. On the server it is a file
					// the client pushed.
					if (this.IsClient)
					{
						if (telegram.GetFileType() == FileType.ecFileTyp_Cmd)
						{
							this.RequestDirectCommandReadyReceived?.Invoke(sender, new RequestDirectCommandReadyEventArgs(error, tmpPath));
						}
						else
						{
							// If writing the temp file failed, the error code is forwarded and the
							// path may point to no file.
							this.RequestFileReadyReceived?.Invoke(sender, new RequestFileReadyEventArgs(telegram.GetFileType(), telegram.GetFileName(), error, tmpPath));
						}
					}
					else
					{
						this.TransferFileReceived?.Invoke(sender, new TransferFileEventArgs(telegram.GetFileType(), telegram.GetFileName(), error, tmpPath));
					}
				}

				break;
			case TransferPatternTelegram telegram:
				{
					var fileType = telegram.GetFileType();
					// Failed pattern requests, and any error telegram, are dropped here without
					// raising an event.
					if (telegram.GetError() != OnlineError.ecOnlineError_None)
					{
						break;
					}

					var tmpPath = Path.GetTempPath();
					var name = telegram.GetPatternName();
					// Any file type other than Sin or Jac is stored as ".set".
					if (fileType == FileType.ecFileTyp_Sin)
					{
						name += ".sin";
					}
					else if (fileType == FileType.ecFileTyp_Jac)
					{
						name += ".jac";
					}
					else
					{
						name += ".set";
					}

					tmpPath += name;
					var content = telegram.GetContent();
					// Empty content is skipped, so an empty part never overwrites an earlier temp
					// file of the same name.
					if (string.IsNullOrEmpty(content))
					{
						break;
					}

					if (!IsInsideTempPath(tmpPath))
					{
						break;
					}

					// No event is raised per pattern part, and write failures are not caught here.
					File.WriteAllText(tmpPath, content);
				}

				break;
			case ActionReadyTelegram telegram:
				{
					this.TransferFileReadyReceived?.Invoke(sender, new TransferFileReadyEventArgs(telegram.GetFileType(), telegram.GetError()));
				}

				break;
			case TransferPatternProgressTelegram telegram:
				{
					this.TransferPatternProgressReceived?.Invoke(sender, telegram.GetProgressState());
				}

				break;
			case TransferBinaryTelegram:
				break;
			case TransferBinaryReadyTelegram telegram:
				this.TransferBinaryReadyReceived?.Invoke(sender, telegram.GetError());
				break;
			case UnknownTelegram:
				break;
			case UnknownReplyTelegram telegram:
				{
					this.UnknownReplyTelegramReceived?.Invoke(
						sender,
						telegram.GetUnknownTelegramName());
				}

				break;
			default:
				break;
		}
	}
	/// <summary>
	/// Returns true only for a path strictly below the temp directory. The temp directory itself is
	/// rejected.
	/// </summary>
	private static bool IsInsideTempPath(string path)
	{
		var basePath = Path.GetFullPath(Path.GetTempPath());
		// A trailing separator is added so that a sibling such as "/tmpx/a" does not pass the
		// prefix test against "/tmp".
		if (!basePath.EndsWith(Path.DirectorySeparatorChar))
		{
			basePath += Path.DirectorySeparatorChar;
		}

		var fullPath = Path.GetFullPath(path);
		return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.Ordinal);
	}
	#endregion IKnitLanClient Member

	#region IKnitLanServer Member
	/// <summary>
	/// Starts the Server to accept a client connections
	/// </summary>
	/// <param name="serverOnlineID">Id of the knitLAN server.</param>
	/// <returns>Whether the start was successfull</returns>
	public bool StartServer(ushort serverOnlineID)
	{
		this.server = new Server(this.configuration, this);
		this.ServerOnlineID = serverOnlineID;
		var ret = this.server.Start();

		return ret;
	}

	/// <summary>
	/// Stops knitLAN server from accepting client connections.
	/// </summary>
	public void StopServer()
	{
		if (this.server != null)
		{
			this.server.Stop();
		}

		this.server = null;

		if (this.activeServerConnection != null)
		{
			this.activeServerConnection.Close();
			this.activeServerConnection = null;
		}
	}

	/// <summary>
	/// Gets a value indicating whether knitLAN is a server and accepted a connection.
	/// </summary>
	public bool IsServer => this.activeServerConnection != null;

	/// <summary>
	/// Gets a value indicating whether knitLAN is listener for connections.
	/// </summary>
	public bool IsServerEnabled => this.server != null;

	/// <summary>
	/// Gets or sets the knitLAN server id.
	/// </summary>
	public ushort ServerOnlineID { get; set; }

	/// <summary>
	/// Writes the answer to request of a direct command to the client.
	/// </summary>
	/// <param name="filepath">The file path.</param>
	/// <returns>OK</returns>
	public OnlineError WriteAnswerDirectCommand(string filepath)
	{
		if (this.activeServerConnection == null)
		{
			return OnlineError.ecOnlineError_NotConnected;
		}

		if (!File.Exists(filepath))
		{
			return OnlineError.ecOnlineError_FileNotFound;
		}

		var content = string.Empty;
		try
		{
			content = File.ReadAllText(filepath);
		}
		catch (Exception)
		{
			return OnlineError.ecOnlineError_FileRead;
		}

		// Empty content counts as a read failure, so an empty file is never sent as an answer.
		return string.IsNullOrEmpty(content)
			? OnlineError.ecOnlineError_FileRead
			: this.activeServerConnection.Write(new TransferFileTelegram(Path.GetFileName(filepath), FileType.ecFileTyp_Cmd, OnlineError.ecOnlineError_None, content))
			? OnlineError.ecOnlineError_None
			: OnlineError.ecOnlineError_WriteSocketFailed;
	}

	/// <summary>
	/// Writes to the client that server can't answer a direct command request.
	/// </summary>
	/// <param name="fileType">Type of the file.</param>
	/// <param name="onlineError">The online error.</param>
	/// <returns>OK</returns>
	public OnlineError WriteAnswerRequestFileFailed(FileType fileType, OnlineError onlineError)
	{
		if (this.activeServerConnection == null)
		{
			return OnlineError.ecOnlineError_NotConnected;
		}

		// An empty name and empty content with an error code is the failure form of TRANSFERFILE.
		// The receiver skips writing a file when the error is set.
		return this.activeServerConnection.Write(new TransferFileTelegram(string.Empty, fileType, onlineError, string.Empty))
			? OnlineError.ecOnlineError_None
			: OnlineError.ecOnlineError_WriteSocketFailed;
	}

	/// <summary>
	/// Writes to the client that the server finished transfering the corresponding file.
	/// </summary>
	/// <param name="fileType">Type of the file.</param>
	/// <param name="onlineError">The online error.</param>
	/// <returns>OK</returns>
	public OnlineError WriteAnswerTransferFileReady(FileType fileType, OnlineError onlineError)
	{
		return this.activeServerConnection != null ? this.activeServerConnection.Write(new ActionReadyTelegram(fileType, onlineError)) ? OnlineError.ecOnlineError_None : OnlineError.ecOnlineError_WriteSocketFailed : OnlineError.ecOnlineError_NotConnected;
	}

	/// <summary>
	/// Writes to the client that server can't answer a direct pattern request.
	/// </summary>
	/// <param name="onlineError">The online error.</param>
	/// <returns>OK</returns>
	public OnlineError WriteAnswerRequestPatternFailed(OnlineError onlineError)
	{
		if (this.activeServerConnection == null)
		{
			return OnlineError.ecOnlineError_NotConnected;
		}

		return this.activeServerConnection.Write(new TransferPatternTelegram(string.Empty, FileType.ecFileTyp_Pat, onlineError, string.Empty))
			? OnlineError.ecOnlineError_None
			: OnlineError.ecOnlineError_WriteSocketFailed;
	}

	internal void FireConnectionReceived(ServerConnection connection)
	{
		// A connection that has dropped without a close event is replaced rather than blocking new
		// clients forever.
		if (this.activeServerConnection != null && this.activeServerConnection.ConnectedTcpClient.Connected)
		{
			// Indicate to Client that only one connection is allowed at once!
			var telegram = new OpenFailedTelegram(this.activeServerConnection.ConnectedTcpClient.Client.RemoteEndPoint!.ToString()!);
			connection.Write(telegram);
			connection.ConnectedTcpClient.Close();
		}
		else
		{
			// Establish connection
			var telegram = new OpenOkTelegram(this.ServerOnlineID);
			connection.Write(telegram);
			this.activeServerConnection = connection;
			// The server connection subscribes to ConnectionClosed here, like the client
			// connection in Open.
			this.activeServerConnection.TelegramReceived += this.OnTelegramReceived;
			this.activeServerConnection.ConnectionClosed += this.OnConnectionClosed;
		}
	}

	#endregion IKnitLanServer Member

}
