/*
 * Drives a single send-to-machine run over a KnitLan client. It opens a connection to the machine
 * at a given IP and online id, optionally sends the EALL and EAY direct commands, then transfers
 * one file and maps every outcome to an ExitCodes value. The client reports progress through three
 * events. Each handler records success or failure in the shared isReady flag, shows a translated
 * message box unless the run is silent, and signals a ManualResetEventSlim that Transfer blocks
 * on, so Transfer reads isReady only after the matching wait returns. Once the events are
 * attached, the client is closed in a finally block on every path.
 */
using System;
using System.IO;
using System.Threading;
using Phx;
using Phx.Components.Business.KnitLan;
using Phx.Translation;
using MessageBox = System.Windows.Forms.MessageBox;

namespace SendToMachineApp
{
    internal class KnitLanEngine
    {
        /// <summary>
        /// Values returned by Transfer and by Program.Main as the process exit code: zero on
        /// success and a distinct negative value for each kind of failure. ParameterError and
        /// FileNotFound are produced only by the argument checks in Program, and Exception only by
        /// the catch in Transfer.
        /// </summary>
        internal enum ExitCodes
        {
            Success = 0,
            InstallationError = -1,
            ConnectFailed = -2,
            TransferFailed = -3,
            MachineError = -4,
            UnknownFileFomat = -5,
            ParameterError = -6,
            FileNotFound = -7,
            Exception = -8
        }

        /// <summary>
        /// Outcome of the most recent connection, direct-command or transfer callback. Each handler
        /// writes it before setting its event, and Transfer reads it right after the matching Wait.
        /// </summary>
        private bool isReady;
        private string ipAddressString;
        private ushort knitLanId;
        /// <summary>
        /// When true, every message box in this class is suppressed and failures surface only
        /// through the returned exit code.
        /// </summary>
        private bool isSilent;

