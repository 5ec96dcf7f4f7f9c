/*
 * Reads the license state from a native smartcard runtime, exposes it through lazily initialized
 * properties, and runs the interactive startup check that loops until a license is accepted or the
 * user cancels. Every public getter calls Init on first use, which fills evpType, the expiration
 * date, the counter fields, evpState and autocreateRuns through GetCpsEvpData.
 * ApplicationStartupInternal also calls Init again after each successful ScStartup. Each pass
 * registers localized texts, starts the native side, may fetch a timestamp code over HTTP or ask
 * for it in a dialog, and shows a license request dialog when the required license bit is missing,
 * shutting the native side down before retrying.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;
using static System.Xml.Linq.ScFramework;

namespace Phx.Components.Business;

internal class LicenseManager : ILicenseManager
{
    /// <summary>
    /// Builds a comma-separated localized list of the set flags in a fixed order; for example
    /// Unlimited plus ExpirationDateLimited gives the unlimited text, ", ", then the expiration
    /// text. When none of the five known flags is set, the undefined text is returned with the raw
    /// numeric value in parentheses, such as " (0)".
    /// </summary>
    public (EvpType evpType, string evpText) CurrentLicense
    {
        get
        {
            if (!isInitialized) Init();

            var evpLocalized = new StringBuilder();

            if ((evpType & EvpType.EvpTypeUnlimited) != 0)
                evpLocalized.Append(TranslationManager.Translation["EvpType_Unlimited"]);

            if ((evpType & EvpType.EvpTypeExpirationDateLimited) != 0)
            {
                if (evpLocalized.Length != 0)
                    evpLocalized.Append(", ");

                evpLocalized.Append(TranslationManager.Translation["EvpType_ExpirationDateLimited"]);
            }

            if ((evpType & EvpType.EvpTypeWorkingTimeLimited) != 0)
            {
                if (evpLocalized.Length != 0)
                    evpLocalized.Append(", ");

                evpLocalized.Append(TranslationManager.Translation["EvpType_WorkingTimeLimited"]);
            }

            if ((evpType & EvpType.EvpTypeCounterLimited) != 0)
            {
                if (evpLocalized.Length != 0)
                    evpLocalized.Append(", ");

                evpLocalized.Append(TranslationManager.Translation["EvpType_CounterLimited"]);
            }

            if ((evpType & EvpType.EvpTypeAppVersionLimited) != 0)
            {
                if (evpLocalized.Length != 0)
                    evpLocalized.Append(", ");

                evpLocalized.Append(TranslationManager.Translation["EvpType_AppVersionLimited"]);
            }

            if (evpLocalized.Length != 0) return (evpType, evpLocalized.ToString());

            return (evpType, TranslationManager.Translation["EvpType_Undefined"] + $" ({(int)evpType})");
        }
    }

    /// <summary>
    /// True when any of the expiration date, working time or counter flags is set; a license
    /// limited only by app version shows no timer.
    /// </summary>
    public bool IsShowTimer
    {
        get
        {
            if (!isInitialized) Init();

            return (evpType & EvpType.EvpTypeExpirationDateLimited) != 0 ||
                   (evpType & EvpType.EvpTypeWorkingTimeLimited) != 0 || (evpType & EvpType.EvpTypeCounterLimited) != 0;
        }
    }

    /// <summary>
    /// Requires the unlimited flag with none of the three time or count limits, so Unlimited plus
    /// ExpirationDateLimited reports false; the app version flag does not affect the result.
    /// </summary>
    public bool IsUnlimited
    {
        get
        {
            if (!isInitialized) Init();

            return (evpType & EvpType.EvpTypeUnlimited) != 0 && (evpType & EvpType.EvpTypeExpirationDateLimited) == 0 &&
                   (evpType & EvpType.EvpTypeWorkingTimeLimited) == 0 && (evpType & EvpType.EvpTypeCounterLimited) == 0;
        }
    }

    /// <summary>
    /// Set by Init and not cleared anywhere in this class, so getters read cached values until the
    /// startup loop calls Init again.
    /// </summary>
    private bool isInitialized;

    private EvpType evpType;

    /// <summary>
    /// Reads the default license first, then queries the auto-create license separately to derive
    /// autocreateRuns.
    /// </summary>
    private void Init()
    {
        GetCpsEvpData(out evpType, out var expDateTemp, out counterId, out counterLimit, out counterValueInSc,
            out majorAppVersionLimit, out evpState);

        expirationDate = expDateTemp.ToLocalTime();

        // Set before the trace lines below, because CurrentLicense and ExpirationDate call Init
        // themselves when this flag is false.
        isInitialized = true;

        // autocreateRuns is -1 when the query fails, 0 when it succeeds without a valid licence,
        // otherwise the runs left; for example appCount 10 and runCount 3 give 7. int.MaxValue is
        // passed through unchanged rather than subtracted from.
        if (GetCpsEvpData(EvpId.EvpIdAutoCreate, out _, out _, out _, out var appCount, out var runCount, out _, out var state))
        {
            if (state == EvpState.EvpStateValidLicence)
            {
                autocreateRuns = appCount != int.MaxValue ? appCount - runCount : int.MaxValue;
            }
            else
            {
                autocreateRuns = 0;
            }
        }
        else
        {
            autocreateRuns = -1;
        }

        Trace.WriteLine($"Product License: {CurrentLicense.evpType}");

        if (IsExpirationDate) Trace.WriteLine($"Expiration Date: {ExpirationDate}");
    }

    /// <summary>
    /// Opens the license request dialog modally over owner, with reason and code left blank and the
    /// manual-entry title.
    /// </summary>
    public void EnterLicenseDialog(Window owner)
    {
        var dlg = DependencyInjectionFactory.GetInstance<IRequestLicenseDialog>();

        dlg.Reason = string.Empty;
        dlg.Code = string.Empty;
        dlg.Title = TranslationManager.Translation["Smartcard_LicenseRequestDialog_Manual"].ToString();

        dlg.DoModal(owner);
    }

    /// <summary>
    /// Holds DateTime.MaxValue until Init stores the card date converted to local time.
    /// </summary>
    private System.DateTime expirationDate = DateTime.MaxValue;

    public bool IsExpirationDate
    {
        get
        {
            if (!isInitialized) Init();

            return (evpType & EvpType.EvpTypeExpirationDateLimited) != 0;
        }
    }

    public DateTime ExpirationDate
    {
        get
        {
            if (!isInitialized) Init();

            return IsExpirationDate ? expirationDate : DateTime.MaxValue;
        }
    }

    /// <summary>
    /// IsExpirationDate triggers Init before the cached date is compared with local now; a negative
    /// day count is Expired, under 14 days Critical, under 42 Lower, otherwise Valid, so 20 days
    /// left gives Lower.
    /// </summary>
    public ExpirationDateStatus ExpirationStatus
    {
        get
        {
            if (!IsExpirationDate) return ExpirationDateStatus.Undefined;

            var timeUnTillExpiration = expirationDate - DateTime.Now;

            if (timeUnTillExpiration.TotalDays < 0) return ExpirationDateStatus.Expired;

            if (timeUnTillExpiration.TotalDays < 14) return ExpirationDateStatus.Critical;

            if (timeUnTillExpiration.TotalDays < 42) return ExpirationDateStatus.Lower;

            return ExpirationDateStatus.Valid;
        }
    }

    public bool IsQuota
    {
        get
        {
            if (!isInitialized) Init();

            return (evpType & EvpType.EvpTypeWorkingTimeLimited) != 0;
        }
    }

    /// <summary>
    /// Converts the remaining working time to whole hours by integer division, so 3599 seconds
    /// gives 0 and negative values clamp to 0; without the working time flag the result is
    /// int.MaxValue.
    /// </summary>
    public int QuotaCount
    {
        get
        {
            if (!isInitialized) Init();

            if (IsQuota)
            {
                GetAvailableWorkingTime(out var seconds);
                return Math.Max(0, seconds / 60 / 60);
            }

            return int.MaxValue;
        }
    }

    /// <summary>
    /// Same rules as QuotaCount but in seconds, with int.MaxValue when no working time limit
    /// applies.
    /// </summary>
    public int QuotaCountSeconds
    {
        get
        {
            if (!isInitialized) Init();

            if (IsQuota)
            {
                GetAvailableWorkingTime(out var seconds);
                return Math.Max(0, seconds);
            }

            return int.MaxValue;
        }
    }

    /// <summary>
    /// Thresholds are in whole hours from QuotaCount: 0 is Expired, under 32 Critical, under 150
    /// Lower; for example 100 hours gives Lower.
    /// </summary>
    public ExpirationDateStatus QuotaStatus
    {
        get
        {
            if (!IsQuota) return ExpirationDateStatus.Undefined;

            var quotaCount = QuotaCount;

            if (quotaCount <= 0) return ExpirationDateStatus.Expired;

            if (quotaCount < 32) return ExpirationDateStatus.Critical;

            if (quotaCount < 150) return ExpirationDateStatus.Lower;

            return ExpirationDateStatus.Valid;
        }
    }

    /// <summary>
    /// True whenever the auto-create query succeeded, even if its licence was not valid and
    /// autocreateRuns is 0.
    /// </summary>
    public bool HasAutocreateLicense
    {
        get
        {
            if (!isInitialized) Init();

            return autocreateRuns >= 0;
        }
    }

    /// <summary>
    /// Clamps the -1 failure marker to 0, so callers cannot tell a failed query from zero runs
    /// without HasAutocreateLicense.
    /// </summary>
    public int AutocreateRuns
    {
        get
        {
            if (!isInitialized) Init();

            return autocreateRuns <= 0 ? 0 : autocreateRuns;
        }
    }


    /// <summary>
    /// These fields are written by Init from the default license query.
    /// </summary>
    private short counterId;

    private int counterLimit;

    private int counterValueInSc;

    private byte majorAppVersionLimit;

    private EvpState evpState;

    private int autocreateRuns;

    /// <summary>
    /// Every import below binds to this native library by file name at run time.
    /// </summary>
    private const string DllName = "Dalranix.Cps.Runtime.dll";

    //
    // Smartcard Communication Framework API
    //
    [DllImport(DllName, EntryPoint = "Startup")]
    private static extern int ScStartup(out int pdwActiveLicenceBits);

    /// <summary>
    /// Registers a text under a numeric id; the string is marshalled as a UTF-16 wide string.
    /// </summary>
    [DllImport(DllName, EntryPoint = "AddPhxMessageText")]
    private static extern bool AddPhxMessageText(uint msgId,
        [MarshalAs(UnmanagedType.LPWStr)] string msgText);

    [DllImport(DllName, EntryPoint = "ChkCard")]
    private static extern bool ChkCard();

    [DllImport(DllName, EntryPoint = "Shutdown")]
    private static extern bool ScShutdown();

    /// <summary>
    /// SN0 and SN1 use the Cdecl calling convention, unlike the other imports, which use the
    /// default.
    /// </summary>
    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SN0")]
    private static extern void SN0();

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SN1")]
    private static extern void SN1();

    /// <summary>
    /// The internal routine sets the ref flag when SN0 was called without a matching SN1, so SN1
    /// runs here on every return path, including failures.
    /// </summary>
    public bool ApplicationStartup()
    {
        var autocreate = false;

        var result = ApplicationStartupInternal(ref autocreate);

        if (autocreate) SN1();

        return result;
    }

    private bool ApplicationStartupInternal(ref bool bSN0Called)
    {
        // Registered as message text 0 and used as the caption of the error boxes below.
        var titleText = "Create 2.11.3700.0";

        // The texts are registered once, before the loop first calls ScStartup, so they are in
        // place for every attempt.
        AddPhxMessageText(0, titleText);
        AddPhxMessageText(31551, TranslationManager.Translation["Smartcard_InsertCard"].ToString());
        AddPhxMessageText(31552, TranslationManager.Translation["Smartcard_CardLimit"].ToString());
        AddPhxMessageText(31553, TranslationManager.Translation["Smartcard_CardInvalid"].ToString());
        AddPhxMessageText(31554, TranslationManager.Translation["Smartcard_ReaderNotFound"].ToString());
        AddPhxMessageText(31555, TranslationManager.Translation["Smartcard_ApiNotFound"].ToString());
        AddPhxMessageText(31556, TranslationManager.Translation["Smartcard_CardNotAvailable"].ToString());
        AddPhxMessageText(31557, TranslationManager.Translation["Smartcard_CardInitFailed"].ToString());
        AddPhxMessageText(31558, TranslationManager.Translation["Smartcard_CardChanged"].ToString());
        AddPhxMessageText(31561, TranslationManager.Translation["Smartcard_TooOftenRemovedDuringOperation"].ToString());
        AddPhxMessageText(31562, TranslationManager.Translation["AppTitle"].ToString());
        AddPhxMessageText(31563, TranslationManager.Translation["Smartcard_DlgHttpCertTimeRequestText"].ToString());
        AddPhxMessageText(31564, TranslationManager.Translation["Smartcard_DlgHttpCertTimeOldKey"].ToString());
        AddPhxMessageText(31565, TranslationManager.Translation["Smartcard_DlgHttpCertTimeKey"].ToString());
        AddPhxMessageText(31566, TranslationManager.Translation["Smartcard_MsgBoxHttpCertTimeInvalidKey"].ToString());
        AddPhxMessageText(31567, TranslationManager.Translation["Smartcard_MsgBoxHttpCertTimeInvalidLicence"].ToString());
        AddPhxMessageText(31568, TranslationManager.Translation["AppTitle"].ToString());

        // When this start option is set, the license dialog is shown at least once even with a
        // valid license; the flag is cleared after the first dialog.
        var sbAlreadyShowDlg = StartupArguments.IsOption(StartOptions.SilentShowMainWindow);

        // check quota limit
        var fNoQuotaLeft = false;

        // A running WPF application is required for the placeholder main window logic below.
        var IsGuiAppRunning = Application.Current != null;

        // Placeholder main window created only when none exists, so later dialogs have an owner;
        // it is closed after a successful start.
        Window tmpMainWindowHolder = null;

        bSN0Called = false;

        // Each pass starts the native side, checks the license and either breaks out with a valid
        // license or shows a dialog, shuts down and tries again.
        while (true)
        {
            // Ends the message loop left running by the previous pass before starting again.
            if (bSN0Called)
            {
                SN1(); // SC message loop
                bSN0Called = false;
            }

            // Bit mask for the defined license id; for example id 3 gives 8, and nLic must contain
            // that bit for the license to count.
            var b = 1 << GetDefinedCpsEvpId();

            int hResult;

            //
            //  Initialize Smartcard Communivation Framework with Create
            //
            hResult = ScStartup(out var nLic);

            // A failed start or a missing license bit starts the message loop, at most once per
            // pass.
            var f1 = hResult != 0 || (nLic & b) == 0;

            if (f1 && !bSN0Called)
            {
                SN0(); // start SC message loop
                bSN0Called = true;
            }

            // Codes 10, 7 and 8 get dedicated messages and abort; code 1 and every other nonzero
            // code show the no-valid-card message, the latter with the code in hex such as "(
            // 0x1F)".
            if (hResult == 10)
            {
                PhxMessageBox.Show(TranslationManager.Translation["Smartcard_IpcDataVersionIncompatible"].ToString(),
                    titleText);
                return false;
            }

            if (hResult == 7 || hResult == 8)
            {
                PhxMessageBox.Show(TranslationManager.Translation["Smartcard_ImageUpdateNeccessary"].ToString(), titleText);
                return false;
            }

            switch (hResult)
            {
                case 0:
                    break;
                case 1:
                    PhxMessageBox.Show(TranslationManager.Translation["Smartcard_NoValidCardFound"].ToString(), titleText);
                    return false;
                default:
                    PhxMessageBox.Show(
                        TranslationManager.Translation["Smartcard_NoValidCardFound"].ToString() + "\n"
                                                                                     + "( 0x" +
                                                                                     hResult.ToString("X") + ")",
                        titleText);
                    return false;
            }

            // Re-reads the license after each successful start so evpState reflects the current
            // card.
            Init();

            // Counts as valid for the HTTP step when the app count state bit is set and the date
            // bit is clear.
            var fValidLicence = ((int)evpState & (int)EvpState.EvpStateExpAppCount) != 0 &&
                                ((int)evpState & (int)EvpState.EvpStateExpDate) == 0;

            // Because && binds tighter than ||, the HTTP step runs when the license bit is missing
            // and server time is required, or when cert sync is required, or when fValidLicence
            // holds.
            if (((nLic & b) == 0 &&
                 ((int)evpState & (int)EvpState.EvpStateHttpServerTimeRequired) != 0 ||
                 ((int)evpState & (int)EvpState.EvpStateHttpCertSyncRequired) != 0) || fValidLicence)
            {
                // http step
                if (IsGuiAppRunning)
                {
                    if (Application.Current.MainWindow == null)
                        Application.Current.MainWindow = tmpMainWindowHolder = new Window();
                }

                var sbQuery = "http://evp.licensing.example/cps_time_services/get_time/ctr_1/";

                // Only a 41-character request code leads to the HTTP request or the manual dialog;
                // any other length skips both.
                var sbCode = GetHttpCertTimestampRequestCode();

                if (sbCode.Length == 41)
                {
                    var urlAdd = "";

                    var sbQueryFinal = "";

                    var query = new HttpRequestMessage();

                    string[] oAnswer;

                    HttpResponseMessage response = null;

                    try
                    {
                        sbQueryFinal = sbQuery + sbCode;

                        var httpc = new HttpClient();
                        httpc.BaseAddress = new Uri(sbQueryFinal);
                        // A 10 second timeout; .Result blocks this thread until the response
                        // arrives or the request fails.
                        httpc.Timeout = new TimeSpan(0, 0, 0, 0, 10000);

                        query.Method = HttpMethod.Get;
                        response = httpc.SendAsync(query).Result;

                        var sTest = response == null ? string.Empty : (response.Content.ReadAsStringAsync()).Result;

                        // The answer is used only when its first line contains "ts 1." and a
                        // second line follows, which is trimmed and upper-cased; any exception
                        // leaves urlAdd empty and leads to the manual dialog.
                        oAnswer = sTest.Split('\n');
                        if (oAnswer.Length >= 2)
                            if (oAnswer[0].Contains("ts 1."))
                                urlAdd = oAnswer[1].Trim().ToUpper();
                    }
                    catch (WebException)
                    {
                        response = null;
                        urlAdd = "";
                    }
                    catch (Exception)
                    {
                        urlAdd = "";
                    }

                    var passedDays = 0;

                    // A 41-character answer is verified; on success with the license bit present,
                    // "scId:code" is stored for later reuse, while a failed check shows an error
                    // and aborts startup.
                    if (urlAdd.Length == 41)
                    {
                        if (ChkTimeStampResponseFromCertHttpServer(urlAdd, out nLic, out passedDays,
                                false))
                        {
                            if ((nLic & b) != 0)
                                if (IsGuiAppRunning)
                                {
                                    var scId = GetScId();
                                    ApplicationSettings.Registry.LastSmartcardCertTimeString =
                                        scId + ":" + urlAdd;
                                }
                        }
                        else
                        {
                            var sErrMsg = TranslationManager
                                .Translation["Smartcard_MsgBoxHttpCertTimeInvalidKey"]
                                .ToString();
                            sErrMsg = sErrMsg.Replace("{0}", urlAdd);

                            if (IsGuiAppRunning)
                                MessageBox.Show(Application.Current.MainWindow,
                                    "Internal Error: " + sErrMsg, "",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            else
                                MessageBox.Show("Internal Error: " + sErrMsg, "", MessageBoxButton.OK,
                                    MessageBoxImage.Error);

                            return false;
                        }
                    }
                    else
                    {
                        if (IsGuiAppRunning)
                            if (Application.Current.MainWindow == null)
                                Application.Current.MainWindow = tmpMainWindowHolder = new Window();

                        // Repeats the manual code dialog until a code passes the check or the user
                        // leaves the dialog without OK.
                        while (true)
                        {
                            sbQueryFinal = sbQueryFinal.Replace("http://---", "http://");

                            var dlgInvalidKey = DependencyInjectionFactory
                                .GetInstance<IWebRequestLicenseDialog>();
                            dlgInvalidKey.Reason =
                                TranslationManager.Translation["Smartcard_DlgHttpCertTimeRequestText"].ToString();
                            dlgInvalidKey.Reason =
                                dlgInvalidKey.Reason.Replace("{1}", sbQueryFinal);

                            // The HTTP status is inserted only when a response was received;
                            // otherwise the {0} placeholder stays in the text.
                            if (response != null)
                                dlgInvalidKey.Reason =
                                    dlgInvalidKey.Reason.Replace("{0}", (int)response.StatusCode + " (" +
                                                                        response.StatusCode + ")");

                            dlgInvalidKey.RequestUrl = sbQueryFinal;
                            var sSavedTimeString = ApplicationSettings.Registry.LastSmartcardCertTimeString;


                            // The saved value has the form "scId:code" and is reused only when the
                            // prefix parses to a positive id matching the current card; for
                            // example "1234:CODE" on card 1234 yields "CODE", while a missing
                            // colon or another card yields an empty string.
                            var n = sSavedTimeString.IndexOf(':');
                            if (n > 0)
                            {
                                int.TryParse(sSavedTimeString.Substring(0, n), out var scId);

                                if (scId > 0 && scId == GetScId())
                                    sSavedTimeString = sSavedTimeString.Substring(n + 1,
                                        sSavedTimeString.Length - (n + 1));
                                else
                                    sSavedTimeString = "";
                            }
                            else
                            {
                                sSavedTimeString = "";
                            }

                            // A saved 41-character code is offered as the last code only if it
                            // passes the check, is more than zero days old and no cert sync is
                            // required; its age in days is appended to the reason.
                            if (sSavedTimeString.Length == 41)
                                if (ChkTimeStampResponseFromCertHttpServer(sSavedTimeString, out nLic,
                                        out passedDays, true, true))
                                    if (passedDays > 0 && ((int)evpState & (int)EvpState.EvpStateHttpCertSyncRequired) == 0)
                                    {
                                        dlgInvalidKey.ShowUseLastCode = true;

                                        if (passedDays < 0) passedDays = 0;

                                        var sErrMsg = TranslationManager
                                            .Translation["Smartcard_DlgHttpCertTimeOldKey"].ToString();
                                        sErrMsg = sErrMsg.Replace("{0}", sSavedTimeString);
                                        sErrMsg = sErrMsg.Replace("{1}", passedDays.ToString());

                                        dlgInvalidKey.Reason = dlgInvalidKey.Reason + "\n" + sErrMsg;
                                    }

                            dlgInvalidKey.DoModal();

                            // Any exit other than OK aborts startup.
                            if (dlgInvalidKey.ExitState != DialogExitState.OK) return false;

                            urlAdd = dlgInvalidKey.AnswerCode;
                            urlAdd = urlAdd.Trim();

                            var bUseExistingCode = false;

                            // The saved code replaces the input only when the user chose it and
                            // did not type a 41-character code.
                            if (dlgInvalidKey.UseLastCode && urlAdd.Length != 41)
                                if (passedDays > 0 && sSavedTimeString.Length == 41)
                                {
                                    urlAdd = sSavedTimeString;
                                    bUseExistingCode = true;
                                }

                            urlAdd = urlAdd.ToUpper();

                            var f = urlAdd.Length == 41 &&
                                    dlgInvalidKey.ExitState == DialogExitState.OK;

                            // A valid code is saved for this card and ends the dialog loop; an
                            // invalid one shows an error and reopens the dialog at once.
                            if (f)
                            {
                                var fChecked = ChkTimeStampResponseFromCertHttpServer(urlAdd, out nLic,
                                    out passedDays, bUseExistingCode);

                                if (IsGuiAppRunning)
                                    if (Application.Current.MainWindow == null)
                                        Application.Current.MainWindow =
                                            tmpMainWindowHolder = new Window();

                                if (fChecked)
                                {
                                    var scId = GetScId();
                                    ApplicationSettings.Registry.LastSmartcardCertTimeString =
                                        scId + ":" + urlAdd;
                                    break;
                                }

                                var sErrMsg = TranslationManager
                                    .Translation["Smartcard_MsgBoxHttpCertTimeInvalidKey"].ToString();
                                sErrMsg = sErrMsg.Replace("{0}", urlAdd);

                                if (IsGuiAppRunning)
                                    MessageBox.Show(sErrMsg,
                                        TranslationManager.Translation["AppTitle"].ToString(),
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                else
                                    MessageBox.Show(sErrMsg,
                                        TranslationManager.Translation["AppTitle"].ToString(),
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                continue;
                            }

                            // A code of the wrong length reopens the dialog after a 100 ms pause.
                            Thread.Sleep(100);
                        }
                    }
                }
            }

            // The remaining working time is checked only when the license bit is present; zero or
            // less forces the prepaid-expired dialog below.
            if ((nLic & b) != 0 && IsQuota)
            {
                GetAvailableWorkingTime(out var nSeconds);
                if (nSeconds <= 0) fNoQuotaLeft = true;
            }

            // The only exit from the outer loop: license bit present, no forced dialog and quota
            // left.
            if ((nLic & b) != 0 && sbAlreadyShowDlg == false && fNoQuotaLeft == false) break;

            sbAlreadyShowDlg = false;

            if (IsGuiAppRunning)
                if (Application.Current.MainWindow == null)
                    Application.Current.MainWindow = tmpMainWindowHolder = new Window();

            var dlg = DependencyInjectionFactory
                .GetInstance<IRequestLicenseDialog>();

            // The reason is taken from the first matching state in this order: version,
            // configuration, working time or empty quota, date or app count, cert sync, otherwise
            // update required; only the sync case supplies a request code.
            if (((int)evpState & (int)EvpState.EvpStateSmallerExMajorVersion) != 0)
                dlg.Reason = TranslationManager.Translation["Smartcard_NoValidLicense2"].ToString();
            else if (((int)evpState & (int)EvpState.EvpStateLicenceConfigurationInvalid) != 0)
                dlg.Reason = TranslationManager.Translation["Smartcard_NoValidLicenseForVersion"].ToString();
            else if ((((int)evpState & (int)EvpState.EvpStateExpWorkingTime) != 0) || fNoQuotaLeft)
                dlg.Reason = TranslationManager.Translation["Smartcard_LicensePrepaidExpired"].ToString();
            else if (((int)evpState & (int)EvpState.EvpStateExpDate) != 0 ||
                     ((int)evpState & (int)EvpState.EvpStateExpAppCount) != 0)
                dlg.Reason = TranslationManager.Translation["Smartcard_LicenseExpired"].ToString();
            else if (((int)evpState & (int)EvpState.EvpStateHttpCertSyncRequired) != 0)
            {
                dlg.RequestCode = GetCertTimeRequestCode();
                dlg.Reason = TranslationManager.Translation["Smartcard_LicenseSyncRequest"].ToString();
            }
            else
            {
                dlg.Reason = TranslationManager.Translation["Smartcard_LicenseEvpUpdateRequired"].ToString();
            }

            var scId2 = GetScId();

            dlg.Topmost = true;

            // Shows the card id and the state in hex, for example "1234,0x40".
            dlg.Code = $"{scId2},0x{evpState:X}";

            dlg.DoModal();

            // Cancel aborts startup; any other exit shuts the native side down and the loop starts
            // over.
            if (dlg.ExitState == DialogExitState.Cancel) return false;

            ScShutdown(); // stop smartcard thread
        }

        // After the loop exits, the card is checked once more and startup fails on an I/O error.
        if (ChkCard() == false)
        {
            PhxMessageBox.Show(TranslationManager.Translation["Smartcard_CardIoError"].ToString(),
                titleText);
            return false;
        }

        // The placeholder is detached as main window at once and closed on its own dispatcher by a
        // background task one second later.
        if (tmpMainWindowHolder != null)
        {
            Application.Current.MainWindow = null;
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(1000);
                tmpMainWindowHolder?.Dispatcher?.Invoke(() => { tmpMainWindowHolder.Close(); });
            });
        }

        return true;
    }
}
