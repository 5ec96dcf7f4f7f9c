using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Phx.Components.Business.Importers.Nodes;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business.Importers;

internal abstract class ImportSetupBase
{
    protected readonly IPatternProjectData temporaryProjectData;
    /// <summary>
    /// The setup file's meta section, kept in the node dictionary under a kind that is no table
    /// (another version names it TableKind.Meta; it is never stored in a pattern).
    /// </summary>
    protected const TableKind Meta = (TableKind)0xFE;

    protected readonly Dictionary<TableKind, NodeBase> setupNodes = new();
    protected readonly SFYGANode sfygaNode = new();
    protected readonly Dictionary<Setup2Element, XElement> setupElements = new();
    protected readonly List<EvidenceMessage> errors = new();
    protected IPatternCollection patternCollection = null!;

    protected string gauge = null!;

    protected string needleHookGauge = null!;
    


    protected ImportSetupBase()
    {
        // Resolved once per instance from the module data; every importer shares that project data
        // rather than owning it.
        this.temporaryProjectData = ((IKnittingElementBaseData)DependencyInjectionFactory.GetInstance<IModuleData>()).PatternProject;
    }

    public abstract ImportSetupResult Load(Stream ioStream);

    public TableKind[] ExistingTableKinds => setupNodes.Keys.ToArray();

    public IReadOnlyList<EvidenceMessage> Errors => errors;

    public (string gauge, string needleHookGauge) Gauge => new(gauge, needleHookGauge);

    public string AsconMasterPieceFilePath { get; set; } = string.Empty;

    public string AsconCorrectionFilePath { get; set; } = string.Empty;

    /// <summary>
    /// Importiert die Nodes auf die übergebenen Muster
    /// </summary>
    public bool Import(TableKind[] tableKinds, ISinglePatternData[] singlePatterns)
    {
        // Copied so the caller's array is not the one handed on to the meta node.
        var tableKindd = tableKinds.ToArray();

        // Meta is appended last so it is written after all requested tables and receives the full
        // requested list. If Meta is also requested, it runs twice.
        foreach (var tableKind in tableKindd.Concat(new[] { Meta }))
        {
            // Requested kinds absent from the loaded setup are skipped silently, not reported as
            // failures.
            if (!setupNodes.ContainsKey(tableKind))
            {
                continue;
            }

            switch (tableKind)
            {
                case Meta:
                    if (!((MetaNode)setupNodes[tableKind]).WriteData(patternCollection, singlePatterns, tableKindd))
                        return false;
                    break;

                // other version: case TableKind.YarnGuideClearanceHeight:
                // other version:     if (!setupNodes[tableKind].WriteData(patternCollection, singlePatterns))
                // other version:         return false;
                // other version:     // Bottom clearance height is written together with the yarn guide clearance
                // other version:     // height. It is looked up without a check, so a setup holding the yarn guide
                // other version:     // table without the bottom one throws here.
                // other version:     if (!setupNodes[TableKind.BottomClearanceHeight].WriteData(patternCollection, singlePatterns))
                // other version:         return false;
                // other version:     if (!sfygaNode.WriteData(patternCollection, singlePatterns))
                // other version:         return false;
                // other version:     break;

                case TableKind.YarnMeasureWheel:
                    if (!setupNodes[tableKind].WriteData(patternCollection, singlePatterns))
                        return false;

                    ((YarnMeasureWheelNode)setupNodes[tableKind]).WriteAdditionalAsconFiles(singlePatterns, AsconMasterPieceFilePath, AsconCorrectionFilePath);

                    // Carrier positions ride along with measuring wheels and are indexed directly,
                    // so they must exist whenever the wheel table does.
                    // other version: if (!setupNodes[TableKind.CarrierPositions].WriteData(patternCollection, singlePatterns))
                    // other version:     return false;
                    break;

                default:
                    // Writing stops at the first failing table; tables written before it stay
                    // written.
                    if (!setupNodes[tableKind].WriteData(patternCollection, singlePatterns))
                        return false;
                    break;
            }
        }

        return true;
    }

    /// <summary>
    /// Importiert die Nodes in das übergebene Projekt
    /// </summary>
    public bool ImportToProject(IPatternProjectData patternProjectData)
    {
        if (patternProjectData.PatternCollection == null)
        {
            return false;
        }

        foreach (var node in setupNodes)
        {
            switch (node.Key)
            {
                case Meta:
                    // On single bed the meta node gets null patterns. Otherwise it gets the first
                    // order's patterns, or null when there are no orders.
                    if (node.Value is MetaNode metaNode
                        && !metaNode.WriteData(patternProjectData.PatternCollection, 
                                               true /* other version: ApplicationSettings.ApplicationKind != ApplicationKind.Singlebed */ ? patternProjectData.PatternCollection.Orders.FirstOrDefault()?.SinglePatterns.ToArray() : null, 
                                               ExistingTableKinds))
                    {
                        return false;
                    }
                    break;
                
                // other version: case TableKind.YarnGuideClearanceHeight:
                // other version:     // Here, unlike Import, the bottom clearance height is not written as part of
                // other version:     // this case; it is written only through its own entry in setupNodes.
                // other version:     if (!node.Value.WriteData(patternProjectData))
                // other version:     {
                // other version:         return false;
                // other version:     }
                // other version:     if (!sfygaNode.WriteData(patternProjectData))
                // other version:     {
                // other version:         return false;
                // other version:     }
                // other version:     break;
                
                case TableKind.YarnMeasureWheel:
                    if (!node.Value.WriteData(patternProjectData))
                    {
                        return false;
                    }

                    ((YarnMeasureWheelNode)node.Value).WriteAdditionalAsconFiles(patternProjectData.PatternCollection.Orders.FirstOrDefault()?.SinglePatterns.ToArray(),
                                                                                 AsconMasterPieceFilePath,
                                                                                 AsconCorrectionFilePath);
                    break;

                default:
                    if (!node.Value.WriteData(patternProjectData))
                    {
                        return false;
                    }
                    break;
            }
        }

        return true;

    }

    public XElement? GetSetupElement(Setup2Element setup2Element)
    {
        return setupElements.GetValueOrDefault(setup2Element);
    }

}
