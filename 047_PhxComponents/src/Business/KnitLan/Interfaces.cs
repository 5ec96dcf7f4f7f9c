using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;

namespace Phx.Components.Business.KnitLan;

/// <summary>
///   Requesttype codes
/// </summary>
public enum RequestType
{
    /// <summary>
    /// The numbers are the request codes sent over the wire; the peer must use the same values.
    /// </summary>
    ecReqTyp_None = 0,
    ecReqTyp_Pat  = 1,
    ecReqTyp_Sin  = 2, 
    ecReqTyp_Jac  = 3,
    ecReqTyp_Set  = 4,
    ecReqTyp_Lib  = 5,
    ecReqTyp_Ord  = 6,
    ecReqTyp_Seq  = 7,
    ecReqTyp_Sel  = 8,
    ecReqTyp_Cmd  = 9,
    ecReqTyp_Ylc5 = 10
}

/// <summary>
///   Filetype codes
/// </summary>
public enum FileType
{
    /// <summary>
    /// The file type codes follow the RequestType numbering up to Cmd, but the two enums differ
    /// above that point, so never cast one into the other.
    /// </summary>
    ecFileTyp_All = 0,
    ecFileTyp_Pat = 1,
    ecFileTyp_Sin = 2,
    ecFileTyp_Jac = 3,
    ecFileTyp_Set = 4,
    ecFileTyp_Lib = 5,
    ecFileTyp_Ord = 6,
    ecFileTyp_Seq = 7,
    ecFileTyp_Sel = 8,
    ecFileTyp_Cmd = 9,
    /// <summary>
    /// From here the codes have no matching RequestType value; Ylc5 is 13 here and 10 in
    /// RequestType.
    /// </summary>
    ecFileTyp_Jal = 10,
    ecFileTyp_PatCont = 11,
    ecFileTyp_LibCont = 12,
    ecFileTyp_Ylc5    = 13
}

public enum BinaryOperation
{
    /// <summary>
    /// The zero value marks an invalid upload, so an unset operation is never taken as a valid one.
    /// </summary>
    UploadInvalid     = 0,
    UploadKnitsys     = 1,
    UploadPattern     = 2,
    UploadAutoSintral = 3,
    DownloadPattern   = 4
}

public enum PatternType
{
    ecNoPatternLoaded = 0,
    ecPatternType1    = 1,
    ecPatternType2    = 2
}

public enum OnlineError
{
    /// <summary>
    /// Codes 0 to 20 are shared with the remote side; 21 and above are raised only locally and must
    /// stay above the shared range.
    /// </summary>
    ecOnlineError_None           = 0,
    ecOnlineError_FileNotFound   = 1,
    ecOnlineError_CreateTmpFile  = 2,
    ecOnlineError_FileRead       = 3,
    ecOnlineError_FileSave       = 4,
    ecOnlineError_PatNotLoaded   = 5,
    ecOnlineError_SinNotLoaded   = 6,
    ecOnlineError_JacNotLoaded   = 7,
    ecOnlineError_LibNotLoaded   = 8,
    ecOnlineError_SeqNotLoaded   = 9,
    ecOnlineError_SelNotLoaded   = 10,
    ecOnlineError_CallFailed     = 11,
    ecOnlineError_LoadFailed     = 12,
    ecOnlineError_ErrorInPattern = 13,
    ecOnlineError_MCIsRunning    = 14,
    ecOnlineError_OrdActive      = 15,
    ecOnlineError_SeqActive      = 16, 
    ecOnlineError_TPActive       = 17, 
    ecOnlineError_Ylc5NotLoaded  = 18,
    ecOnlineError_WrongPatternType = 19,
    ecOnlineError_NotSupported = 20,
        
    // PHX Errors
    ecOnlineError_NotConnected = 21,
    /// <summary>
    /// Any new local error goes after the last code so the shared codes keep their values.
    /// </summary>
    ecOnlineError_WriteSocketFailed = 22,
    ecOnlineError_ReadSocketFailed = 23,
    ecOnlineError_ClientAlreadyConnected = 24,
    ecOnlineError_ConnectFailed = 25,
    ecOnlineError_FtpConnectFailed = 26,
    ecOnlineError_FtpCdFailed = 27,
    ecOnlineError_FtpUploadFailed = 28,
}

public enum ProgressState
{
    ecProgress_None = 0,
    ecProgress_SinReady = 1,
    ecProgress_JacReady = 2, 
    ecProgress_SetReady = 3
}

public enum ConnectionState
{
    // Zustand bei Open-Ende
    ecOpenOk                          = 0,
    /// <summary>
    /// Values 0 to 5 describe how an open ended, 6 and 7 how a close ended; ecOpenOk is the only
    /// open state that means success.
    /// </summary>
    ecOpenByPartner                   = 1,
    ecOpenFailed                      = 2,
    ecOpenFailedAlreadyConnected      = 3,
    ecOpenFailedWrongVersion          = 4,
    ecOpenFailedWrongOnlineID         = 5,
    // Zustand bei Close-Ende
    ecClose                           = 6,
    ecCloseByPartner                  = 7,
}

