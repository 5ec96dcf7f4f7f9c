using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Phx.Components.Business
{
    /// <summary>
    /// FTP-Befehle für den Maschinenzugriff
    /// </summary>
    public class FtpMachineAccess : IFtpMachineAccess
    {

        /// <summary>
        /// Holds the reply code of the most recent FTP command, or -1 after a socket or parsing
        /// failure; read back through GetLastFtpErrorCode.
        /// </summary>
        int lastFtpErrCode;   // errorcode of last FTP command
        /// <summary>
        /// Holds the socket error code of the last failed socket call, -1 for a non-socket
        /// exception, and 0 after a successful connect or data connection.
        /// </summary>
        int lastSystemErrCode;  // error code of last system socket event
        Socket ftpConnectionSock;  // socket for FTP transfer
        /// <summary>
        /// Filled only from a greeting row containing "v='"; it stays empty for other servers and
        /// is reset on every Connect.
        /// </summary>
        string knitFtpServerVersionStr = "";  // string containing version of the target ftp server, if it is from knit (otherwise empty)

        /// <summary>
        /// Opens the control connection on port 21 and logs on. connectTimeout applies only while
        /// connecting; workTimeout then governs every later send and receive on the control socket.
        /// </summary>
        public bool Connect(IPAddress ipAddr, string userName = "Anonymous", string userPassword = "Anonymous@CPS", int connectTimeout = 15000, int workTimeout = 30000)
        {
            knitFtpServerVersionStr = "";
            // An existing session is closed (with QUIT) first, so one instance never holds two
            // control sockets.
            if (ftpConnectionSock != null) Disconnect();

            //
            // create connection sock
            //
            lastSystemErrCode = 0;
            lastFtpErrCode = 0;

            try
            {
                ftpConnectionSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                ftpConnectionSock.SendTimeout = connectTimeout;
                ftpConnectionSock.ReceiveTimeout = connectTimeout;
                IAsyncResult connectResult = ftpConnectionSock.BeginConnect(ipAddr, 21/*21=standard control port*/, null, null);
                if (!connectResult.AsyncWaitHandle.WaitOne(connectTimeout > 0 ? connectTimeout : Timeout.Infinite))
                {
                    ftpConnectionSock.Close();
                    ftpConnectionSock = null;
                    throw new SocketException((int)SocketError.TimedOut);
                }
                ftpConnectionSock.EndConnect(connectResult);
                // The timeouts are switched only after Connect succeeds, so a slow handshake and a
                // slow command get separate limits.
                ftpConnectionSock.SendTimeout = workTimeout;
                ftpConnectionSock.ReceiveTimeout = workTimeout;
            }
            catch(SocketException socketEx)
            {
                lastSystemErrCode = socketEx.ErrorCode;
                lastFtpErrCode = -1;
                return false;
            }
            catch (Exception)
            {
                lastSystemErrCode = -1;
                lastFtpErrCode = -1;
                return false;
            }

            //
            // control connection is established, switch for response
            //
            List<string> ctlSockResponse = new List<string>();

            // get ftp server hello message (standart states to expect message with code 220, but this is not true on knits server: they respond with code 120 ...)
            if (!RecvResponse(out lastFtpErrCode, ctlSockResponse)) return false;

            // try to find knit ftp server version
            foreach (string l in ctlSockResponse)
            {
                // Example: a greeting row "120 ... v='1.2.3 rest" yields "1.2.3", the text after
                // v=' up to the first space. A later matching row overwrites an earlier one.
                if (l.Contains("v='"))
                {
                    string[] parts = l.Substring(l.IndexOf("v='") + 3).Split(' ');
                    if (parts.GetLength(0) >= 1)
                        knitFtpServerVersionStr = parts[0];
                }
            }                                   

            // send user name
            if (!SendRequest("USER " + userName)) return false;
            // USER must be answered with a 3xx code (password required); a 2xx reply without a
            // password is treated as failure.
            if (!RecvResponse(out lastFtpErrCode)) return false;
            // Integer division keeps the reply class only, e.g. 331 / 100 = 3.
            if (lastFtpErrCode / 100 != 3) return false;

            // send password
            if (!SendRequest("PASS " + userPassword)) return false;
            if (!RecvResponse(out lastFtpErrCode)) return false;
            if (lastFtpErrCode / 100 != 2) return false;

            SendRequest("OPTS UTF8 ON");
            RecvResponse(out int x);

            SendRequest("TYPE I");
            RecvResponse(out x);

            return true;
        }

        /// <summary>
        /// Gets the version string of the connected knit ftp server (if available).
        /// </summary>
        /// <param name="knitFtpSrvVersion">Version string of the ftp server (empty when not available, e.g. for non knit ftp servers). Has defined result on success and failure.</param>
        /// <returns>The result indicates success or failure. (e.g. no connection).</returns>
        public bool GetConnectedKnitFtpSrvVersion(out string knitFtpSrvVersion)
        {
            // The out value is set before the connection check, so callers get the stored version
            // even when false is returned.
            knitFtpSrvVersion = knitFtpServerVersionStr;
            if (!PreCommandCheck(false)) return false;
            return true;
        }

        /// <summary>
        /// Safe to call when not connected; QUIT is sent only while the control socket still looks
        /// connected, and the socket is always closed and released.
        /// </summary>
        public void Disconnect(bool sendQuitMsg = true)
        {
            if (ftpConnectionSock != null)
            {
                if (sendQuitMsg)
                {
                    if (PreCommandCheck(true))
                    {
                        SendRequest("QUIT");
                        RecvResponse();
                    }
                }

                try { ftpConnectionSock.Close(); }
                catch(Exception) { }

                ftpConnectionSock = null;
            }
        }

        /// <summary>
        /// Appends CRLF and sends the command in UTF-8, looping because Send may accept only part
        /// of the buffer. Returns false without sending if the control socket is gone.
        /// </summary>
        public bool SendRequest(string ftpCommand)
        {
            // Passing true discards any unread server replies first, so the next RecvResponse
            // reads the reply to this command.
            if (!PreCommandCheck(true)) return false;

            // a command must not contain line breaks (they would start another command)
            if (ftpCommand != null && ftpCommand.IndexOfAny(new[] { '\r', '\n' }) >= 0) return false;

            try
            {
                byte[] buffer = Encoding.UTF8.GetBytes(ftpCommand + "\r\n");
                int bufferStart = 0;
                int sendLength = buffer.GetLength(0);
                while (sendLength > 0)
                {
                    var bufferEnd = 0;
                    // bufferEnd is always 0 here, so each pass sends all bytes not yet sent.
                    int rawSentLen = ftpConnectionSock.Send(buffer, bufferStart, sendLength - bufferEnd,SocketFlags.None);
                    if (rawSentLen <= 0) return false;
                    bufferStart += rawSentLen;
                    sendLength -= rawSentLen;
                }
            }
            catch (SocketException socketEx)
            {
                lastSystemErrCode = socketEx.ErrorCode;
                return false;
            }
            catch (Exception)
            {
                lastSystemErrCode = -1;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Receives the next response on the control socket, including all rows of a multiline response.
        /// </summary>
        /// <param name="ftpRetCode">If the first response row starts with a three digit number code, it is written here, otherwise -1.</param>
        /// <param name="responseRows">Optional: This List receives the response rows read with this call. If null is set, nothing is filled.</param>
        /// <returns>True, if internal ctl sock is ok. False if socket error occured.</returns>
        public bool RecvResponse(out int ftpRetCode, List<string> responseRows = null)
        {
            // ftpRetCode is the code of the first row only; for a multiline reply the closing
            // row's code is not returned.
            if (!PreCommandCheck(false))
            {
                ftpRetCode = -1;
                return false;
            }

            string retStr;
            bool isFirstLineOfMultilineResponce;
            bool result = RecvResponseRow(out retStr, out ftpRetCode, out isFirstLineOfMultilineResponce);
            if (result)
            {
                if (responseRows != null) responseRows.Add(retStr);

                // A row with "-" after the code starts a multiline reply; rows are read until one
                // starts with three digits again.
                if (isFirstLineOfMultilineResponce)
                {
                    // expect matching last reply of multiline responses by code with while loop
                    int lastResponseRetCode = 0;
                    do
                    {
                        result = RecvResponseRow(out retStr, out lastResponseRetCode, out isFirstLineOfMultilineResponce);
                        if (result && responseRows != null) responseRows.Add(retStr);
                    } while (result && lastResponseRetCode < 0);
                }
            }

            return result;
        }

        /// <summary>
        /// Uploads via a passive data connection. Returns false on any failed step, and with the
        /// size check enabled deletes the remote file when its reported size differs from the local
        /// size.
        /// </summary>
        public bool SendFile(string localeFile, string remoteFile, bool doFileSizeCheckAfterSend = true)
        {
            if (!PreCommandCheck(true)) return false;

            // open file (to ensure file can be read)
            try
            {
                // Opening the file first lets an unreadable local file fail before any FTP command
                // is sent.
                FileStream file = new FileStream(localeFile, FileMode.Open, FileAccess.Read);
                file.Close();
            }
            catch (Exception) 
            {
                return false;
            }

            // prepare data connection
            if (!PreparePassiveModeDataConnection(out Socket dataSock)) return false;

            // send command
            string remoteFileName = remoteFile;
            // Backslashes become forward slashes, e.g. "dir\a.dat" is sent as "dir/a.dat".
            remoteFileName = remoteFileName.Replace("\\", "/");
            if (!SendRequest("STOR " + remoteFileName)) 
            {
                dataSock.Close();
                return false;
            }

            // wait for first response
            if (RecvResponse() != 1) 
            {
                dataSock.Close();
                return false;
            }

            // now, do the file transfer via data connection (raw mode without ctl commands)
            try
            {
                dataSock.SendFile(localeFile);
                // Closing the data socket marks end of file for the server; the 2xx completion
                // reply comes only after that.
                dataSock.Close();
            }
            catch (SocketException socketEx)
            {
                // After a failed transfer the pending server reply is read and dropped so the
                // control connection stays in step.
                RecvResponse();
                dataSock.Close();
                lastSystemErrCode = socketEx.ErrorCode;
                return false;
            }
            catch (Exception)
            {
                RecvResponse();
                dataSock.Close();
                lastSystemErrCode = -1;
                return false;
            }

            // wait for file transfer finished response
            if (RecvResponse() != 2) 
            {
                return false;
            }

            // only when switch isSet, we will do additinal ctl-sock check of the received file
            if (doFileSizeCheckAfterSend)
            {
                // check if size is correct (this can also be implemented via checkcksum, but that command is not supported by the current server)
                long localeFileSize = new FileInfo(localeFile).Length;

                if (!SendRequest("SIZE " + remoteFileName)) return false;

                List<string> response = new List<string>();
                if (!RecvResponse(out int retCode, response)) return false;
                if (retCode / 100 == 2)
                {
                    if (response.Count == 1)
                    {
                        // Expects a reply like "213 1048576": exactly two space-separated parts,
                        // the second being the size. Other formats skip the check and count as
                        // success.
                        string[] parts = response[0].Split(' ');
                        if (parts.GetLength(0) == 2)
                        {
                            // If parsing fails the size is 0, so a non-empty local file is taken
                            // as a mismatch and the remote copy is deleted.
                            Int64.TryParse(parts[1], out long remoteFileSize);
                            if (remoteFileSize != localeFileSize)
                            {
                                if (!SendRequest("DELE " + remoteFileName)) return false;
                                RecvResponse();
                                return false;
                            }
                        }
                    }
                }
            }

            // all done
            return true;
        }

        /// <summary>
        /// Downloads via a passive data connection. The local file is created or truncated first
        /// and is deleted again if the transfer or the final reply fails.
        /// </summary>
        public bool RecvFile(string localeFile, string remoteFile)
        {
            if (!PreCommandCheck(true)) return false;
            
            // open file
            FileStream file;
            try
            {
                file = new FileStream(localeFile, FileMode.Create, FileAccess.ReadWrite);
            }
            catch (Exception)
            {
                // no file access
                return false;
            }

            // prepare data connection
            if (!PreparePassiveModeDataConnection(out Socket dataSock))
            {
                file.Close();
                return false;
            }

            // send command
            if (!SendRequest("RETR " + remoteFile))
            {
                file.Close();
                dataSock.Close();
                return false;
            }

            // wait for first response
            if (RecvResponse() != 1)
            {
                file.Close();
                dataSock.Close();
                return false;
            }

            // now, do the file transfer via data connection (raw mode without ctl commands)
            try
            {
                int rcv_len = 0;
                byte[] buffer = new byte[4 * 1024];
                do
                {
                    // Receive returning 0 normally means the server closed the data connection
                    // after the last byte.
                    rcv_len = dataSock.Receive(buffer, 0, 4 * 1024, SocketFlags.None);
                    if (rcv_len > 0)
                    {
                        // write received file-part to local file
                        file.Write(buffer, 0, rcv_len);
                    }
                    else if (rcv_len == 0)
                    {
                        // check connection after 0 byte received. Problem is, if socket is closed, so this function will receive an infinite bytes=0 receive loop!
                        if (!IsSocketConnected(dataSock)) break;

                        // avoid busy wait by a 1 millisecond delay
                        Thread.Sleep(1);
                    }
                }
                while (rcv_len >= 0);
            }
            catch (SocketException socketEx)
            {
                file.Close();
                System.IO.File.Delete(localeFile);
                lastSystemErrCode = socketEx.ErrorCode;
                return false;
            }
            catch (Exception)
            {
                file.Close();
                System.IO.File.Delete(localeFile);
                lastSystemErrCode = -1;
                return false;
            }
            finally
            {
                dataSock.Close();
            }

            // close file
            file.Close();

            // wait for file transfer finished response
            if (RecvResponse() != 2)
            {
                System.IO.File.Delete(localeFile);
                return false;
            }

            // all done
            return true;
        }

        /// <summary>
        /// Lists relDirPath (the current directory when empty) through a passive data connection.
        /// dirContent is always a new list, empty on failure, holding one entry per non-empty line
        /// of the listing.
        /// </summary>
        public bool ListDirectoryContent(out List<string> dirContent, string relDirPath = "")
        {
            dirContent = new List<string>();

            if (!PreCommandCheck(true)) return false;

            // prepare data connection
            if (!PreparePassiveModeDataConnection(out Socket dataSock)) return false;

            // send command
            if (!SendRequest("LIST " + relDirPath))
            {
                dataSock.Close();
                return false;
            }

            // wait for first response
            if (RecvResponse() != 1)
            {
                dataSock.Close();
                return false;
            }

            try
            {
                int rcv_len = 0;
                int rcv_offset = 0;
                byte[] buffer = new byte[512];
                do
                {
                    // resize buffer, when necessary
                    rcv_len = dataSock.Receive(buffer, rcv_offset, 128, SocketFlags.None);
                    if (rcv_len > 0)
                    {
                        rcv_offset += rcv_len;
                        if (rcv_offset >= (buffer.GetLength(0) - 128))
                        {
                            byte[] newBuffer = new byte[buffer.GetLength(0) + (16 * 1024)];
                            buffer.CopyTo(newBuffer, 0);
                            buffer = newBuffer;
                        }
                    }
                    else if (rcv_len <= 0)
                    {
                        // check connection after 0 byte received. Problem is, if socket is closed, so this function will receive an infinite bytes=0 receive loop!
                        if (!IsSocketConnected(dataSock)) break;

                        // avoid busy wait by a 1 millisecond delay
                        Thread.Sleep(1);
                    }

                } while (rcv_len >= 0);

                // close data socket
                dataSock.Close();
                dataSock.Dispose();

                // results expected in utf8 encoding
                var dirString = Encoding.UTF8.GetString(buffer, 0, rcv_offset);

                // get string vector from directory
                dirContent.AddRange(dirString.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (SocketException socketEx)
            {
                lastSystemErrCode = socketEx.ErrorCode;
                return false;
            }
            catch (Exception)
            {
                lastSystemErrCode = -1;
                return false;
            }


            // wait for file transfer finished response
            if (RecvResponse() != 2)
            {
                return false;
            }

            // all done
            return true;
        }

        public int GetLastFtpErrorCode() { return lastFtpErrCode; }

        public int GetLastSocketErrorCode() { return lastSystemErrCode; }


        /// <summary>
        /// Opens the data socket to the control connection's remote address, not to the address in
        /// the PASV reply, using the port taken from that reply.
        /// </summary>
        protected bool PreparePassiveModeDataConnection(out Socket sock)
        {
            sock = null;

            if (PreparePassiveModeDataConnection(out ushort port))
            {
                Socket dataSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // The data socket uses a fixed 15-second timeout regardless of the workTimeout
                // given to Connect.
                dataSock.SendTimeout = 15*1000;
                dataSock.ReceiveTimeout = 15*1000;
                try
                {
                    dataSock.Connect(((IPEndPoint)ftpConnectionSock.RemoteEndPoint).Address, port);
                }
                catch (SocketException socketEx)
                {
                    lastSystemErrCode = socketEx.ErrorCode;
                    return false;
                }
                catch (Exception)
                {
                    lastSystemErrCode = -1;
                    return false;
                }

                lastSystemErrCode = 0;
                sock = dataSock;
                return true;
            }
            else
                return false;
        }

        protected bool PreparePassiveModeDataConnection(out ushort port)
        {
            // prepare and open pasv sock
            port = 0;
           
            try
            {
                // send "TYPE I" (to get support for filesizes bigger than 2 GB)
                if (!SendRequest("TYPE I")) return false;
                if (!RecvResponse(out lastFtpErrCode)) return false;

                // send "PASV" to get data connection channel from server
                if (!SendRequest("PASV")) return false;

                List<string> response = new List<string>();
                if (!RecvResponse(out lastFtpErrCode, response)) return false;

                if (lastFtpErrCode / 100 != 2) return false;

                // parse response (standart string (RFC-959) means e.g. (232,76,120,43,23,116) what is (ipaddr),(port high),(port low)
                // example: 227 Entering Passive Mode (10,20,1,200,227,149).
                string responseStr = string.Join(", ", response.ToArray());
                int brecketOpenIdx = responseStr.IndexOf('(');
                int brecketCloseIdx = responseStr.IndexOf(')');
                // The reply needs a "(" before a ")". Rows of a multiline reply are joined first,
                // so the brackets may come from any row.
                if ((brecketOpenIdx < 0) || (brecketCloseIdx < 0) | (brecketOpenIdx > brecketCloseIdx)) return false;
                responseStr = responseStr.Substring(brecketOpenIdx + 1, brecketCloseIdx - brecketOpenIdx - 1);

                string[] args = responseStr.Split(',');
                if (args.GetLength(0) != 6) return false;

                ushort tempPort1 = 0;
                ushort tempPort2 = 0;
                if (!(ushort.TryParse(args[4], out tempPort2) && ushort.TryParse(args[5], out tempPort1))) return false;

                // The last two numbers are port high and port low: port = high * 256 + low, e.g.
                // (10,20,1,200,227,149) gives 227 * 256 + 149 = 58261.
                port = tempPort2;
                port = (ushort)(port * 256);
                port = (ushort)(port + tempPort1);
            }
            catch (SocketException socketEx)
            {
                lastSystemErrCode = socketEx.ErrorCode;
                lastFtpErrCode = -1;
                return false;
            }
            catch (Exception)
            {
                lastSystemErrCode = -1;
                lastFtpErrCode = -1;
                return false;
            }

            // all done
            return true;
        }

        /// <summary>
        /// Returns only the reply class (1 preliminary, 2 success, 3 more input needed, and so on),
        /// or -1 on socket failure.
        /// </summary>
        protected int RecvResponse()
        {
            if (RecvResponse(out int errCode))
                return errCode / 100;
            else
                return -1;
        }


        /// <summary>
        /// Reads one control row byte by byte until CRLF so that no bytes of the next row are
        /// consumed. The returned text excludes the CRLF; rows shorter than 3 bytes yield an empty
        /// string but still succeed.
        /// </summary>
        protected bool RecvResponseRow(out string utf8RecvStr, out int ftpErrRetCode, out bool isFirstLineOfMultilineResponce)
        {
            byte[] buffer = new byte[512];
            int bufferIdx = 0;
            ftpErrRetCode = -1;
            isFirstLineOfMultilineResponce = false;

            if (!PreCommandCheck(false))
            {
                utf8RecvStr = "";
                return false;
            }

            // receive (till line end)
            try
            {
                do
                {
                    if (ftpConnectionSock.Receive(buffer, bufferIdx, 1, SocketFlags.None) <= 0)
                    {
                        lastSystemErrCode = -1;
                        lastFtpErrCode = -1;
                        utf8RecvStr = "";
                        return false;
                    }
                    bufferIdx = bufferIdx + 1;
                    // The buffer grows by 512 bytes whenever full, so long rows are never cut.
                    if (bufferIdx >= buffer.GetLength(0))
                    {
                        byte[] newBuffer = new byte[buffer.GetLength(0) + 512];
                        buffer.CopyTo(newBuffer, 0);
                        buffer = newBuffer;
                    }
                } while ((buffer[(bufferIdx - 2 >= 0) ? bufferIdx - 2 : 0] != '\r') || (buffer[bufferIdx - 1] != '\n'));
            }
            catch (SocketException socketEx)
            {
                lastSystemErrCode = socketEx.ErrorCode;
                lastFtpErrCode = -1;
                utf8RecvStr = "";
                return false;
            }
            catch (Exception)
            {
                lastSystemErrCode = -1;
                lastFtpErrCode = -1;
                utf8RecvStr = "";
                return false;
            }

            // parse result
            if (bufferIdx >= 3)
            {
                // get error code
                if ((buffer[0] >= '0') && (buffer[0] <= '9') && (buffer[1] >= '0') && (buffer[1] <= '9') && (buffer[2] >= '0') && (buffer[2] <= '9'))
                {
                    // 48 is the ASCII code of '0', so each digit byte turns into its value, e.g.
                    // "227" gives 200 + 20 + 7.
                    int errCodeHunds = buffer[0] - 48;
                    int errCodeTens = buffer[1] - 48;
                    int errCodeUnits = buffer[2] - 48;
                    ftpErrRetCode = (errCodeHunds * 100) + (errCodeTens * 10) + errCodeUnits;
                }
                if ((bufferIdx >= 4) && (buffer[3] == '-'))
                {
                    isFirstLineOfMultilineResponce = true;
                }

                utf8RecvStr = System.Text.Encoding.UTF8.GetString(buffer, 0, bufferIdx - 2);
            }
            else
            {
                utf8RecvStr = "";
            }
            return true;
        }


        protected bool PreCommandCheck(bool clearIoBuffer = false)
        {
            // check if ftp sock exists
            if (ftpConnectionSock == null) return false;

            // check if connected
            if (!IsSocketConnected(ftpConnectionSock)) return false;

            // clear possible additional server replys from io buffer
            if (clearIoBuffer)
            {
                // Discards at most what is already buffered at this moment; replies still arriving
                // later are not removed.
                if (ftpConnectionSock.Available > 0)
                {
                    int len = ftpConnectionSock.Available;
                    byte[] buffer = new byte[len];
                    ftpConnectionSock.Receive(buffer, 0, len, SocketFlags.None);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true, if socket is connected and available for data transfer; false otherwise.
        /// </summary>
        static bool IsSocketConnected(Socket s)
        {
            // Poll in read mode is also true when the peer has closed, so readable with no data
            // means closed; readable with data, or not readable, counts as connected.
            bool part1 = s.Poll(1, SelectMode.SelectRead);
            bool part2 = (s.Available == 0);
            return !(part1 && part2);
        }
    }
}
