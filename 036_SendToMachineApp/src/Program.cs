/*
 * Command-line entry point that validates the file path, IP address and online id arguments. It
 * then runs KnitLanEngine.Transfer on a task and returns that result as the process exit code.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Phx.Translation;
using MessageBox = System.Windows.Forms.MessageBox;

namespace SendToMachineApp
{
    internal static class Program
    {
        /// <summary>
        /// Returns an ExitCodes value. Every validation failure returns before any connection is
        /// attempted.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            ushort onlineId;
            if (args.Length < 3)
            {
                // Shown even when -silent is given, because the option flags are not parsed until
                // after this check.
                MessageBox.Show("sendtomachine.exe <pattern zip filepath> <machine ip address> <machine online id> [-silent] [-EALL] [-EAY]", "CREATE: SendToMachine");
                return (int)KnitLanEngine.ExitCodes.ParameterError;
            }

            string filePath = args[0];
            string ipAddressString = args[1];
            string machineIdString = args[2];
            bool isSilent = false;
            bool isEALL = false;
            bool isEAY = false;
            // Options after the third argument match only their exact, case-sensitive spellings.
            // Unknown options are ignored, and repeating one has no further effect.
            for (int i = 3; i < args.Length; i++)
            {
                isSilent = isSilent || string.CompareOrdinal(args[i], "-silent") == 0;
                isEALL = isEALL || string.CompareOrdinal(args[i], "-EALL") == 0;
                isEAY = isEAY || string.CompareOrdinal(args[i], "-EAY") == 0;
            }

            if (!File.Exists(filePath))
            {
                if (!isSilent)
                {
                    var translation = TranslationManager.Translation["SendToMachine_FileNotFound"];
                    MessageBox.Show(string.Format(translation.ToString(), filePath), "CREATE: SendToMachine");
                }
                return (int)KnitLanEngine.ExitCodes.FileNotFound;
            }

            // Only the syntax is checked here; the parsed address is discarded and the original
            // string is passed on to the engine.
            if (!IPAddress.TryParse(ipAddressString, out _))
            {
                if (!isSilent)
                {
                    var translation = TranslationManager.Translation["SendToMachine_IpSyntaxError"];
                    MessageBox.Show(string.Format(translation.ToString(), ipAddressString), "CREATE: SendToMachine");
                }
                return (int)KnitLanEngine.ExitCodes.ParameterError;
            }

            // Accepts 0 to 65535 only; for example, 70000 or -1 fails here with ParameterError.
            if (!ushort.TryParse(machineIdString, out onlineId))
            {
                if (!isSilent)
                {
                    var translation = TranslationManager.Translation["SendToMachine_IdSyntaxError"];
                    MessageBox.Show(string.Format(translation.ToString(), machineIdString), "CREATE: SendToMachine");
                }
                return (int)KnitLanEngine.ExitCodes.ParameterError;
            }

            KnitLanEngine engine = new KnitLanEngine();
            // Transfer runs on a task while Main blocks on Wait, and its int result becomes the
            // exit code.
            Task<int> task = Task.Factory.StartNew(() =>
            {
                return engine.Transfer(ipAddressString, onlineId, filePath, isSilent, isEALL, isEAY);
            });

            task.Wait();
            return task.Result;
        }
    }
}
