/*
 * Keeps a user-defined startup layout for each main window type as one XML element file in the
 * document layout directory. LoadLayoutFile returns null when the directory or file is missing, or
 * after five IOException retries 200 ms apart. SaveLayoutFile creates the directory first and
 * returns false for a null element or when every attempt fails. Every method retries only
 * IOException, so parse errors or access denials reach the caller.
 */
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Enums;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.Layout.LoadSaveHelper;

internal static class LayoutUserDefinedStartupLayoutManager
{
  /// <summary>
  /// Same window types as the preset map, with a distinct file-name prefix so startup layouts and
  /// presets share the directory without clashing.
  /// </summary>
  private static readonly Dictionary<MainWindowType, string> LayoutFileNames = new()
  {
    { MainWindowType.Pattern, "LayoutUserDefinedStartupPattern.xml" },
    { MainWindowType.KwPattern, "LayoutUserDefinedStartupKwPattern.xml" },
    { MainWindowType.DesignPattern, "LayoutUserDefinedStartupDesignPattern.xml" },
    { MainWindowType.Module, "LayoutUserDefinedStartupKnittingElement.xml" },
    { MainWindowType.PatternRasterElement, "LayoutUserDefinedStartupPatternElement.xml" },
    { MainWindowType.McJacquard, "LayoutUserDefinedStartupMcJacquard.xml" },
    { MainWindowType.ElementRepetition, "LayoutUserDefinedStartupColorArrangeElement.xml" },
    { MainWindowType.ModuleRepetition, "LayoutUserDefinedStartupKnittingArrangeElement.xml" },
    { MainWindowType.LineShape, "LayoutUserDefinedStartupLineShape.xml" },
    { MainWindowType.KwLineShape, "LayoutUserDefinedStartupLineShapeKw.xml" },
    { MainWindowType.GradingShape, "LayoutUserDefinedStartupGradingShape.xml" },
  };

  [CanBeNull]
  internal static XElement LoadLayoutFile(MainWindowType optionType)
  {
    var layoutDirectoryPath = ApplicationSettings.Directories.DocumentLayoutDirectory;
    if (!Directory.Exists(layoutDirectoryPath)) return null;
    // Direct concatenation assumes the directory setting ends with a separator; an unmapped window
    // type throws here.
    var filePath = layoutDirectoryPath + LayoutFileNames[optionType];
    if (!File.Exists(filePath)) return null;
    const int maxAttempts = 5;
    for (var i = 0; i < maxAttempts; i++)
    {
      try
      {
        // Malformed XML is not caught here, so the XmlException escapes at once and the file stays
        // in place.
        return XElement.Load(filePath);
      }
      catch (IOException)
      {
        Thread.Sleep(200);
      }
    }

    return null;
  }

  internal static bool SaveLayoutFile(MainWindowType optionType, XElement element)
  {
    // A null element is a failed save, and no directory is created for it.
    if (element == null) return false;
    var layoutDirectoryPath = ApplicationSettings.Directories.DocumentLayoutDirectory;
    if (!Directory.Exists(layoutDirectoryPath)) Directory.CreateDirectory(layoutDirectoryPath);
    var filePath = layoutDirectoryPath + LayoutFileNames[optionType];

    const int maxAttempts = 5;
    for (var i = 0; i < maxAttempts; i++)
    {
      try
      {
        element.Save(filePath);
        return true;
      }
      catch (IOException)
      {
        Thread.Sleep(200);
      }
    }

    // Reached only after five IOExceptions, about one second of sleeping in all.
    return false;
  }

  /// <summary>
  /// Deletes each existing startup layout file; a locked file gets up to five attempts 200 ms
  /// apart.
  /// </summary>
  internal static void RemoveAllFiles()
  {
    var layoutDirectoryPath = ApplicationSettings.Directories.DocumentLayoutDirectory;
    if (!Directory.Exists(layoutDirectoryPath)) return;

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
        catch (IOException)
        {
          Thread.Sleep(200);
        }
      }
    }
  }
}
