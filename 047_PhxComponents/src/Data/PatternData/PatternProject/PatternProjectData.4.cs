/*
 * Holds the pattern project's load-time data upgrades, its save-schema filtering and typed access
 * to its parameter tables. ConvertKnitInAndOut upgrades the pattern configurations and the
 * knit-in/knit-out settings of the color parameter table, then clears knitting-element references
 * on a fixed set of main color keys. CleanupParameterTables walks every table kind through
 * GetTable and prunes node references that no longer match a single pattern of any order.
 * FilterSupportedSchemasToSave drops the 12.0 and 15.0 schemas when the project holds content
 * those formats are excluded for. The paired table properties give an interface view and a
 * concrete-class view of the same fields.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Phx.Components.Data.PatternData.PatternProject;

internal partial class PatternProjectData : IPatternProjectData
{
    /// <summary>
    /// Runs three passes in a fixed order: configuration upgrades, then knit-in/knit-out upgrades,
    /// then clearing of references. The clearing therefore works on items that have already been
    /// upgraded.
    /// </summary>
    private void ConvertKnitInAndOut()
    {
        // Without a pattern collection the method returns here, so the color parameter table is
        // left unconverted as well, not just the patterns.
        if (this.patternCollection is null)
        {
            return;
        }

        // Each single pattern of each order gets its own configuration converted, followed by the
        // collection-wide pattern configuration.
        foreach (var orderData in this.patternCollection.Orders)
        {
            foreach (var singlePatternData in orderData.SinglePatterns)
            {
                singlePatternData.Configuration.ConvertTo9();
            }
        }

        this.patternCollection.PatternConfiguration.ConvertTo9();

        foreach (var colorParameter in this.tableColorParameter.Items)
        {
            // Each side is checked separately, so an item may convert only KnitIn, only KnitOut,
            // both or neither. The conversion runs only where that side's Required flag is set.
            if (colorParameter.KnitIn.IsConvertFrom1To2Required)
            {
                colorParameter.KnitIn.ConvertFrom1To2();
            }

            if (colorParameter.KnitOut.IsConvertFrom1To2Required)
            {
                colorParameter.KnitOut.ConvertFrom1To2();
            }
        }

        // This second pass over the same items starts only after every knit-in/knit-out conversion
        // has finished.
        foreach (var item in this.tableColorParameter.Items)
        {
            // Only items whose key equals its own main number are considered. For example, an item
            // with key 205 is cleared only when GetColorKeyMainNumber also yields 205; otherwise
            // it is skipped.
            if (item.Key.GetColorKeyMainNumber() == item.Key.Key)
            {
                // The listed keys break out of the switch and fall through to the clearing below.
                // Any other key reaches default, whose continue moves on to the next item without
                // touching it.
                switch (item.Key.Key)
                {
                    case 201:
                    case 202:
                    case 205:
                    case 206:
                    case 207:
                    case 209:
                    case 210:
                    case 212:
                        break;
                    default: continue;
                }

                // Four references are reset to the empty knitting-element key: the main element of
                // each side, the begin binding of KnitIn and the end binding of KnitOut.
                item.KnitIn.KnittingElement = (UnionKeKeyOrId)KeKey16.Empty;
                item.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement = (UnionKeKeyOrId)KeKey16.Empty;
                item.KnitOut.KnittingElement = (UnionKeKeyOrId)KeKey16.Empty;
                item.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement = (UnionKeKeyOrId)KeKey16.Empty;
            }
        }

    }

    /// <summary>
    /// Try to remove every node that can no longer be associated with a pattern.
    /// Otherwise Save() crashes.
    /// This method might be a bug fix. But it can also be useful in the future.
    /// </summary>
    private void CleanupParameterTables()
    {
        // With no pattern collection, nothing is pruned and the tables stay as they are.
        if (this.patternCollection is not null)
        {
            // Flattens the single patterns of all orders into one list; these are the only nodes
            // that table items may keep referencing.
            var nodes = this.patternCollection.Orders.SelectMany(o => o.SinglePatterns).Cast<ISinglePatternData>().ToList();

            // Enumerates every TableKind value. Kinds for which GetTable returns null, or a table
            // that is not an ITableRefParameterBase, fail the type test and are skipped.
            foreach (var tableKind in (TableKind[])Enum.GetValues(typeof(TableKind)))
            {
                if (this.GetTable(tableKind) is ITableRefParameterBase table)
                {
                    // The typed foreach casts each item, so every item of these tables must
                    // implement ITableItemRefNodesProviderBase, or an InvalidCastException is
                    // thrown.
                    foreach (ITableItemRefNodesProviderBase item in table)
                    {
                        // Each item receives a fresh array holding the complete node list across
                        // all orders.
                        item.RemoveInvalidNodes(nodes.ToArray());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true only for the three lock names listed here; any other name yields false.
    /// </summary>
    private bool IsObsoleteLock(string streamLockName)
    {
        switch (streamLockName)
        {
            case "Technik-Farben":
            case "IntarsiaBindungKnot":
            case "Schutzreihen PHX-50845":
                return true;
        }

        return false;
    }


    /// <summary>
    /// Filter the collection of supported schemas, encapsulated in <see cref="IStorageSchema"/>-Objects,
    /// down to the schemas this project can be saved with.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<IStorageSchema> FilterSupportedSchemasToSave(System.Collections.Generic.IReadOnlyList<IStorageSchema> schemas)
    {
        // The result keeps the input order. A schema is kept by reaching result.Add and dropped by
        // continue, which inside this switch jumps to the next schema of the foreach. Example: for
        // 12.0, 15.0 and 19.3 with two color arrangement keys and no PresetStepping shape line,
        // the result is 15.0 and 19.3.
        List<IStorageSchema> result = new();
        foreach (var storageSchema in schemas)
        {
            switch (storageSchema.SchemaVersion)
            {
                // The 12.0 schema is kept only when the color arrangement collection holds no
                // keys.
                case "12.0":
                    // Save as 12.0 only, when there is no ColorArrangement and it is no Manu
                    if (this.colorArrangementCollection.ColorArrangementKeys.Length != 0 /* || this.projectKind == PatternProjectKind.Manu: other version, no such kind here */)
                    {
                        continue;
                    }
            
                    // Ribbon-12.0 can not be saved, when a module has FabricType Kw
                    if (false /* this.projectKind == PatternProjectKind.Ribbon: other version, no such kind here */)
                    {
                        if (this.moduleCollection.ModuleRegionHosts.Any(
                            host => host.Module.MetaData.FabricType is FabricType.Kw))
                        {
                            continue;
                        }
                    }

                    var projectFabricType = this.projectKind switch
                    {
                        // other version: PatternProjectKind.Adapter => true, (no such kind here)
                        // other version: PatternProjectKind.Static => true, (no such kind here)
                        _ => false
                    };
                    if (projectFabricType)
                    {
                        if (this.shapeCollection?.MetaData.FabricType is FabricType.Kw)
                        {
                            continue;
                        }
                    }
                    
                    // Reached only when none of the checks above has skipped the schema.
                    result.Add(storageSchema);
                    break;
                // The 15.0 schema is dropped as soon as any shape line of any single shape in any
                // group uses PresetStepping as its main-line curve type. Without a shape
                // collection it is kept.
                case "15.0":
                    bool isColorArrangementValues = false;
                    if (this.shapeCollection is not null)
                    {
                        foreach (var shapeData in this.shapeCollection.GetSingleShapesOfAllGroups())
                        {
                            foreach (var shapeLineItem in shapeData.TableShapeLine)
                            {
                                if (shapeLineItem.ShapeCurveTypeForMainLine is ShapeCurveType.PresetStepping)
                                {
                                    isColorArrangementValues = true;
                                    // Leaves the inner loop; the check below then leaves the outer
                                    // loop too, so the search stops at the first match.
                                    break;
                                }
                            }

                            if (isColorArrangementValues)
                            {
                                break;
                            }
                        }
                    }

                    if (isColorArrangementValues)
                    {
                        continue;
                    }

                    result.Add(storageSchema);
                    break;
                // Every schema version other than 12.0 and 15.0 passes through unfiltered.
                default:
                    result.Add(storageSchema);
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Each table is exposed twice from the same field: explicitly through the interface with its
    /// interface type, and internally typed as the concrete table class.
    /// </summary>
    ITableRefCarriageSpeed IPatternProjectData.TableCarriageSpeed => this.tableCarriageSpeed;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefCarriageSpeed TableCarriageSpeed => this.tableCarriageSpeed;

    ITableRefColor IPatternProjectData.TableColor => this.tableColor;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefColor TableColor => this.tableColor;

    ITableRefColorSchema IPatternProjectData.TableColorSchema => this.tableColorSchema;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefColorSchema TableColorSchema => this.tableColorSchema;

    ITableRefFournisseurIndex IPatternProjectData.TableFournisseurIndex => this.tableFournisseurIndex;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefFournisseurIndex TableFournisseurIndex => this.tableFournisseurIndex;

    ITableRefNeedleBedDistance IPatternProjectData.TableNeedleBedDistance => this.tableNeedleBedDistance;
    
    /// <summary>
    /// Unlike its neighbours, this internal accessor is typed as the interface rather than as a
    /// concrete table class.
    /// </summary>
    [JetBrains.Annotations.NotNull]
    internal ITableRefNeedleBedDistance TableNeedleBedDistance => this.tableNeedleBedDistance;

    ITableRefColorParameter IPatternProjectData.TableColorParameter => this.tableColorParameter;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefColorParameter TableColorParameter => this.tableColorParameter;

    ITableRefCycle IPatternProjectData.TableCycle => this.tableCycle;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefCycle TableCycle => this.tableCycle;
    
    ITableRefColumnCycle IPatternProjectData.TableColumnCycle => this.tableColumnCycle;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefColumnCycle TableColumnCycle => this.tableColumnCycle;
    
    ITableRefPlatingColor IPatternProjectData.TablePlatingColor => this.tablePlatingColor;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefPlatingColor TablePlatingColor => this.tablePlatingColor;

    ITableRefPresserFootCorrection IPatternProjectData.TablePresserFootCorrection => this.tablePresserFootCorrection;

    [JetBrains.Annotations.NotNull]
    internal TableRefPresserFootCorrection TablePresserFootCorrection => this.tablePresserFootCorrection;

    ITableRefRackingCorrection IPatternProjectData.TableRackingCorrection => this.tableRackingCorrection;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefRackingCorrection TableRackingCorrection => this.tableRackingCorrection;

    ITableRefReclaiming IPatternProjectData.TableReclaiming => this.tableReclaiming;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefReclaiming TableReclaiming => this.tableReclaiming;

    ITableRefStitchLength IPatternProjectData.TableStitchLength => this.tableStitchLength;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefStitchLength TableStitchLength => this.tableStitchLength;

    ITableRefStitchLengthGroup IPatternProjectData.TableStitchLengthGroup => this.tableStitchLengthGroup;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefStitchLengthGroup TableStitchLengthGroup => this.tableStitchLengthGroup;

    ITableRefStitchLengthSecond IPatternProjectData.TableStitchLengthSecond => this.tableStitchLengthSecond;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefStitchLengthSecond TableStitchLengthSecond => this.tableStitchLengthSecond;

    ITableRefTakeDownAuxiliary IPatternProjectData.TableTakeDownAuxiliary => this.tableTakeDownAuxiliary;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefTakeDownAuxiliary TableTakeDownAuxiliary => this.tableTakeDownAuxiliary;

    ITableRefTakeDownMain IPatternProjectData.TableTakeDownMain => this.tableTakeDownMain;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefTakeDownMain TableTakeDownMain => this.tableTakeDownMain;

    ITableRefSfo IPatternProjectData.TableSfo => this.tableSfo;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefSfo TableSfo => this.tableSfo;

    ITableRefSfoInit IPatternProjectData.TableSfoInit => this.tableSfoInit;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefSfoInit TableSfoInit => this.tableSfoInit;

    ITableRefYci IPatternProjectData.TableYci => this.tableYci;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefYci TableYci => this.tableYci;
    
    ITableRefYcli IPatternProjectData.TableYcli => this.tableYcli;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefYcli TableYcli => this.tableYcli;

    ITableRefYdi IPatternProjectData.TableYdi => this.tableYdi;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefYdi TableYdi => this.tableYdi;

    ITableRefYpi IPatternProjectData.TableYpi => this.tableYpi;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefYpi TableYpi => this.tableYpi;

    ITableRefSintralPrint IPatternProjectData.TableSintralPrint => this.tableSintralPrint;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefSintralPrint TableSintralPrint => this.tableSintralPrint;

    ITableRefRowSintralFunctionCall IPatternProjectData.TableRowSintralFunctionCall => this.tableRowSintralFunctionCall;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefRowSintralFunctionCall TableRowSintralFunctionCall => this.tableRowSintralFunctionCall;

    ITableRefGlobalSintralFunctionCall IPatternProjectData.TableGlobalSintralFunctionCall => this.tableGlobalSintralFunctionCall;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefGlobalSintralFunctionCall TableGlobalSintralFunctionCall => this.tableGlobalSintralFunctionCall;
    
    ITableRefYarn IPatternProjectData.TableYarn => this.tableYarn;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefYarn TableYarn => this.tableYarn;

    ITableRefYarnToColorAssignment IPatternProjectData.TableYarnToColorAssignment => this.tableYarnToColorAssignment;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefYarnToColorAssignment TableYarnToColorAssignment => this.tableYarnToColorAssignment;

    ITableRefMultiSystemColor IPatternProjectData.TableMultiSystemColor => this.tableMultiSystemColor;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefMultiSystemColor TableMultiSystemColor => this.tableMultiSystemColor;
    
    ITableRefJacquard IPatternProjectData.TableJacquard => this.tableJacquard;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefJacquard TableJacquard => this.tableJacquard;

    ITableRefYarnMeasureWheel IPatternProjectData.TableYarnMeasureWheel => this.tableYarnMeasureWheel;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefYarnMeasureWheel TableYarnMeasureWheel => this.tableYarnMeasureWheel;

    ITableRefYarnMeasureNp IPatternProjectData.TableYarnMeasureNp => this.tableYarnMeasureNp;

    [JetBrains.Annotations.NotNull]
    internal TableRefYarnMeasureNp TableYarnMeasureNp => this.tableYarnMeasureNp;

    ITableRefSinglePatternGroup IPatternProjectData.TableSinglePatternGroup => this.tableSinglePatternGroup;
    
    [JetBrains.Annotations.NotNull]
    internal TableRefSinglePatternGroup TableSinglePatternGroup => this.tableSinglePatternGroup;


    /// <summary>
    /// Maps a TableKind to its table field. A kind without a case returns null, which the type test
    /// in CleanupParameterTables treats like a non-parameter table. A few cases go through the
    /// internal properties, which return the same fields.
    /// </summary>
    public ITableRefBase? GetTable(TableKind tableKind)
    {
        return tableKind switch
        {
            TableKind.CarriageSpeed => this.tableCarriageSpeed,
            TableKind.Color => this.tableColor,
            TableKind.ColorParameter => this.tableColorParameter,
            TableKind.Cycle => this.tableCycle,
            TableKind.ColumnCycle => this.tableColumnCycle,
            TableKind.GlobalSintralFunctionCall => this.tableGlobalSintralFunctionCall,
            TableKind.Jacquard => this.tableJacquard,
            TableKind.MultiSystemColor => this.tableMultiSystemColor,
            TableKind.PlatingColor => this.tablePlatingColor,
            TableKind.RackingCorrection => this.tableRackingCorrection,
            TableKind.Reclaiming => this.tableReclaiming,
            TableKind.RowSintralFunctionCall => this.tableRowSintralFunctionCall,
            TableKind.SintralPrint => this.tableSintralPrint,
            TableKind.StitchLength => this.tableStitchLength,
            TableKind.StitchLengthGroup => this.tableStitchLengthGroup,
            TableKind.StitchLengthSecond => this.tableStitchLengthSecond,
            TableKind.TakeDownAuxiliary => this.tableTakeDownAuxiliary,
            TableKind.TakeDownMain => this.tableTakeDownMain,
            TableKind.Yarn => this.tableYarn,
            TableKind.YarnMeasureWheel => this.TableYarnMeasureWheel,
            TableKind.YarnMeasureNp => this.TableYarnMeasureNp,
            TableKind.YarnToColorAssignment => this.tableYarnToColorAssignment,
            TableKind.Yci => this.tableYci,
            TableKind.Ycli => this.tableYcli,
            TableKind.Ydi => this.tableYdi,
            TableKind.Ypi => this.tableYpi,
            TableKind.PresserFootCorrection => this.TablePresserFootCorrection,
            TableKind.SinglePatternGroups => this.TableSinglePatternGroup,
            TableKind.ColorSchema => this.TableColorSchema,
            TableKind.NeedleBedDistance => this.TableNeedleBedDistance,
            _ => null,
        };
    }
}
