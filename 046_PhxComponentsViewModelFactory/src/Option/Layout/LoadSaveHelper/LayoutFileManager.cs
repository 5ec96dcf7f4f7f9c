/*
 * Loads, saves and deletes the layout XML files, one per OptionType, in the document layout
 * directory. Each call rebuilds the path from ApplicationSettings. File access is retried up to
 * five times with a 200 ms sleep after each IOException, so a file briefly locked elsewhere does
 * not fail at once. Loading returns null when the directory or file is absent. A file that cannot
 * be parsed as XML is deleted, so the next load finds no file and returns null.
 */
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Option;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.Layout.LoadSaveHelper;

internal static class LayoutFileManager
{
  /// <summary>
  /// Only these OptionType values have a file; the dictionary indexer throws KeyNotFoundException
  /// for any other value.
  /// </summary>
  private static readonly Dictionary<OptionType, string> LayoutFileNames = new()
  {
    { OptionType.Pattern, "Pattern.xml" },
    { OptionType.KwPattern, "KwPattern.xml" },
    { OptionType.McJacquard, "McJacquard.xml" },
    { OptionType.DesignPattern, "DesignPattern.xml" },
    { OptionType.KnittingElement, "Module.xml" },
    { OptionType.KnittingElementRepository, "KnittingElementRepository.xml" },
    { OptionType.PatternElement, "PatternElement.xml" },
    { OptionType.PatternElementRepository, "PatternElementRepository.xml" },
    { OptionType.ColorArrangeElement, "ColorArrangeElement.xml" },
    { OptionType.ColorArrangeElementRepository, "ColorArrangeElementRepository.xml" },
    { OptionType.KnittingArrangeElement, "ModuleArrangeElement.xml" },
    { OptionType.KnittingArrangeElementRepository, "KnittingArrangeElementRepository.xml" },
    { OptionType.LineShape, "LineShape.xml" },
    { OptionType.LineShapeKw, "LineShapeKw.xml" },
    { OptionType.GradingShape, "GradingShape.xml" },
  };

  [CanBeNull]
  internal static XDocument LoadLayoutFile(OptionType optionType)
  {
    var layoutDirectoryPath = ApplicationSettings.Directories.DocumentLayoutDirectory;
    if (!Directory.Exists(layoutDirectoryPath)) return null;
    // The file name is appended directly, so the directory setting is expected to end with a path
    // separator.
    var filePath = layoutDirectoryPath + LayoutFileNames[optionType];
    if (!File.Exists(filePath)) return null;
    const int maxAttempts = 5;
    // Five attempts with 200 ms sleeps mean at most about one second of waiting before null is
    // returned.
    for (var i = 0; i < maxAttempts; i++)
    {
      try
      {
        return XDocument.Load(filePath);
      }
      catch (IOException)
      {
        Thread.Sleep(200);
      }
      catch (XmlException)
      {
        // A malformed file is removed and loading stops at once, so the caller gets null without
        // waiting through the retries.
        File.Delete(filePath);
        break;
      }
    }

    return null;
  }

  internal static bool SaveLayoutFile(OptionType optionType, XDocument document)
  {
    // A null document counts as a failed save. The directory is created on demand so that the
    // first save can succeed.
    if (document == null) return false;
    var layoutDirectoryPath = ApplicationSettings.Directories.DocumentLayoutDirectory;
    if (!Directory.Exists(layoutDirectoryPath)) Directory.CreateDirectory(layoutDirectoryPath);
    var filePath = layoutDirectoryPath + LayoutFileNames[optionType];

    const int maxAttempts = 5;
    for (var i = 0; i < maxAttempts; i++)
    {
      try
      {
        document.Save(filePath);
        return true;
      }
      catch (IOException)
      {
        Thread.Sleep(200);
      }
      catch (XmlException)
      {
        File.Delete(filePath);
        break;
      }
    }

    // False means every attempt hit an IOException, or the XML could not be written and the file
    // was deleted.
    return false;
  }

  /// <summary>
  /// Only mapped file names are touched; absent files are skipped, and an IOException on delete is
  /// retried after 200 ms.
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
        catch (XmlException)
        {
          File.Delete(filePath);
          break;
        }
      }
    }
  }
}
