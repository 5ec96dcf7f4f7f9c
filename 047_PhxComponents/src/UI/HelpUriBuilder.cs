using System;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.UI;

public static class HelpUriBuilder
{
    private const string ENTRYPOINT_SERVER = "createplus";
    private const string ENTRYPOINT_INDEX = "index.html";
    private const string DEFAULT_SITE = "1";

    private static readonly string helpServer;

    static HelpUriBuilder()
    {
        helpServer = "software.vendor.example";
    }

    public static string ToDefault()
    {
        // The default site is the fragment "#1".
        return FormatUrl(ENTRYPOINT_INDEX + "#" + DEFAULT_SITE);
    }

    public static string ToTopic(HelpTopicId topic)
    {
        return FormatUrl($"{ENTRYPOINT_INDEX}#{(int)topic}");
    }

    public static string ToMessage(int topicId, string param)
    {
        return FormatUrl($"{ENTRYPOINT_INDEX}?{param}#{topicId}");
    }

    public static string ToMessage(int topicId)
    {
        return FormatUrl($"{ENTRYPOINT_INDEX}#{topicId}");
    }

    private static string FormatUrl(string site)
    {
        var interProc = DependencyInjectionFactory.GetInstance<IInterProcessData>();
        var useLocalHelp = interProc.GetUseLocalHelp2();
        var isLocalHelpInstalled = DependencyInjectionFactory.GetInstance<IHelpSystem>().IsLocalHelpInstalled;
        if (useLocalHelp && isLocalHelpInstalled)
            return @"file://" + $"{ApplicationSettings.Directories.ApplicationHelpDirectory.Replace("\\", "/")}{TranslationManager.CurrentLanguage}/{site}";

        // Version strings starting with "0." use a different mapping. For example, splitstings[1]
        // "3…" contributes '3', and a minor number of 205 becomes 204, then "04" after dropping
        // the first digit, then "4", giving "3.4".
        if (Version.VersionString.StartsWith("0."))
        {
            var splitstings = Version.VersionString.Split(".".ToCharArray());
            var MinorNumber = Version.MinorVersionNumber;
            MinorNumber--;
            var minorstring = MinorNumber.ToString();
            minorstring = minorstring.Substring(1);
            minorstring = minorstring.TrimStart('0');
            var convertedVersion = splitstings[1][0] + "." + minorstring;
            return $"http://{helpServer}/{ENTRYPOINT_SERVER}/help/{convertedVersion}/{TranslationManager.CurrentLanguage}/{site}";
        }

        // Other versions use the first two components, so "2.1.7" maps to "2.1".
        var _s = Version.VersionString.Split(".".ToCharArray());
        var convertVersion = _s[0] + "." + _s[1];
        return $"http://{helpServer}/{ENTRYPOINT_SERVER}/help/{convertVersion}/{TranslationManager.CurrentLanguage}/{site}";
    }
}
