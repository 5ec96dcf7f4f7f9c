/*
 * Holds the current culture and turns resource keys into display text. Setting CurrentLanguage
 * normalises the name, applies the culture to the current thread and as the default for new
 * threads, records a language id in the registry, then raises PreviewLanguageChanged before
 * LanguageChanged so the shared TranslationDictionary refills its cache before ordinary listeners
 * read it. The GetText methods build a prefixed key, look it up through PhxResX.ResourceManager
 * and each has its own fallback when nothing is found.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;
using Phx.Translation.Pool;

namespace Phx.Translation;

/// <summary>
/// Translation Database singelton object
/// </summary>
public static class TranslationManager
{
    /// <summary>
    /// The prefix to be appended to resource key
    /// </summary>
    public const string KeDbPrefix = "KDB_";

    /// <summary>
    /// Delegate for translating text by global id
    /// </summary>
    public static Func<string, string> GetTextByGID { get; set; } = GetTextByGIDStandard;

    /// <summary>
    /// Gets the current culture.
    /// </summary>
    /// <value>The current culture.</value>
    public static CultureInfo CurrentCulture => cultureInfo;

    /// <summary>
    /// Gets or sets the current language.
    /// </summary>
    /// <value>The current language.</value>
    public static string CurrentLanguage
    {
        // Returns the specific name, such as "de-DE", even when a two-letter code was set.
        get => cultureInfo.Name;

        set
        {
            // Only two-letter input is expanded: "FR" becomes "fr-FR" and an unlisted code such as
            // "nl" becomes "en-US"; longer names pass through unchanged.
            if (value.Length == 2)
            {
                value = value.ToLower() switch
                {
                    "de" => "de-DE",
                    "es" => "es-ES",
                    "fr" => "fr-FR",
                    "it" => "it-IT",
                    "tr" => "tr-TR",
                    "ja" => "ja-JP",
                    "zh" => "zh-CN",
                    "pt" => "pt-PT",
                    _ => "en-US",
                };
            }

            CultureInfo _cultureInfo = CultureInfo.CreateSpecificCulture("en-US");
            try
            {
                cultureInfo = CultureInfo.CreateSpecificCulture(value);
                // Number formatting stays en-US whatever language is chosen, so decimal and group
                // separators do not follow the language.
                cultureInfo.NumberFormat = _cultureInfo.NumberFormat;
            }
            catch (ArgumentException)
            {
                // An unknown name (CultureNotFoundException derives from ArgumentException) falls
                // back to en-US, and the switch below then stores the English id.
                if (traceSwitch.Enabled)
                {
                    Trace.TraceError("Translation Manager founds invalid culture {0}", value);
                }

                cultureInfo = _cultureInfo;
            }

            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
            // Matches the normalised string, not the resulting culture; names without a case here,
            // including "ja-JP", store the English id.
            switch (value)
            {
                case "de-DE":
                    SetLanguadeCode(LanguageId.LangGerman);
                    break;
                case "es-ES":
                    SetLanguadeCode(LanguageId.LangSpanish);
                    break;
                case "fr-FR":
                    SetLanguadeCode(LanguageId.LangFrench);
                    break;
                case "it-IT":
                    SetLanguadeCode(LanguageId.LangItalian);
                    break;
                case "tr-TR":
                    SetLanguadeCode(LanguageId.LangTurkish);
                    break;
                case "zh-CN":
                    SetLanguadeCode(LanguageId.LangChinese);
                    break;
                case "pt-PT":
                    SetLanguadeCode(LanguageId.LangPortuguese);
                    break;
                default:
                    SetLanguadeCode(LanguageId.LangEnglish);
                    break;
            }

            Translation.Clear();

            if (traceSwitch.Enabled)
            {
                Trace.TraceInformation("Translation Manager set to new culture {0}", cultureInfo);
            }

            // Runs last so listeners, and the dictionary refill through GetCommonText, read
            // resources under the new UI culture.
            ForceChangeLanguage();
        }
    }

    private static readonly BooleanSwitch traceSwitch = new("TranslationManager", string.Empty);

    /// <summary>
    /// Writes the id as the integer value "UserDefinedLanguage" under a locale key in HKLM,
    /// creating the key if absent; the key name uses only the first two dot-separated parts of the
    /// fixed version string.
    /// </summary>
    private static void SetLanguadeCode(LanguageId id)
    {
        // Missing write access to HKLM is ignored so the language change still completes; other
        // registry errors reach the caller of the setter.
        try
        {
            string[] versionNumbers = "2.11.3700.0".Split(".".ToCharArray());
            RegistryKey _key = Registry.LocalMachine.CreateSubKey($"SOFTWARE\\WOW6432Node\\Dalranix\\M1plus\\CREATEPLUS_{versionNumbers[0]}.{versionNumbers[1]}\\Locale");
            if (_key != null)
            {
                _key.SetValue("UserDefinedLanguage", (int)id);
                _key.Close();
            }
        }
        catch (UnauthorizedAccessException)
        {
        }
    }

    private static readonly TranslationWeakEvent weakeventLanguageChanged = new();

    /// <summary>
    /// Occurs after the Phx applications language has been changed.
    /// </summary>
    public static event EventHandler LanguageChanged
    {
        add => weakeventLanguageChanged.Add(value!);
        remove => weakeventLanguageChanged.Remove(value!);
    }

    private static readonly TranslationWeakEvent weakeventPreviewLanguageChanged = new();

    internal static event EventHandler PreviewLanguageChanged
    {
        add => weakeventPreviewLanguageChanged.Add(value!);
        remove => weakeventPreviewLanguageChanged.Remove(value!);
    }

    /// <summary>
    /// Preview listeners run first so the shared dictionary is refilled before any LanguageChanged
    /// handler reads it; both get a null sender.
    /// </summary>
    public static void ForceChangeLanguage()
    {
        weakeventPreviewLanguageChanged.Force(null!, EventArgs.Empty);
        weakeventLanguageChanged.Force(null!, EventArgs.Empty);
    }

    /// <summary>
    /// Starts as en-US. Static initialisers run in textual order, and Translation's constructor
    /// subscribes to PreviewLanguageChanged, so Translation must stay below the event fields.
    /// </summary>
    private static CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture("en-US");

    /// <summary>
    /// Gets the translated text.
    /// </summary>
    /// <value>The translated text.</value>
    public static TranslationDictionary Translation { get; } = new TranslationDictionary();

    /// <summary>
    /// Only text containing "gid:" is translated; anything else, including null or empty, is
    /// returned as given.
    /// </summary>
    public static string GetTextByGIDStandard(string source)
    {
        if (!string.IsNullOrEmpty(source))
        {
            int idx = source.IndexOf("gid:", StringComparison.OrdinalIgnoreCase);
            if (idx >= 0)
            {
                string gid = source[(idx + 5)..];
                // More than 37 remaining characters means inline text follows from index 38, split
                // on '|': with exactly two parts English uses the second, otherwise the first is
                // used. For example 41 characters leave "a|b", giving "b" in English and "a"
                // otherwise.
                if ((gid.Length - 36) > 1)
                {
                    string[] resultSplitter = gid[38..].Split("|".ToCharArray());
                    if (cultureInfo.TwoLetterISOLanguageName == "en" && resultSplitter.Length == 2)
                    {
                        return resultSplitter[1];
                    }

                    return resultSplitter[0];
                }

                // Shorter ids lose their last character and are looked up as "TPL_" plus the
                // uppercased id, or returned bare when ShowResource is on.
                gid = gid[..^1];
                return ResourceString.ShowResource ? gid : PhxResX.ResourceManager.GetString("TPL_" + gid.ToUpper());
            }
        }

        return source;
    }

    /// <summary>
    /// Gets the translated text by id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>Translated text</returns>
    public static string GetTextByKDB(Guid id)
    {
        // The Guid is formatted as hyphenated hex without braces and uppercased; a missing or
        // empty entry returns the key itself.
        string key = KeDbPrefix + id.ToString().ToUpper();
        string text = PhxResX.ResourceManager.GetString(key);
        if (string.IsNullOrEmpty(text))
        {
            return key;
        }

        return text;
    }

    /// <summary>
    /// Gets the translated text by resource key used for PRS-Export
    /// </summary>
    /// <param name="resourceId">The id.</param>
    /// <returns>Translated text</returns>
    public static string GetTextForSI(int resourceId)
    {
        // For 42 the key is "SI_ID42"; a missing or empty entry yields "#KM SI_ID42".
        string key = $"SI_ID{resourceId}";
        string text = PhxResX.ResourceManager.GetString(key);
        if (string.IsNullOrEmpty(text))
        {
            return "#KM " + key;
        }

        return text;
    }

    /// <summary>
    /// Gets the translated text by id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>Translated text</returns>
    public static string GetTextByYDB(Guid id)
    {
        // Unlike the other lookups, a missing entry gives an empty string rather than a marker.
        string key = YarnDatabasePrefix + id.ToString().ToUpper();
        string text = PhxResX.ResourceManager.GetString(key);
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        return text;
    }

    /// <summary>
    /// The prefix to be appended to resource key
    /// </summary>
    public const string YarnDatabasePrefix = "YDB_";

    /// <summary>
    /// Only null, meaning no such resource, yields the "#KM " marker; an empty resource value is
    /// returned as empty.
    /// </summary>
    internal static string GetCommonText(string name)
    {
        string res = PhxResX.ResourceManager.GetString(name);
        return res ?? "#KM " + name;
    }
}
