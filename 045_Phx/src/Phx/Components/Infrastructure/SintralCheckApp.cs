/*
 * Runs an external checking program for the current language and passes what it reports back over
 * a named pipe. The instance Execute creates a pipe server with a unique name and starts a
 * dedicated thread that waits for the program to connect and parses each chunk it reads. It then
 * starts the program with the pipe name and waits on a thread-pool task for the program to exit.
 * Parsed chunks become Info and PositionNavigationOrError events raised on that pipe thread, and
 * the shared SintralCheckResult carries the result code back. The static Execute only launches the
 * program, with no pipe, and Show brings the running instance's window forward.
 */
namespace Phx.Components.Infrastructure;

using System;
using JetBrains.Annotations;

/// <summary>
/// This class implements a hardlink solution for a sintral check.
/// </summary>
public sealed class SintralCheckApp : SintralCheckAppBase
{
    /// <summary>
    /// Each Read fills at most this many characters, and the chunk it returns is parsed as one
    /// message.
    /// </summary>
    private const int BufferLength = 1000;

    /// <summary>
    /// Set by the instance Execute when the program starts and read by Show to find its main
    /// window.
    /// </summary>
    private System.Diagnostics.Process? win32Process;
    /// <summary>
    /// Static method to start a sintral check for a given document without initialized application
    /// </summary>
    /// <param name="currentLanguage">The current language to request different translations.</param>
    /// <param name="isSilent">if set to <c>true</c> [is silent].</param>
    public static void Execute([NotNull] string currentLanguage, bool isSilent)
    {
        // The executable path depends on the language; if the file is missing, an error box names
        // the path and nothing is started.
        if (!System.IO.File.Exists(ApplicationSettings.Directories.GetSintralCheckAppFileName(currentLanguage)))
        {
            System.Windows.MessageBox.Show(ApplicationSettings.Directories.GetSintralCheckAppFileName(currentLanguage) + " not found", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            return;
        }

        // Without isSilent the program starts with no arguments; with it, the only argument passed
        // is -AutoClose.
        if (!isSilent)
        {
            System.Diagnostics.Process.Start(ApplicationSettings.Directories.GetSintralCheckAppFileName(currentLanguage));
            return;
        }

        System.Diagnostics.Process.Start(ApplicationSettings.Directories.GetSintralCheckAppFileName(currentLanguage), "-AutoClose");
    }

    /// <summary>
    /// Occurs when requested to set a position.
    /// </summary>
    public override event EventHandler<EventArgs<SintralCheckPosition, string>>? PositionNavigationOrError;

    /// <summary>
    /// Occurs when information is received from the sintral check.
    /// </summary>
    public override event EventHandler<EventArgs<SintralCheckInfo>>? Info;

    /// <summary>
    /// Shows the window.
    /// </summary>
    public override void Show()
    {
        // Only a process started by the instance Execute can be shown; before that, the call does
        // nothing.
        if (this.win32Process != null)
        {
            // Any failure while reaching the window through UI Automation, such as a process that
            // has already exited or has no main window, is swallowed, so Show does not throw.
            try
            {
                // The window is set back to the normal visual state, which undoes minimising,
                // before it gets focus; the cast yields null when the element has no
                // WindowPattern, and then only the focus step runs.
                var baseWindow = System.Windows.Automation.AutomationElement.FromHandle(this.win32Process.MainWindowHandle);
                (baseWindow.GetCurrentPattern(System.Windows.Automation.WindowPattern.Pattern) as System.Windows.Automation.WindowPattern)?.SetWindowVisualState(System.Windows.Automation.WindowVisualState.Normal);
                baseWindow.SetFocus();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Executes the Sintral Check on the external process and awaits it.
    /// </summary>
    /// <param name="arguments">The arguments to take over to sintral check.</param>
    /// <param name="currentLanguage">The current language - must not be changed during execution.</param>
    /// <returns>
    /// The result of the sintral check
    /// </returns>
    public override async System.Threading.Tasks.Task<SintralCheckResult> Execute([NotNull] string arguments, [NotNull] string currentLanguage)
    {
        // A new GUID gives each run its own pipe name, which the program receives after -Outpipe;
        // if the executable is missing, AppError is returned before any pipe or thread exists.
        var returnContext = new SintralCheckResult { PipeName = Guid.NewGuid().ToString() };
        var siExeFileName = ApplicationSettings.Directories.GetSintralCheckAppFileName(currentLanguage);
        if (!System.IO.File.Exists(siExeFileName))
        {
            returnContext.ResultCode = SintralCheckResultCode.AppError;
            return returnContext;
        }

        // Allows one server instance in byte mode with asynchronous I/O, which lets
        // WaitForConnectionAsync observe the token from connectCancel.
        var pipeStream = new System.IO.Pipes.NamedPipeServerStream(returnContext.PipeName, System.IO.Pipes.PipeDirection.InOut, 1, System.IO.Pipes.PipeTransmissionMode.Byte, System.IO.Pipes.PipeOptions.Asynchronous);
        var connectCancel = new System.Threading.CancellationTokenSource();
        // A dedicated thread is used because the read loop blocks on synchronous pipe waits and
        // reads for the whole run.
        var pipeServer = new System.Threading.Thread(this.PipeServerThread)
        {
            Name = "SiCheckPipe",
        };

        // The tuple is passed as object state and unpacked by PipeServerThread in this order:
        // result, pipe, connection cancellation source.
        pipeServer.Start(Tuple.Create(returnContext, pipeStream, connectCancel));

        // Starting the process and waiting for it run on a task, so the awaiting caller is not
        // blocked while the check runs.
        return await System.Threading.Tasks.Task.Factory.StartNew(() =>
        {
            // The pipe server stream was created before this point, so the pipe already exists
            // when the program tries to connect.
            var process = this.win32Process = System.Diagnostics.Process.Start(siExeFileName, arguments + " -Outpipe " + returnContext.PipeName);
            if (process == null)
            {
                // Cancelling the result's token makes the pipe loop throw at its next cancellation
                // check.
                returnContext.CancelToken.Cancel();
                returnContext.ResultCode = SintralCheckResultCode.AppError;
                return returnContext;
            }

            // The pipe thread ends on a TERMINATED message, a cancellation or an IO error; once the
            // external program has exited, a connection wait that is still pending is cancelled, so
            // Join returns.
            process.WaitForExit();
            connectCancel.Cancel();
            // Joining before returning means that, when the task completes, every event from the
            // pipe thread has been raised and ResultCode holds its final value: Closed after
            // TERMINATED, otherwise its default.
            pipeServer.Join();

            process.Dispose();

            return returnContext;
        });
    }

    /// <summary>
    /// Parses messages from the program until TERMINATED, a cancellation, an IO error or a number
    /// that does not parse ends the loop; the finally block disposes the pipe.
    /// </summary>
    private void PipeServerThread(object? data)
    {
        var args = (Tuple<SintralCheckResult, System.IO.Pipes.NamedPipeServerStream, System.Threading.CancellationTokenSource>)data!;
        var returnContext = args.Item1;

        var pipeServer = args.Item2;
        var streamReader = new System.IO.StreamReader(pipeServer);
        var messageBuffer = new char[BufferLength];
        SintralCheckPosition? leadingEvent = null;

        try
        {
            // Blocks this thread until the program connects or connectCancel fires after the
            // program exits; that cancellation ends the thread through the
            // OperationCanceledException handler.
            pipeServer.WaitForConnectionAsync(args.Item3.Token).GetAwaiter().GetResult();

            var proceedPipe = true;
            while (proceedPipe)
            {
                // The result's token is checked both before and after WaitForPipeDrain, which
                // blocks until the program has read everything written to the pipe, so a
                // cancellation requested during that wait is seen before the next read.
                returnContext.CancelToken.Token.ThrowIfCancellationRequested();
                pipeServer.WaitForPipeDrain();
                returnContext.CancelToken.Token.ThrowIfCancellationRequested();

                // Read returns what is available, up to BufferLength characters; only the first
                // count characters are copied into the message.
                var count = streamReader.Read(messageBuffer, 0, BufferLength);
                // Convert to string
                var messageBuilder = new System.Text.StringBuilder();
                for (var i = 0; i < count; i++)
                {
                    messageBuilder.Append(messageBuffer[i]);
                }

                var message = messageBuilder.ToString();

                // Keys are matched case-insensitively anywhere in the chunk. STARTED and
                // TERMINATED skip all later checks, but the remaining checks are independent ifs,
                // so a chunk holding several keys runs every matching branch.
                if (message.IndexOf("STARTED", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var info = new SintralCheckInfo
                    {
                        IsStarted = true,
                    };

                    this.Info?.Invoke(this, new EventArgs<SintralCheckInfo>(info));
                    continue;
                }

                if (message.IndexOf("TERMINATED", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    returnContext.ResultCode = SintralCheckResultCode.Closed;
                    proceedPipe = false;
                    continue;
                }

                // Positions arrive in pairs: the first message creates leadingEvent and the second
                // fills in its field and raises PositionNavigationOrError. For example,
                // SELECT-SIN=12 followed by SELECT-JAC=40 raises one event with SintralLineNumber
                // 12 and JacquardLineNumber 40, and IsError keeps the value from the first
                // message; each number is the text after the first '=' in the chunk.
                if (message.IndexOf("SELECT-SIN=", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (leadingEvent == null)
                    {
                        leadingEvent = new SintralCheckPosition
                        {
                            SintralLineNumber = int.Parse(message.Substring(message.IndexOf('=') + 1)),
                            IsError = false,
                        };
                    }
                    else
                    {
                        leadingEvent.SintralLineNumber = int.Parse(message.Substring(message.IndexOf('=') + 1));
                        this.PositionNavigationOrError?.Invoke(this, new EventArgs<SintralCheckPosition, string>(leadingEvent, string.Empty));
                        leadingEvent = null;
                    }
                }

                // The JAC and ERR variants pair the same way; two messages of the same kind, such
                // as two SELECT-SIN values, overwrite the stored number with the second before the
                // event is raised.
                if (message.IndexOf("SELECT-JAC=", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (leadingEvent == null)
                    {
                        leadingEvent = new SintralCheckPosition
                        {
                            JacquardLineNumber = int.Parse(message.Substring(message.IndexOf('=') + 1)),
                            IsError = false,
                        };
                    }
                    else
                    {
                        leadingEvent.JacquardLineNumber = int.Parse(message.Substring(message.IndexOf('=') + 1));
                        this.PositionNavigationOrError?.Invoke(this, new EventArgs<SintralCheckPosition, string>(leadingEvent, string.Empty));
                        leadingEvent = null;
                    }
                }

                if (message.IndexOf("SELECT-SIN-ERR=", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (leadingEvent == null)
                    {
                        leadingEvent = new SintralCheckPosition
                        {
                            SintralLineNumber = int.Parse(message.Substring(message.IndexOf('=') + 1)),
                            IsError = true,
                        };
                    }
                    else
                    {
                        leadingEvent.SintralLineNumber = int.Parse(message.Substring(message.IndexOf('=') + 1));
                        this.PositionNavigationOrError?.Invoke(this, new EventArgs<SintralCheckPosition, string>(leadingEvent, string.Empty));
                        leadingEvent = null;
                    }
                }

                if (message.IndexOf("SELECT-JAC-ERR=", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (leadingEvent == null)
                    {
                        leadingEvent = new SintralCheckPosition
                        {
                            JacquardLineNumber = int.Parse(message.Substring(message.IndexOf('=') + 1)),
                            IsError = true,
                        };
                    }
                    else
                    {
                        leadingEvent.JacquardLineNumber = int.Parse(message.Substring(message.IndexOf('=') + 1));
                        this.PositionNavigationOrError?.Invoke(this, new EventArgs<SintralCheckPosition, string>(leadingEvent, string.Empty));
                        leadingEvent = null;
                    }
                }

                // Each info key raises its own SintralCheckInfo with only that field set; the
                // knitting time must parse as an integer, while yarn consumption is passed on as
                // the raw text after '='.
                if (message.IndexOf("KNITTINGTIMESEC", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var info = new SintralCheckInfo
                    {
                        KnittingTimeInSeconds = int.Parse(message.Substring(message.IndexOf('=') + 1)),
                    };

                    this.Info?.Invoke(this, new EventArgs<SintralCheckInfo>(info));
                }

                if (message.IndexOf("YARNCONSUMTION", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var info = new SintralCheckInfo
                    {
                        YarnConsumption = message.Substring(message.IndexOf('=') + 1),
                    };

                    this.Info?.Invoke(this, new EventArgs<SintralCheckInfo>(info));
                }
            }
        }
        catch (System.Threading.ThreadAbortException)
        {
        }
        catch (System.IO.IOException)
        {
        }
        catch (OperationCanceledException)
        {
        }
        catch (FormatException)
        {
        }
        finally
        {
            // Disposing the pipe here closes the connection to the program, whichever way the loop
            // ended.
            pipeServer.Dispose();
        }
    }
}
