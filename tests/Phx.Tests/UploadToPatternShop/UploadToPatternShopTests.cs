using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Xunit;

namespace Phx.Tests.UploadToPatternShop
{
  /// <summary>
  /// UploadToPatternShop's calls (005: the start in App.xaml.cs, the upload dialog's view model)
  /// through PatternShop as the DI factory gives it, against the pattern shop stand-in
  /// (stubs/PatternShop) on its own loopback address and port, which the setting
  /// PatternShop.BaseUri names. PatternShop reads the stored login from IInterProcessData, whose
  /// class keeps it in the Windows registry (not here), so the factory's IInterProcessData
  /// singleton is a proxy holding the login (<see cref="StoredLogin"/>) while a test runs.
  /// </summary>
  [Collection(nameof(UploadToPatternShopTests))]
  public class UploadToPatternShopTests : IDisposable
  {
    private const string User = "shopadmin";
    private const string Password = "Strick\"Muster";
    private static readonly Guid InterProcessDataId = typeof(IInterProcessData).GUID;

    private readonly string dir = Directory.CreateTempSubdirectory("patternshop").FullName;
    private readonly string address = $"127.{Random.Shared.Next(1, 255)}.{Random.Shared.Next(0, 256)}.{Random.Shared.Next(1, 255)}";
    private readonly DependencyReference storedInterProcessData;
    private Process shop;

    public UploadToPatternShopTests()
    {
      lock (Bound)
      {
        Bound.TryGetValue(InterProcessDataId, out storedInterProcessData);
      }
    }

    public void Dispose()
    {
      lock (Bound)
      {
        Bound.Remove(InterProcessDataId);
        if (storedInterProcessData != null)
        {
          Bound[InterProcessDataId] = storedInterProcessData;
        }
      }
      if (shop != null && !shop.HasExited)
      {
        shop.Kill();
        shop.WaitForExit();
      }
      Directory.Delete(dir, true);
    }

    private string Media => Path.Combine(dir, "media");

    [Fact]
    public void Upload_CreatesTheProductWithItsFileOnTheShop()
    {
      string baseUri = StartShop();
      Login(User, Password);
      string pattern = Path.Combine(dir, "Dress_0421.spf");
      using (ZipArchive archive = ZipFile.Open(pattern, ZipArchiveMode.Create))
      using (StreamWriter writer = new StreamWriter(archive.CreateEntry("metablock.xml").Open()))
      {
        writer.Write("<MetaBlock><SinglePatterns Name=\"Front\" /></MetaBlock>");
      }

      // The start checks the stored login, the dialog lists the shop's filter criteria (one of
      // them picked in the filter dialog), OK uploads.
      var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
      string password = Encoding.UTF8.GetString(Convert.FromBase64String(interProcessData.GetUploadToPatternShopPassword()));
      Assert.True(DependencyInjectionFactory.GetInstance<IPatternShop>().CheckUserExists(interProcessData.GetUploadToPatternShopUsername(), password));
      List<FilterCriteriaCategory> categories = DependencyInjectionFactory.GetInstance<IPatternShop>().GetPropertyGroup();
      FilterCriteriaItem gauge = categories.Single(c => c.Name == "Gauge").FilterCriteriaItems.Single(i => i.Name == "E12");
      var selected = new List<FilterCriteriaCategory>
      {
        new FilterCriteriaCategory { Name = "Gauge", FilterCriteriaItems = [new FilterCriteriaItem { IsChecked = true, Name = gauge.Name, GroupId = gauge.GroupId }] },
      };
      var patternShop = DependencyInjectionFactory.GetInstance<IPatternShop>();
      Assert.StartsWith("6", patternShop.GetPatternShopVersion());
      Assert.True(patternShop.CreateNewEntry("Dress_0421", "Front<br>Gauge: 12", 12.5, [new FileInfo(pattern)], selected));

      patternShop.GetToken();
      JToken product = JObject.Parse(patternShop.RunQuery(baseUri + "/product"))["data"].Single()["attributes"];
      Assert.Equal("Dress_0421", (string)product["name"]);
      Assert.Equal(12.5, (double)product["price"][0]["gross"]);
      Assert.Single(product["propertyIds"]);
      Assert.Equal(File.ReadAllBytes(pattern), File.ReadAllBytes(Path.Combine(Media, "Dress_0421.spf")));
    }

    [Fact]
    public void WrongPassword_IsRefused()
    {
      StartShop();
      Login(User, "wrong");

      Assert.False(DependencyInjectionFactory.GetInstance<IPatternShop>().CheckUserExists(User, "wrong"));
    }

    [Fact]
    public void ShopNotReachable_LoginIsRefused()
    {
      ConfigurationManager.AppSettings["PatternShop.BaseUri"] = $"http://{address}:{FreePort()}/api";
      Login(User, Password);

      Assert.False(DependencyInjectionFactory.GetInstance<IPatternShop>().CheckUserExists(User, Password));
    }

    /// <summary>
    /// A port on this test's loopback address that nothing listens on yet.
    /// </summary>
    private int FreePort()
    {
      var listener = new TcpListener(IPAddress.Parse(address), 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    private string StartShop()
    {
      int port = FreePort();

      var start = new ProcessStartInfo("/usr/bin/python3") { RedirectStandardOutput = true, RedirectStandardError = true };
      foreach (string arg in new[]
      {
        Setting("UploadToPatternShop.StandIn"), "--address", address, "--port", port.ToString(),
        "--user", User, "--password", Password, "--media", Media,
      })
      {
        start.ArgumentList.Add(arg);
      }
      shop = Process.Start(start);
      shop.ErrorDataReceived += (_, _) => { };
      shop.BeginErrorReadLine();
      Assert.Equal("ready", shop.StandardOutput.ReadLine());

      string baseUri = $"http://{address}:{port}/api";
      ConfigurationManager.AppSettings["PatternShop.BaseUri"] = baseUri;
      return baseUri;
    }

    /// <summary>
    /// The login the upload dialog stores: the user and the Base64 of the password.
    /// </summary>
    private static void Login(string user, string password)
    {
      var login = DispatchProxy.Create<IInterProcessData, StoredLogin>();
      ((StoredLogin)(object)login).Username = user;
      ((StoredLogin)(object)login).Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
      var reference = new DependencyReference(login.GetType());
      typeof(DependencyReference).GetField("singletonInstance", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(reference, login);
      lock (Bound)
      {
        Bound[InterProcessDataId] = reference;
      }
    }

    /// <summary>
    /// The DI factory's bound contracts.
    /// </summary>
    private static Dictionary<Guid, DependencyReference> Bound =>
      (Dictionary<Guid, DependencyReference>)typeof(DependencyInjectionFactory).GetField("injectionHash", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    private static string Setting(string key)
    {
      return typeof(UploadToPatternShopTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;
    }

    /// <summary>
    /// IInterProcessData with the stored pattern shop login; the other settings are not here.
    /// </summary>
    public class StoredLogin : DispatchProxy
    {
      public string Username;
      public string Password;

      protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name switch
      {
        nameof(IInterProcessData.GetUploadToPatternShopUsername) => Username,
        nameof(IInterProcessData.GetUploadToPatternShopPassword) => Password,
        _ => throw new PlatformNotSupportedException(targetMethod.Name),
      };
    }
  }

  /// <summary>
  /// The tests above bind a process-wide DI contract and app setting, so they run alone.
  /// </summary>
  [CollectionDefinition(nameof(UploadToPatternShopTests), DisableParallelization = true)]
  public class UploadToPatternShopCollection
  {
  }
}
