/*
 * Central static hub for application-wide settings. It decides whether an update check should run,
 * using a marker file, the running processes and a timestamp kept in the per-user registry. It
 * also tracks whether today's start is the first one, caches the WPF UI dispatcher, toggles a
 * native splash screen and sends a one-shot statistics request over HTTPS. Nested static classes
 * supply fixed color palettes looked up by name, enum or number, and lazily built file-system
 * paths. Others give typed access to values under two current-user registry keys and to an XML
 * user configuration file that is loaded once and created with defaults when it is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using System.Net.Http;
using System.Diagnostics;

namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// All members are static. CheckUpdates and IsFirstStartOfToday keep their state through the
    /// nested Registry class, and UserConfiguration finds its file through Directories, so those
    /// nested types are the only shared state behind the outer members.
    /// </summary>
    public static class ApplicationSettings
    {
        #region fields

        /// <summary>
        /// Cached dispatcher returned by UIDispatcher. It stays null until the setter assigns it or
        /// the getter finds a running WPF Application and copies that application's Dispatcher.
        /// </summary>
        private static Dispatcher uiDispatcher;

        #region DLLImports

        /// <summary>
        /// Native export SN1, called with the cdecl convention. SetSplashscreen is its only caller
        /// here and always passes 0. P/Invoke loads the DLL at the first call, so a missing DLL
        /// shows up as DllNotFoundException at that call, not at startup.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "SN1", CallingConvention = CallingConvention.Cdecl)]
        static extern void CPSStartSplash(byte gks);

        /// <summary>
        /// Companion export SN0, called with no arguments when SetSplashscreen(false) runs. It
        /// shares the lazy loading and calling convention of the start call above.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "SN0", CallingConvention = CallingConvention.Cdecl)]
        static extern void CPSStopSplash();

        #endregion

        #endregion

        /// <summary>
        /// Plain auto-property with no validation or change notification. It holds the enum's
        /// default value until something assigns it, and every later reader sees the last assigned
        /// value.
        /// </summary>
        public static ApplicationKind ApplicationKind
        {
            get;
            set;
        }

        #region check version

        /// <summary>
        /// Returns true only when three things hold: a marker file named updater.ini sits in the
        /// application directory, no blocking program or tool process is running, and the last
        /// recorded check is missing, unreadable or more than 12 hours old. This method only reads
        /// Registry.LastUpdateCheck and never writes it, so the 12-hour window moves only when
        /// other code stores a new timestamp.
        /// </summary>
        public static bool CheckUpdates()
        {
            bool checkUpdates = false;

            // Without the marker file every other test is skipped and checkUpdates keeps its
            // initial false.
            if (File.Exists(Directories.ApplicationDirectory + "updater.ini"))
            {
                // Counts every running process that carries any of the three main program names.
                // Union compares Process objects by reference, so in effect the three arrays are
                // simply joined. A total above one, for example two running copies of the same
                // program, stops the update check.
                if (Process.GetProcessesByName("CPS").
                    Union(Process.GetProcessesByName("CLITE")).
                    Union(Process.GetProcessesByName("CDESIGN")).ToArray().Length > 1)
                {
                    return false;
                }

                // For the four helper tools below the threshold is zero: a single running instance
                // of any one of them is enough to return false.
                if (Process.GetProcessesByName("KnitExplorer").Length != 0)
                {
                    return false;
                }

                if (Process.GetProcessesByName("ImageImport").Length != 0)
                {
                    return false;
                }

                if (Process.GetProcessesByName("SetupEditor").Length != 0)
                {
                    return false;
                }

                if (Process.GetProcessesByName("Scripting").Length != 0)
                {
                    return false;
                }

                bool timeElapsed = false;
                // Timestamp text stored under the application key. The Registry wrapper yields an
                // empty string when the value does not exist.
                string lastUpdateCheckTime = Registry.LastUpdateCheck;

                // An empty value means no check was ever recorded, so a check is due at once.
                if (String.IsNullOrEmpty(lastUpdateCheckTime))
                {
                    timeElapsed = true;
                }
                else
                {
                    // The text is parsed with the current culture, so whoever stores it must write
                    // a format that this culture can read back. Text that fails to parse counts as
                    // elapsed rather than blocking updates.
                    if (DateTime.TryParse(lastUpdateCheckTime, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime lastDateTime) == false)
                    {
                        timeElapsed = true;
                    }
                    else
                    {
                        // For one fixed user name the age test is skipped and the check is always
                        // due. Every other user goes through the 12-hour comparison.
                        if (Environment.UserName != "devuser")
                        {
                            // Uses local time. With the last check at 08:00 and now 20:30 the span
                            // is 12.5 hours, which passes the test; 19:59 gives about 11.98 hours
                            // and leaves timeElapsed false. A stored time in the future gives a
                            // negative span, which never passes.
                            var difference = DateTime.Now - lastDateTime;

                            // 12 hours passed
                            if (difference.TotalHours > 12)
                            {
                                timeElapsed = true;
                            }
                        }
                        else
                        {
                            timeElapsed = true;
                        }
                    }
                }

                // timeElapsed is only examined inside the marker-file branch, so the result is
                // true exactly when every earlier gate passed and the age test succeeded.
                if (timeElapsed)
                {
                    checkUpdates = true;
                }
            }

            return checkUpdates;
        }

        #endregion

        #region check first time of today started

        /// <summary>
        /// Compares only the day of the month stored in FirstStartData with today's day. An empty
        /// or non-numeric value, or a different day, reads as true. Months are ignored, so a value
        /// written on the 5th reads as false on the 5th of a later month.
        /// </summary>
        public static bool IsFirstStartOfToday
        {
            get
            {
                string firstStartOfTodaySet = Registry.FirstStartData;

                if (String.IsNullOrEmpty(firstStartOfTodaySet))
                    return true;

                if (int.TryParse(firstStartOfTodaySet, out int day) == false)
                    return true;

                // With the stored text "14", the getter returns false all day on the 14th and true
                // from the 15th onward.
                if (DateTime.Now.Day != day)
                    return true;

                return false;
            }

            // Assigning false records today's day number, so later reads on the same day return
            // false. Assigning true writes "0", which never equals DateTime.Day (range 1 to 31),
            // so the next read is forced to true.
            set
            {
                if (!value)
                {
                    Registry.FirstStartData = DateTime.Now.Day.ToString();
                }
                else
                {
                    Registry.FirstStartData = "0";
                }
            }
        }

        #endregion

        #region Dispatchers

        /// <summary>
        /// Lazily resolves and caches the WPF application's dispatcher. When Application.Current is
        /// null it returns null without caching that null, so a later call can still pick up the
        /// dispatcher.
        /// </summary>
        public static Dispatcher UIDispatcher
        {
            get
            {
                if (uiDispatcher != null)
                    return uiDispatcher;

                // Only the first successful lookup is stored. After that, Application.Current is
                // not consulted again by this getter.
                if (Application.Current != null)
                {
                    uiDispatcher = Application.Current.Dispatcher;

                    return uiDispatcher;
                }

                return null;
            }

            // Replaces the cached dispatcher. Assigning null clears the cache, so the next read
            // falls back to Application.Current again.
            set
            {
                uiDispatcher = value;
            }
        }

        #endregion

        #region SetSplashscreen

        /// <summary>
        /// Maps the flag onto the two native calls: true starts the splash, false stops it. No
        /// state is tracked here, so calling it twice with the same value reaches the native side
        /// twice.
        /// </summary>
        public static void SetSplashscreen(bool isVisible)
        {
            if (isVisible == true)
            {
                CPSStartSplash(0);
            }
            else
            {
                CPSStopSplash();
            }
        }

        #endregion

        #region class ApplicationConfiguration

        /// <summary>
        /// Holds one runtime switch and the statistics upload. Neither member keeps any other
        /// state.
        /// </summary>
        public static class ApplicationConfiguration
        {
            #region private methods

            /// <summary>
            /// A static constructor runs before the first access to any member, so
            /// IsDataChangeEventEnabled reads true even before anyone assigns it.
            /// </summary>
            static ApplicationConfiguration()
            {
                IsDataChangeEventEnabled = true;
            }

            #endregion

            #region public static functions

            /// <summary>
            /// Fire-and-forget entry point. It calls an async void method and returns as soon as
            /// that method reaches its first await, so callers get no task, no result and no
            /// exception from the request.
            /// </summary>
            public static void SendStatisticsToServer(string servername, int smartcardNumber)
            {
                SendStatisticsToServerIntern(servername, smartcardNumber);
            }

            #endregion

            #region public static properties

            /// <summary>
            /// Global flag with no logic of its own. Any code may switch it at any time, and every
            /// reader sees the change.
            /// </summary>
            public static bool IsDataChangeEventEnabled { get; set; }

            #endregion

            /// <summary>
            /// async void body. It builds a query string from the card number, sends a single GET
            /// request and discards both the response and any exception thrown inside the try
            /// block.
            /// </summary>
            async static private void SendStatisticsToServerIntern(string servername, int smartcardNumber)
            {
                // Only the value -1 makes the call a no-op; any other number, including other
                // negative ones, is sent.
                if (smartcardNumber != -1)
                {
                    string versionString = "2.11.3700.0";

                    // Builds a '#'-separated record: a fixed product tag, the fixed version string
                    // above, the card number in default int formatting and a trailing 0. For card
                    // number 4711 the record ends in "#4711#0".
                    string registration = $"{"CREATEPLUS"}#{versionString}#{smartcardNumber}#0";
                    // Convert.ToByte(char) turns each char into one byte, so the byte array is
                    // exactly as long as the record string before it is Base64-encoded.
                    byte[] statisticByteArray = registration.ToCharArray().Select(Convert.ToByte).ToArray();

                    // The Base64 text goes into the c parameter of a fixed path on the given host
                    // over HTTPS. servername is inserted as given, so it may carry a port such as
                    // host:8443 but must not carry a scheme.
                    string statisticRequest = "https://" + servername + "/statistics/service.php?c=" + Convert.ToBase64String(statisticByteArray);

                    try
                    {
                        // A new HttpClient is created for each call and disposed when the using
                        // block ends, after the awaited request has completed.
                        using (HttpClient httpClient = new HttpClient())
                        {
                            // Fifteen-second overall timeout. A slower server makes HttpClient
                            // throw TaskCanceledException, which the empty catch below absorbs
                            // like any other failure.
                            httpClient.Timeout = new TimeSpan(0, 0, 15);

                            // Only completion matters; the returned response body is discarded.
                            await httpClient.GetStringAsync(statisticRequest);
                        }
                    }
                    catch
                    {
                        // if we send statistics to server and get an exception, do nothing..
                    }
                }
            }
        }

        #endregion

        #region class DefaultColors

        /// <summary>
        /// Fixed color tables for the views. Each nested palette class wraps a private dictionary
        /// and offers named getters plus an indexer that falls back to a sentinel entry for unknown
        /// keys. One shared instance of each palette is created in the field block at the end of
        /// the class and handed out by static properties. Standalone colors are static properties
        /// that parse their hex string again on every read.
        /// </summary>
        public static class DefaultColors
        {
            #region class BorderFixationColors

            /// <summary>
            /// Palette keyed by sbyte. It covers only -4 to -2, plus the sbyte.MinValue sentinel
            /// that the indexer returns for every other index.
            /// </summary>
            public class BorderFixationColors
            {
                /// <summary>
                /// Internal constructor, so code outside this assembly can only use the instance
                /// exposed through DefaultColors.BorderFixation.
                /// </summary>
                internal BorderFixationColors()
                {
                }

                /// <summary>
                /// WPF's ColorConverter parses each entry from an #AARRGGBB string when an instance
                /// is constructed. An unparsable string would throw from the constructor and, for
                /// the shared instance, from the DefaultColors type initializer.
                /// </summary>
                private Dictionary<sbyte, Color> colors = new Dictionary<sbyte, Color>()
                {
                    { sbyte.MinValue, (Color)ColorConverter.ConvertFromString("#FF000000")  },
                    { -4, (Color)ColorConverter.ConvertFromString("#FFFF0000")              },
                    { -3, (Color)ColorConverter.ConvertFromString("#FFC71585")              },
                    { -2, (Color)ColorConverter.ConvertFromString("#FFFFB6C1")              }
                };

                public Color ColorBorderFixationLocked      { get { return colors[-4]; } }
                public Color ColorBorderFixationLockedLeft  { get { return colors[-3]; } }
                public Color ColorBorderFixationLockedRight { get { return colors[-2]; } }
                /// <summary>
                /// Lookup with fallback. A key present in the table returns its color; any other
                /// sbyte, for example -1 or 5, returns the sbyte.MinValue entry instead of throwing
                /// KeyNotFoundException.
                /// </summary>
                public Color this[sbyte index]
                {
                    get
                    {
                        if (colors.ContainsKey(index))
                        {
                            return colors[index];
                        }
                        return colors[sbyte.MinValue];
                    }
                }
            }

            #endregion

            #region class CarriageDirectionColors

            /// <summary>
            /// String-keyed palette for carriage directions. Unlike its sibling palettes it
            /// declares no constructor, so it keeps the compiler's public parameterless one and
            /// other code may create its own instances.
            /// </summary>
            public class CarriageDirectionColors
            {
                /// <summary>
                /// Keys must match enum member names, because the indexer looks colors up by
                /// value.ToString(). The KeyNotValidColor entry serves as the fallback.
                /// </summary>
                private Dictionary<string, Color> colors = new Dictionary<string, Color>()
                {
                    { "KeyNotValidColor",       (Color)ColorConverter.ConvertFromString("#FF000000")},
                    { "LeftToRight",            (Color)ColorConverter.ConvertFromString("#FF78FF78")},
                    { "RightToLeft",            (Color)ColorConverter.ConvertFromString("#FFC800C8")},
                    { "LeftToRightYCA",         (Color)ColorConverter.ConvertFromString("#FFFFFF80")},
                    { "RightToLeftYCA",         (Color)ColorConverter.ConvertFromString("#FF00FFFF")},
                    { "OppositeDirectionYCA",   (Color)ColorConverter.ConvertFromString("#FFFFD800")},
                    { "VerticalKnittingPosYCA", (Color)ColorConverter.ConvertFromString("#FF0080FF")},
                    { "VerticalUpperPosYCA",    (Color)ColorConverter.ConvertFromString("#FF8080FF")},
                    { "VerticalLowerPosYCA",    (Color)ColorConverter.ConvertFromString("#FFC6C6FF")}
                };

                public Color ColorCarriageDirectionLeftToRight      { get { return colors["LeftToRight"]; } }
                public Color ColorCarriageDirectionRightToLeft      { get { return colors["RightToLeft"]; } }
                public Color ColorCarriageDirectionLeftToRightYCA   { get { return colors["LeftToRightYCA"]; } }
                public Color ColorCarriageDirectionRightToLeftYCA   { get { return colors["RightToLeftYCA"]; } }
                public Color ColorCarriageDirectionOppositeDirectionYCA   { get { return colors["OppositeDirectionYCA"]; } }
                public Color ColorCarriageDirectionVerticalKnittingPosYCA { get { return colors["VerticalKnittingPosYCA"]; } }
                public Color ColorCarriageDirectionVerticalUpperPosYCA    { get { return colors["VerticalUpperPosYCA"]; } }
                public Color ColorCarriageDirectionVerticalLowerPosYCA    { get { return colors["VerticalLowerPosYCA"]; } }
                /// <summary>
                /// Accepts any Enum and uses its ToString() text as the key. Only members whose
                /// names appear in the table find a match. An undefined numeric value prints as a
                /// number and a combined flags value prints as a comma list, so both return the
                /// KeyNotValidColor entry. A member named LeftToRight resolves whatever enum type
                /// declares it.
                /// </summary>
                public Color this[Enum value]
                {
                    get
                    {
                        if (colors.ContainsKey(value.ToString()))
                        {
                            return colors[value.ToString()];
                        }
                        return colors["KeyNotValidColor"];
                    }
                }
            }

            #endregion

            #region class CheckAreaYcOffsetKindColors

            /// <summary>
            /// String-keyed palette for offset kinds, resolved by enum member name with the
            /// KeyNotValidColor entry as fallback. Renaming an enum member switches its color to
            /// the fallback without any error.
            /// </summary>
            public class CheckAreaYcOffsetKindColors
            {
                internal CheckAreaYcOffsetKindColors()
                {
                }

                private Dictionary<string, Color> colors = new Dictionary<string, Color>()
                {
                    { "KeyNotValidColor",         (Color)ColorConverter.ConvertFromString("#FF000000")},
                    { "NoMoveYc",                 (Color)ColorConverter.ConvertFromString("#FFFFA0A0")},
                    { "KnitOverFloatYcOffset",    (Color)ColorConverter.ConvertFromString("#FFBEFFFF")},
                    { "KnitOverYcBack",           (Color)ColorConverter.ConvertFromString("#FFFFFFD2")},
                    { "TransferFloatingYcOffset", (Color)ColorConverter.ConvertFromString("#FFA0A0FF")},
                    { "TransferFloatingYcBack",   (Color)ColorConverter.ConvertFromString("#FFC3FFC3")}
                };

                public Color ColorNoMoveYc                 { get { return colors["NoMoveYc"]; } }
                public Color ColorKnitOverFloatYcOffset    { get { return colors["KnitOverFloatYcOffset"]; } }
                public Color ColorKnitOverYcBack           { get { return colors["KnitOverYcBack"]; } }
                public Color ColorTransferFloatingYcOffset { get { return colors["TransferFloatingYcOffset"]; } }
                public Color ColorTransferFloatingYcBack   { get { return colors["TransferFloatingYcBack"]; } }
                /// <summary>
                /// Same name-based lookup as CarriageDirectionColors: the five named keys match,
                /// and every other name yields the fallback.
                /// </summary>
                public Color this[Enum value]
                {
                    get
                    {
                        if (colors.ContainsKey(value.ToString()))
                        {
                            return colors[value.ToString()];
                        }
                        return colors["KeyNotValidColor"];
                    }
                }
            }

            #endregion

            #region class HoldDownColors

            /// <summary>
            /// Numeric palette for -4 to 4, one entry per step plus the sbyte.MinValue fallback.
            /// The nine named getters map their suffix directly to the key, so ColorHoldDownMinus2
            /// reads key -2.
            /// </summary>
            public class HoldDownColors
            {
                internal HoldDownColors()
                {
                }

                private Dictionary<sbyte, Color> colors = new Dictionary<sbyte, Color>()
                {
                    { sbyte.MinValue, (Color)ColorConverter.ConvertFromString("#FF000000")  },
                    { -4, (Color)ColorConverter.ConvertFromString("#FFB73D00")              },
                    { -3, (Color)ColorConverter.ConvertFromString("#FFF47A00")              },
                    { -2, (Color)ColorConverter.ConvertFromString("#FFFFB73D")              },
                    { -1, (Color)ColorConverter.ConvertFromString("#FFF4F43D")              },
                    {  0, (Color)ColorConverter.ConvertFromString("#FFB7B7B7")              },
                    {  1, (Color)ColorConverter.ConvertFromString("#FFB7F47A")              },
                    {  2, (Color)ColorConverter.ConvertFromString("#FF3DF400")              },
                    {  3, (Color)ColorConverter.ConvertFromString("#FF3DB73D")              },
                    {  4, (Color)ColorConverter.ConvertFromString("#FF007A00")              }
               };

                public Color ColorHoldDownMinus4 { get { return colors[-4]; } }
                public Color ColorHoldDownMinus3 { get { return colors[-3]; } }
                public Color ColorHoldDownMinus2 { get { return colors[-2]; } }
                public Color ColorHoldDownMinus1 { get { return colors[-1]; } }
                public Color ColorHoldDown0 { get { return colors[0]; } }
                public Color ColorHoldDown1 { get { return colors[1]; } }
                public Color ColorHoldDown2 { get { return colors[2]; } }
                public Color ColorHoldDown3 { get { return colors[3]; } }
                public Color ColorHoldDown4 { get { return colors[4]; } }
                /// <summary>
                /// An index of 7 or -5 lies outside the table and returns the sbyte.MinValue entry.
                /// </summary>
                public Color this[sbyte index]
                {
                    get
                    {
                        if (colors.ContainsKey(index))
                        {
                            return colors[index];
                        }
                        return colors[sbyte.MinValue];
                    }
                }
            }

            #endregion

            #region class KnittingSystemColors

            /// <summary>
            /// Name-keyed palette for knitting systems: None, S0 to S6 and two YCA variants. S0 is
            /// listed last, but dictionary order plays no part in lookups.
            /// </summary>
            public class KnittingSystemColors
            {
                internal KnittingSystemColors()
                {
                }

                private Dictionary<string, Color> colors = new Dictionary<string, Color>()
                {
                    { "KeyNotValidColor",       (Color)ColorConverter.ConvertFromString("#FF000000")},
                    { "None",                   (Color)ColorConverter.ConvertFromString("#FFFFFFFF")},
                    { "S1",                     (Color)ColorConverter.ConvertFromString("#FFC8FFFF")},
                    { "S2",                     (Color)ColorConverter.ConvertFromString("#FFA0C8FF")},
                    { "S3",                     (Color)ColorConverter.ConvertFromString("#FFFF96FF")},
                    { "S4",                     (Color)ColorConverter.ConvertFromString("#FFF000F0")},
                    { "S5",                     (Color)ColorConverter.ConvertFromString("#FFFFAF96")},
                    { "S6",                     (Color)ColorConverter.ConvertFromString("#FFF06464")},
                    { "YCAWithoutOverrunPath",  (Color)ColorConverter.ConvertFromString("#FFC8DC28")},
                    { "YCAWithOverrunPath",     (Color)ColorConverter.ConvertFromString("#FFF0F08C")},
                    { "S0",                     (Color)ColorConverter.ConvertFromString("#FFF0F0F0")}
                };

                public Color ColorNone { get { return colors["None"]; } }
                public Color ColorS1 { get { return colors["S1"]; } }
                public Color ColorS2 { get { return colors["S2"]; } }
                public Color ColorS3 { get { return colors["S3"]; } }
                public Color ColorS4 { get { return colors["S4"]; } }
                public Color ColorS5 { get { return colors["S5"]; } }
                public Color ColorS6 { get { return colors["S6"]; } }
                public Color ColorYCAWithoutOverrunPath { get { return colors["YCAWithoutOverrunPath"]; } }
                public Color ColorYCAWithOverrunPath { get { return colors["YCAWithOverrunPath"]; } }
                public Color ColorS0 { get { return colors["S0"]; } }
                /// <summary>
                /// An enum member named S3 resolves to the S3 entry; a member named S7 has no entry
                /// and yields the fallback.
                /// </summary>
                public Color this[Enum value]
                {
                    get
                    {
                        if (colors.ContainsKey(value.ToString()))
                        {
                            return colors[value.ToString()];
                        }
                        return colors["KeyNotValidColor"];
                    }
                }
            }

            #endregion

            #region class RackingColors

            /// <summary>
            /// Numeric palette spanning -36 to 36, plus the sbyte.MinValue sentinel. Negative keys
            /// feed the ColorRackingLeft getters, positive keys feed the ColorRackingRight getters,
            /// and key 0 has its own getter.
            /// </summary>
            public class RackingColors
            {
                internal RackingColors()
                {
                }

                /// <summary>
                /// Keys -36 to -31 carry identical strings, and so do keys 31 to 36, so those steps
                /// look alike.
                /// </summary>
                private Dictionary<sbyte, Color> colors = new Dictionary<sbyte, Color>()
                {
                    { sbyte.MinValue, (Color)ColorConverter.ConvertFromString("#FF000000")  },
                    { -36, (Color)ColorConverter.ConvertFromString("#FF404040")             },
                    { -35, (Color)ColorConverter.ConvertFromString("#FF404040")             },
                    { -34, (Color)ColorConverter.ConvertFromString("#FF404040")             },
                    { -33, (Color)ColorConverter.ConvertFromString("#FF404040")             },
                    { -32, (Color)ColorConverter.ConvertFromString("#FF404040")             },
                    { -31, (Color)ColorConverter.ConvertFromString("#FF404040")             },
                    { -30, (Color)ColorConverter.ConvertFromString("#FF408000")             },
                    { -29, (Color)ColorConverter.ConvertFromString("#FF64C800")             },
                    { -28, (Color)ColorConverter.ConvertFromString("#FF80FF40")             },
                    { -27, (Color)ColorConverter.ConvertFromString("#FFC0FF80")             },
                    { -26, (Color)ColorConverter.ConvertFromString("#FFE8FFC0")             },
                    { -25, (Color)ColorConverter.ConvertFromString("#FF800040")             },
                    { -24, (Color)ColorConverter.ConvertFromString("#FFC80064")             },
                    { -23, (Color)ColorConverter.ConvertFromString("#FFFF4080")             },
                    { -22, (Color)ColorConverter.ConvertFromString("#FFFF80C0")             },
                    { -21, (Color)ColorConverter.ConvertFromString("#FFFFC0E8")             },
                    { -20, (Color)ColorConverter.ConvertFromString("#FF804000")             },
                    { -19, (Color)ColorConverter.ConvertFromString("#FFC86400")             },
                    { -18, (Color)ColorConverter.ConvertFromString("#FFFF8040")             },
                    { -17, (Color)ColorConverter.ConvertFromString("#FFFFC080")             },
                    { -16, (Color)ColorConverter.ConvertFromString("#FFFFE8C0")             },
                    { -15, (Color)ColorConverter.ConvertFromString("#FF800000")             },
                    { -14, (Color)ColorConverter.ConvertFromString("#FFFF0000")             },
                    { -13, (Color)ColorConverter.ConvertFromString("#FFFF4040")             },
                    { -12, (Color)ColorConverter.ConvertFromString("#FFFF8080")             },
                    { -11, (Color)ColorConverter.ConvertFromString("#FFFFC0C0")             },
                    { -10, (Color)ColorConverter.ConvertFromString("#FF808000")             },
                    {  -9, (Color)ColorConverter.ConvertFromString("#FFC8C800")             },
                    {  -8, (Color)ColorConverter.ConvertFromString("#FFFFFF40")             },
                    {  -7, (Color)ColorConverter.ConvertFromString("#FFFFFF80")             },
                    {  -6, (Color)ColorConverter.ConvertFromString("#FFFFFFC0")             },
                    {  -5, (Color)ColorConverter.ConvertFromString("#FF008000")             },
                    {  -4, (Color)ColorConverter.ConvertFromString("#FF00C800")             },
                    {  -3, (Color)ColorConverter.ConvertFromString("#FF40FF40")             },
                    {  -2, (Color)ColorConverter.ConvertFromString("#FF80FF80")             },
                    {  -1, (Color)ColorConverter.ConvertFromString("#FFC0FFC0")             },
                    {   0, (Color)ColorConverter.ConvertFromString("#FFFBE7D9")             },
                    {   1, (Color)ColorConverter.ConvertFromString("#FFC0C0FF")             },
                    {   2, (Color)ColorConverter.ConvertFromString("#FF8080FF")             },
                    {   3, (Color)ColorConverter.ConvertFromString("#FF4040FF")             },
                    {   4, (Color)ColorConverter.ConvertFromString("#FF0000FF")             },
                    {   5, (Color)ColorConverter.ConvertFromString("#FF00009C")             },
                    {   6, (Color)ColorConverter.ConvertFromString("#FFFFC0FF")             },
                    {   7, (Color)ColorConverter.ConvertFromString("#FFFF80FF")             },
                    {   8, (Color)ColorConverter.ConvertFromString("#FFE140E1")             },
                    {   9, (Color)ColorConverter.ConvertFromString("#FFC800C8")             },
                    {  10, (Color)ColorConverter.ConvertFromString("#FF800080")             },
                    {  11, (Color)ColorConverter.ConvertFromString("#FFC0FFFF")             },
                    {  12, (Color)ColorConverter.ConvertFromString("#FF80FFFF")             },
                    {  13, (Color)ColorConverter.ConvertFromString("#FF40FFFF")             },
                    {  14, (Color)ColorConverter.ConvertFromString("#FF00B4B4")             },
                    {  15, (Color)ColorConverter.ConvertFromString("#FF008080")             },
                    {  16, (Color)ColorConverter.ConvertFromString("#FFC0FFE8")             },
                    {  17, (Color)ColorConverter.ConvertFromString("#FF80FFC0")             },
                    {  18, (Color)ColorConverter.ConvertFromString("#FF40FF80")             },
                    {  19, (Color)ColorConverter.ConvertFromString("#FF00C864")             },
                    {  20, (Color)ColorConverter.ConvertFromString("#FF008040")             },
                    {  21, (Color)ColorConverter.ConvertFromString("#FFE8C0FF")             },
                    {  22, (Color)ColorConverter.ConvertFromString("#FFC080FF")             },
                    {  23, (Color)ColorConverter.ConvertFromString("#FF8040FF")             },
                    {  24, (Color)ColorConverter.ConvertFromString("#FF6400C8")             },
                    {  25, (Color)ColorConverter.ConvertFromString("#FF400080")             },
                    {  26, (Color)ColorConverter.ConvertFromString("#FFC0E8FF")             },
                    {  27, (Color)ColorConverter.ConvertFromString("#FF80C0FF")             },
                    {  28, (Color)ColorConverter.ConvertFromString("#FF4080FF")             },
                    {  29, (Color)ColorConverter.ConvertFromString("#FF0064C8")             },
                    {  30, (Color)ColorConverter.ConvertFromString("#FF004080")             },
                    {  31, (Color)ColorConverter.ConvertFromString("#FF808078")             },
                    {  32, (Color)ColorConverter.ConvertFromString("#FF808078")             },
                    {  33, (Color)ColorConverter.ConvertFromString("#FF808078")             },
                    {  34, (Color)ColorConverter.ConvertFromString("#FF808078")             },
                    {  35, (Color)ColorConverter.ConvertFromString("#FF808078")             },
                    {  36, (Color)ColorConverter.ConvertFromString("#FF808078")             }
                };

                /// <summary>
                /// A getter's number suffix is the absolute value of its key: ColorRackingLeft12
                /// reads key -12 and ColorRackingRight12 reads key 12.
                /// </summary>
                public Color ColorRackingLeft36 { get { return colors[-36]; } }
                public Color ColorRackingLeft35 { get { return colors[-35]; } }
                public Color ColorRackingLeft34 { get { return colors[-34]; } }
                public Color ColorRackingLeft33 { get { return colors[-33]; } }
                public Color ColorRackingLeft32 { get { return colors[-32]; } }
                public Color ColorRackingLeft31 { get { return colors[-31]; } }
                public Color ColorRackingLeft30 { get { return colors[-30]; } }
                public Color ColorRackingLeft29 { get { return colors[-29]; } }
                public Color ColorRackingLeft28 { get { return colors[-28]; } }
                public Color ColorRackingLeft27 { get { return colors[-27]; } }
                public Color ColorRackingLeft26 { get { return colors[-26]; } }
                public Color ColorRackingLeft25 { get { return colors[-25]; } }
                public Color ColorRackingLeft24 { get { return colors[-24]; } }
                public Color ColorRackingLeft23 { get { return colors[-23]; } }
                public Color ColorRackingLeft22 { get { return colors[-22]; } }
                public Color ColorRackingLeft21 { get { return colors[-21]; } }
                public Color ColorRackingLeft20 { get { return colors[-20]; } }
                public Color ColorRackingLeft19 { get { return colors[-19]; } }
                public Color ColorRackingLeft18 { get { return colors[-18]; } }
                public Color ColorRackingLeft17 { get { return colors[-17]; } }
                public Color ColorRackingLeft16 { get { return colors[-16]; } }
                public Color ColorRackingLeft15 { get { return colors[-15]; } }
                public Color ColorRackingLeft14 { get { return colors[-14]; } }
                public Color ColorRackingLeft13 { get { return colors[-13]; } }
                public Color ColorRackingLeft12 { get { return colors[-12]; } }
                public Color ColorRackingLeft11 { get { return colors[-11]; } }
                public Color ColorRackingLeft10 { get { return colors[-10]; } }
                public Color ColorRackingLeft9  { get { return colors[ -9]; } }
                public Color ColorRackingLeft8  { get { return colors[ -8]; } }
                public Color ColorRackingLeft7  { get { return colors[ -7]; } }
                public Color ColorRackingLeft6  { get { return colors[ -6]; } }
                public Color ColorRackingLeft5  { get { return colors[ -5]; } }
                public Color ColorRackingLeft4  { get { return colors[ -4]; } }
                public Color ColorRackingLeft3  { get { return colors[ -3]; } }
                public Color ColorRackingLeft2  { get { return colors[ -2]; } }
                public Color ColorRackingLeft1  { get { return colors[ -1]; } }
                public Color ColorRacking0      { get { return colors[  0]; } }
                public Color ColorRackingRight1 { get { return colors[  1]; } }
                public Color ColorRackingRight2 { get { return colors[  2]; } }
                public Color ColorRackingRight3 { get { return colors[  3]; } }
                public Color ColorRackingRight4 { get { return colors[  4]; } }
                public Color ColorRackingRight5 { get { return colors[  5]; } }
                public Color ColorRackingRight6 { get { return colors[  6]; } }
                public Color ColorRackingRight7 { get { return colors[  7]; } }
                public Color ColorRackingRight8 { get { return colors[  8]; } }
                public Color ColorRackingRight9 { get { return colors[  9]; } }
                public Color ColorRackingRight10 { get { return colors[  10]; } }
                public Color ColorRackingRight11 { get { return colors[  11]; } }
                public Color ColorRackingRight12 { get { return colors[  12]; } }
                public Color ColorRackingRight13 { get { return colors[  13]; } }
                public Color ColorRackingRight14 { get { return colors[  14]; } }
                public Color ColorRackingRight15 { get { return colors[  15]; } }
                public Color ColorRackingRight16 { get { return colors[  16]; } }
                public Color ColorRackingRight17 { get { return colors[  17]; } }
                public Color ColorRackingRight18 { get { return colors[  18]; } }
                public Color ColorRackingRight19 { get { return colors[  19]; } }
                public Color ColorRackingRight20 { get { return colors[  20]; } }
                public Color ColorRackingRight21 { get { return colors[  21]; } }
                public Color ColorRackingRight22 { get { return colors[  22]; } }
                public Color ColorRackingRight23 { get { return colors[  23]; } }
                public Color ColorRackingRight24 { get { return colors[  24]; } }
                public Color ColorRackingRight25 { get { return colors[  25]; } }
                public Color ColorRackingRight26 { get { return colors[  26]; } }
                public Color ColorRackingRight27 { get { return colors[  27]; } }
                public Color ColorRackingRight28 { get { return colors[  28]; } }
                public Color ColorRackingRight29 { get { return colors[  29]; } }
                public Color ColorRackingRight30 { get { return colors[  30]; } }
                public Color ColorRackingRight31 { get { return colors[  31]; } }
                public Color ColorRackingRight32 { get { return colors[  32]; } }
                public Color ColorRackingRight33 { get { return colors[  33]; } }
                public Color ColorRackingRight34 { get { return colors[  34]; } }
                public Color ColorRackingRight35 { get { return colors[  35]; } }
                public Color ColorRackingRight36 { get { return colors[36]; } }

                /// <summary>
                /// Racking values beyond ±36, for example 40 or -37, fall back to the
                /// sbyte.MinValue entry. sbyte.MinValue is itself a real key, so index -128 returns
                /// that same entry directly.
                /// </summary>
                public Color this[sbyte index]
                {
                    get
                    {
                        if (colors.ContainsKey(index))
                        {
                            return colors[index];
                        }
                        return colors[sbyte.MinValue];
                    }
                }
            }

            #endregion

            #region ctor

            /// <summary>
            /// Even an empty explicit static constructor keeps the type from being marked
            /// beforefieldinit. The palette instances in the field block are therefore created on
            /// the first access to any DefaultColors member, not at a time the runtime picks.
            /// Static field initializers still run in textual order before this body.
            /// </summary>
            static DefaultColors()
            {
            }

            #endregion

            #region class SystemFunctionColors

            /// <summary>
            /// Name-keyed palette for system functions. Several keys carry identical strings, for
            /// example the three HoldDeep keys and the three Nkf keys, but each is a separate
            /// entry, so changing one leaves the others as they are.
            /// </summary>
            public class SystemFunctionColors
            {
                internal SystemFunctionColors()
                {
                }

                private Dictionary<string, Color> colors = new Dictionary<string, Color>()
                {
                    { "KeyNotValidColor",               (Color)ColorConverter.ConvertFromString("#FF000000")},
                    { "BindingThread",                  (Color)ColorConverter.ConvertFromString("#FF8C8CFF")},
                    { "MotifThread",                    (Color)ColorConverter.ConvertFromString("#FFD2D2FF")},
                    { "HoldFrontDeep",                  (Color)ColorConverter.ConvertFromString("#FFFF6D15")},
                    { "HoldRearDeep",                   (Color)ColorConverter.ConvertFromString("#FFFF6D15")},
                    { "HoldFrontAndRearDeep",           (Color)ColorConverter.ConvertFromString("#FFFF6D15")},
                    { "SplitStitchFront",               (Color)ColorConverter.ConvertFromString("#FFEEEE00")},
                    { "SplitStitchRear",                (Color)ColorConverter.ConvertFromString("#FFF09600")},
                    { "SplitStitchFrontAndRear",        (Color)ColorConverter.ConvertFromString("#FFFFFFFF")},
                    { "NkfFront",                       (Color)ColorConverter.ConvertFromString("#FFFFA7A7")},
                    { "NkfRear",                        (Color)ColorConverter.ConvertFromString("#FFFFA7A7")},
                    { "NkfFrontAndRear",                (Color)ColorConverter.ConvertFromString("#FFFFA7A7")},
                    { "DevoreeOneSystemFront",          (Color)ColorConverter.ConvertFromString("#FFFF0000")},
                    { "DevoreeOneSystemRear",           (Color)ColorConverter.ConvertFromString("#FF00FF00")},
                    { "DevoreeOneSystemFrontAndRear",   (Color)ColorConverter.ConvertFromString("#FF0000FF")},
                    { "DevoreeAndPlushMotifThread",     (Color)ColorConverter.ConvertFromString("#FF00AAAA")},
                    { "DevoreeAndPlushBindingThread",   (Color)ColorConverter.ConvertFromString("#FFAAAA00")},
                    { "FlexPlyFrontAndRear",            (Color)ColorConverter.ConvertFromString("#FFFCFF54")}
                };

                public Color ColorBindingThread { get { return colors["BindingThread"]; } }
                public Color ColorMotifThread { get { return colors["MotifThread"]; } }
                public Color ColorHoldFrontDeep { get { return colors["HoldFrontDeep"]; } }
                public Color ColorHoldRearDeep { get { return colors["HoldRearDeep"]; } }
                public Color ColorHoldFrontAndRearDeep { get { return colors["HoldFrontAndRearDeep"]; } }
                public Color ColorSplitStitchFront { get { return colors["SplitStitchFront"]; } }
                public Color ColorSplitStitchRear { get { return colors["SplitStitchRear"]; } }
                public Color ColorSplitStitchFrontAndRear { get { return colors["SplitStitchFrontAndRear"]; } }
                public Color ColorNkfFront { get { return colors["NkfFront"]; } }
                public Color ColorNkfRear { get { return colors["NkfRear"]; } }
                public Color ColorNkfFrontAndRear { get { return colors["NkfFrontAndRear"]; } }
                public Color ColorDevoreeOneSystemFront { get { return colors["DevoreeOneSystemFront"]; } }
                public Color ColorDevoreeOneSystemRear { get { return colors["DevoreeOneSystemRear"]; } }
                public Color ColorDevoreeOneSystemFrontAndRear { get { return colors["DevoreeOneSystemFrontAndRear"]; } }
                public Color ColorDevoreeAndPlushMotifThread { get { return colors["DevoreeAndPlushMotifThread"]; } }
                public Color ColorDevoreeAndPlushBindingThread { get { return colors["DevoreeAndPlushBindingThread"]; } }
                public Color ColorFlexPlyFrontAndRear { get { return colors["FlexPlyFrontAndRear"]; } }
                /// <summary>
                /// A member named NkfRear resolves to the NkfRear entry. Names outside the 17
                /// function keys return the fallback.
                /// </summary>
                public Color this[Enum value]
                {
                    get
                    {
                        if (colors.ContainsKey(value.ToString()))
                        {
                            return colors[value.ToString()];
                        }
                        return colors["KeyNotValidColor"];
                    }
                }
            }

            #endregion

            #region class TransferMultiSystemColors

            /// <summary>
            /// ushort-keyed palette with keys 0 to 50, and ushort.MaxValue as the fallback
            /// sentinel. Key 0 has its own getter, and keys 1 to 50 form five blocks of ten, one
            /// block per group of named getters below.
            /// </summary>
            public class TransferMultiSystemColors
            {
                internal TransferMultiSystemColors()
                {
                }

                private Dictionary<ushort, Color> colors = new Dictionary<ushort, Color>
                {
                    { ushort.MaxValue,  (Color)ColorConverter.ConvertFromString("#FF000000")  },
                    { 0,                (Color)ColorConverter.ConvertFromString("#FFFA9696")  },
                    { 1,                (Color)ColorConverter.ConvertFromString("#FFDAD9FF")  },
                    { 2,                (Color)ColorConverter.ConvertFromString("#FFBAB9FF")  },
                    { 3,                (Color)ColorConverter.ConvertFromString("#FFA09FFF")  },
                    { 4,                (Color)ColorConverter.ConvertFromString("#FF8E8DFF")  },
                    { 5,                (Color)ColorConverter.ConvertFromString("#FF7473FF")  },
                    { 6,                (Color)ColorConverter.ConvertFromString("#FF6867FF")  },
                    { 7,                (Color)ColorConverter.ConvertFromString("#FF5A59FF")  },
                    { 8,                (Color)ColorConverter.ConvertFromString("#FF5453FF")  },
                    { 9,                (Color)ColorConverter.ConvertFromString("#FF4847FF")  },
                    { 10,               (Color)ColorConverter.ConvertFromString("#FF1A19FF")  },
                    { 11,               (Color)ColorConverter.ConvertFromString("#FFC5FFFF")  },
                    { 12,               (Color)ColorConverter.ConvertFromString("#FFB3FFFF")  },
                    { 13,               (Color)ColorConverter.ConvertFromString("#FF93FFFF")  },
                    { 14,               (Color)ColorConverter.ConvertFromString("#FF7FFFFF")  },
                    { 15,               (Color)ColorConverter.ConvertFromString("#FF01FFFF")  },
                    { 16,               (Color)ColorConverter.ConvertFromString("#FF00ECEC")  },
                    { 17,               (Color)ColorConverter.ConvertFromString("#FF00E0E0")  },
                    { 18,               (Color)ColorConverter.ConvertFromString("#FF00D8D8")  },
                    { 19,               (Color)ColorConverter.ConvertFromString("#FF00C6C6")  },
                    { 20,               (Color)ColorConverter.ConvertFromString("#FF00C0C0")  },
                    { 21,               (Color)ColorConverter.ConvertFromString("#FFD5FFBF")  },
                    { 22,               (Color)ColorConverter.ConvertFromString("#FFC0FF9F")  },
                    { 23,               (Color)ColorConverter.ConvertFromString("#FFB3FF6D")  },
                    { 24,               (Color)ColorConverter.ConvertFromString("#FFA5FF53")  },
                    { 25,               (Color)ColorConverter.ConvertFromString("#FF8AFF1F")  },
                    { 26,               (Color)ColorConverter.ConvertFromString("#FF70EC00")  },
                    { 27,               (Color)ColorConverter.ConvertFromString("#FF67D800")  },
                    { 28,               (Color)ColorConverter.ConvertFromString("#FF5BC000")  },
                    { 29,               (Color)ColorConverter.ConvertFromString("#FF52AC00")  },
                    { 30,               (Color)ColorConverter.ConvertFromString("#FF459200")  },
                    { 31,               (Color)ColorConverter.ConvertFromString("#FFBBFDD4")  },
                    { 32,               (Color)ColorConverter.ConvertFromString("#FF96FCCA")  },
                    { 33,               (Color)ColorConverter.ConvertFromString("#FF83FBC0")  },
                    { 34,               (Color)ColorConverter.ConvertFromString("#FF58FAAA")  },
                    { 35,               (Color)ColorConverter.ConvertFromString("#FF13FF8B")  },
                    { 36,               (Color)ColorConverter.ConvertFromString("#FF13FF8B")  },
                    { 37,               (Color)ColorConverter.ConvertFromString("#FF00E072")  },
                    { 38,               (Color)ColorConverter.ConvertFromString("#FF00C664")  },
                    { 39,               (Color)ColorConverter.ConvertFromString("#FF00B25A")  },
                    { 40,               (Color)ColorConverter.ConvertFromString("#FF00924A")  },
                    { 41,               (Color)ColorConverter.ConvertFromString("#FFFFFFB3")  },
                    { 42,               (Color)ColorConverter.ConvertFromString("#FFFFFF99")  },
                    { 43,               (Color)ColorConverter.ConvertFromString("#FFFEFF73")  },
                    { 44,               (Color)ColorConverter.ConvertFromString("#FFFEFF5F")  },
                    { 45,               (Color)ColorConverter.ConvertFromString("#FFFEFF27")  },
                    { 46,               (Color)ColorConverter.ConvertFromString("#FFF7F800")  },
                    { 47,               (Color)ColorConverter.ConvertFromString("#FFE5E600")  },
                    { 48,               (Color)ColorConverter.ConvertFromString("#FFD1D200")  },
                    { 49,               (Color)ColorConverter.ConvertFromString("#FFBFC000")  },
                    { 50,               (Color)ColorConverter.ConvertFromString("#FFBFC000")  }
                };

                /// <summary>
                /// Key 0 is exposed under the name ColorTransferSurroundingOff.
                /// TransferSurroundingColors uses the same getter name for its own key 0, but the
                /// two tables hold different strings for it.
                /// </summary>
                public Color ColorTransferSurroundingOff                               { get { return colors[0]; } }
                /// <summary>
                /// Row n of each block sits at the block start plus n: FirstFromLeftToFirstRow0 is
                /// key 1 and Row9 is key 10.
                /// </summary>
                public Color ColorTransferMultiSystemFirstFromLeftToFirstRow0          { get { return colors[1]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToFirstRow1          { get { return colors[2]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToFirstRow2          { get { return colors[3]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToFirstRow3          { get { return colors[4]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToFirstRow4          { get { return colors[5]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToFirstRow5          { get { return colors[6]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToFirstRow6          { get { return colors[7]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToFirstRow7          { get { return colors[8]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToFirstRow8          { get { return colors[9]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToFirstRow9          { get { return colors[10]; } }
                /// <summary>
                /// Second block: FirstFromLeftToSecondRowN reads key 11 + N, so Row4 is key 15.
                /// </summary>
                public Color ColorTransferMultiSystemFirstFromLeftToSecondRow0         { get { return colors[11]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToSecondRow1         { get { return colors[12]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToSecondRow2         { get { return colors[13]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToSecondRow3         { get { return colors[14]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToSecondRow4         { get { return colors[15]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToSecondRow5         { get { return colors[16]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToSecondRow6         { get { return colors[17]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToSecondRow7         { get { return colors[18]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToSecondRow8         { get { return colors[19]; } }
                public Color ColorTransferMultiSystemFirstFromLeftToSecondRow9         { get { return colors[20]; } }
                /// <summary>
                /// Third block: FirstFromLeftOrRightToFirstRowN reads key 21 + N, so Row9 is key
                /// 30.
                /// </summary>
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToFirstRow0   { get { return colors[21]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToFirstRow1   { get { return colors[22]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToFirstRow2   { get { return colors[23]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToFirstRow3   { get { return colors[24]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToFirstRow4   { get { return colors[25]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToFirstRow5   { get { return colors[26]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToFirstRow6   { get { return colors[27]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToFirstRow7   { get { return colors[28]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToFirstRow8   { get { return colors[29]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToFirstRow9   { get { return colors[30]; } }
                /// <summary>
                /// Fourth block: key 31 + N. Keys 35 and 36 (Row4 and Row5) carry identical
                /// strings.
                /// </summary>
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToSecondRow0  { get { return colors[31]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToSecondRow1  { get { return colors[32]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToSecondRow2  { get { return colors[33]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToSecondRow3  { get { return colors[34]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToSecondRow4  { get { return colors[35]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToSecondRow5  { get { return colors[36]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToSecondRow6  { get { return colors[37]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToSecondRow7  { get { return colors[38]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToSecondRow8  { get { return colors[39]; } }
                public Color ColorTransferMultiSystemFirstFromLeftOrRightToSecondRow9  { get { return colors[40]; } }
                /// <summary>
                /// Fifth block: FreeDefinedOrderRowN reads key 41 + N, so Row3 is key 44. Keys 49
                /// and 50 carry identical strings.
                /// </summary>
                public Color ColorTransferMultiSystemFreeDefinedOrderRow0              { get { return colors[41]; } }
                public Color ColorTransferMultiSystemFreeDefinedOrderRow1              { get { return colors[42]; } }
                public Color ColorTransferMultiSystemFreeDefinedOrderRow2              { get { return colors[43]; } }
                public Color ColorTransferMultiSystemFreeDefinedOrderRow3              { get { return colors[44]; } }
                public Color ColorTransferMultiSystemFreeDefinedOrderRow4              { get { return colors[45]; } }
                public Color ColorTransferMultiSystemFreeDefinedOrderRow5              { get { return colors[46]; } }
                public Color ColorTransferMultiSystemFreeDefinedOrderRow6              { get { return colors[47]; } }
                public Color ColorTransferMultiSystemFreeDefinedOrderRow7              { get { return colors[48]; } }
                public Color ColorTransferMultiSystemFreeDefinedOrderRow8              { get { return colors[49]; } }
                public Color ColorTransferMultiSystemFreeDefinedOrderRow9              { get { return colors[50]; } }
                /// <summary>
                /// Any index above 50 other than ushort.MaxValue, for example 51, returns the
                /// ushort.MaxValue entry.
                /// </summary>
                public Color this[ushort index]
                {
                    get
                    {
                        if (colors.ContainsKey(index))
                        {
                            return colors[index];
                        }
                        return colors[ushort.MaxValue];
                    }
                }
            }

            #endregion

            #region class TransferSurroundingColors

            /// <summary>
            /// ushort-keyed palette with keys 0 to 40 and ushort.MaxValue as the fallback. The ten
            /// keys of each block share a single string, so within a block the step number does not
            /// change the color.
            /// </summary>
            public class TransferSurroundingColors
            {
                internal TransferSurroundingColors()
                {
                }

                private Dictionary<ushort, Color> colors = new Dictionary<ushort, Color>()
                {
                    { ushort.MaxValue,  (Color)ColorConverter.ConvertFromString("#FF000000")  },
                    { 0,                (Color)ColorConverter.ConvertFromString("#FF000000")  },
                    { 1,                (Color)ColorConverter.ConvertFromString("#FFCC3300")  },
                    { 2,                (Color)ColorConverter.ConvertFromString("#FFCC3300")  },
                    { 3,                (Color)ColorConverter.ConvertFromString("#FFCC3300")  },
                    { 4,                (Color)ColorConverter.ConvertFromString("#FFCC3300")  },
                    { 5,                (Color)ColorConverter.ConvertFromString("#FFCC3300")  },
                    { 6,                (Color)ColorConverter.ConvertFromString("#FFCC3300")  },
                    { 7,                (Color)ColorConverter.ConvertFromString("#FFCC3300")  },
                    { 8,                (Color)ColorConverter.ConvertFromString("#FFCC3300")  },
                    { 9,                (Color)ColorConverter.ConvertFromString("#FFCC3300")  },
                    { 10,               (Color)ColorConverter.ConvertFromString("#FFCC3300")  },
                    { 11,               (Color)ColorConverter.ConvertFromString("#FF009144")  },
                    { 12,               (Color)ColorConverter.ConvertFromString("#FF009144")  },
                    { 13,               (Color)ColorConverter.ConvertFromString("#FF009144")  },
                    { 14,               (Color)ColorConverter.ConvertFromString("#FF009144")  },
                    { 15,               (Color)ColorConverter.ConvertFromString("#FF009144")  },
                    { 16,               (Color)ColorConverter.ConvertFromString("#FF009144")  },
                    { 17,               (Color)ColorConverter.ConvertFromString("#FF009144")  },
                    { 18,               (Color)ColorConverter.ConvertFromString("#FF009144")  },
                    { 19,               (Color)ColorConverter.ConvertFromString("#FF009144")  },
                    { 20,               (Color)ColorConverter.ConvertFromString("#FF009144")  },
                    { 21,               (Color)ColorConverter.ConvertFromString("#FF0033CC")  },
                    { 22,               (Color)ColorConverter.ConvertFromString("#FF0033CC")  },
                    { 23,               (Color)ColorConverter.ConvertFromString("#FF0033CC")  },
                    { 24,               (Color)ColorConverter.ConvertFromString("#FF0033CC")  },
                    { 25,               (Color)ColorConverter.ConvertFromString("#FF0033CC")  },
                    { 26,               (Color)ColorConverter.ConvertFromString("#FF0033CC")  },
                    { 27,               (Color)ColorConverter.ConvertFromString("#FF0033CC")  },
                    { 28,               (Color)ColorConverter.ConvertFromString("#FF0033CC")  },
                    { 29,               (Color)ColorConverter.ConvertFromString("#FF0033CC")  },
                    { 30,               (Color)ColorConverter.ConvertFromString("#FF0033CC")  },
                    { 31,               (Color)ColorConverter.ConvertFromString("#FF3399FF")  },
                    { 32,               (Color)ColorConverter.ConvertFromString("#FF3399FF")  },
                    { 33,               (Color)ColorConverter.ConvertFromString("#FF3399FF")  },
                    { 34,               (Color)ColorConverter.ConvertFromString("#FF3399FF")  },
                    { 35,               (Color)ColorConverter.ConvertFromString("#FF3399FF")  },
                    { 36,               (Color)ColorConverter.ConvertFromString("#FF3399FF")  },
                    { 37,               (Color)ColorConverter.ConvertFromString("#FF3399FF")  },
                    { 38,               (Color)ColorConverter.ConvertFromString("#FF3399FF")  },
                    { 39,               (Color)ColorConverter.ConvertFromString("#FF3399FF")  },
                    { 40,               (Color)ColorConverter.ConvertFromString("#FF3399FF")  }
                };

                /// <summary>
                /// Key 0 and the fallback carry identical strings, so an off value and an unknown
                /// index look alike.
                /// </summary>
                public Color ColorTransferSurroundingOff            { get { return colors[0]; } }
                /// <summary>
                /// ToFrontN reads key N, for N from 1 to 10.
                /// </summary>
                public Color ColorTransferSurroundingToFront1       { get { return colors[1]; } }
                public Color ColorTransferSurroundingToFront2       { get { return colors[2]; } }
                public Color ColorTransferSurroundingToFront3       { get { return colors[3]; } }
                public Color ColorTransferSurroundingToFront4       { get { return colors[4]; } }
                public Color ColorTransferSurroundingToFront5       { get { return colors[5]; } }
                public Color ColorTransferSurroundingToFront6       { get { return colors[6]; } }
                public Color ColorTransferSurroundingToFront7       { get { return colors[7]; } }
                public Color ColorTransferSurroundingToFront8       { get { return colors[8]; } }
                public Color ColorTransferSurroundingToFront9       { get { return colors[9]; } }
                public Color ColorTransferSurroundingToFront10      { get { return colors[10]; } }
                /// <summary>
                /// ToRearN reads key 10 + N, so ToRear3 is key 13.
                /// </summary>
                public Color ColorTransferSurroundingToRear1        { get { return colors[11]; } }
                public Color ColorTransferSurroundingToRear2        { get { return colors[12]; } }
                public Color ColorTransferSurroundingToRear3        { get { return colors[13]; } }
                public Color ColorTransferSurroundingToRear4        { get { return colors[14]; } }
                public Color ColorTransferSurroundingToRear5        { get { return colors[15]; } }
                public Color ColorTransferSurroundingToRear6        { get { return colors[16]; } }
                public Color ColorTransferSurroundingToRear7        { get { return colors[17]; } }
                public Color ColorTransferSurroundingToRear8        { get { return colors[18]; } }
                public Color ColorTransferSurroundingToRear9        { get { return colors[19]; } }
                public Color ColorTransferSurroundingToRear10       { get { return colors[20]; } }
                /// <summary>
                /// DependsNextRowN reads key 20 + N, so DependsNextRow10 is key 30.
                /// </summary>
                public Color ColorTransferSurroundingDependsNextRow1{ get { return colors[21]; } }
                public Color ColorTransferSurroundingDependsNextRow2{ get { return colors[22]; } }
                public Color ColorTransferSurroundingDependsNextRow3{ get { return colors[23]; } }
                public Color ColorTransferSurroundingDependsNextRow4{ get { return colors[24]; } }
                public Color ColorTransferSurroundingDependsNextRow5{ get { return colors[25]; } }
                public Color ColorTransferSurroundingDependsNextRow6{ get { return colors[26]; } }
                public Color ColorTransferSurroundingDependsNextRow7{ get { return colors[27]; } }
                public Color ColorTransferSurroundingDependsNextRow8{ get { return colors[28]; } }
                public Color ColorTransferSurroundingDependsNextRow9{ get { return colors[29]; } }
                public Color ColorTransferSurroundingDependsNextRow10{ get { return colors[30]; } }
                /// <summary>
                /// SeparateLayerN reads key 30 + N, ending at key 40.
                /// </summary>
                public Color ColorTransferSurroundingSeparateLayer1{ get { return colors[31]; } }
                public Color ColorTransferSurroundingSeparateLayer2{ get { return colors[32]; } }
                public Color ColorTransferSurroundingSeparateLayer3{ get { return colors[33]; } }
                public Color ColorTransferSurroundingSeparateLayer4{ get { return colors[34]; } }
                public Color ColorTransferSurroundingSeparateLayer5{ get { return colors[35]; } }
                public Color ColorTransferSurroundingSeparateLayer6{ get { return colors[36]; } }
                public Color ColorTransferSurroundingSeparateLayer7{ get { return colors[37]; } }
                public Color ColorTransferSurroundingSeparateLayer8{ get { return colors[38]; } }
                public Color ColorTransferSurroundingSeparateLayer9{ get { return colors[39]; } }
                public Color ColorTransferSurroundingSeparateLayer10{ get { return colors[40]; } }
                /// <summary>
                /// Index 41 or higher, other than ushort.MaxValue, returns the fallback entry.
                /// </summary>
                public Color this[ushort index]
                {
                    get
                    {
                        if (colors.ContainsKey(index))
                        {
                            return colors[index];
                        }
                        return colors[ushort.MaxValue];
                    }
                }
            }

            #endregion

            #region class YarnLengthControlColors

            /// <summary>
            /// Name-keyed palette for yarn length control with the entries YLC0, YLC1, YLC5, YLC7,
            /// YLC8 and YLCMinus. Any other name, such as a member called YLC2, gets the fallback.
            /// </summary>
            public class YarnLengthControlColors
            {
                internal YarnLengthControlColors()
                {
                }

                private Dictionary<string, Color> colors = new Dictionary<string, Color>()
                {
                    { "KeyNotValidColor",       (Color)ColorConverter.ConvertFromString("#FF000000")},
                    { "YLC0",                   (Color)ColorConverter.ConvertFromString("#FFFF5555")},
                    { "YLC1",                   (Color)ColorConverter.ConvertFromString("#FF00FF00")},
                    { "YLC5",                   (Color)ColorConverter.ConvertFromString("#FF66FF66")},
                    { "YLC7",                   (Color)ColorConverter.ConvertFromString("#FF99FF99")},
                    { "YLC8",                   (Color)ColorConverter.ConvertFromString("#FFCCFFCC")},
                    { "YLCMinus",               (Color)ColorConverter.ConvertFromString("#FFFF4040")}
                };


                public Color ColorYLC0 { get { return colors["YLC0"]; } }
                public Color ColorYLC1 { get { return colors["YLC1"]; } }
                public Color ColorYLC5 { get { return colors["YLC5"]; } }
                public Color ColorYLC7 { get { return colors["YLC7"]; } }
                public Color ColorYLC8 { get { return colors["YLC8"]; } }
                public Color ColorYLCMinus { get { return colors["YLCMinus"]; } }
                /// <summary>
                /// Same ToString()-based lookup as the other enum palettes; only the six YLC names
                /// above find their own entry.
                /// </summary>
                public Color this[Enum value]
                {
                    get
                    {
                        if (colors.ContainsKey(value.ToString()))
                        {
                            return colors[value.ToString()];
                        }
                        return colors["KeyNotValidColor"];
                    }
                }
            }

            #endregion
            /************************************************
             * Background Colors
            ************************************************/
            public static Color ColorSymbolViewBackground { get { return(Color)ColorConverter.ConvertFromString("#FF404040"); } }
            /// <summary>
            /// Standalone colors call ColorConverter.ConvertFromString on every read, so nothing is
            /// cached and each access parses the string again. The palettes above parse once per
            /// instance instead.
            /// </summary>
            public static Color ColorDefaultBackgroundColorOfViews { get { return (Color)ColorConverter.ConvertFromString("#FFC0C0C0"); } }

            public static Color ColorGroupCarriageSpeed { get { return (Color)ColorConverter.ConvertFromString("#FFA7E3FF"); } }
            public static Color ColorGroupRegion { get { return (Color)ColorConverter.ConvertFromString("#FFADD8E6"); } }
            public static Color ColorGroupCollectionChamber { get { return (Color)ColorConverter.ConvertFromString("#FFEBBBEC"); } }
            public static Color ColorGroupCycles { get { return (Color)ColorConverter.ConvertFromString("#FFB7F0F0"); } }
            public static Color ColorGroupHoldDown { get { return (Color)ColorConverter.ConvertFromString("#FFF3C4B4"); } }
            public static Color ColorGroupIntarsia { get { return (Color)ColorConverter.ConvertFromString("#FFBDC5EA"); } }
            public static Color ColorGroupKnitInRacking { get { return (Color)ColorConverter.ConvertFromString("#FFF8DEC0"); } }
            public static Color ColorGroupKnittingSystem { get { return (Color)ColorConverter.ConvertFromString("#FFFFFDA8"); } }
            public static Color ColorGroupKwLayer { get { return (Color)ColorConverter.ConvertFromString("#FFC5C2E4"); } }
            public static Color ColorGroupNumericRow { get { return (Color)ColorConverter.ConvertFromString("#FFE4E4E4"); } }
            public static Color ColorGroupRacking { get { return (Color)ColorConverter.ConvertFromString("#FFE9E9BD"); } }
            public static Color ColorGroupRearrangeRows { get { return (Color)ColorConverter.ConvertFromString("#FFE6C1DD"); } }
            public static Color ColorGroupSintral { get { return (Color)ColorConverter.ConvertFromString("#FFC1E8BF"); } }
            public static Color ColorGroupStitchLength { get { return (Color)ColorConverter.ConvertFromString("#FFFBA5A6"); } }
            public static Color ColorGroupStroke { get { return (Color)ColorConverter.ConvertFromString("#FFB5F2BE"); } }
            public static Color ColorGroupTakeDown { get { return (Color)ColorConverter.ConvertFromString("#FFD8FFA7"); } }
            public static Color ColorGroupTransfer { get { return (Color)ColorConverter.ConvertFromString("#FFFFFDA6"); } }
            public static Color ColorGroupYarnCarrier { get { return (Color)ColorConverter.ConvertFromString("#FFEBA6F9"); } }

            public static Color ColorGroupLockBorderFixation { get { return (Color)ColorConverter.ConvertFromString("#FFF3E6C7"); } }
            public static Color ColorGroupFournisseur { get { return (Color)ColorConverter.ConvertFromString("#FFFDEAFF"); } }

            public static Color ChangeNeedleActionColorStart { get { return (Color)ColorConverter.ConvertFromString("#FF5AD310"); } }

            public static Color CAFixColor1 { get { return (Color)ColorConverter.ConvertFromString("#FFA8A9D0"); } }
            public static Color CAFixColor2 { get { return (Color)ColorConverter.ConvertFromString("#FFD2D0AA"); } }
            public static Color CAFixColor3 { get { return (Color)ColorConverter.ConvertFromString("#FF969696"); } }

            public static Color RVColorEchoSignal { get { return (Color)ColorConverter.ConvertFromString("#FFFFFF00"); } }
            public static Color RVColorOutsideFormDarken { get { return (Color)ColorConverter.ConvertFromString("#6E000000"); } }

            //YP Colors
            public static Color ColorYpiQ { get { return (Color)ColorConverter.ConvertFromString("#FFFF0000"); } }
            public static Color ColorYpiQw { get { return (Color)ColorConverter.ConvertFromString("#FFA52A2A"); } }
            public static Color ColorYpiQs { get { return (Color)ColorConverter.ConvertFromString("#FF969632"); } }
            public static Color ColorYpiQt { get { return (Color)ColorConverter.ConvertFromString("#FFFF0090"); } }
            public static Color ColorWarpCamElementInstructionOff { get { return (Color)ColorConverter.ConvertFromString("#FFFA9696"); } }
            public static Color ColorWarpCamElementInstructionOn { get { return (Color)ColorConverter.ConvertFromString("#FF96FA96"); } }

            /// <summary>
            /// Accessors for the shared palette instances created in the field block at the end of
            /// the class. Every caller receives the same object.
            /// </summary>
            public static BorderFixationColors   BorderFixation { get { return borderFixationColors; } }
            public static CarriageDirectionColors CarriageDirection { get { return carriageDirectionColors; } }
            public static CheckAreaYcOffsetKindColors CheckAreaYcOffsetKind { get { return checkAreaYcOffsetKindColors; } }
            public static HoldDownColors HoldDown { get { return holdDownColors; } }
            public static KnittingSystemColors KnittingSystem { get { return knittingSystemColors; } }

            /// <summary>
            /// Color for Start Marker on Needle Range
            /// </summary>
            public static Color ColorNeedleRangeMarkStartRange { get { return (Color)ColorConverter.ConvertFromString("#FF00A000"); } }
            /// <summary>
            /// The three needle-range marker colors here follow the same pattern as the start
            /// marker above: each read parses a fixed string.
            /// </summary>
            public static Color ColorNeedleRangeMarkRepeatRange1 { get { return (Color)ColorConverter.ConvertFromString("#FFE6E651"); } }
            public static Color ColorNeedleRangeMarkRepeatRange2 { get { return (Color)ColorConverter.ConvertFromString("#FF0000C8"); } }
            public static Color ColorNeedleRangeMarkEndRange { get { return (Color)ColorConverter.ConvertFromString("#FFF05151"); } }
            /// <summary>
            /// Color for Start Marker on Needle Range from caused by ChangeNeedleActions at the same range
            /// </summary>
            public static Color ColorNeedleRangeMarkChangeNeedleActionStart { get { return (Color)ColorConverter.ConvertFromString("#FFD48585"); } }
            public static Color ColorNeedleRangeMarkChangeNeedleActionEnd { get { return (Color)ColorConverter.ConvertFromString("#FF7E8585"); } }
            public static Color ColorNeedleRangeMarkOccupancyGroup1 { get { return (Color)ColorConverter.ConvertFromString("#FF1E1E1E"); } }
            public static Color ColorNeedleRangeMarkOccupancyGroup2 { get { return (Color)ColorConverter.ConvertFromString("#FFF91E1E"); } }

            /// <summary>
            /// Returns the single racking palette instance. Lookups on it are cheap, whereas the
            /// standalone properties around it reparse their strings on every read.
            /// </summary>
            public static RackingColors Racking { get { return rackingColors; } }
            public static Color ColorKnitInRackingVjaV { get { return (Color)ColorConverter.ConvertFromString("#FFFFCF83"); } }
            public static Color ColorKwLayerL0 { get { return (Color)ColorConverter.ConvertFromString("#FFC4C4C4"); } }
            public static Color ColorKwLayerL1 { get { return (Color)ColorConverter.ConvertFromString("#FFAAAAAA"); } }
            public static Color ColorKwLayerL0L1 { get { return (Color)ColorConverter.ConvertFromString("#FFE6E6E6"); } }

            public static Color ColorMachineStop { get { return (Color)ColorConverter.ConvertFromString("#FFFFFF96"); } }
            public static Color ColorMachineSlow { get { return (Color)ColorConverter.ConvertFromString("#FFFFFF96"); } }

            public static Color ColorPresserFootOff { get { return (Color)ColorConverter.ConvertFromString("#FFFA96FA"); } }
            public static Color ColorPresserFootTypeSOn { get { return (Color)ColorConverter.ConvertFromString("#FF96FA96"); } }
            public static Color ColorPresserFootTypeSOnWhenKnittingRow { get { return (Color)ColorConverter.ConvertFromString("#FF9999FF"); } }
            public static Color ColorPresserFootTypeSOnWhenTransferRow { get { return (Color)ColorConverter.ConvertFromString("#FF00EEFF"); } }
            public static Color ColorPresserFootTypeWOn { get { return (Color)ColorConverter.ConvertFromString("#FF00FFFF"); } }
            public static Color ColorPresserFootTypeEOn { get { return (Color)ColorConverter.ConvertFromString("#FFFFD800"); } }
            public static Color ColorPresserFootDefault { get { return (Color)ColorConverter.ConvertFromString("#FFFFFFFF"); } }

            public static Color ColorCdTakeDownMainClose { get { return (Color)ColorConverter.ConvertFromString("#FF96FA96"); } }
            public static Color ColorCdTakeDownMainOpen { get { return (Color)ColorConverter.ConvertFromString("#FFFA9696"); } }
            public static Color ColorCdTakeDownMainOpenAndClose { get { return (Color)ColorConverter.ConvertFromString("#FFFFE678"); } }
            public static Color ColorTakeDownMainWPLusC { get { return (Color)ColorConverter.ConvertFromString("#FFFFCF83"); } }

            public static Color ColorCdTransferCastingOffCombine_Off { get { return (Color)ColorConverter.ConvertFromString("#FFFA9696"); } }
            public static Color ColorCdTransferCastingOffCombine_On { get { return (Color)ColorConverter.ConvertFromString("#FF96FA96"); } }

            //Default Colors for Matrix

            public static Color ColorCdRowNumber { get { return (Color)ColorConverter.ConvertFromString("#FFD8D8D8"); } }
            public static Color ColorCdRowNumberAlternating { get { return (Color)ColorConverter.ConvertFromString("#FFEEEEEE"); } }
            public static Color ColorCdRowNumberVisual { get { return (Color)ColorConverter.ConvertFromString("#FFEEFAFE"); } }
            public static Color ColorCdRowNumberVisualAlternating { get { return (Color)ColorConverter.ConvertFromString("#FF8BBFCD"); } }

            public static Color ColorCdRowId { get { return (Color)ColorConverter.ConvertFromString("#FFFFF3DF"); } }
            public static Color ColorCdRowIdAlternating { get { return (Color)ColorConverter.ConvertFromString("#FFFFD38D"); } }

            public static Color ColorCdColumnNumberLeft { get { return (Color)ColorConverter.ConvertFromString("#FFB4FFB4"); } }
            public static Color ColorCdColumnNumberLeftAlternating { get { return (Color)ColorConverter.ConvertFromString("#FF28FF28"); } }
            public static Color ColorCdColumnNumberRight { get { return (Color)ColorConverter.ConvertFromString("#FFEEEEEE"); } }
            public static Color ColorCdColumnNumberRightAlternating { get { return (Color)ColorConverter.ConvertFromString("#FFD8D8D8"); } }

            public static Color ColorCdJacquardNumber { get { return (Color)ColorConverter.ConvertFromString("#FFCAB0AC"); } }
            public static Color ColorCdJacquardNumberAlternating { get { return (Color)ColorConverter.ConvertFromString("#FFD7C2BF"); } }
            public static Color ColorCdIntarsiaBinding_Off { get { return (Color)ColorConverter.ConvertFromString("#FFFA9696"); } }
            public static Color ColorCdIntarsiaBinding_On { get { return (Color)ColorConverter.ConvertFromString("#FF96FA96"); } }
            public static Color ColorCdKnittingInRacking { get { return (Color)ColorConverter.ConvertFromString("#FFFFCF83"); } }

            public static Color ColorCdStrokeBegin { get { return (Color)ColorConverter.ConvertFromString("#FF3AF93A"); } }
            public static Color ColorCdStrokeEnd { get { return (Color)ColorConverter.ConvertFromString("#FFFD0034"); } }

            //Default Colors
            public static Color ColorCdDefaultOn { get { return (Color)ColorConverter.ConvertFromString("#FF96FA96"); } }
            public static Color ColorCdDefaultOff { get { return (Color)ColorConverter.ConvertFromString("#FFFA9696"); } }

            //Default Collection Clamp Color
            public static Color ColorCdCollectionClampClampLeftInside { get { return (Color)ColorConverter.ConvertFromString("#FF46F9F9"); } }
            public static Color ColorCdCollectionClampClampLeftOutside { get { return (Color)ColorConverter.ConvertFromString("#FF31C9F7"); } }

            public static Color ColorCdCollectionClampClampRightInside { get { return (Color)ColorConverter.ConvertFromString("#FF3D9FF9"); } }
            public static Color ColorCdCollectionClampClampRightOutside { get { return (Color)ColorConverter.ConvertFromString("#FF3459F4"); } }

            public static Color ColorCdCollectionClampClampOpenLeftInside { get { return (Color)ColorConverter.ConvertFromString("#FFC8F49A"); } }
            public static Color ColorCdCollectionClampClampOpenLeftOutside { get { return (Color)ColorConverter.ConvertFromString("#FF88F75E"); } }

            public static Color ColorCdCollectionClampClampOpenRightInside { get { return (Color)ColorConverter.ConvertFromString("#FF16D816"); } }
            public static Color ColorCdCollectionClampClampOpenRightOutside { get { return (Color)ColorConverter.ConvertFromString("#FF049E19"); } }

            public static Color ColorCdCollectionClampCutLeft { get { return (Color)ColorConverter.ConvertFromString("#FFF48E9A"); } }
            public static Color ColorCdCollectionClampCutRight { get { return (Color)ColorConverter.ConvertFromString("#FFF4223C"); } }

            public static Color ColorCdYcBorderClampPos { get { return (Color)ColorConverter.ConvertFromString("#FFFFB6C1"); } }
            public static Color ColorCdYlcControlOff { get { return (Color)ColorConverter.ConvertFromString("#FFC0262C"); } }

            /// <summary>
            /// Remaining palette accessors. Like those above, they return the single instance from
            /// the field block and never create a new one.
            /// </summary>
            public static SystemFunctionColors SystemFunction { get { return systemFunctionColors; } }
            public static TransferMultiSystemColors TransferMultiSystem { get { return transferMultiSystemColors; } }
            public static TransferSurroundingColors TransferSurrounding { get { return transferSurroundingColors; } }
            public static YarnLengthControlColors YarnLengthControl { get { return yarnLengthControlColors; } }
            #region ColorDefinitions

            /// <summary>
            /// Each initializer creates one palette instance. They run in textual order before the
            /// static constructor body, on the first access to any DefaultColors member. A color
            /// string that fails to parse here surfaces as a TypeInitializationException on that
            /// first access.
            /// </summary>
            private static BorderFixationColors borderFixationColors = new BorderFixationColors();
            private static CarriageDirectionColors carriageDirectionColors = new CarriageDirectionColors();
            private static CheckAreaYcOffsetKindColors checkAreaYcOffsetKindColors = new CheckAreaYcOffsetKindColors();
            private static HoldDownColors holdDownColors = new HoldDownColors();
            private static KnittingSystemColors knittingSystemColors = new KnittingSystemColors();
            private static RackingColors rackingColors = new RackingColors();
            private static SystemFunctionColors systemFunctionColors = new SystemFunctionColors();
            private static TransferMultiSystemColors transferMultiSystemColors = new TransferMultiSystemColors();
            private static TransferSurroundingColors transferSurroundingColors = new TransferSurroundingColors();
            private static YarnLengthControlColors yarnLengthControlColors = new YarnLengthControlColors();
            #endregion
        }

        #endregion

        #region class Directories

        /// <summary>
        /// Resolves file-system locations from special folders, the folder of this assembly and
        /// Version.ReleaseLine. Most properties compute their string once and cache it in a private
        /// field with ??=, so later changes to their inputs are not seen; a few rebuild the string
        /// on every call. Folder paths end in a backslash so callers can append file names
        /// directly. CtDirectory is the exception.
        /// </summary>
        public static class Directories
        {
            #region MemberVariables

            private const string APPNAME = "CPS";
            /// <summary>
            /// Backing caches for the lazily built paths below. Each stays null until its property
            /// is first read, and none is ever reset.
            /// </summary>
            private static string localUserStorageIndepended;
            private static string localUserStorage;
            private static string storagesDirectory;
            private static string browzwearPlugInDirectory;
            private static string myPatternsDirectory;
            private static string myDesignPatternsDirectory;
            private static string myKnittingElementsDirectory;
            private static string myPatternElementsDirectory;
            private static string myMachinePrograms;
            private static string myShapesDirectory;
            private static string myDesignsDirectory;
            private static string myGradingShapesDirectory;
            private static string sharedDirectory;
            private static string userCommonDirectory;
            private static string documentLayoutDirectory;
            private static string dataDirectory;
            private static string databaseDirectory;
            private static string dalranixRepositoryDirectory;
            private static string serverRepositoryDirectory;
            private static string shareRepositoryDirectory;
            private static string customerRepositoryDirectory;
            private static string customerRepositoryDirectoryRoot;
            private static string customerRepositoryDirectoryOld;
            private static string templateDirectory;
            private static string userTemplateDirectory;
            private static string printLayoutDirectory;
            private static string ctDirectory;
            private static string dalranixPrintLayoutDirectory;
            private static string tempDirectory;
            private static string logDirectory;
            private static string reportDirectory;
            private static string subReportDirectory;
            private static string machineDirectory;
            private static string applicationDirectory;
            private static string machineDbFilename;
            private static string yarnDatabaseFilename;
            private static string setupEditor2AppFileName;
            private static string technicalWorkflowDirectory;
            private static string notepadFilepath;
            private static string myTemplatesDirectory;
            private static string myKwTemplatesDirectory;

            #endregion

            #region Cleanup

            /// <summary>
            /// Clears Directories on Program Startup
            /// </summary>
            public static void Cleanup()
            {
                // For each subfolder of TempStorage, first tries to delete its lock file. If that
                // delete throws IOException or UnauthorizedAccessException, the folder counts as
                // in use and is kept; otherwise the whole folder is removed recursively.
                // File.Delete does not throw for a missing file, so a subfolder without a lock
                // file is deleted as well.
                if (Directory.Exists(TempStorage))
                {
                    foreach (string directoryToDelete in Directory.GetDirectories(TempStorage))
                    {
                        // Named success, but it is set to true when the lock file could not be
                        // deleted, meaning the folder is in use and must be skipped.
                        bool success = false;

                        try
                        {
                            // The lock file is expected directly inside the subfolder. If that
                            // file is open elsewhere without delete sharing, Windows refuses the
                            // delete, and that refusal is the in-use signal.
                            File.Delete(directoryToDelete + "\\lock");
                        }
                        catch (IOException)
                        {
                            // do not delete if still used..
                            success = true;
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // do not delete if still used..
                            success = true;
                        }

                        // not yet in use? let's delete the directory
                        if (success == false)
                        {
                            try
                            {
                                // Recursive delete. A failure partway through can leave a partly
                                // emptied folder; the error is ignored and the loop continues with
                                // the next subfolder.
                                Directory.Delete(directoryToDelete, true);
                            }
                            catch (IOException)
                            {
                                // ignore.. maybe another instance still uses the directory
                            }
                            catch (UnauthorizedAccessException)
                            {
                                // ignore.. maybe another instance still uses the directory
                            }
                        }
                    }
                }
            }

            #endregion

            #region new properties for new Release

            /// <summary>
            /// Not cached: built from the common application data folder on every read.
            /// </summary>
            public static string RootDataDirectory
            {
                get
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Dalranix CPS\\";
                }
            }

            /// <summary>
            /// K:\Users\%username%\AppData\Local\Dalranix CPS\
            /// </summary>
            public static string LocalUserStorageIndepended
            {
                get
                {
                    // Per-user root under local application data, independent of the release. All
                    // version-specific folders below derive from it.
                    return localUserStorageIndepended ?? (localUserStorageIndepended = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Dalranix CPS\\");
                }
            }

            /// <summary>
            /// K:\Users\%username%\AppData\Local\Dalranix CPS\17.0.0.x\
            /// </summary>
            public static string LocalUserStorage
            {
                get
                {
                    // Appends Version.ReleaseLine and ".0.0" to the per-user root; a ReleaseLine
                    // of 21 would give a folder ending in \21.0.0\. The result is cached on first
                    // read, so ReleaseLine must already hold its final value by then.
                    return localUserStorage ?? (localUserStorage = LocalUserStorageIndepended + Version.ReleaseLine + ".0.0\\");
                }
            }

            /// <summary>
            /// K:\Users\%username%\AppData\Local\Dalranix CPS\17.0.0.x\TempStorage
            /// </summary>
            public static string TempStorage
            {
                get
                {
                    // Not cached itself, but built on the cached LocalUserStorage. Cleanup scans
                    // this folder.
                    return LocalUserStorage + "TempStorage\\";
                }
            }

            /// <summary>
            /// Diese Property nicht mehr verwenden, das User spezifische Verzeichnis verwenden (LocalUserStorage)
            /// </summary>
            [Obsolete("nicht mehr verwenden")]
            public static string StoragesDirectory
            {
                get
                {
                    // Marked Obsolete, so every use compiles with a warning. The path is still
                    // cached like the others.
                    return storagesDirectory ?? (storagesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Dalranix Shared\\Storages\\");
                }
            }

            public static string BrowzwearPlugInDirectory
            {
                get
                {
                    // Cached path to a third-party plug-in folder under the per-user local
                    // application data.
                    return browzwearPlugInDirectory ?? (browzwearPlugInDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Browzwear\\VStitcher\\Plugins\\BwPluginAPICREATE\\");
                }
            }

            public static string MyPatternsDirectory
            {
                get
                {
                    // The My... folders all sit directly under the user's Documents folder, and
                    // each is cached on first read.
                    return myPatternsDirectory ?? (myPatternsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\My Patterns\\");
                }
            }

            public static string MyDesignPatternsDirectory
            {
                get
                {
                    return myDesignPatternsDirectory ?? (myDesignPatternsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\My Design Patterns\\");
                }
            }

            public static string MyKnittingElementsDirectory
            {
                get
                {
                    return myKnittingElementsDirectory ?? (myKnittingElementsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\My Knitting Elements\\");
                }
            }

            public static string MyPatternElementsDirectory
            {
                get
                {
                    return myPatternElementsDirectory ?? (myPatternElementsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\My Pattern Elements\\");
                }
            }

            public static string MyMachineProgramsDirectory
            {
                get
                {
                    // The folder on disk is named for knitting programs even though the property
                    // and its cache speak of machine programs.
                    return myMachinePrograms ?? (myMachinePrograms = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\My Knitting Programs\\");
                }
            }

            public static string MyShapesDirectory
            {
                get
                {
                    return myShapesDirectory ?? (myShapesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\My Shapes\\");
                }
            }

            public static string MyDesignsDirectory
            {
                get
                {
                    return myDesignsDirectory ?? (myDesignsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\My Designs\\");
                }
            }

            public static string MyGradingShapesDirectory
            {
                get
                {
                    return myGradingShapesDirectory ?? (myGradingShapesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\My Grading Shapes\\");
                }
            }

            public static string SharedDirectory
            {
                get
                {
                    // Machine-wide shared folder under common application data. CtDirectory and
                    // CustomerRepositoryDirectoryOld build on it.
                    return sharedDirectory ?? (sharedDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Dalranix Shared\\");
                }
            }

            /// <summary>
            /// K:\Users\%username%\AppData\Local\Dalranix CREATE Common
            /// </summary>
            public static string UserCommonDirectory
            {
                get
                {
                    // Per-user common folder. The share and customer repositories and the print
                    // layouts all sit below it.
                    return userCommonDirectory ?? (userCommonDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Dalranix CREATE Common\\");
                }
            }

            /// <summary>
            /// K:\Users\%username%\AppData\Local\Dalranix CPS\LayoutInformaton
            /// </summary>
            public static string DocumentLayoutDirectory
            {
                get
                {
                    // Lives under the version-independent root, so it is the same folder for every
                    // release. The folder name is spelled as it stands and must match existing
                    // folders on disk.
                    return documentLayoutDirectory ?? (documentLayoutDirectory = LocalUserStorageIndepended + "LayoutInformaton\\");
                }
            }

            /// <summary>
            /// Diese Property nicht mehr verwenden, das User spezifische Verzeichnis verwenden (LocalUserStorage)
            /// </summary>
            [Obsolete("nicht mehr verwenden")]
            public static string DataDirectory
            {
                get
                {
                    // Uses a hard-coded version string rather than Version.ReleaseLine, so this
                    // path does not follow release changes.
                    return dataDirectory ?? (dataDirectory = String.Concat(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "\\Dalranix CPS\\", "2.11.3700.0", "\\"));
                }
            }

            public static string DatabaseDirectory
            {
                get
                {
                    // Database folder under the application directory. MachineDataBaseFilename
                    // builds on it.
                    return databaseDirectory ?? (databaseDirectory = ApplicationDirectory + "db\\");
                }
            }

            public static string DalranixRepositoryDirectory
            {
                get
                {
                    // Repository folder shipped under the application directory, cached like
                    // DatabaseDirectory.
                    return dalranixRepositoryDirectory ?? (dalranixRepositoryDirectory = ApplicationDirectory + "kedb\\");
                }
            }

            /// <summary>
            /// Diese Property nicht mehr verwenden, das User spezifische Verzeichnis verwenden (LocalUserStorage)
            /// </summary>
            [Obsolete("nicht mehr verwenden")]
            public static string ServerRepositoryDirectory
            {
                get
                {
                    return serverRepositoryDirectory ?? (serverRepositoryDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Dalranix Repository\\");
                }
            }

            /// <summary>
            /// K:\Users\%username%\AppData\Local\Dalranix CREATE Common\share_repository\21.0
            /// </summary>
            public static string ShareRepositoryDirectory
            {
                get
                {
                    // Versioned by Version.ReleaseLine without the ".0.0" suffix that
                    // LocalUserStorage adds.
                    return shareRepositoryDirectory ?? (shareRepositoryDirectory = UserCommonDirectory + "share_repository\\" + Version.ReleaseLine + "\\");
                }
            }

            /// <summary>
            /// K:\Users\%username%\AppData\Local\Dalranix CREATE Common\customer_repository\21.0
            /// </summary>
            public static string CustomerRepositoryDirectory
            {
                get
                {
                    return customerRepositoryDirectory ?? (customerRepositoryDirectory = UserCommonDirectory + "customer_repository\\" + Version.ReleaseLine + "\\");
                }
            }
            /// <summary>
            /// K:\Users\%username%\AppData\Local\Dalranix CREATE Common\customer_repository
            /// </summary>
            public static string CustomerRepositoryDirectoryRoot
            {
                get
                {
                    // Parent of CustomerRepositoryDirectory, without the release subfolder.
                    return customerRepositoryDirectoryRoot ?? (customerRepositoryDirectoryRoot = UserCommonDirectory + "customer_repository\\");
                }
            }
            /// <summary>
            /// Geklonte Rapporte aus CPS 16
            /// Diese Property nicht mehr verwenden, das User spezifische Verzeichnis verwenden (LocalUserStorage)
            /// </summary>
            [Obsolete("nicht mehr verwenden")]
            public static string CustomerRepositoryDirectoryOld
            {
                get
                {
                    // Built on the machine-wide SharedDirectory, unlike the per-user
                    // CustomerRepositoryDirectory.
                    return customerRepositoryDirectoryOld ?? (customerRepositoryDirectoryOld = SharedDirectory + "customer_repository\\");
                }
            }

            public static string TemplateDirectory
            {
                get
                {
                    return templateDirectory ?? (templateDirectory = ApplicationDirectory + "templates\\");
                }
            }

            public static string UserTemplateDirectory
            {
                get
                {
                    // Kept per release because it sits under LocalUserStorage.
                    return userTemplateDirectory ?? (userTemplateDirectory = LocalUserStorage + "UserTemplates\\");
                }
            }

            /// <summary>
            /// K:\Users\%username%\AppData\Local\Dalranix CREATE Common\layouts
            /// </summary>
            public static string PrintLayoutDirectory
            {
                get
                {
                    return printLayoutDirectory ?? (printLayoutDirectory = UserCommonDirectory + "layouts\\");
                }
            }

            public static string CtDirectory
            {
                get
                {
                    // Unlike its siblings, this path has no trailing backslash, so callers must
                    // add a separator before a file name, for example with Path.Combine.
                    return ctDirectory ?? (ctDirectory = SharedDirectory + "ct");
                }
            }

            public static string DalranixPrintLayoutDirectory
            {
                get
                {
                    // Layouts in the application folder, as opposed to the per-user
                    // PrintLayoutDirectory.
                    return dalranixPrintLayoutDirectory ?? (dalranixPrintLayoutDirectory = ApplicationDirectory + "layouts\\");
                }
            }

            /// <summary>
            /// K:\Users\%username%\AppData\Local\Dalranix CPS\17.0.0.x\temp
            /// </summary>
            public static string TempDirectory
            {
                get
                {
                    // Per-release temp folder, separate from the TempStorage folder that Cleanup
                    // manages.
                    return tempDirectory ?? (tempDirectory = LocalUserStorage + "temp\\");
                }
            }

            public static string LogDirectory
            {
                get
                {
                    return logDirectory ?? (logDirectory = LocalUserStorage + "log\\");
                }
            }
            public static string ReportDirectory
            {
                get
                {
                    return reportDirectory ?? (reportDirectory = LocalUserStorage + "reports\\");
                }
            }

            public static string SubReportDirectory
            {
                get
                {
                    // Nested below ReportDirectory and therefore below LocalUserStorage.
                    return subReportDirectory ?? (subReportDirectory = ReportDirectory + "subreports\\");
                }
            }

            public static string MachineDirectory
            {
                get
                {
                    // Machines folder under the version-independent root, so it is the same for
                    // every release.
                    return machineDirectory ?? (machineDirectory = LocalUserStorageIndepended + "Machines\\");
                }
            }

            /// <summary>
            /// Returns the Path of the executable
            /// </summary>
            public static string ApplicationDirectory
            {
                get
                {
                    // GetExecutingAssembly returns the assembly that contains this class, so the
                    // result is the folder this library was loaded from, with a backslash
                    // appended. It is cached on first read, and the executable paths below all
                    // rely on it.
                    return applicationDirectory ?? (applicationDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\");
                }
            }

            /// <summary>
            /// Help folder below the application directory
            /// </summary>
            public static string ApplicationHelpDirectory
            {
                get
                {
                    // Not cached: derived from ApplicationDirectory on each call.
                    return ApplicationDirectory + "help\\";
                }
            }

            public static string UserBackupDirectory
            {
                get
                {
                    // Per-release backup folder, rebuilt on each call.
                    return LocalUserStorage + "Backup\\";
                }
            }

            public static string MachineDataBaseFilename
            {
                get
                {
                    // Machine database file inside DatabaseDirectory.
                    return machineDbFilename ?? (machineDbFilename = DatabaseDirectory + "machines.sdf");
                }
            }

            public static string YarnDatabaseFilename
            {
                get
                {
                    // Full per-release path of the yarn database. LocalYarnDatabaseFilename
                    // returns only the bare file name.
                    return yarnDatabaseFilename ?? (yarnDatabaseFilename = LocalUserStorage + "Yarns.ydb");
                }
            }

            public static string LocalYarnDatabaseFilename
            {
                get
                {
                    return "Yarns.ydb";
                }
            }

            /// <summary>
            /// Most executable paths from here on are rebuilt on every read from the cached
            /// ApplicationDirectory, and none of them checks that the file exists.
            /// </summary>
            public static string PhxAppFilename
            {
                get
                {
                    return ApplicationDirectory + "CPS.EXE";
                }
            }

            public static string PhxKnitExplorerFilename
            {
                get
                {
                    return ApplicationDirectory + "KNITEXPLORER.EXE";
                }
            }

            public static string PhxDxfImportFilename
            {
                get
                {
                    return ApplicationDirectory + "DXFIMPORT.EXE";
                }
            }

            public static string ExtractFromSpfFilename
            {
                get
                {
                    return ApplicationDirectory + "ExtractFromSpf.exe";
                }
            }

            public static string UserTemplateEditorFilename
            {
                get
                {
                    return ApplicationDirectory + "UserTemplateEditor.exe";
                }
            }

            public static string SequenceEditorFilename
            {
                get
                {
                    return ApplicationDirectory + "SequenceEditor.exe";
                }
            }

            /// <summary>
            /// Uses the first two characters of the language tag as the subfolder name, so "de-DE"
            /// gives ...\import\de\. The tag needs at least two characters, since Substring(0, 2)
            /// throws ArgumentOutOfRangeException otherwise.
            /// </summary>
            public static string GetM1ImportLanguageSubDirectory(string currentLanguage)
            {
                return ApplicationDirectory + "import\\" + currentLanguage.Substring(0, 2) + "\\";
            }

            public static string GetOrderAppFileName(string currentLanguage)
            {
                // Resolves inside the language-specific import folder, so "fr-FR" yields
                // ...\import\fr\order.exe.
                string languageSubDirectory = GetM1ImportLanguageSubDirectory(currentLanguage);

                return languageSubDirectory + "order.exe";
            }

            public static string GetSintralCheckAppFileName(string currentLanguage)
            {
                // Same language-folder resolution as GetOrderAppFileName, with a different
                // executable name.
                string languageSubDirectory = GetM1ImportLanguageSubDirectory(currentLanguage);

                return languageSubDirectory + "sintralcheckexe.exe";
            }

            public static string GetSintralCheck2FileName()
            {
                // Sits directly in the application folder, not in a language subfolder.
                return ApplicationDirectory + "sintralcheck2.exe";
            }

            public static string GetBuildSintralAppFileName(string currentLanguage)
            {
                // Returns a path directly in the application folder, not in the language import
                // folder used by the neighbouring Get methods.
                return ApplicationDirectory + "buildsintral.exe";
            }

            public static string SetupEditor2AppFileName
            {
                get
                {
                    // Cached, unlike most of the executable paths here.
                    return setupEditor2AppFileName ?? (setupEditor2AppFileName = ApplicationDirectory + "SetupEditor.exe");
                }
            }

            public static string GetSequenceAppFileName(string currentLanguage)
            {
                // Resolved in the import language folder returned by
                // GetM1ImportLanguageSubDirectory, like the order tool.
                string languageSubDirectory = GetM1ImportLanguageSubDirectory(currentLanguage);

                return languageSubDirectory + "mcsequenz.exe";
            }

            public static string GetSequenceListAppFileName(string currentLanguage)
            {
                string languageSubDirectory = GetM1ImportLanguageSubDirectory(currentLanguage);

                return languageSubDirectory + "mcsequenzliste.exe";
            }

            public static string TechnicalWorkflowDirectory
            {
                get
                {
                    return technicalWorkflowDirectory ?? (technicalWorkflowDirectory = ApplicationDirectory + "workflow\\");
                }
            }

            /// <summary>
            /// Lazily picks a text editor. It tries an editor under Program Files, then the same
            /// relative path under Program Files (x86), and finally notepad.exe in the Windows
            /// folder without an existence check. The first hit stays in notepadFilepath, so later
            /// reads skip the file probes.
            /// </summary>
            public static string NotepadFilename
            {
                get
                {
                    if (String.IsNullOrEmpty(notepadFilepath))
                    {
                        notepadFilepath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Notepad++\\notepad++.exe";

                        if (File.Exists(notepadFilepath))
                        {
                            return notepadFilepath;
                        }

                        // In a 32-bit process both special folders can resolve to the same
                        // directory, in which case this probe repeats the first one.
                        notepadFilepath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Notepad++\\notepad++.exe";

                        if (File.Exists(notepadFilepath))
                        {
                            return notepadFilepath;
                        }

                        // Last resort; the loop of probes ends here and this value is cached
                        // without checking that it exists.
                        notepadFilepath = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\notepad.exe";
                    }

                    return notepadFilepath;
                }
            }

            public static string SendFileToMachine
            {
                get
                {
                    return ApplicationDirectory + "SendToMachineApp.exe";
                }
            }

            public static string MyTemplatesDirectory
            {
                get
                {
                    return myTemplatesDirectory ?? (myTemplatesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\My Templates\\");
                }
            }

            public static string MyKwTemplatesDirectory
            {
                get
                {
                    return myKwTemplatesDirectory ?? (myKwTemplatesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\My K&W Templates\\");
                }
            }

            public static string ConvertFilesFilename
            {
                get
                {
                    return ApplicationDirectory + "ConvertFiles.exe";
                }
            }

            /// <summary>
            /// Bare file name without a folder; callers combine it with a directory themselves.
            /// </summary>
            public static string MapFile
            {
                get
                {
                    return "map.xml";
                }
            }

            public static string VectorCacheFileName
            {
                get
                {
                    return ApplicationDirectory + "Dalranix.Cps.Vectors.dat";
                }
            }

            public static string ApplicationFileName
            {
                // FriendlyName is the running program's file name. Removing ".vshost" turns a
                // hosting-process name such as App.vshost.exe into App.exe before it is joined to
                // ApplicationDirectory.
                get { return ApplicationDirectory + AppDomain.CurrentDomain.FriendlyName.Replace(".vshost", String.Empty); }
            }

            /// <summary>
            /// Returns the full path of one version folder under a fixed folder in Program Files
            /// (x86). It returns an empty string when that folder or any qualifying subfolder is
            /// missing. Not cached, so every read hits the file system.
            /// </summary>
            public static string LatestM1plusVersion
            {
                get
                {
                    if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Dalranix\\M1plus"))
                    {
                        return string.Empty;
                    }

                    // Only subfolders whose names match the wildcard pattern "*.*.*" are listed.
                    string[] dalranixDirectories = Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Dalranix\\M1plus", "*.*.*");

                    List<string> versionNumbers = new List<string>();

                    foreach (var directory in dalranixDirectories)
                    {
                        // Keeps a folder only if the first character of its name is a digit:
                        // "7.4.0" passes because "7" parses, while "beta.1.2" is dropped.
                        if (int.TryParse(directory.Substring(directory.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase) + 1, 1), out int version))
                        {
                            versionNumbers.Add(directory);
                        }
                    }

                    if (versionNumbers.Count == 0)
                    {
                        return string.Empty;
                    }

                    // Returns the last kept entry in the order Directory.GetDirectories produced
                    // them. No sorting by version happens here, so the pick follows that order.
                    return versionNumbers[versionNumbers.Count - 1];
                }
            }

            public static string ControlDataSymbolCacheFileName
            {
                get
                {
                    return ApplicationDirectory + "Phx.Components.UI.CDSymbolCache.dat";
                }
            }

            public static string PhxImageImportToolFilename
            {
                get
                {
                    return ApplicationDirectory + "IMAGEIMPORT.EXE";
                }
            }

            public static string AutoUpdaterFilename
            {
                get
                {
                    return ApplicationDirectory + "Updater.exe";
                }
            }
            #endregion
            /// <summary>
            /// Unlike the constants in this file, this is a writable public static field, so any
            /// code can change the name for the whole process. Its extension matches
            /// FileExtensions.InternalMachineDataExtension.
            /// </summary>
            public static string InternalMachineFileName = "machine.dat";
        }

        #endregion

        #region class Registry

        /// <summary>
        /// Typed wrappers over string and bool values under two current-user registry keys. Inside
        /// ApplicationSettings this class name hides Microsoft.Win32.Registry, which is why the
        /// helpers spell that type out in full. Each access opens the key, reads or writes one
        /// value and closes it again; nothing is cached.
        /// </summary>
        public static class Registry
        {
            /// <summary>
            /// Key for settings shared by several programs: language, logging targets and the
            /// certificate time. ROOTKEY_APP holds the settings that belong to this program alone.
            /// </summary>
            public const string ROOTKEY_COMMON = @"Software\Dalranix\CREATE";
            public const string ROOTKEY_APP = @"Software\Dalranix\CREATEPLUS";

            /// <summary>
            /// Stored and returned as raw text. The empty string is returned when the value is
            /// absent.
            /// </summary>
            public static string LastSmartcardCertTimeString
            {
                get
                {
                    return Get(ROOTKEY_COMMON, RegistryTagNames.LastCertTime, "");
                }

                set
                {
                    Set(ROOTKEY_COMMON, RegistryTagNames.LastCertTime, value);
                }
            }

            public static string CurrentLanguage
            {
                get
                {
                    // Falls back to the en-US tag when nothing is stored yet.
                    return Get(ROOTKEY_COMMON, RegistryTagNames.CurrentLanguage, "en-US");
                }

                set
                {
                    Set(ROOTKEY_COMMON, RegistryTagNames.CurrentLanguage, value);
                }
            }

            public static bool IsLogTargetUpd
            {
                get
                {
                    // Booleans are stored as the text True or False and read back through
                    // bool.TryParse; anything else yields false.
                    return Get(ROOTKEY_COMMON, RegistryTagNames.LogTargetUdp, false);
                }

                set
                {
                    Set(ROOTKEY_COMMON, RegistryTagNames.LogTargetUdp, value);
                }
            }

            public static bool IsLogTargetFile
            {
                get
                {
                    return Get(ROOTKEY_COMMON, RegistryTagNames.LogTargetFile, false);
                }

                set
                {
                    Set(ROOTKEY_COMMON, RegistryTagNames.LogTargetFile, value);
                }
            }

            public static string RecoverFilePath
            {
                get
                {
                    // Empty string when nothing is stored, which callers can test with
                    // String.IsNullOrEmpty.
                    return Get(ROOTKEY_APP, RegistryTagNames.RecoverFilename, string.Empty);
                }

                set
                {
                    Set(ROOTKEY_APP, RegistryTagNames.RecoverFilename, value);
                }
            }

            public static string LastUpdateCheck
            {
                get
                {
                    // Read by CheckUpdates and parsed there with the current culture, so text
                    // assigned here should be formatted in that culture.
                    return Get(ROOTKEY_APP, RegistryTagNames.LastUpdateCheck, string.Empty);
                }

                set
                {
                    Set(ROOTKEY_APP, RegistryTagNames.LastUpdateCheck, value);
                }
            }

            public static string FirstStartData
            {
                get
                {
                    // Holds a day-of-month number or "0", written and read by IsFirstStartOfToday.
                    return Get(ROOTKEY_APP, RegistryTagNames.FirstStartData, string.Empty);
                }

                set
                {
                    Set(ROOTKEY_APP, RegistryTagNames.FirstStartData, value);
                }
            }

            public static string LastIgnoredVersion
            {
                get
                {
                    return Get(ROOTKEY_APP, RegistryTagNames.LastIgnoredVersion, string.Empty);
                }

                set
                {
                    Set(ROOTKEY_APP, RegistryTagNames.LastIgnoredVersion, value);
                }
            }

            #region private member

            /// <summary>
            /// Each member's name becomes the registry value name through ToString(). Renaming a
            /// member therefore makes values already stored under the old name unreachable.
            /// </summary>
            private enum RegistryTagNames
            {
                CurrentLanguage,
                LogTargetUdp,
                LogTargetFile,
                RecoverFilename,
                LastUpdateCheck,
                LastIgnoredVersion,
                LastCertTime,
                FirstStartData,
            }

            /// <summary>
            /// Opens the key with CreateSubKey, which also creates it when missing, so even a read
            /// leaves the key behind. GetValue returns defaultValue for a missing value, and
            /// ToString turns other stored kinds, such as a DWORD, into text.
            /// </summary>
            private static string Get(string root, RegistryTagNames name, string defaultValue)
            {
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(root);

                if (key != null)
                {
                    string value = key.GetValue(name.ToString(), defaultValue).ToString();

                    key.Close();

                    return value;
                }

                return defaultValue;
            }

            /// <summary>
            /// Writes a string value and closes the key right after, so no handle is held between
            /// calls.
            /// </summary>
            private static void Set(string root, RegistryTagNames name, string value)
            {
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(root);

                if (key != null)
                {
                    key.SetValue(name.ToString(), value);
                    key.Close();
                }
            }

            /// <summary>
            /// Reuses the string Get with the default rendered as "True" or "False". Text that
            /// bool.TryParse rejects, for example "yes" or "1", returns the default.
            /// </summary>
            private static bool Get(string root, RegistryTagNames name, bool defaultValue)
            {
                if (bool.TryParse(Get(root, name, defaultValue.ToString()), out bool returnValue))
                {
                    return returnValue;
                }
                return defaultValue;
            }

            /// <summary>
            /// RegistryKey.SetValue stores a bool as a string holding its ToString text, True or
            /// False, which the bool Get above parses back.
            /// </summary>
            private static void Set(string root, RegistryTagNames name, bool value)
            {
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(root);

                if (key != null)
                {
                    key.SetValue(name.ToString(), value);
                    key.Close();
                }
            }

            #endregion
        }

        #endregion

        #region class UserConfiguration

        /// <summary>
        /// Wraps an XML file named user.configuration in the version-independent per-user folder.
        /// The static constructor loads it once into xdoc, or writes a default file first when none
        /// exists. The getters read child elements of the root on each access, and nothing here
        /// writes values back.
        /// </summary>
        public static class UserConfiguration
        {
            #region ctor
            static UserConfiguration()
            {
                // Runs once, on the first access to any member of this class.
                if (File.Exists(Filename))
                {
                    try
                    {
                        // A load failure is shown in a message box and swallowed, leaving xdoc
                        // null. Every getter here dereferences xdoc.Root and then throws
                        // NullReferenceException.
                        xdoc = XDocument.Load(Filename);
                    }
                    catch (Exception exception)
                    {
                        // Error found in configuration file
                        MessageBox.Show(exception.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    // Builds the default document in memory and saves it. xdoc keeps the in-memory
                    // copy, so the file is not read back.
                    Create(Filename);
                }
            }
            #endregion
            #region User configured properties

            /// <summary>
            /// Returns the element text when present, otherwise the same fixed host name that
            /// Create writes.
            /// </summary>
            public static string ErrorReportServer
            {
                get
                {
                    // The file keeps its tags as children of "root", so the lookup starts at the
                    // root element. A missing element returns the default.
                    XElement xElement = xdoc.Root.Element(Tags.ErrRpt_Server.ToString());

                    if (xElement != null)
                    {
                        return xElement.Value;
                    }
                    else
                    {
                        return "smtp.mailhost.example";
                    }
                }
            }

            /// <summary>
            /// A missing element makes the ?. chain yield null, TryParse fails and port 25 is
            /// returned. Text such as "abc" gives the same result.
            /// </summary>
            public static int ErrorReportPort
            {
                get
                {
                    if (int.TryParse(xdoc.Root.Element(Tags.ErrRpt_Port.ToString())?.Value, out int value))
                    {
                        return value;
                    }

                    return 25;
                }
            }

            /// <summary>
            /// bool.TryParse ignores case, so the lower-case "false" written by Create reads back
            /// correctly; anything unparsable reads as false.
            /// </summary>
            public static bool IsErrorReportUseSSL
            {
                get
                {
                    if (bool.TryParse(xdoc.Root.Element(Tags.ErrRpt_UseSsl.ToString())?.Value, out bool value))
                    {
                        return value;
                    }

                    return false;
                }
            }

            /// <summary>
            /// Empty string when the element is missing. Otherwise the text is returned as stored,
            /// without trimming.
            /// </summary>
            public static string ErrorReportUsername
            {
                get
                {
                    XElement xElement = xdoc.Root.Element(Tags.ErrRpt_Username.ToString());

                    if (xElement != null)
                    {
                        return xElement.Value;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// Read back as plain element text, the same way as the user name.
            /// </summary>
            public static string ErrorReportPassword
            {
                get
                {
                    XElement xElement = xdoc.Root.Element(Tags.ErrRpt_Password.ToString());

                    if (xElement != null)
                    {
                        return xElement.Value;
                    }

                    return string.Empty;
                }
            }

            /// <summary>
            /// Same parse-or-false rule as IsErrorReportUseSSL, applied to the Inet_UseSsl element.
            /// </summary>
            public static bool IsInetUseSSL
            {
                get
                {
                    if (bool.TryParse(xdoc.Root.Element(Tags.Inet_UseSsl.ToString())?.Value, out bool value))
                    {
                        return value;
                    }

                    return false;
                }
            }

            /// <summary>
            /// Empty string when the element is missing, like the error-report credentials.
            /// </summary>
            public static string InetUsername
            {
                get
                {
                    XElement xElement = xdoc.Root.Element(Tags.Inet_Username.ToString());

                    if (xElement != null)
                    {
                        return xElement.Value;
                    }

                    return string.Empty;
                }
            }

            public static string InetPassword
            {
                get
                {
                    XElement xElement = xdoc.Root.Element(Tags.Inet_Password.ToString());

                    if (xElement != null)
                    {
                        return xElement.Value;
                    }
                    return string.Empty;
                }
            }

            #endregion

            #region create user configuration file

            /// <summary>
            /// Writes a root element with a banner of comments and one child per Tags member, in
            /// enum order. The children hold the same defaults the getters fall back to: the fixed
            /// server name, port 25, false for both SSL flags and empty credentials. Saving
            /// requires the target folder to exist.
            /// </summary>
            static private void Create(string filename)
            {
                xdoc = new XDocument();

                XElement root = new XElement("root");
                root.Add(new XComment(" *********************************************************** "));
                root.Add(new XComment(" ** User Configuration File                               ** "));
                root.Add(new XComment(" ** PHX                                                   ** "));
                root.Add(new XComment(" **                                                       ** "));
                root.Add(new XComment(" ** (C) 2017 Example Vendor Ltd                           ** "));
                root.Add(new XComment(" *********************************************************** "));

                root.Add(new XComment(" Error Report SMTP Server "));
                root.Add(new XElement(Tags.ErrRpt_Server.ToString(), "smtp.mailhost.example"));
                // LINQ to XML stores the int and bool arguments as their XML text, 25 and false.
                root.Add(new XElement(Tags.ErrRpt_Port.ToString(), 25));
                root.Add(new XElement(Tags.ErrRpt_UseSsl.ToString(), false));
                root.Add(new XElement(Tags.ErrRpt_Username.ToString(), string.Empty));
                root.Add(new XElement(Tags.ErrRpt_Password.ToString(), string.Empty));

                root.Add(new XComment(" Internet Connection "));
                root.Add(new XElement(Tags.Inet_UseSsl.ToString(), false));
                root.Add(new XElement(Tags.Inet_Username.ToString(), string.Empty));
                root.Add(new XElement(Tags.Inet_Password.ToString(), string.Empty));

                xdoc.Add(root);
                // The file is written before the static constructor finishes, so the next process
                // start finds it and loads it instead of recreating it.
                xdoc.Save(filename);
            }

            #endregion

            #region private stuff

            /// <summary>
            /// Element names for the configuration file, taken from ToString(). Renaming a member
            /// breaks lookups in files already on disk, whose elements keep the old name.
            /// </summary>
            private enum Tags
            {
                ErrRpt_Server,
                ErrRpt_Port,
                ErrRpt_UseSsl,
                ErrRpt_Username,
                ErrRpt_Password,
                Inet_UseSsl,
                Inet_Username,
                Inet_Password,
            }

            /// <summary>
            /// Loaded document shared by all getters. Only the static constructor and Create assign
            /// it.
            /// </summary>
            static private XDocument xdoc;

            /// <summary>
            /// Recomputed on each access from the cached LocalUserStorageIndepended.
            /// </summary>
            static private string Filename
            {
                get
                {
                    return Directories.LocalUserStorageIndepended + "user.configuration";
                }
            }

            #endregion
        }

        #endregion

        #region class Definitions

        /// <summary>
        /// Plain constants. As const values they are copied into calling assemblies at compile
        /// time, so a change reaches only callers that are rebuilt.
        /// </summary>
        public static class Definitions
        {
            /// <summary>
            /// View Shadow Value
            /// </summary>
            public const double ViewShadowValue = 0.2;
            public const string SchemaName = "Custom";
            public const string SchemaNameId = "{3C05A1F6-421A-4E65-B577-5D8E5713856C}";
        }

        #endregion

        #region FileExtensions

        /// <summary>
        /// Every value starts with a dot, so it can be appended to a base name or compared with
        /// Path.GetExtension output directly. As const fields they are compiled into callers, which
        /// must be rebuilt after a change.
        /// </summary>
        public static class FileExtensions
        {
            public const string PatternExtension = ".spf";
            public const string PatternKwExtension = ".spfkw";
            public const string KnittingElementExtension = ".smf";
            public const string ColorArrangementExtension = ".scaf";
            public const string ModuleArrangementExtension = ".smaf";
            public const string PatternElementExtension = ".spef";
            public const string PatternElementRasterFormExtension = ".sprf";
            public const string DesignPatternExtension = ".sdpf";
            public const string XmlExtension = ".xml";
            public const string CsvExtension = ".csv";
            public const string ShapeExtension = ".slsf";
            public const string ShapeKwExtension = ".slsfkw";
            public const string ShapeRasterFormExtension = ".srf";
            public const string ShapeGradingGksExtension = ".gks";
            public const string ShapeGradingExtension = ".sgsf";
            public const string PatternExtensionM1PlusExport = ".spfm1";
            public const string PatternExtensionM1plusMdv = ".mdv";
            public const string KnittingElementExtensionM1PlusExport = ".smfm1";
            public const string MachineDataExtension = ".smd";
            public const string InternalMachineDataExtension = ".dat";
            public const string PatternExtensionM1PlusSimx = ".simx";
            public const string SintralExtension = ".sin";
            public const string JacquardExtension = ".jac";
            public const string Setup1Extension = ".set";
            public const string Setup2Extension = ".setx";
            public const string AsconMasterPieceExtension = ".stx";
            public const string AsconCorrectionExtension = ".stxc";
            public const string WktExtension = ".wkt";
            public const string ImageExtension = ".sii";
            public const string SequenceExtension = ".seq";
            public const string SequenceExtension2 = ".seqx";
            /// <summary>
            /// Portable Document
            /// </summary>
            public const string PortableDocumentExtension = ".pdf";
            public const string ColorSchemaExtension = ".scs";
            public const string TemplateExtensionCarriageSpeed = ".cstpl";
            public const string TemplateExtensionColorTable = ".cttpl";
            public const string ColorPaletteExtension = ".pal";
            public const string ColorPaletteExtensionM1plus = ".scpx";
            public const string TemplateExtensionConfiguration = ".cotpl";
            public const string TemplateExtensionControlData = ".cdtpl";
            public const string TemplateExtensionColorParameter = ".cptpl";
            public const string TemplateExtensionCycles = ".cytpl";
            public const string TemplateExtensionGlobalSintralFunctionCall = ".gstpl";
            public const string TemplateExtensionKnittingRangeType = ".prtpl";
            public const string TemplateExtensionRackingCorrection = ".rctpl";
            public const string TemplateExtensionPresserFootCorrection = ".esctpl";
            public const string TemplateExtensionReclaiming = ".retpl";
            public const string TemplateExtensionRowRangeMark = ".rmtpl";
            public const string TemplateExtensionRowSintralFunctionCall = ".rstpl";
            public const string TemplateExtensionSfo = ".sfotpl";
            public const string TemplateExtensionNeedleBedDistance = ".nbdtpl";
            public const string TemplateExtensionYcli = ".ycltpl";
            public const string TemplateExtensionColumnCycle = ".cocytpl";
            public const string TemplateExtensionShape = ".shtpl";
            public const string TemplateExtensionSintralPrint = ".sptpl";
            public const string TemplateExtensionStitchDensity = ".sdtpl";
            public const string TemplateExtensionStitchLength = ".nptpl";
            public const string TemplateExtensionStitchLengthSecond = ".nstpl";
            public const string TemplateExtensionStitchLengthGroup = ".npgtpl";
            public const string TemplateExtensionTakedownAux = ".tatpl";
            public const string TemplateExtensionTakedown = ".tdtpl";
            public const string TemplateExtensionYarn = ".yntpl";
            public const string TemplateExtensionYci = ".yctpl";
            public const string TemplateExtensionYdi = ".ydtpl";
            public const string TemplateExtensionYpi = ".yptpl";
            public const string TemplateExtensionYarnMeasureWheel = ".ymwtpl";
            public const string TemplateExtensionPlatingColor = ".pctpl";
            public const string TemplateExtensionYarnToColorAssignment = ".ytctpl";
            public const string PrintLayout = ".layout";
            public const string StitchShapeExtensionM1plusShp = ".shp";
            public const string DrawingInterchangeFormatFileExtension = ".dxf";
            public const string ConfigExchangeFileExtension = ".cfgx";
            public const string CryptedMachineDataFileExtension = ".mdat";
            public const string PhotoshopColorSwatchFileExtension = ".aco";
            public const string PhotoshopSwatchExchangeFileExtension = ".ase";
            public const string ReportFormatFileExtension = ".repx";
            public const string YarnTypeExtension = ".syf";
            public const string YarnTextureExtension = ".sytf";
            public const string ReplaceExchangeListExtension = ".srxf";
            public const string ConfigurationTemplateExtension = ".ctpl";
            public const string SetupEditorTemplateExtension = ".tpl";
            public const string ShareModuleExtension = ".shmo";
            public const string ShareColorArrangementExtension = ".shca";
            public const string ShareModuleArrangementExtension = ".shma";
            public const string SharePatternElementExtension = ".shpe";
            public const string ShareYarnTypeExtension = ".shyf";
            public const string ShareYarnTextureExtension = ".shtf";
            public const string ShareMachineDataExtension = ".shmc";
            public const string ShareShapeExtension = ".shsl";
            public const string ShareShapeGradingExtension = ".shsg";
        }

        #endregion
    }
}
