/*
 * Stores the preset selection of each main window type as one XML element file in the document
 * layout directory. Loading returns null for a missing directory or file. It retries after any
 * exception at all, so an unparsable file stays in place and yields null after five tries, about
 * one second. Saving creates the directory if needed and retries only on IOException.
 * RemoveAllFiles deletes every mapped preset file that exists.
 */
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Enums;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.Layout.LoadSaveHelper;

internal static class LayoutPresetsManager
{
  /// <summary>
  /// Keyed by MainWindowType rather than OptionType; an unlisted window type makes every method
  /// throw KeyNotFoundException.
  /// </summary>
  private static readonly Dictionary<MainWindowType, string> LayoutFileNames = new()
  {
    { MainWindowType.Pattern, "PatternPreset.xml" },
    { MainWindowType.KwPattern, "KwPatternPreset.xml" },
    { MainWindowType.DesignPattern, "DesignPatternPreset.xml" },
    { MainWindowType.Module, "KnittingElementPreset.xml" },  
    { MainWindowType.PatternRasterElement, "PatternElementPreset.xml" },  
    { MainWindowType.McJacquard, "McJacquardPreset.xml" },
    { MainWindowType.ElementRepetition, "ColorArrangeElementPreset.xml" },  
    { MainWindowType.ModuleRepetition, "KnittingArrangeElementPreset.xml" },  
    { MainWindowType.LineShape, "LineShapePreset.xml" },
    { MainWindowType.KwLineShape, "LineShapeKwPreset.xml" },
    { MainWindowType.GradingShape, "GradingShapePreset.xml" },
  };

  [CanBeNull]
  internal static XElement LoadLayoutSelection(MainWindowType optionType)
  {
    var layoutDirectoryPath = ApplicationSettings.Directories.DocumentLayoutDirectory;
    if (!Directory.Exists(layoutDirectoryPath)) return null;
    var filePath = layoutDirectoryPath + LayoutFileNames[optionType];
    if (!File.Exists(filePath)) return null;
    const int maxAttempts = 5;
    for (var i = 0; i < maxAttempts; i++)
    {
      try
      {
        // Any failure, including malformed XML, goes to the bare catch and is retried, so the loop
        // always ends with null.
        return XElement.Load(filePath);
      }
      catch
      {
        Thread.Sleep(200);
      }
    }

    return null;
  }

  internal static bool SaveLayoutSelection(MainWindowType optionType, XElement xElement)
  {
    // Returns false for a null element without touching the disk.
    if (xElement == null) return false;
    var layoutDirectoryPath = ApplicationSettings.Directories.DocumentLayoutDirectory;
    if (!Directory.Exists(layoutDirectoryPath)) Directory.CreateDirectory(layoutDirectoryPath);
    var filePath = layoutDirectoryPath + LayoutFileNames[optionType];

    const int maxAttempts = 5;
    for (var i = 0; i < maxAttempts; i++)
    {
      try
      {
        // Only IOException is retried; any other exception from Save propagates to the caller.
        xElement.Save(filePath);
        return true;
      }
#pragma warning disable CS0168
      catch (IOException ex)
#pragma warning restore CS0168
      {
        Thread.Sleep(200);
      }
    }

    return false;
  }

  internal static void RemoveAllFiles()
  {
    var layoutDirectoryPath = ApplicationSettings.Directories.DocumentLayoutDirectory;
    if (!Directory.Exists(layoutDirectoryPath)) return;

    // Iterates the same map as load and save, so only files this class can write are deleted.
    foreach (var item in LayoutFileNames)
    {
      var filePath = layoutDirectoryPath + item.Value;
      if (!File.Exists(filePath)) continue;
      const int maxAttempts = 5;
      for (var i = 0; i < maxAttempts; i++)
      {
        try
        {
          File.Delete(filePath);
        }
#pragma warning disable CS0168
        catch (IOException ex)
#pragma warning restore CS0168
        {
          Thread.Sleep(200);
        }
      }
    }
  }
}
