/*
 * Holds the project's color entries keyed by Key16, where each key combines a main number and a
 * sub number. The constructor seeds the empty color and the reserved delete color, and the
 * GetNextFree methods scan fixed main-number ranges for the first unused key. Save writes only the
 * colors the project marks as used, skips the seeded entries and writes nothing for firmware
 * projects. Load accepts version 1 and 2 nodes and fills empty descriptions from templates. The
 * palette methods work through a temporary second table of the same project.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using Phx;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Reference-Table for the Colors.
/// </summary>
internal class TableRefColor : TableRefBase<ITableItemRefColor>, ITableRefColor
{
    #region - Members -

    /// <summary>
    /// Inclusive upper bound for the main numbers GetNextFreeMainKey tries, so main keys 1 through
    /// 700 are candidates.
    /// </summary>
    private const ushort MaxMainNumber = 700;
    /// <summary>
    /// Inclusive upper bound for GetNextFreeSubKey; sub number 0 is the main key itself, so subs
    /// run from 1 to 63.
    /// </summary>
    private const ushort MaxSubNumber = 63;

    /// <summary>
    /// Inclusive upper bound for the sub numbers in the range searches, giving 256 candidates, 0
    /// through 255, per main number.
    /// </summary>
    private const ushort NumberSubKeys = 255;

    #endregion // - Members -

    #region - Constructor -

    /// <summary>
    /// Default Constructor.
    /// </summary>
    /// <param name="patternProject">the project to use</param>
    public TableRefColor([NotNull] PatternProjectData patternProject)
        : base(patternProject)
    {
        // Seeding runs here, so every new table, including the temporary ones made by the palette
        // methods, already holds the empty and reserved entries.
        InitDefaultsColorTable();
    }

    #endregion // - Constructor -

    #region - Properties -

    IPatternProjectData ITableRefColor.PatternProject => (IPatternProjectData)Presenter;

    /// <summary>
    /// Gets the pattern project.
    /// </summary>
    [NotNull]
    internal PatternProjectData PatternProject => (PatternProjectData)Presenter;

    #endregion // - Properties -

    #region - Methods -

    /// <summary>
    /// Creates the item.
    /// </summary>
    /// <returns>ITableItemRefColorTable instance</returns>
    public override ITableItemRefColor CreateItem()
    {
        return new TableItemRefColor(null);
    }
    public override TableKind Kind => TableKind.Color;

    /// <summary>
    /// Gets the next free main key.
    /// </summary>
    public Key16 GetNextFreeMainKey()
    {
        var newKey = Key16.Empty;
        // Only sub number 0 is tried, so the result is always a main key; if all 700 are taken,
        // Empty is returned.
        for (ushort i = 1; i <= MaxMainNumber; i++)
        {
            newKey = newKey.CreateColorKey(i, 0);
            if (!ContainsKey(newKey))
            {
                return newKey;
            }
        }
        return Key16.Empty;
    }

    public Key16 GetNextFreeSubKey(Key16 mainKey)
    {
        var newKey = Key16.Empty;
        // Only the main number of the given key is used. Example: with (5,1) and (5,2) present and
        // (5,3) absent, the loop returns (5,3).
        var mainNumber = mainKey.GetColorKeyMainNumber();
        for (ushort i = 1; i <= MaxSubNumber; i++)
        {
            newKey = newKey.CreateColorKey(mainNumber, i);
            if (!ContainsKey(newKey))
            {
                return newKey;
            }
        }
        return Key16.Empty;
    }

    public Key16 GetNextFreePlatingColorKey()
    {
        var newKey = Key16.Empty;
        // Scans main numbers 217 to 236 in order and, within each, sub numbers 0 to 255, returning
        // the first unused key, or Empty if all 20 × 256 are taken.
        for (ushort i = 217; i <= 236; i++)
        {
            for (ushort x = 0; x <= NumberSubKeys; x++)
            {
                newKey = newKey.CreateColorKey(i, x);
                if (!ContainsKey(newKey))
                {
                    return newKey;
                }
            }
        }

        return Key16.Empty;
    }

    public Key16 GetNextFreePlatingYcKey()
    {
        var newKey = Key16.Empty;
        // Same scan as GetNextFreePlatingColorKey, over main numbers 169 to 188.
        for (ushort i = 169; i <= 188; i++)
        {
            for (ushort x = 0; x <= NumberSubKeys; x++)
            {
                newKey = newKey.CreateColorKey(i, x);
                if (!ContainsKey(newKey))
                {
                    return newKey;
                }
            }
        }

        return Key16.Empty;
    }

    public Key16 GetNextFreeMultiSystemColorKey()
    {
        var newKey = Key16.Empty;
        // Same scan, over the nine main numbers 237 to 245.
        for (ushort i = 237; i <= 245; i++)
        {
            for (ushort x = 0; x <= NumberSubKeys; x++)
            {
                newKey = newKey.CreateColorKey(i, x);
                if (!ContainsKey(newKey))
                {
                    return newKey;
                }
            }
        }

        return Key16.Empty;
    }

    public Key16 GetNextFreeMultiSystemYcKey()
    {
        var newKey = Key16.Empty;
        for (ushort i = 246; i <= 254; i++)
        {
            for (ushort x = 0; x <= NumberSubKeys; x++)
            {
                newKey = newKey.CreateColorKey(i, x);
                if (!ContainsKey(newKey))
                {
                    return newKey;
                }
            }
        }

        return Key16.Empty;
    }

    private void InitDefaultsColorTable()
    {
        // The empty key marks that the defaults were already seeded, so a second call adds
        // nothing.
        if (items.ContainsKey(Key16.Empty))
        {
            return;
        }

        //Init empty color and reserved color
        var oldActive = IoStatus.IsLoadingOrCloningActive;
        // The loading flag is raised only if it was not already set and is lowered only in that
        // case, so both Add calls run with the flag on while an outer load or clone keeps its own
        // flag.
        if (!oldActive)
        {
            IoStatus.IsLoadingOrCloningActive = true;
        }
        var currentColor = (TableItemRefColor)CreateItem();
        currentColor.Init(Key16.Empty, new DataColor(0, 0, 0, 0), "-");
        Add(currentColor);

        currentColor = (TableItemRefColor)CreateItem();
        // The reserved entry takes the configured view background color; Save and SavePalette skip
        // it, as they skip the empty entry.
        currentColor.Init(ColorKeys.ReservedForDelete, new DataColor(ApplicationSettings.DefaultColors.ColorDefaultBackgroundColorOfViews), "Reserved Color for Delete");
        Add(currentColor);
        if (!oldActive)
        {
            IoStatus.IsLoadingOrCloningActive = false;
        }
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // the version is got from project-schema
        var version = schema[StorageDataIdentifier.dataset356];
        // For version -1 the base class Save is used instead.
        if (version != -1)
        {
            // Firmware is judged by the first element of the matching collection; a firmware
            // project gets null and no color node. Kinds not listed here go on to saving.
            switch (PatternProject.ProjectKind)
            {
                case PatternProjectKind.KnittingElement:
                    if (PatternProject.ModuleCollection.ModuleRegionHosts[0].Module.MetaData.IsFirmware)
                    {
                        return null; // dont save colors for firmwares
                    }
                    break;

                case PatternProjectKind.ColorArrangement:
                    if (PatternProject.ColorArrangementCollection.ColorArrangements[0].MetaData.IsFirmware)
                    {
                        return null; // dont save colors for firmwares
                    }
                    break;

                case PatternProjectKind.ModuleArrangement:
                    if (PatternProject.ModuleArrangementCollection.ModuleArrangements[0].MetaData.IsFirmware)
                    {
                        return null; // dont save colors for firmwares
                    }
                    break;

                case PatternProjectKind.PatternElement:
                    if (PatternProject.PatternElementCollection.PatternElements[0].MetaData.IsFirmware)
                    {
                        return null; // dont save colors for firmwares
                    }
                    break;
            }

            // Versions 1 and 2 share one path; any other version throws VersionNotFoundException
            // with the type name and the version.
            switch (version)
            {
                case 1:     // the project has old color-table
                case 2:     // the project has new color-table
                    var usedInfo = PatternProject.UsedInformation;
                    // only used colors are saved!
                    lock (items)
                    {
                        // Items are enumerated under the items lock; the empty key and the
                        // reserved delete key are never written.
                        foreach (var item in items)
                        {
                            if (item.Key.Key != Key16.Empty.Key)
                            {
                                if (item.Key.Key == ColorKeys.ReservedForDelete.Key)
                                {
                                    continue;
                                }

                                // An item is written when the project kind is not a defined enum
                                // value, or when UsedInformation reports its key as used for this
                                // table kind.
                                if (!Enum.IsDefined(PatternProject.ProjectKind) /* == PatternProjectKind.Unknown: a kind this version does not define */
                                    || false /* PatternProject.ProjectKind == PatternProjectKind.ProjectConfiguration: other version */
                                    || false /* PatternProject.ProjectKind == PatternProjectKind.Sample: other version */
                                    || usedInfo.IsTableKeyUsed(Kind, item.Key))
                                {
                                    targetNode.Add(item.Value.Save(schema, new YElement("e")));
                                }
                            }
                        }
                    }
                    // The "v" attribute is set only when at least one element was written, so for
                    // an empty result null is returned unless the caller's node already had
                    // attributes.
                    if (targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }
                    if (!targetNode.HasAttributes)
                    {
                        return null;
                    }
                    return targetNode;
            } throw new VersionNotFoundException(GetType().FullName + ": " + version);
        }
        return base.Save(schema, targetNode);
    }

    public override bool Load(YElement node)
    {
        // A value of -1 reports a wrong node and ends in the false at the bottom. Values 1 and 2
        // load through the base class, and any other value reports an unsupported version and
        // returns false.
        switch (node.VersionAttribute())
        {
            case -1:     // old format -> no version-attribute!
                {
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    break;
                }
            case 1:     // old format so but loaded as new format
                {
                    if (!base.Load(node))
                    {
                        return false;
                    }
                    // some items have an empty description!
                    if (Items.Any(color => string.IsNullOrEmpty(color.Description)))
                    {
                        // A temporary module with templates loaded supplies names for version 1
                        // items whose description is empty; only placeholder and definition colors
                        // found in the template's color table get one.
                        var module = new ModuleData();
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(module);

                        lock (items)
                        {
                            foreach (var item in Items)
                            {
                                // second time to set the colors-names!
                                if (string.IsNullOrEmpty(item.Description))
                                {
                                    if (item.Key.GetTableColorType() == TableColorTypes.PlaceHolderColor ||
                                        item.Key.GetTableColorType() == TableColorTypes.DefinitionColor)
                                    {
                                        if (module.PatternProject.TableColor.ContainsKey(item.Key))
                                        {
                                            item.Description = module.PatternProject.TableColor[item.Key].Description;
                                        }
                                    }
                                }
                            }
                        }
                        module.Cleanup();
                    }
                    return true;
                }
            case 2:
                {
                    return base.Load(node);
                }
            default:
                {
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    return false;
                }
        }
        // Reached only from the -1 case, after its error is reported.
        return false;

    }

    /// <summary>
    /// Loads the palette.
    /// </summary>
    /// <param name="filename">the filename</param>
    /// <returns>true if succeed, false otherwise.</returns>
    public bool LoadPalette(string filename)
    {
        // create another color-table
        var colorTable = new TableRefColor(PatternProject);
        // A missing file, a document without a root or a failed Load each return false and leave
        // this table unchanged.
        if (File.Exists(filename))
        {
            var document = YDocument.Load(filename);
            if (document?.Root != null)
            {
                if (colorTable.Load(document.Root))
                {
                    // copy now all loaded colors to this color-table
                    foreach (var myC in Items)
                    {
                        // Only keys this table already has receive values; palette entries with
                        // other keys are ignored, and entries here without a match keep their
                        // values.
                        if (colorTable.ContainsKey(myC.Key))
                        {
                            colorTable[myC.Key].CopyTo(myC);
                        }
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Saves a Palette.
    /// </summary>
    /// <param name="filename">the complet filename of the Palette</param>
    /// <returns>true if the save is successful, false otherwise.</returns>
    public bool SavePalette(string filename)
    {
        // this color-table
        var colorTable = new TableRefColor(PatternProject);
        // The temporary table starts with only the seeded entries; every other color here is
        // copied into a new item of it under the same key.
        var document = new YDocument();
        foreach (var color in Items)
        {
            // the color-index is now 0!
            if (color.Key.Key != 0)
            {
                if (color.Key.Key == ColorKeys.ReservedForDelete.Key)
                {
                    continue;
                }

                // we have to create a new item
                var newItem = colorTable.CreateItem(color.Key);
                color.CopyTo(newItem);
            }
        }
        // The palette is written with the latest schema under a "ColorTable" root through the same
        // Save, so its used-color and firmware rules apply here too.
        var schema = new StorageSchema();
        schema.LoadLatestSchema();
        document.Root = new YElement("ColorTable");
        colorTable.Save(schema, document.Root);
        document.Save(filename, YElementSaveFormat.Default);
        return true;
    }
    public void ResetPalette()
    {
        // Fills the temporary table from the specific template and copies its values onto matching
        // keys, the same way LoadPalette does with a file.
        var colorTable = new TableRefColor(PatternProject);
        var tmpl = DependencyInjectionFactory.GetInstance<ITemplateManager>();
        tmpl.LoadSpezificTemplate(colorTable);

        foreach (var myC in Items)
        {
            if (colorTable.ContainsKey(myC.Key))
            {
                colorTable[myC.Key].CopyTo(myC);
            }
        }

        foreach (var refColor in Items)
        {
            // Second pass: each sub item that is neither a definition nor a placeholder color is
            // recomputed from its main color, which may have just been reset. Example: key (12,3)
            // gets GetRgbColorForSubColor of the color of (12,0) with sub number 3; the main entry
            // is read through the indexer, so it is expected to exist.
            if (refColor.ColorType != TableColorTypes.DefinitionColor && refColor.ColorType != TableColorTypes.PlaceHolderColor)
            {
                if (refColor.IsSubItem)
                {
                    refColor.Key.GetColorKeyMainAndSubNumber(out ushort mainNumber, out ushort subNumber);
                    var mainKey = refColor.Key.CreateColorKey(mainNumber, 0); // the MainKey

                    // the new SubColor is the main-Color with a little modification
                    var myNewColor = DataColor.GetRgbColorForSubColor(this[mainKey].ItemColor.Color, subNumber);
                    // write the new color to item or create new one (subitem not exists and subnumber is >0)
                    refColor.ItemColor = myNewColor;
                }
            }
        }
    }
    #endregion // - Methods -
}
