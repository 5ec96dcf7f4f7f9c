/*
 * Runs the SintralCheck2 executable either fire-and-forget or as a monitored check. The monitored
 * Execute creates a pipe name unique to the call, starts a dedicated thread hosting a named-pipe
 * server, then starts the executable with -Outpipe: naming that pipe. The thread reads one JSON
 * command per line, raising Info and PositionNavigationOrError and updating the ResultCode2 of the
 * SintralCheckResult it shares with Execute. After the process exits, Execute releases a server
 * still waiting for a connection, joins the thread and returns the result; Show restores the
 * window of the last started process through UI Automation.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Phx.SintralCheck.Protocol;

namespace Phx.Components.Infrastructure;

public sealed class SintralCheck2App : SintralCheckAppBase
{
    /// <summary>
    /// Both events are raised on the pipe server thread, not the UI thread, so handlers have to
    /// marshal any UI work themselves.
    /// </summary>
    public override event EventHandler<EventArgs<SintralCheckPosition, string>> PositionNavigationOrError;
    public override event EventHandler<EventArgs<SintralCheckInfo>> Info;

    /// <summary>
    /// Last process started by the instance Execute; Show reads it, and each run assigns it again.
    /// </summary>
    private Process win32Process;

    /// <summary>
    /// Checks for the executable and starts it with no pipe; silent mode only adds the -AutoClose
    /// argument.
    /// </summary>
    public static void Execute(bool isSilent)
    {
        if (!File.Exists(ApplicationSettings.Directories.GetSintralCheck2FileName()))
        {
            _ = MessageBox.Show(ApplicationSettings.Directories.GetSintralCheck2FileName() + " not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        if (!isSilent)
        {
            _ = Process.Start(ApplicationSettings.Directories.GetSintralCheck2FileName());
        }
        else
        {
            _ = Process.Start(ApplicationSettings.Directories.GetSintralCheck2FileName(), "-AutoClose");
        }
    }
    /// <summary>
    /// Does nothing until a monitored run has started a process; any failure reaching or restoring
    /// the window is swallowed.
    /// </summary>
    public override void Show()
    {
        if (win32Process != null)
        {
            try
            {
                AutomationElement element1 = AutomationElement.FromHandle(win32Process.MainWindowHandle);
                ((WindowPattern)element1.GetCurrentPattern(WindowPattern.Pattern))?.SetWindowVisualState(WindowVisualState.Normal);
                element1.SetFocus();
            }
            catch { }
        }
    }

    public override async Task<SintralCheckResult> Execute([NotNull] string arguments, [NotNull] string a)
    {
        // The GUID keeps concurrent checks from sharing a pipe name.
        SintralCheckResult result = new()
        {
            PipeName = "SI2" + Guid.NewGuid()
        };

        string siExeFileName = ApplicationSettings.Directories.GetSintralCheck2FileName();

        // A missing executable returns FatalError before any thread or pipe is created.
        if (!File.Exists(siExeFileName))
        {
            result.ResultCode2 = SintralCheck2ResultCode.FatalError;
            return result;
        }

        // Starte Kommunikations-Thread BEVOR der Prozess gestartet wird.
        Thread pipeServer = new(PipeServerThread)
        {
            Name = "SntralCheck2PipeServerThread"
        };

        // The server thread starts before the process so the pipe exists when the child connects;
        // result is its state object, shared with this method.
        pipeServer.Start(result);

        // Process start and the blocking WaitForExit run on a thread-pool task, keeping the
        // caller's thread free.
        return await Task.Factory.StartNew(() =>
        {
            Process process;
            // The pipe name is appended to the caller's arguments in one string, e.g. arguments
            // "file" gives "file -Outpipe:SI2" followed by the GUID.
            win32Process = process = Process.Start(siExeFileName, arguments + " -Outpipe:" + result.PipeName);
            if (process == null)
            {
                // Cancelling the shared token stops the server's read loop at its next check.
                result.CancelToken.Cancel();
                result.ResultCode2 = SintralCheck2ResultCode.FatalError;
                return result;
            }

            process.WaitForExit();
            // A child that exited without connecting leaves the server in WaitForConnection; a
            // throwaway client connect with zero timeout releases it, after which ReadLine sees
            // end of stream and the thread ends. Timeout and IO errors are ignored, as the server
            // may already have closed.
            if (pipeServer.IsAlive)
            {
                try
                {
                    using NamedPipeClientStream releaseClient = new(".", result.PipeName, PipeDirection.Out);
                    releaseClient.Connect(0);
                }
                catch (TimeoutException) { }
                catch (IOException) { }
            }

            // Joining guarantees that every event and ResultCode2 update has happened before the
            // result is returned.
            pipeServer.Join();
            process.Dispose();

            return result;
        });
    }

    /// <summary>
    /// Loops over lines until end of stream, CloseApplication, a StartApplication with a version
    /// other than 2.0, cancellation or an IO error.
    /// </summary>
    private void PipeServerThread(object data)
    {
        SintralCheckResult result = (SintralCheckResult)data;

        using NamedPipeServerStream pipeServer = new(result.PipeName, PipeDirection.In);
        pipeServer.WaitForConnection();
        StreamReader sr = new(pipeServer);
        try
        {
            while (true)
            {
                result.CancelToken.Token.ThrowIfCancellationRequested();
                string line = sr.ReadLine();
                // null means the child closed its end of the pipe.
                if (line == null)
                {
                    return;
                }

                try
                {
                    // Malformed JSON or a failing handler lands in the inner catch, which traces a
                    // message and keeps reading.
                    PipeCommunicationObject commObject = JsonConvert.DeserializeObject<PipeCommunicationObject>(line);

                    switch (commObject.Command)
                    {
                        case PipeCommunicationCommand.StartApplication:
                            // Only protocol version 2.0 is accepted; any other ends reading
                            // without raising Info.
                            if (commObject.Version != "2.0")
                            {
                                return;
                            }

                            SintralCheckInfo infoIsStarted = new()
                            {
                                IsStarted = true,
                            };
                            Info?.Invoke(this, new EventArgs<SintralCheckInfo>(infoIsStarted));
                            break;
                        case PipeCommunicationCommand.CloseApplication:
                            result.ResultCode2 = result.ResultCode2 != default(SintralCheck2ResultCode) ? SintralCheck2ResultCode.Success : result.ResultCode2;
                            return;
                        case PipeCommunicationCommand.SelectSintralLine:
                            SintralCheckPosition positionSintralLine = new()
                            {
                                SintralLineNumber = commObject.LineNumber,
                                IsError = false,
                            };
                            PositionNavigationOrError?.Invoke(this, new EventArgs<SintralCheckPosition, string>(positionSintralLine, string.Empty));
                            break;

                        case PipeCommunicationCommand.SelectJacquardLine:
                            SintralCheckPosition positionJacquardLine = new()
                            {
                                JacquardLineNumber = commObject.LineNumber,
                                IsError = false,
                            };
                            PositionNavigationOrError?.Invoke(this, new EventArgs<SintralCheckPosition, string>(positionJacquardLine, string.Empty));
                            break;
                        case PipeCommunicationCommand.ErrorInSintralLine:
                            SintralCheckPosition positionError = new()
                            {
                                SintralLineNumber = commObject.LineNumber,
                                IsError = true,
                            };
                            PositionNavigationOrError?.Invoke(this, new EventArgs<SintralCheckPosition, string>(positionError, commObject.SiErrorMessage));
                            result.ResultCode2 = SintralCheck2ResultCode.Success; // actually with errors but finished
                            break;
                        case PipeCommunicationCommand.ErrorInJacquardLine:
                            SintralCheckPosition positionErrorJacquard = new()
                            {
                                JacquardLineNumber = commObject.LineNumber,
                                IsError = true,
                            };
                            PositionNavigationOrError?.Invoke(this, new EventArgs<SintralCheckPosition, string>(positionErrorJacquard, commObject.SiErrorMessage));
                            result.ResultCode2 = SintralCheck2ResultCode.Success; // actually with errors but finished
                            break;

                        case PipeCommunicationCommand.KnittingTime:
                            SintralCheckInfo infoKnittingTime = new()
                            {
                                KnittingTimeInSeconds = commObject.KnittingTimeSeconds,
                            };
                            Info?.Invoke(this, new EventArgs<SintralCheckInfo>(infoKnittingTime));
                            break;

                        // EndTP and unknown commands are read and ignored.
                        case PipeCommunicationCommand.EndTP:
                            break;

                        default:
                            break;
                    }
                }
                catch
                {
                    Trace.WriteLine("PipeServerThread: Unbekanntes Kommando");
                }
            }
        }
        catch (ThreadAbortException)
        {
            return;
        }
        catch (IOException)
        {
            return;
        }
        finally
        {
            pipeServer.Dispose();
        }
    }
}
