namespace Phx.Components.Business;

using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Service for serving FTP access to the machine
/// </summary>
[Guid( "709FA814-EB2F-437F-8FF2-843485DB27FF" )]
public interface IFtpMachineAccess
{
    /// <summary>
    /// Connects to the FTP ports specified in the current Knit304Comm or Knit304Comm2 core engines environment. In case of error
    /// an EvidenceMessage will be produced. Best method to setup an IKhitDevicesDriverFtp.
    /// </summary>
    /// <param name="ipAddr">The IP addr.</param>
    /// <param name="userName">The user name used to log on.</param>
    /// <param name="userPassword">The user password used to log on.</param>
    /// <param name="connectTimeout">Timeout (in millisecond) for connection setup.</param>
    /// <param name="workTimeout">Timeout (in millisecond) for socket operations.</param>
    /// <returns>True if successfull otherwise false.</returns>
    bool Connect( System.Net.IPAddress ipAddr, string userName = "Anonymous", string userPassword = "Anonymous@CPS", int connectTimeout = 15000, int workTimeout = 30000 );

    /// <summary>
    /// Gets the connected knit ftp srv version.
    /// </summary>
    /// <param name="knitFtpSrvVersion">The KnitFtpServer version.</param>
    /// <returns>True if error free, otherwise false.</returns>
    bool GetConnectedKnitFtpSrvVersion( out string knitFtpSrvVersion );

    /// <summary>
    /// Disconnects from the Ftp Commands and Ftp Data socket.
    /// </summary>
    /// <param name="sendQuitMsg">if set to true [send quit MSG].</param>
    void Disconnect( bool sendQuitMsg = true );

    /// <summary>
    /// Sends the a ftp command.
    /// </summary>
    /// <param name="ftpCommand">The ftp command.</param>
    /// <returns>True if successful, otherwise false.</returns>
    bool SendRequest( string ftpCommand );

    /// <summary>
    /// Gets a response from the server. Receives the return code and fills the string list.
    /// </summary>
    /// <param name="ftpRetCode">The ftp ret code.</param>
    /// <param name="responseRows">List of responses. May be empty.</param>
    /// <returns>True if successful, otherwise false.</returns>
    bool RecvResponse( out int ftpRetCode, List<string> responseRows = null );

    /// <summary>
    /// Sends the file.
    /// </summary>
    /// <param name="localeFile">The locale file.</param>
    /// <param name="remoteFile">The remote file.</param>
    /// <param name="doFileSizeCheckAfterSend">if set to true [do file size check after send].</param>
    /// <returns>True if successful, otherwise false.</returns>
    bool SendFile( string localeFile, string remoteFile, bool doFileSizeCheckAfterSend = true );

    /// <summary>
    /// Recvs the file.
    /// </summary>
    /// <param name="localeFile">The locale file.</param>
    /// <param name="remoteFile">The remote file.</param>
    /// <returns>True if successful, otherwise false.</returns>
    bool RecvFile( string localeFile, string remoteFile );

    /// <summary>
    /// Lists the directory content.
    /// </summary>
    /// <param name="dirContent">Content of the dir.</param>
    /// <param name="relDirPath">Relative directory path</param>
    /// <returns>True if successful, otherwise false.</returns>
    bool ListDirectoryContent( out List<string> dirContent, string relDirPath = "" );

    /// <summary>
    /// Gets the last FTP error code.
    /// </summary>
    /// <returns>Last ftp error code</returns>
    int GetLastFtpErrorCode(  );

    /// <summary>
    /// Gets the last socket error code.
    /// </summary>
    /// <returns>Last socket error code</returns>
    int GetLastSocketErrorCode(  );
}
