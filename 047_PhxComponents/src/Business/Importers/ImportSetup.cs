/*
 * Validates a setup file path, maps its extension to a setup type, builds yarn carrier names on
 * the given pattern collection, then loads the file through ImportSetupFile. The loaded object is
 * returned only when loading succeeds, while the out result always reports the outcome. The two
 * name lookups forward to YarnCarrierNameProvider unchanged.
 */
using System.IO;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Business.Importers;

internal class ImportSetup : IImportSetup
{
    /// <summary>
    /// Importiert eine Setup2-Datei laut Dateiname.
    /// </summary>
    public IImportSetupFile? LoadSetup(string filename, IPatternCollection patternCollection, out ImportSetupResult result)
    {
        string? extension = Path.GetExtension(filename);

        // A path without an extension, or one naming no existing file, fails as InvalidFormat
        // before anything is loaded.
        if (string.IsNullOrEmpty(extension) || !File.Exists(filename))
        {
            result = ImportSetupResult.InvalidFormat;
            return null;
        }

        SetupType setupType;
        // Lower-casing makes the match case-insensitive, so "A.SETX" is read as Setup2.
        switch (extension.ToLower())
        {
            case ".setx":
                setupType = SetupType.Setup2;
                break;

            case ".zip":
                // A zip archive is passed on with an Undefined setup type.
                setupType = SetupType.Undefined;
                break;

            default:
                result = ImportSetupResult.InvalidFormat;
                return null;
        }
    
        // Names are built on the collection before loading, so this runs even when loading then
        // fails.
        YarnCarrierNameProvider.BuildName(patternCollection);

        var asconData = new ImportSetupFile(patternCollection);
        result = asconData.LoadFile(filename, setupType);

        // On any result other than Success the loaded object is dropped and null is returned;
        // the out result still carries the reason.
        if (result != ImportSetupResult.Success)
        {
            return null;
        }
        
        return asconData;

    }

    public string GetYcNameFromSintralName(string sintralName, string sintralYcGroundPositionRow)
    {
        return YarnCarrierNameProvider.GetYcNameFromSintralName(sintralName, sintralYcGroundPositionRow);
    }

    public Key16 GetYcKeyFromSintralName(string sintralName, string sintralYcGroundPositionRow)
    {
        return YarnCarrierNameProvider.GetYcKeyFromSintralName(sintralName, sintralYcGroundPositionRow);
    }

}
