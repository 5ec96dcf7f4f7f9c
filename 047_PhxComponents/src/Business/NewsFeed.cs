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
            string text = Path.GetTempFileName() + ".zip";
            string text3 = TranslationManager.CurrentLanguage.Substring(0, 2);
            if (text3.ToLower() != "de")
            {
                text3 = "en";
            }

            string[] obj = Phx.Version.VersionString.Split(".");
            if (!(obj.Length == 0) && (obj[0] == "0"))
            {
                // A version starting with 0 is split from its second part: "0.25.3" becomes major
                // "2", minor "5".
                obj = new string[2] { obj[1][0].ToString(), obj[1][1..] };
            }

            string text2 = $"{URL}{obj[0]}.{obj[1]}.0.0/newsfeed2_";

            var httpClient = new HttpClient();
            string url;
            try
            {
                // Each request may take up to 15 seconds, so the worst case is about 30 seconds
                // blocked.
                httpClient.Timeout = new TimeSpan(0, 0, 0, 15);
                url = text2 + text3 + ".zip";
                var task = httpClient.GetByteArrayAsync(url);
                task.Wait();
                var result = task.Result;
                File.WriteAllBytes(text, result);
                return text;
            }
            catch { }

            // Any failure of the first download falls back to English, even when English was
            // already tried.
            try
            {
                url = text2 + "en.zip";
                var task = httpClient.GetByteArrayAsync(url);
                task.Wait();
                var result = task.Result;
                File.WriteAllBytes(text, result);
                return text;
            }
            catch
            {
            }
        }
        return string.Empty;
    }
}