        /// <summary>
        /// Set once by the connection-state handler. Only directCommandEvent is ever reset; this
        /// event and completeEvent are not, so an instance supports a single Transfer call.
        /// </summary>
        private ManualResetEventSlim connectedEvent = new ManualResetEventSlim(false);
        /// <summary>
        /// Reset before each direct command and set by the direct-command handler, so each command
        /// waits for its own reply rather than an earlier one.
        /// </summary>
        private ManualResetEventSlim directCommandEvent = new ManualResetEventSlim(false);
        /// <summary>
        /// Set by the transfer-ready handler once the machine reports how it handled the sent file.
        /// </summary>
        private ManualResetEventSlim completeEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// Runs the whole sequence on the calling thread and returns an ExitCodes value cast to
        /// int. The waits have no timeout, so each one returns only after the client raises the
        /// expected event. The arguments are stored in fields first because the event handlers use
        /// isSilent and knitLanId when they build their messages.
        /// </summary>
        public int Transfer(string ip, ushort knitLanId, string filepath, bool isSilent, bool isEALL, bool isEAY)
        {
            ipAddressString = ip;
            this.knitLanId = knitLanId;
            this.isSilent = isSilent;
            // A null client means the component could not be resolved; no connection is attempted
            // and there is nothing to close.
            IKnitLanClient knitLan = DependencyInjectionFactory.GetInstance<IKnitLanClient>();
            if (knitLan is null)
            {
                if (!isSilent)
                {
                    MessageBox.Show(TranslationManager.Translation["SendToMachine_InstallationError"].ToString(), "CREATE: SendToMachine");
                }
                return (int)ExitCodes.InstallationError;
            }

            // Handlers are attached before Open so that a state change reported during or right
            // after Open reaches them.
            knitLan.ConnectionStateChanged += Knitlan_ConnectionStateChanged;
            knitLan.TransferFileReadyReceived += Knitlan_TransferFileReadyReceived;
            knitLan.RequestDirectCommandReadyReceived += Knitlan_RequestDirectCommandReadyReceived;

            try
            {
                // A non-None result here ends the run at once. On None, the connection outcome is
                // taken from ConnectionStateChanged instead.
                OnlineError result = knitLan.Open(ipAddressString, this.knitLanId);
                switch (result)
                {
                    case OnlineError.ecOnlineError_ConnectFailed:
                        if (!isSilent)
                        {
                            MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_ConnectFailed"].ToString(), ipAddressString), "CREATE: SendToMachine");
                        }
                        return (int)ExitCodes.ConnectFailed;

                    case OnlineError.ecOnlineError_FtpConnectFailed:
                        if (!isSilent)
                        {
                            MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_FtpConnectFailed"].ToString(), ipAddressString), "CREATE: SendToMachine");
                        }
                        return (int)ExitCodes.ConnectFailed;

                    case OnlineError.ecOnlineError_None:
                        break;

                    default:
                        if (!isSilent)
                        {
                            MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_ConnectFailedUnspecified"].ToString(), ipAddressString, result), "CREATE: SendToMachine");
                        }
                        return (int)ExitCodes.ConnectFailed;
                }

                // Blocks until Knitlan_ConnectionStateChanged sets the event. isReady then holds
                // its verdict, and any failure message has already been shown by the handler, so
                // none is shown here.
                connectedEvent.Wait();
                if (!isReady)
                {
                    return (int)ExitCodes.ConnectFailed;
                }

                if (isEALL)
                {
                    // Clears any earlier signal so the wait below observes only the reply to this
                    // command.
                    directCommandEvent.Reset();
                    result = knitLan.RequestDirectCommand("EALL");
                    if (result != OnlineError.ecOnlineError_None)
                    {
                        if (result == OnlineError.ecOnlineError_WriteSocketFailed)
                        {
                            if (!isSilent)
                            {
                                MessageBox.Show(TranslationManager.Translation["SendToMachine_WriteSocketFailed"].ToString(), "CREATE: SendToMachine");
                            }
                        }
                        else
                        {
                            if (!isSilent)
                            {
                                MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_WriteError"].ToString(), result), "CREATE: SendToMachine");
                            }
                        }
                        // A command that could not be sent yields TransferFailed. A rejection
                        // reported later by the handler yields ConnectFailed below.
                        return (int)ExitCodes.TransferFailed;
                    }

                    directCommandEvent.Wait();
                    if (!isReady)
                    {
                        return (int)ExitCodes.ConnectFailed;
                    }
                }

                // EAY runs after EALL when both flags are set. The Reset repeats because the event
                // is still set from the EALL reply.
                if (isEAY)
                {
                    directCommandEvent.Reset();
                    result = knitLan.RequestDirectCommand("EAY");
                    if (result != OnlineError.ecOnlineError_None)
                    {
                        if (result == OnlineError.ecOnlineError_WriteSocketFailed)
                        {
                            if (!isSilent)
                            {
                                MessageBox.Show(TranslationManager.Translation["SendToMachine_WriteSocketFailed"].ToString(), "CREATE: SendToMachine");
                            }
                        }
                        else
                        {
                            if (!isSilent)
                            {
                                MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_WriteError"].ToString(), result), "CREATE: SendToMachine");
                            }
                        }
                        return (int)ExitCodes.TransferFailed;
                    }

                    directCommandEvent.Wait();
                    if (!isReady)
                    {
                        return (int)ExitCodes.ConnectFailed;
                    }
                }

                // The format is chosen by substring match rather than by extension, tested in the
                // order zip, sin, jac; for example, a path ending in a.zip.sin is sent with
                // TransferZip. The remote name is the bare file name, and the local path is the
                // full one.
                if (filepath.Contains(".zip", StringComparison.OrdinalIgnoreCase))
                {
                    result = knitLan.TransferZip(Path.GetFileName(filepath), filepath);
                }
                else if (filepath.Contains(".sin", StringComparison.OrdinalIgnoreCase))
                {
                    result = knitLan.TransferSintral(Path.GetFileName(filepath), filepath);
                }
                else if (filepath.Contains(".jac", StringComparison.OrdinalIgnoreCase))
                {
                    result = knitLan.TransferJacquard(Path.GetFileName(filepath), filepath);
                }
                else
                {
                    if (!isSilent)
                    {
                        MessageBox.Show(TranslationManager.Translation["SendToMachine_UnknownFileFormat"].ToString(), "CREATE: SendToMachine");
                    }
                    return (int)ExitCodes.UnknownFileFomat;
                }

                // Any result other than None shows its message and ends with TransferFailed. Case
                // order in a C# switch does not matter, so None is handled by its own label even
                // though it is listed last.
                switch (result)
                {
                    case OnlineError.ecOnlineError_LoadFailed:
                        if (!isSilent)
                        {
                            MessageBox.Show(TranslationManager.Translation["SendToMachine_MachineLoadFailed"].ToString(), "CREATE: SendToMachine");
                        }
                        break;

                    case OnlineError.ecOnlineError_WriteSocketFailed:
                        if (!isSilent)
                        {
                            MessageBox.Show(TranslationManager.Translation["SendToMachine_WriteSocketFailed"].ToString(), "CREATE: SendToMachine");
                        }
                        break;

                    default:
                        if (!isSilent)
                        {
                            MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_WriteError"].ToString(), result), "CREATE: SendToMachine");
                        }
                        break;

                    case OnlineError.ecOnlineError_None:
                        // A successful send only means the file was delivered. The machine's
                        // verdict arrives through TransferFileReadyReceived, and a rejection there
                        // yields MachineError.
                        completeEvent.Wait();
                        if (!isReady)
                        {
                            return (int)ExitCodes.MachineError;
                        }
                        return (int)ExitCodes.Success;
                }
                return (int)ExitCodes.TransferFailed;
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try ends the run with Exception; its message is
                // shown unless the run is silent.
                if (!isSilent)
                {
                    MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_WriteException"].ToString(), ex.Message), "CREATE: SendToMachine");
                }
                return (int)ExitCodes.Exception;
            }
            finally
            {
                // Runs after every return inside the try, including the early connect failures, so
                // Close is called on each of those paths.
                knitLan.Close();
            }
        }

