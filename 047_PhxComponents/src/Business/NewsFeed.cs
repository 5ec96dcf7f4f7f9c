/*
 * Downloads a news feed zip archive to a temporary file and returns its path. It returns an empty
 * string when the anonymous-account start option is set, when no network is available, or when
 * both downloads fail. It tries the German or English archive first, then English.
 */
using Phx.Components.UI;
using System;
using System.IO;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using Phx.Translation;

namespace Phx.Components.Business;

internal class NewsFeed : INewsFeed
{
    private const string URL = "https://software.vendor.example/createplus/software_updates/";

    public string LoadFeed()
    {
        if (!StartupArguments.IsOption(StartOptions.AnonymAccount) && NetworkInterface.GetIsNetworkAvailable())
        {
            string zipPath = Path.GetTempFileName() + ".zip";
            // Only the first two characters count, and any language other than German maps to
            // English.
            string languageCode = TranslationManager.CurrentLanguage.Substring(0, 2);
            if (languageCode.ToLower() != "de")
            {
                languageCode = "en";
            }

            string[] versionParts = Phx.Version.VersionString.Split(".");
            if (!(versionParts.Length == 0) && (versionParts[0] == "0"))
            {
                versionParts = new string[2] { versionParts[1][0].ToString(), versionParts[1][1..] };
            }

            string feedUrlPrefix = $"{URL}{versionParts[0]}.{versionParts[1]}.0.0/newsfeed2_";

            var httpClient = new HttpClient();
            string url;
            try
            {
                // The 15-second timeout also bounds the English fallback request below.
                httpClient.Timeout = new TimeSpan(0, 0, 0, 15);
                url = feedUrlPrefix + languageCode + ".zip";
                var task = httpClient.GetByteArrayAsync(url);
                task.Wait();
                var result = task.Result;
                File.WriteAllBytes(zipPath, result);
                return zipPath;
            }
            catch { }

            // Any failure of the first request, including a timeout, reaches this retry.
            try
            {
                url = feedUrlPrefix + "en.zip";
                var task = httpClient.GetByteArrayAsync(url);
                task.Wait();
                var result = task.Result;
                File.WriteAllBytes(zipPath, result);
                return zipPath;
            }
            catch
            {
            }
        }
        return string.Empty;
    }
}
