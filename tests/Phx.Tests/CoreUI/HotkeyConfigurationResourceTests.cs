using System;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.UI;
using Xunit;

namespace Phx.Tests.CoreUI
{
  /// <summary>
  /// The embedded HotkeyConfiguration.xml that HotkeyConfiguration loads: a hotkey whose action does
  /// not parse is dropped, a window type that names no marker interface never matches a sender, and
  /// of two hotkeys with the same keys in one window type only the first is ever found.
  /// </summary>
  public class HotkeyConfigurationResourceTests
  {
    private static XDocument Load()
    {
      var assembly = typeof(HotkeyActions).Assembly;
      var name = assembly.GetManifestResourceNames().Single(n => n.Contains("HotkeyConfiguration.xml"));
      using var stream = assembly.GetManifestResourceStream(name);
      return XDocument.Load(stream);
    }

    [Fact]
    public void EveryWindowTypeIsAMarkerAndEveryActionParses()
    {
      var root = Load().Root;

      Assert.Equal("Hotkeys", root.Name.LocalName);
      Assert.All(root.Elements(), window =>
      {
        var marker = typeof(HotkeyActions).Assembly.GetType("Phx.Components.UI." + window.Name.LocalName);
        Assert.True(marker is { IsInterface: true }, window.Name.LocalName);
        Assert.All(window.Elements(), hotkey => Assert.True(Enum.TryParse((string)hotkey.Attribute("Action"), out HotkeyActions _), (string)hotkey.Attribute("Action")));
      });
    }

    [Fact]
    public void NoWindowTypeHasTheSameKeysTwice()
    {
      foreach (var window in Load().Root.Elements())
      {
        var keys = window.Elements().Select(h => $"{h.Attribute("Key")?.Value}|{h.Attribute("Ctrl")?.Value}|{h.Attribute("Shift")?.Value}|{h.Attribute("Alt")?.Value}").ToList();
        Assert.True(keys.Count == keys.Distinct().Count(), window.Name.LocalName);
      }
    }
  }
}