        /// <summary>
        /// Answers a RequestDirectCommand call: it records the machine's verdict in isReady,
        /// reports an error unless the run is silent, and then wakes the wait in Transfer.
        /// </summary>
        private void Knitlan_RequestDirectCommandReadyReceived(object sender, RequestDirectCommandReadyEventArgs e)
        {
            if (e.Error == OnlineError.ecOnlineError_None)
            {
                isReady = true;
            }
            else
            {
                isReady = false;
                if (!isSilent)
                {
                    MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_MachineError"].ToString(), e.Error), "CREATE: SendToMachine");
                }
            }
            // Set only after isReady is written, so the value is in place when Transfer resumes.
            directCommandEvent.Set();
        }

        /// <summary>
        /// Reports whether the machine accepted the transferred file. Only None counts as success.
        /// Each listed rejection reason has its own translated message, and any other code falls to
        /// a generic message that includes the code.
        /// </summary>
        private void Knitlan_TransferFileReadyReceived(object sender, TransferFileReadyEventArgs e)
        {
            switch (e.Error)
            {
                case OnlineError.ecOnlineError_None:
                    isReady = true;
                    break;

                case OnlineError.ecOnlineError_PatNotLoaded:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(TranslationManager.Translation["SendToMachine_LoadPatternFailed"].ToString(), "CREATE: SendToMachine");
                    }
                    break;

                case OnlineError.ecOnlineError_SinNotLoaded:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(TranslationManager.Translation["SendToMachine_LoadSintralFailed"].ToString(), "CREATE: SendToMachine");
                    }
                    break;

                case OnlineError.ecOnlineError_JacNotLoaded:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(TranslationManager.Translation["SendToMachine_LoadJacquardFailed"].ToString(), "CREATE: SendToMachine");
                    }
                    break;

                case OnlineError.ecOnlineError_ErrorInPattern:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(TranslationManager.Translation["SendToMachine_SyntaxError"].ToString(), "CREATE: SendToMachine");
                    }
                    break;

                case OnlineError.ecOnlineError_MCIsRunning:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(TranslationManager.Translation["SendToMachine_MachineIsRunning"].ToString(), "CREATE: SendToMachine");
                    }
                    break;

                case OnlineError.ecOnlineError_OrdActive:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(TranslationManager.Translation["SendToMachine_ActiveOrder"].ToString(), "CREATE: SendToMachine");
                    }
                    break;

                case OnlineError.ecOnlineError_SeqActive:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(TranslationManager.Translation["SendToMachine_ActiveSequence"].ToString(), "CREATE: SendToMachine");
                    }
                    break;

                case OnlineError.ecOnlineError_TPActive:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(TranslationManager.Translation["SendToMachine_ActiveTp"].ToString(), "CREATE: SendToMachine");
                    }
                    break;

                case OnlineError.ecOnlineError_FtpUploadFailed:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(TranslationManager.Translation["SendToMachine_FtpUploadFailed"].ToString(), "CREATE: SendToMachine");
                    }
                    break;

                default:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_MachineError"].ToString(), e.Error), "CREATE: SendToMachine");
                    }
                    break;
            }
            // Wakes the wait that follows a successful send in Transfer.
            completeEvent.Set();
        }

        /// <summary>
        /// Turns the connection result into isReady. An open made by this side or by the partner
        /// both count as success; every other state counts as failure with a state-specific
        /// message.
        /// </summary>
        private void Knitlan_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            switch (e.State)
            {
                case ConnectionState.ecOpenOk:
                case ConnectionState.ecOpenByPartner:
                    isReady = true;
                    break;

                case ConnectionState.ecOpenFailed:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(TranslationManager.Translation["SendToMachine_MachineCancel"].ToString(), "CREATE: SendToMachine");
                    }
                    break;

                case ConnectionState.ecOpenFailedAlreadyConnected:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_MachineAlreadyConnected"].ToString(), e.ValueAsText), "CREATE: SendToMachine");
                    }
                    break;

                case ConnectionState.ecOpenFailedWrongVersion:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_VersionError"].ToString(), e.ValueAsText, "{2AFDDA43-ED1F-0001-0000-47CB80B741B5}"), "CREATE: SendToMachine");
                    }
                    break;

                case ConnectionState.ecOpenFailedWrongOnlineID:
                    isReady = false;
                    if (!isSilent)
                    {
                        // The message receives the event's integer value and the requested
                        // knitLanId as its two format arguments.
                        MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_WrongId"].ToString(), e.ValueAsInt, knitLanId), "CREATE: SendToMachine");
                    }
                    break;

                default:
                    isReady = false;
                    if (!isSilent)
                    {
                        MessageBox.Show(string.Format(TranslationManager.Translation["SendToMachine_TransferErrorUnspecified"].ToString(), e.State), "CREATE: SendToMachine");
                    }
                    break;
            }

            // Signalled in every case, failures included, so Transfer resumes and checks isReady
            // either way.
            connectedEvent.Set();
        }
    }
}
