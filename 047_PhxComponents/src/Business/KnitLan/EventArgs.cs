using System;

namespace Phx.Components.Business.KnitLan;

/// <summary>
/// The state a knitLAN connection reached. ValueAsInt carries the online id the partner reported
/// (ecOpenFailedWrongOnlineID), ValueAsText the partner's address (ecOpenFailedAlreadyConnected) or
/// its protocol version (ecOpenFailedWrongVersion).
/// </summary>
public class ConnectionStateChangedEventArgs : EventArgs
{
	public ConnectionStateChangedEventArgs(ConnectionState state, int? valueAsInt = null, string? valueAsText = null)
	{
		this.State = state;
		this.ValueAsInt = valueAsInt;
		this.ValueAsText = valueAsText;
	}

	public ConnectionState State { get; }

	public int? ValueAsInt { get; }

	public string? ValueAsText { get; }
}

/// <summary>
/// The answer to a direct command: the error the server sent, and the temp file holding the answer.
/// </summary>
public class RequestDirectCommandReadyEventArgs : EventArgs
{
	public RequestDirectCommandReadyEventArgs(OnlineError error, string filePath)
	{
		this.Error = error;
		this.FilePath = filePath;
	}

	public OnlineError Error { get; }

	public string FilePath { get; }
}

/// <summary>
/// A file the server sent on a Sintral, Jacquard or Setup request, stored in a temp file.
/// </summary>
public class RequestFileReadyEventArgs : EventArgs
{
	public RequestFileReadyEventArgs(FileType fileType, string fileName, OnlineError error, string filePath)
	{
		this.FileType = fileType;
		this.FileName = fileName;
		this.Error = error;
		this.FilePath = filePath;
	}

	public FileType FileType { get; }

	public string FileName { get; }

	public OnlineError Error { get; }

	public string FilePath { get; }
}

/// <summary>
/// A file the client pushed to the server, stored in a temp file.
/// </summary>
public class TransferFileEventArgs : RequestFileReadyEventArgs
{
	public TransferFileEventArgs(FileType fileType, string fileName, OnlineError error, string filePath)
		: base(fileType, fileName, error, filePath)
	{
	}
}

/// <summary>
/// The partner's answer to a transfer: which file type it handled and whether it loaded it.
/// </summary>
public class TransferFileReadyEventArgs : EventArgs
{
	public TransferFileReadyEventArgs(FileType fileType, OnlineError error)
	{
		this.FileType = fileType;
		this.Error = error;
	}

	public FileType FileType { get; }

	public OnlineError Error { get; }
}