/// <summary>
/// Interface for server client interaction
/// </summary>
public interface IKnitLan
{
    /// <summary>
    /// Handshake version identifier; both ends must send the same string, otherwise the open ends
    /// with ecOpenFailedWrongVersion.
    /// </summary>
#if !NETFRAMEWORK // the .NET Framework runtime takes no constants in interfaces
    public const string KNITTP_VERSION = "{2AFDDA43-ED1F-0001-0000-47CB80B741B5}";
#endif

    event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
    event EventHandler<string> UnknownReplyTelegramReceived;
    
    string ConfigurationSerializeText { get; set; }
    
    /// <summary>
    /// Each transfer returns the first error met; ecOnlineError_None means it was sent.
    /// </summary>
    OnlineError TransferSintral(string name, string filePath);
    OnlineError TransferJacquard(string name, string filePath);
    OnlineError TransferSetup(string name, string filePath);
    /// <summary>
    /// The three paths are passed together so the pattern is sent as one unit.
    /// </summary>
    OnlineError TransferPattern(string name, string sintralFilePath, string jacquardFilePath, string setupFilePath);
    OnlineError TransferZip(string name, string zipFilePath);
}

/// <summary>
/// Interface to a knitLan Server
/// </summary>
[Guid("9D51B223-DC0E-4310-8B82-32EC71531C1A")]
public interface IKnitLanClient : IKnitLan
{
    /// <summary>
    /// This event is being called when a server answer is received for a directCommand request
    /// </summary>
    event EventHandler<RequestDirectCommandReadyEventArgs> RequestDirectCommandReadyReceived;
    /// <summary>
    /// This event is being called when a server answer is received for a requestSintral/Jacquard/Setup request 
    /// </summary>
    event EventHandler<RequestFileReadyEventArgs> RequestFileReadyReceived;
    /// <summary>
    /// This event is being called when a Server sends a progress message about the requestPattern request
    /// </summary>
    event EventHandler<ProgressState> TransferPatternProgressReceived;
    /// <summary>
    /// This event is being called when the answer of a server for a Transfer (Sintral/Jacquard/Setup/Pattern) request is received
    /// </summary>
    event EventHandler<TransferFileReadyEventArgs> TransferFileReadyReceived;
    /// <summary>
    /// This event is being called after the transferstream is closed 
    /// </summary>
    event EventHandler<OnlineError> TransferBinaryReadyReceived;
    
    /// <summary>
    /// Makes a connect attempt to the server.
    /// </summary>
    /// <param name="target">Server ip</param>
    /// <param name="onlineId">Server id</param>
    /// <returns>First error</returns>
    OnlineError Open([NotNull] string target, ushort onlineId);
    /// <summary>
    /// Closes the command-client connection.
    /// </summary>
    void Close();
    /// <summary>
    /// Requests a result from direct command
    /// </summary>
    OnlineError RequestDirectCommand([NotNull] string directCommand);
    /// <summary>
    /// Requests a sintral from the server
    /// </summary>
    OnlineError RequestSintral();
    /// <summary>
    /// Requests a jacquard from the server
    /// </summary>
    OnlineError RequestJacquard();
    /// <summary>
    /// Requests a setup from the server
    /// </summary>
    OnlineError RequestSetup();
    /// <summary>
    /// Requests a pattern from the server <see cref="TransferPatternProgressReceived"/>
    /// </summary>
    OnlineError RequestPattern();
}

/// <summary>
/// Interface to a knitLan Server
/// </summary>
[Guid("78995405-D0BD-44CF-BC93-663EF816B9E4")]
public interface IKnitLanServer : IKnitLan
{
    /// <summary>
    /// The server gets requests as events and answers through the WriteAnswer methods below.
    /// </summary>
    event EventHandler<RequestType> RequestReceived;
    event EventHandler<string> RequestDirectCommandReceived;
    event EventHandler<TransferFileEventArgs> TransferFileReceived;
    
    /// <summary>
    /// The online id must match the one clients pass to Open, otherwise they are refused with
    /// ecOpenFailedWrongOnlineID.
    /// </summary>
    bool StartServer(ushort serverOnlineID);
    void StopServer();
    bool IsServerEnabled { get; }
    ushort ServerOnlineID { get; set; }
    
    OnlineError WriteAnswerDirectCommand([NotNull] string filepath);
    /// <summary>
    /// The file type and error tell the client which request failed and why.
    /// </summary>
    OnlineError WriteAnswerRequestFileFailed(FileType fileType, OnlineError onlineError);
    OnlineError WriteAnswerTransferFileReady(FileType fileType, OnlineError onlineError);
    OnlineError WriteAnswerRequestPatternFailed(OnlineError onlineError);
}
