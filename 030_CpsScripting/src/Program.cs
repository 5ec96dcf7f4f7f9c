/*
 * Runs an interactive C# scripting console that only opens after a native smartcard licence check
 * passes. Main calls SmartcardInit, which registers localized message texts with the native
 * library, starts it, and checks its return code and licence bits; only then does it enter the
 * read loop in Run. The native library is shut down after Run returns or throws. Run reads
 * commands from the console or from a file named on the command line, handles the bang commands
 * itself, and passes everything else to ExecuteLine. ExecuteLine keeps one Roslyn ScriptState in a
 * static field, so each submission sees variables from earlier ones.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using System.Runtime.InteropServices;
using Phx.Translation;
using System.Collections.Immutable;
using System.Linq;
using System.Xml.Linq;

namespace Cps.Scripting
{
    public class Program
    {
        private const string DllName = "Dalranix.Cps.Runtime.dll";

        /// <summary>
        /// One shared listener instance; the !tracemode command adds it to Trace.Listeners so Trace
        /// output reaches the console.
        /// </summary>
        private static readonly DebugTraceListener tracer = new DebugTraceListener();
        /// <summary>
        /// Passed as the globals object on the first submission, so script code can reach its
        /// public members; later submissions continue from that state.
        /// </summary>
        private static readonly ScriptingHostStub scriptingHost = new ScriptingHostStub();
        /// <summary>
        /// Null until the first submission runs without throwing, and each later line continues
        /// from it. If the first submission throws, it stays null and the next line builds fresh
        /// options.
        /// </summary>
        private static ScriptState<object>? context;

        /// <summary>
        /// Returns a status code that SmartcardInit branches on, and writes a licence bit mask
        /// through the out parameter.
        /// </summary>
        [DllImport(DllName, EntryPoint = "Startup")]
        static extern int ScStartup(out int pdwActiveLicenceBits);

        [DllImport(DllName)]
        static extern bool AddPhxMessageText(uint msgId, [MarshalAs(UnmanagedType.LPWStr)] string msgText);

        [DllImport(DllName, EntryPoint = "Shutdown")]
        static extern bool ScShutdown();

        [DllImport(DllName)]
        static extern bool ChkCard();

        private static void Main(string[] args)
        {
            Console.WriteLine($"CPS Scripting Client v{Consts.Version}");
            Console.WriteLine("(C) 2025 Contoso Ltd.");

            Console.WriteLine();
            if (!SmartcardInit())
                return;

            // Shutdown runs after Run even if Run throws, but only when startup succeeded; a
            // failed SmartcardInit returns before this block.
            try { Run(args); }
            finally { _ = ScShutdown(); }
        }

        private static bool SmartcardInit()
        {
            string s = $"DALRANIX-CPS {Consts.Version}";
            // Each text is registered under a numeric id before Startup is called. Return values
            // are discarded, so a failed registration does not stop startup.
            _ = AddPhxMessageText(0, s);
            _ = AddPhxMessageText(31551, TranslationManager.Translation["Smartcard_InsertCard"].ToString());
            _ = AddPhxMessageText(31552, TranslationManager.Translation["Smartcard_CardLimit"].ToString());
            _ = AddPhxMessageText(31553, TranslationManager.Translation["Smartcard_CardInvalid"].ToString());
            _ = AddPhxMessageText(31554, TranslationManager.Translation["Smartcard_ReaderNotFound"].ToString());
            _ = AddPhxMessageText(31555, TranslationManager.Translation["Smartcard_ApiNotFound"].ToString());
            _ = AddPhxMessageText(31556, TranslationManager.Translation["Smartcard_CardNotAvailable"].ToString());
            _ = AddPhxMessageText(31557, TranslationManager.Translation["Smartcard_CardInitFailed"].ToString());
            _ = AddPhxMessageText(31558, TranslationManager.Translation["Smartcard_CardChanged"].ToString());
            _ = AddPhxMessageText(31561, TranslationManager.Translation["Smartcard_TooOftenRemovedDuringOperation"].ToString());
            _ = AddPhxMessageText(31562, TranslationManager.Translation["AppTitle"].ToString());
            _ = AddPhxMessageText(31563, TranslationManager.Translation["Smartcard_DlgHttpCertTimeRequestText"].ToString());
            _ = AddPhxMessageText(31564, TranslationManager.Translation["Smartcard_DlgHttpCertTimeOldKey"].ToString());
            _ = AddPhxMessageText(31565, TranslationManager.Translation["Smartcard_DlgHttpCertTimeKey"].ToString());
            _ = AddPhxMessageText(31566, TranslationManager.Translation["Smartcard_MsgBoxHttpCertTimeInvalidKey"].ToString());
            _ = AddPhxMessageText(31567, TranslationManager.Translation["Smartcard_MsgBoxHttpCertTimeInvalidLicence"].ToString());
            _ = AddPhxMessageText(31568, TranslationManager.Translation["AppTitle"].ToString());
            _ = AddPhxMessageText(29208, TranslationManager.Translation["Smartcard_NoMoreAutocreateRunsAvailable"].ToString());

            int retVal, activeBits;
            retVal = ScStartup(out activeBits);
            // Return codes 10, 7 and 8 each print their own message and end the client before any
            // licence check.
            if (retVal == 10)
            {
                Console.WriteLine(TranslationManager.Translation["Smartcard_IpcDataVersionIncompatible"].ToString());
                return false;
            }
            if (retVal == 7 || retVal == 8)            // Image update necessary
            {
                Console.WriteLine(TranslationManager.Translation["Smartcard_ImageUpdateNeccessary"].ToString());
                return false;
            }

            if (retVal == 0)
            {
                // The mask 20 has two bits set, and the licence check passes if either of them is
                // set in activeBits.
                if ((activeBits & 20) == 0)
                {
                    Console.WriteLine(TranslationManager.Translation["Smartcard_NoValidLicense"].ToString());
                    return false;
                }
                // A zero startup code is not enough: the card must also answer ChkCard before the
                // run count is read.
                if (!ChkCard())
                {
                    Console.WriteLine(TranslationManager.Translation["Smartcard_CardIoError"].ToString());
                    return false;
                }

                ScFramework.EvpType cardType;
                DateTime validityDate;
                short connectionLimit;
                int availableAutocreateRuns, usedAutocreateRuns;
                byte enabledLicenses;
                ScFramework.EvpState state;

                // The run count display does not affect the result: whether this query succeeds or
                // fails, the method returns true after printing.
                if (ScFramework.GetCpsEvpData(ScFramework.EvpId.EvpIdAutoCreate, out cardType, out validityDate, out connectionLimit,
                    out availableAutocreateRuns, out usedAutocreateRuns, out enabledLicenses, out state))
                {
                    // An available count of int.MaxValue is handled separately, and with a valid
                    // licence it prints "> 0" instead of a number. Otherwise the remaining count
                    // is available minus used, so 50 and 12 print 38.
                    if (availableAutocreateRuns != int.MaxValue && state == ScFramework.EvpState.EvpStateValidLicence)
                    {
                        // show number of available autocreate runs
                        Console.WriteLine(TranslationManager.Translation["Smartcard_AvailableAutocreateRuns"].ToString() + (availableAutocreateRuns - usedAutocreateRuns).ToString());
                    }
                    else if (state == ScFramework.EvpState.EvpStateValidLicence)
                    {
                        Console.WriteLine(TranslationManager.Translation["Smartcard_AvailableAutocreateRuns"].ToString() + " > 0");
                    }
                    else
                    {
                        Console.WriteLine(TranslationManager.Translation["Smartcard_AvailableAutocreateRuns"].ToString() + "0");
                    }
                }
                else
                {
                    Console.WriteLine(TranslationManager.Translation["Smartcard_AvailableAutocreateRuns"].ToString() + "0");
                }

                return true;
            }

            // Codes 1 and 9 print the plain message. Any other unhandled code appends itself on a
            // new line, so code 4 prints the message followed by "(4)".
            if (retVal == 1 || retVal == 9)
                Console.WriteLine(TranslationManager.Translation["Smartcard_NoValidCardFound"].ToString());
            else
                Console.WriteLine(TranslationManager.Translation["Smartcard_NoValidCardFound"].ToString() + "\n(" + retVal.ToString() + ")");

            return false;
        }
        /// <summary>
        /// Evaluates one submission, either a single console line or a whole file joined into one
        /// string, and prints its return value unless ignoreReturnValue is set. Compile and runtime
        /// errors are caught and printed, so a bad line never ends the loop.
        /// </summary>
        private static void ExecuteLine(string line, bool ignoreReturnValue = false)
        {
            // Lines whose first token is one of the interface names are dropped silently without
            // being evaluated.
            if (!IsLineValid(line))
                return;

            try
            {
                if (context == null)
                {
                    // Only the first submission sets references and imports here; later
                    // submissions continue from the state this call creates.
                    var options = ScriptOptions.Default;
                    var dynamicAssembly = typeof(object).Assembly;
                    var systemLinqAssemply = typeof(Enumerable).Assembly;
                    options = options.AddReferences(dynamicAssembly);
                    options = options.AddReferences(systemLinqAssemply);
                    options = options.AddReferences(typeof(IAutomation).Assembly);
                    options = options.AddImports("System", "System.Linq", "System.Collections.Generic", "System.IO");
                    options = options.AddImports("Cps.Scripting");
                    // The async scripting calls are blocked on because the console loop is
                    // synchronous.
                    context = CSharpScript.RunAsync(line, options, scriptingHost).GetAwaiter().GetResult();
                }
                else
                {
                    context = context.ContinueWithAsync(line, ScriptOptions.Default).GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                var commaIndex = message.IndexOf(',');
                // A message that begins with "(number," gets that number raised by one, so
                // "(12,5): error" is printed as "(13,5): error". The short.TryParse guard leaves
                // other messages unchanged.
                if (message.StartsWith('(') && commaIndex > 1 && short.TryParse(message.Substring(1, commaIndex - 1), out var lineNumber))
                {
                    var search = message.Substring(1, commaIndex - 1);
                    var replace = (lineNumber + 1).ToString();
                    message = message.Replace(search, replace);
                }
                Console.WriteLine(message);
                // Returning here skips printing, and context keeps the state from before the
                // failing line because the assignment never happened.
                return;
            }

            // When ReturnValue is null, as for a plain statement, WriteLine prints an empty line.
            if (context != null && !ignoreReturnValue)
                Console.WriteLine(context.ReturnValue);
        }

        /// <summary>
        /// Splits on single spaces and rejects a line only when its first token is exactly
        /// IScripting or IAutomation. The check is case-sensitive and ignores everything after the
        /// first token.
        /// </summary>
        private static bool IsLineValid(string line)
        {
            string[] blocks = line.Split(" ".ToCharArray());
            if (blocks.Length >= 1)
            {
                switch (blocks[0])
                {
                    case "IScripting": return false;
                    case "IAutomation": return false;
                }
            }

            return true;
        }

        private static void Run(string[] args)
        {
            ScriptingHostStub.IsConsoleMode = true;
            // Holds one queued command to run before the console is read. It starts as a !run of
            // the file named by a single command-line argument, if that file exists.
            string previousLine = string.Empty;

            if (args.Length == 1 && File.Exists(args[0]))
            {
                previousLine = $"!run {args[0]}";
            }

            while (true)
            {
                Console.Write("Script> ");

                string? line;

                // An empty queued command means the next line is read from the console. ReadLine
                // returns null at end of input, and a null line ends the client.
                if (previousLine == string.Empty)
                    line = Console.ReadLine();
                else
                {
                    line = previousLine;
                    previousLine = string.Empty;
                }

                if (line == null)
                    return;

                // The line splits into at most two parts, the command word and the rest, so a path
                // after !run may contain spaces.
                string[]? blocks = line?.Split(" ".ToCharArray(), 2);

                if (line != null && blocks != null && blocks.Length >= 1)
                {
                    switch (blocks[0])
                    {
                        // help is matched without the ! prefix. The bang commands listed are
                        // handled here and never reach the script engine.
                        case "help":
                            Console.WriteLine("!exit            Terminates the scripting client.");
                            Console.WriteLine("!run  <path>     Runs the scripting file given as parameter.");
                            Console.WriteLine("!runt <path>     Runs the scripting file given as parameter with command tracing.");
                            Console.WriteLine("!trace           Traces all variables in context.");
                            continue;
                        case "!exit":
                            return;
                        case "!trace":
                            if (context == null)
                                continue;

                            // Lists each variable of the current state with its value and declared
                            // type. Before the first successful submission it prints nothing.
                            foreach (ScriptVariable variable in context.Variables)
                                Console.WriteLine($"{variable.Name} = {variable.Value} of type {variable.Type}");

                            continue;
                        case "!tracemode":
                            Trace.Listeners.Add(tracer);
                            continue;
                        case "!run":
                            if (blocks.Length > 1)
                            {
                                if (File.Exists(blocks[1]))
                                {
                                    // Lines that IsLineValid rejects are left out, and the rest
                                    // are joined with newlines into one submission, so the file
                                    // compiles as a single script rather than line by line.
                                    string[] allLines = File.ReadAllLines(blocks[1]);
                                    line = string.Empty;
                                    foreach (string singleLine in allLines)
                                        if (IsLineValid(singleLine))
                                            line += singleLine + Environment.NewLine;
                                    ExecuteLine(line, true);
                                    Console.WriteLine(string.Empty);
                                    // After !run the loop ends and Main proceeds to shutdown, so a
                                    // file passed on the command line runs once and the client
                                    // exits.
                                    return;
                                }
                                else
                                    Console.WriteLine("Script file not found");

                                continue;
                            }

                            // Without a path, break drops to ExecuteLine and the bare command text
                            // is evaluated as script.
                            break;

                        case "!runt":
                            if (blocks.Length > 1)
                            {
                                if (File.Exists(blocks[1]))
                                {
                                    string[] allLines = File.ReadAllLines(blocks[1]);
                                    line = string.Empty;
                                    foreach (string singleLine in allLines)
                                    {
                                        // Every file line is echoed, including those IsLineValid
                                        // drops, before the joined text runs.
                                        Console.WriteLine(singleLine);

                                        if (IsLineValid(singleLine))
                                            line += singleLine + Environment.NewLine;
                                    }
                                    ExecuteLine(line, true);
                                    Console.WriteLine(string.Empty);
                                }
                                else
                                    Console.WriteLine("Script file not found");

                                // Unlike !run, !runt stays in the loop and prompts again.
                                continue;
                            }

                            break;
                    }

                    // Any line not consumed by a command above is evaluated as script code and its
                    // value printed.
                    ExecuteLine(line, false);
                }
            }
        }
    }
}
