/*
 * Tracks which table entries, modules, color arrangements, module arrangements and pattern
 * elements a pattern project uses, and adds color expansion and HTML diagnostics to the shared
 * used-information bookkeeping. When a Color reference is added or removed, whether directly or
 * through a change event from a child table, the plating-color and multi-system-color references
 * it implies are added or removed with it. This keeps the reference sets in step with the
 * project's color tables. Two report methods write the collected references to a temporary HTML
 * file, which is opened in the browser and deleted after a pause. One report covers the project as
 * a whole, the other each order, pattern state, fabric piece and pattern element.
 */
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Threading;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.UsedFlags;

/// <summary>
/// The debugger shows the base ToString text together with the project kind of the owning project.
/// </summary>
[DebuggerDisplay( "ProjectUsedInformation: {this.ToString()}, {patternProject.ProjectKind}" )]
internal class ProjectUsedInformation : UsedInformation
{
    /// <summary>
    /// This is the same project object handed to the base constructor, kept here with its concrete
    /// type. It gives access to the color tables and to the module, arrangement and pattern element
    /// collections, which are needed for expansion and for resolving names in the reports.
    /// </summary>
    private readonly PatternProjectData patternProject;

    public ProjectUsedInformation( PatternProjectData patternProject ) : base( patternProject )
    {
        this.patternProject = patternProject;

        // FabricPiece is the only kind this class adds to the inherited lockedChildTableKinds
        // collection. Adding it in the constructor means it is present before any reference or
        // child-table event reaches this instance.
        lockedChildTableKinds.Add( TableKind.FabricPiece );
        // other version: lockedChildTableKinds.Add( TableKind.TableReferencedFabricColor ); (no such table kind here)
        // other version: lockedChildTableKinds.Add( TableKind.TableOutlineEffect ); (no such table kind here)
        // other version: lockedChildTableKinds.Add( TableKind.TableCreatedEffect ); (no such table kind here)
    }

    /// <summary>
    /// The base records the direct reference first. For Color keys this method then also records
    /// the plating-color or multi-system-color references the color implies; every other table kind
    /// passes through unchanged.
    /// </summary>
    public override void AddTableReference ( TableKind kind, Key16 keyValue, IDataContract item )
    {
        base.AddTableReference( kind, keyValue, item );

        if ( kind == TableKind.Color )
        {
            AddColorTableDependendedReferences( keyValue );
        }
    }

    /// <summary>
    /// This mirrors AddTableReference: the base removes the direct reference, then the derived
    /// references are removed for Color keys. The derived set is recomputed from the current color
    /// tables, so it matches what the add path registered only while those tables are unchanged.
    /// </summary>
    public override void RemoveTableReference ( TableKind kind, Key16 keyValue, IDataContract item )
    {
        base.RemoveTableReference( kind, keyValue, item );

        if ( kind == TableKind.Color )
        {
            RemoveColorTableDependendedReferences( keyValue );
        }
    }

    /// <summary>
    /// Builds one HTML page of everything referenced in this instance. A table section is grouped
    /// by table kind, key and source, followed by sections for modules, color arrangements, module
    /// arrangements and pattern elements, where each key is followed by its entries.
    /// </summary>
    public override void CreateHtmlReportOfAllUsedItems ()
    {
        var s = new StringBuilder();

        s.AppendLine( "<body bgcolor=\"#E6E6FA\">" );
        s.AppendLine( "<p><h1>Information über verwendete Elemente (IsReferenced)</h1></p>" );
        s.AppendLine( "<p><h2>Verwendete Einträge aus den Tabellen:</h2></p>" );
        s.AppendLine( "<table border=\"2\">" );
        s.AppendLine( "<tr>" );
        s.AppendLine( "<th><b>Tabelle</b></th>" );
        s.AppendLine( "<th><b>Key</b></th>" );
        s.AppendLine( "<th><b>Quelle die Tabellen-Eintrag hält</b></th>" );
        s.AppendLine( "</tr>" );

        // Each table kind gets a header row, each key a row below it, and each source a row below
        // the key. The three columns show the three levels through empty leading cells.
        foreach ( var tablePair in GetAllUsedTables() )
        {
            s.AppendLine( "<tr>" );
            s.AppendLine( $"<th><b>{tablePair.Key}</b></th>" );
            s.AppendLine( "<th></th>" );
            s.AppendLine( "<th></th>" );
            s.AppendLine( "</tr>" );

            foreach ( var keyRefPair in tablePair.Value )
            {
                s.AppendLine( "<tr>" );
                s.AppendLine( "<td></td>" );
                s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                s.AppendLine( "<td></td>" );
                s.AppendLine( "</tr>" );

                // ToHashSet drops duplicate sources by equality, so an object that references the
                // same key several times is listed once. The module, arrangement and pattern
                // element sections list their entries without this deduplication.
                foreach ( var entry in keyRefPair.Value.ToHashSet() )
                {
                    s.AppendLine( "<tr>" );
                    s.AppendLine( "<td></td>" );
                    s.AppendLine( "<td></td>" );
                    s.AppendLine( $"<td><small>{entry}</small></td>" );
                    s.AppendLine( "</tr>" );
                }
            }
        }

        s.AppendLine( "</small></table>" );

        s.AppendLine( "<p><h1>Module:</h1></p>" );
        s.AppendLine( "<table border=\"2\">" );

        // Module type and name are read from the host found for the key in the project's module
        // collection, giving a row such as "(type, name)" then "#key", followed by one "- entry"
        // row per entry.
        foreach ( var keyRefPair in GetAllUsedKe() )
        {
            s.AppendLine( "<tr>" );
            var module = patternProject.ModuleCollection.GetModuleRegionHost( keyRefPair.Key );
            var moduleTypeInfo = module.Module.ModuleType + ", " + module.Module.MetaData.Name;
            s.AppendLine( $"<td><small>({moduleTypeInfo})</small></td>" );
            s.AppendLine( $"<td><b>#{keyRefPair.Key}</b></td>" );
            s.AppendLine( "<td></td></tr>" );

            foreach ( var entry in keyRefPair.Value )
            {
                s.AppendLine( "<tr>" );
                s.AppendLine( "<td></td>" );
                s.AppendLine( "<td></td>" );
                s.AppendLine( $"<td><small>- {entry}</small></td>" );
                s.AppendLine( "</tr>" );
            }
        }

        s.AppendLine( "</small></table>" );

        s.AppendLine( "<p><h1>CAs:</h1></p>" );
        s.AppendLine( "<table border=\"2\">" );

        // The color arrangement, module arrangement and pattern element sections use the same
        // layout as the modules, but show only the metadata name before the key.
        foreach ( var keyRefPair in GetAllUsedCa() )
        {
            s.AppendLine( "<tr>" );
            var arrangementInfo = patternProject.ColorArrangementCollection.GetColorArrangement( keyRefPair.Key ).MetaData.Name;
            s.AppendLine( $"<td><small>({arrangementInfo})</small></td>" );
            s.AppendLine( $"<td><b>#{keyRefPair.Key}</b></td>" );
            s.AppendLine( "<td></td></tr>" );

            foreach ( var entry in keyRefPair.Value )
            {
                s.AppendLine( "<tr>" );
                s.AppendLine( "<td></td>" );
                s.AppendLine( "<td></td>" );
                s.AppendLine( $"<td><small>- {entry}</small></td>" );
                s.AppendLine( "</tr>" );
            }
        }

        s.AppendLine( "</small></table>" );

        s.AppendLine( "<p><h1>MAs:</h1></p>" );
        s.AppendLine( "<table border=\"2\">" );

        foreach ( var keyRefPair in GetAllUsedMa() )
        {
            s.AppendLine( "<tr>" );
            var arrangementInfo = patternProject.ModuleArrangementCollection.GetModuleArrangement( keyRefPair.Key ).MetaData.Name;
            s.AppendLine( $"<td><small>({arrangementInfo})</small></td>" );
            s.AppendLine( $"<td><b>#{keyRefPair.Key}</b></td>" );
            s.AppendLine( "<td></td></tr>" );

            foreach ( var entry in keyRefPair.Value )
            {
                s.AppendLine( "<tr>" );
                s.AppendLine( "<td></td>" );
                s.AppendLine( "<td></td>" );
                s.AppendLine( $"<td><small>- {entry}</small></td>" );
                s.AppendLine( "</tr>" );
            }
        }

        s.AppendLine( "</small></table>" );

        s.AppendLine( "<p><h1>Musterteile:</h1></p>" );
        s.AppendLine( "<table border=\"2\">" );

        // Names are resolved through PatternElementCollection, so keys are looked up among the
        // regular pattern elements, not the edit-mode ones.
        foreach ( var keyRefPair in GetAllUsedPe() )
        {
            s.AppendLine( "<tr>" );
            var arrangementInfo = patternProject.PatternElementCollection.GetPatternElement( keyRefPair.Key ).MetaData.Name;
            s.AppendLine( $"<td><small>({arrangementInfo})</small></td>" );
            s.AppendLine( $"<td><b>#{keyRefPair.Key}</b></td>" );
            s.AppendLine( "<td></td></tr>" );

            foreach ( var entry in keyRefPair.Value )
            {
                s.AppendLine( "<tr>" );
                s.AppendLine( "<td></td>" );
                s.AppendLine( "<td></td>" );
                s.AppendLine( $"<td><small>- {entry}</small></td>" );
                s.AppendLine( "</tr>" );
            }
        }

        s.AppendLine( "</small></table>" );

        s.AppendLine( "</body>" );

        // Appending .htm to the unique temp name gives a path the browser opens as HTML;
        // WriteAllText creates or overwrites that file.
        var path = Path.GetTempFileName() + ".htm";
        File.WriteAllText( path, s.ToString() );
        // The browser is started with a file URI built from the absolute temp path.
        ProcessStarter.StartBrowser( new Uri( path ) );

        // Da der Browser im Hintergrund die Datei einliest wird immer eine Exception gemeldet, wenn
        // die Datei direkt nach dem Start des Browsers gelöscht wird.
        Thread.Sleep( 2000 );

        // Report generation therefore blocks the calling thread for at least two seconds. If the
        // delete fails, the HTML file stays in the temp folder.
        try
        {
            File.Delete( path );
        }
        catch
        {
            // Dürfte normalerweise nie eine Exception werfen, im Falle des Falles werden sie hier nicht gemeldet.
            // Ausnahme: der Tempordner läuft irgendwann über und es gibt viel zu viele Tempdateien.
            // Das vermeidet Abstürze.
        }
    }

    /// <summary>
    /// Builds a per-node HTML page listing, for every order and single pattern, the design,
    /// expanded and technic states. It then lists each fabric piece of the shape grading, each
    /// pattern element and each pattern element in edit mode. Each block shows the table keys,
    /// module keys and color arrangement keys it references, and pattern element keys except in the
    /// pattern element blocks. Unlike the whole-project report, only keys are listed, not the
    /// sources holding them, and module arrangements do not appear.
    /// </summary>
    public override void CreateHtmlReportOfUsedItemsPerNode ()
    {
        // Only projects of kind Pattern produce this report; every other kind returns at once.
        if ( patternProject.ProjectKind != PatternProjectKind.Pattern && true /* patternProject.ProjectKind != PatternProjectKind.Shape: other version, no such kind here */ )
        {
            return;
        }

        // Without a pattern collection nothing is written at all, so the shape and pattern element
        // sections below are skipped as well.
        if ( patternProject.PatternCollection == null )
        {
            return;
        }

        var s = new StringBuilder();

        s.AppendLine( "<body>" );

        // Orders are walked in collection order. Each single pattern gets a heading made of the
        // order name, the pattern name and a state label.
        foreach ( var order in patternProject.PatternCollection.Orders )
        {
            foreach ( var pattern in order.SinglePatterns )
            {
                s.AppendLine( $"<p><h1>{order.Name} - {pattern.Name} - DesignState:</h1></p>" );
                s.AppendLine( "<table border=\"2\">" );

                // DesignState is read without a null check, unlike the expanded and technic states
                // below, so each single pattern reached here must have one or this line throws a
                // NullReferenceException.
                var usedInformation = pattern.DesignState.UsedInformation;

                // Table rows here have two columns: the table kind as a header, with each key
                // beneath it.
                foreach ( var tablePair in usedInformation.GetAllUsedTables() )
                {
                    s.AppendLine( "<tr>" );
                    s.AppendLine( $"<th><b>{tablePair.Key}</b></th>" );
                    s.AppendLine( "<th></th>" );
                    s.AppendLine( "</tr>" );

                    foreach ( var keyRefPair in tablePair.Value )
                    {
                        s.AppendLine( "<tr>" );
                        s.AppendLine( "<td></td>" );
                        s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                        s.AppendLine( "</tr>" );
                    }
                }

                // Module, color arrangement and pattern element rows put the resolved name in the
                // first column and the key in the second, for example "type, name" and "#key" for
                // a module.
                foreach ( var keyRefPair in usedInformation.GetAllUsedKe() )
                {
                    var module = patternProject.ModuleCollection.GetModuleRegionHost( keyRefPair.Key );
                    var moduleTypeInfo = module.Module.ModuleType + ", " + module.Module.MetaData.Name;
                    s.AppendLine( "<tr>" );
                    s.AppendLine( $"<td><b>{moduleTypeInfo}</b></td>" );
                    s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                    s.AppendLine( "</tr>" );
                }

                foreach ( var keyRefPair in usedInformation.GetAllUsedCa() )
                {
                    var arrangementInfo = patternProject.ColorArrangementCollection.GetColorArrangement( keyRefPair.Key ).MetaData.Name;
                    s.AppendLine( "<tr>" );
                    s.AppendLine( $"<td><b>{arrangementInfo}</b></td>" );
                    s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                    s.AppendLine( "</tr>" );
                }

                foreach ( var keyRefPair in usedInformation.GetAllUsedPe() )
                {
                    var patternElement = patternProject.PatternElementCollection.GetPatternElement( keyRefPair.Key );
                    // The fixed prefix gives pattern elements the same "kind, name" shape as the
                    // module rows.
                    var patternElementInfo = "PatternElement, " + patternElement.MetaData.Name;
                    s.AppendLine( "<tr>" );
                    s.AppendLine( $"<td><b>{patternElementInfo}</b></td>" );
                    s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                    s.AppendLine( "</tr>" );
                }

                s.AppendLine( "</small></table>" );

                // ExpandedState, provide a guard because it can be null for older versions
                usedInformation = pattern.ExpandedState?.UsedInformation;
                // The ?. above yields null when either the state or its UsedInformation is null,
                // and the whole block is then skipped, heading included. Its layout repeats the
                // design-state block, so a change to one block needs the same change in the others
                // to keep the page uniform.
                if ( usedInformation != null )
                {
                    s.AppendLine( $"<p><h1>{order.Name} - {pattern.Name} - Expanded:</h1></p>" );
                    s.AppendLine( "<table border=\"2\">" );

                    foreach ( var tablePair in usedInformation.GetAllUsedTables() )
                    {
                        s.AppendLine( "<tr>" );
                        s.AppendLine( $"<th><b>{tablePair.Key}</b></th>" );
                        s.AppendLine( "<th></th>" );
                        s.AppendLine( "</tr>" );

                        foreach ( var keyRefPair in tablePair.Value )
                        {
                            s.AppendLine( "<tr>" );
                            s.AppendLine( "<td></td>" );
                            s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                            s.AppendLine( "</tr>" );
                        }
                    }

                    foreach ( var keyRefPair in usedInformation.GetAllUsedKe() )
                    {
                        var module = patternProject.ModuleCollection.GetModuleRegionHost( keyRefPair.Key );
                        var moduleTypeInfo = module.Module.ModuleType + ", " + module.Module.MetaData.Name;
                        s.AppendLine( "<tr>" );
                        s.AppendLine( $"<td><b>{moduleTypeInfo}</b></td>" );
                        s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                        s.AppendLine( "</tr>" );
                    }

                    foreach ( var keyRefPair in usedInformation.GetAllUsedCa() )
                    {
                        var arrangementInfo = patternProject.ColorArrangementCollection.GetColorArrangement( keyRefPair.Key ).MetaData.Name;
                        s.AppendLine( "<tr>" );
                        s.AppendLine( $"<td><b>{arrangementInfo}</b></td>" );
                        s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                        s.AppendLine( "</tr>" );
                    }

                    foreach ( var keyRefPair in usedInformation.GetAllUsedPe() )
                    {
                        var patternElement = patternProject.PatternElementCollection.GetPatternElement( keyRefPair.Key );
                        var patternElementInfo = "PatternElement, " + patternElement.MetaData.Name;
                        s.AppendLine( "<tr>" );
                        s.AppendLine( $"<td><b>{patternElementInfo}</b></td>" );
                        s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                        s.AppendLine( "</tr>" );
                    }

                    s.AppendLine( "</small></table>" );
                }

                // TechnicState
                usedInformation = pattern.TechnicState?.UsedInformation;
                // The technic state follows the same null rule and the same layout as the expanded
                // state.
                if ( usedInformation != null )
                {
                    s.AppendLine( $"<p><h1>{order.Name} - {pattern.Name} - Technik:</h1></p>" );
                    s.AppendLine( "<table border=\"2\">" );

                    foreach ( var tablePair in usedInformation.GetAllUsedTables() )
                    {
                        s.AppendLine( "<tr>" );
                        s.AppendLine( $"<th><b>{tablePair.Key}</b></th>" );
                        s.AppendLine( "<th></th>" );
                        s.AppendLine( "</tr>" );

                        foreach ( var keyRefPair in tablePair.Value )
                        {
                            s.AppendLine( "<tr>" );
                            s.AppendLine( "<td></td>" );
                            s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                            s.AppendLine( "</tr>" );
                        }
                    }

                    foreach ( var keyRefPair in usedInformation.GetAllUsedKe() )
                    {
                        var module = patternProject.ModuleCollection.GetModuleRegionHost( keyRefPair.Key );
                        var moduleTypeInfo = module.Module.ModuleType + ", " + module.Module.MetaData.Name;
                        s.AppendLine( "<tr>" );
                        s.AppendLine( $"<td><b>{moduleTypeInfo}</b></td>" );
                        s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                        s.AppendLine( "</tr>" );
                    }

                    foreach ( var keyRefPair in usedInformation.GetAllUsedCa() )
                    {
                        var arrangementInfo = patternProject.ColorArrangementCollection.GetColorArrangement( keyRefPair.Key ).MetaData.Name;
                        s.AppendLine( "<tr>" );
                        s.AppendLine( $"<td><b>{arrangementInfo}</b></td>" );
                        s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                        s.AppendLine( "</tr>" );
                    }

                    foreach ( var keyRefPair in usedInformation.GetAllUsedPe() )
                    {
                        var patternElement = patternProject.PatternElementCollection.GetPatternElement( keyRefPair.Key );
                        var patternElementInfo = "PatternElement, " + patternElement.MetaData.Name;
                        s.AppendLine( "<tr>" );
                        s.AppendLine( $"<td><b>{patternElementInfo}</b></td>" );
                        s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                        s.AppendLine( "</tr>" );
                    }

                    s.AppendLine( "</small></table>" );
                }
            }
        }

        // Fabric pieces come from the grading of the shape collection, independent of the pattern
        // loop, and are listed only when a shape collection exists.
        if ( patternProject.ShapeCollection != null )
        {
            // The explicit element type in foreach casts each table item, so an item of another
            // type in TableFabricPiece throws an InvalidCastException.
            foreach ( TableItemRefFabricPiece tableElement in patternProject.ShapeCollection.Grading.TableFabricPiece )
            {
                s.AppendLine( $"<p><h1>FabricPiece - {tableElement.Name}:</h1></p>" );
                s.AppendLine( "<table border=\"2\">" );

                var usedInformation = tableElement.UsedInformation;

                foreach ( var tablePair in usedInformation.GetAllUsedTables() )
                {
                    s.AppendLine( "<tr>" );
                    s.AppendLine( $"<th><b>{tablePair.Key}</b></th>" );
                    s.AppendLine( "<th></th>" );
                    s.AppendLine( "</tr>" );

                    foreach ( var keyRefPair in tablePair.Value )
                    {
                        s.AppendLine( "<tr>" );
                        s.AppendLine( "<td></td>" );
                        s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                        s.AppendLine( "</tr>" );
                    }
                }

                foreach ( var keyRefPair in usedInformation.GetAllUsedKe() )
                {
                    var module = patternProject.ModuleCollection.GetModuleRegionHost( keyRefPair.Key );
                    var moduleTypeInfo = module.Module.ModuleType + ", " + module.Module.MetaData.Name;
                    s.AppendLine( "<tr>" );
                    s.AppendLine( $"<td><b>{moduleTypeInfo}</b></td>" );
                    s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                    s.AppendLine( "</tr>" );
                }

                foreach ( var keyRefPair in usedInformation.GetAllUsedCa() )
                {
                    var arrangementInfo = patternProject.ColorArrangementCollection.GetColorArrangement( keyRefPair.Key ).MetaData.Name;
                    s.AppendLine( "<tr>" );
                    s.AppendLine( $"<td><b>{arrangementInfo}</b></td>" );
                    s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                    s.AppendLine( "</tr>" );
                }

                foreach ( var keyRefPair in usedInformation.GetAllUsedPe() )
                {
                    var patternElement = patternProject.PatternElementCollection.GetPatternElement( keyRefPair.Key );
                    var patternElementInfo = "PatternElement, " + patternElement.MetaData.Name;
                    s.AppendLine( "<tr>" );
                    s.AppendLine( $"<td><b>{patternElementInfo}</b></td>" );
                    s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                    s.AppendLine( "</tr>" );
                }

                s.AppendLine( "</small></table>" );
            }
        }

        // Headings here combine the metadata name with the element key. These blocks list table,
        // module and color arrangement keys but no pattern element keys.
        foreach ( var pattern in patternProject.PatternElementCollection.PatternElements )
        {
            s.AppendLine( $"<p><h1>{pattern.MetaData.Name} - {pattern.Key} - PatternElement:</h1></p>" );
            s.AppendLine( "<table border=\"2\">" );

            var usedInformation = pattern.UsedInformation;

            foreach ( var tablePair in usedInformation.GetAllUsedTables() )
            {
                s.AppendLine( "<tr>" );
                s.AppendLine( $"<th><b>{tablePair.Key}</b></th>" );
                s.AppendLine( "<th></th>" );
                s.AppendLine( "</tr>" );

                foreach ( var keyRefPair in tablePair.Value )
                {
                    s.AppendLine( "<tr>" );
                    s.AppendLine( "<td></td>" );
                    s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                    s.AppendLine( "</tr>" );
                }
            }

            foreach ( var keyRefPair in usedInformation.GetAllUsedKe() )
            {
                var module = patternProject.ModuleCollection.GetModuleRegionHost( keyRefPair.Key );
                var moduleTypeInfo = module.Module.ModuleType + ", " + module.Module.MetaData.Name;
                s.AppendLine( "<tr>" );
                s.AppendLine( $"<td><b>{moduleTypeInfo}</b></td>" );
                s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                s.AppendLine( "</tr>" );
            }

            foreach ( var keyRefPair in usedInformation.GetAllUsedCa() )
            {
                var arrangementInfo = patternProject.ColorArrangementCollection.GetColorArrangement( keyRefPair.Key ).MetaData.Name;
                s.AppendLine( "<tr>" );
                s.AppendLine( $"<td><b>{arrangementInfo}</b></td>" );
                s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                s.AppendLine( "</tr>" );
            }

            s.AppendLine( "</small></table>" );
        }

        // The same layout is produced for the separate collection of pattern elements in edit
        // mode, so both collections appear on the page.
        foreach ( var pattern in patternProject.PatternElementCollectionInEditMode.PatternElements )
        {
            s.AppendLine( $"<p><h1>{pattern.MetaData.Name} - {pattern.Key} - PatternElement in EditMode:</h1></p>" );
            s.AppendLine( "<table border=\"2\">" );

            var usedInformation = pattern.UsedInformation;

            foreach ( var tablePair in usedInformation.GetAllUsedTables() )
            {
                s.AppendLine( "<tr>" );
                s.AppendLine( $"<th><b>{tablePair.Key}</b></th>" );
                s.AppendLine( "<th></th>" );
                s.AppendLine( "</tr>" );

                foreach ( var keyRefPair in tablePair.Value )
                {
                    s.AppendLine( "<tr>" );
                    s.AppendLine( "<td></td>" );
                    s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                    s.AppendLine( "</tr>" );
                }
            }

            foreach ( var keyRefPair in usedInformation.GetAllUsedKe() )
            {
                var module = patternProject.ModuleCollection.GetModuleRegionHost( keyRefPair.Key );
                var moduleTypeInfo = module.Module.ModuleType + ", " + module.Module.MetaData.Name;
                s.AppendLine( "<tr>" );
                s.AppendLine( $"<td><b>{moduleTypeInfo}</b></td>" );
                s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                s.AppendLine( "</tr>" );
            }

            foreach ( var keyRefPair in usedInformation.GetAllUsedCa() )
            {
                var arrangementInfo = patternProject.ColorArrangementCollection.GetColorArrangement( keyRefPair.Key ).MetaData.Name;
                s.AppendLine( "<tr>" );
                s.AppendLine( $"<td><b>{arrangementInfo}</b></td>" );
                s.AppendLine( $"<td>#{keyRefPair.Key}</td>" );
                s.AppendLine( "</tr>" );
            }

            s.AppendLine( "</small></table>" );
        }

        s.AppendLine( "</body>" );

        // Output follows the same temp-file, browser and delayed-delete sequence as the
        // whole-project report.
        var path = Path.GetTempFileName() + ".htm";
        File.WriteAllText( path, s.ToString() );
        ProcessStarter.StartBrowser( new Uri( path ) );

        // Da der Browser im Hintergrund die Datei einliest wird immer eine Exception gemeldet, wenn
        // die Datei direkt nach dem Start des Browsers gelöscht wird.
        Thread.Sleep( 2000 );

        try
        {
            File.Delete( path );
        }
        catch
        {
            // Dürfte normalerweise nie eine Exception werfen, im Falle des Falles werden sie hier nicht gemeldet.
            // Ausnahme: der Tempordner läuft irgendwann über und es gibt viel zu viele Tempdateien.
            // Das vermeidet Abstürze.
        }
    }

    /// <summary>
    /// Child tables report reference changes as a table kind, a key and an increase flag. After the
    /// base handles the event, Color changes are expanded here just as in AddTableReference and
    /// RemoveTableReference. References that arrive via a child table therefore get the same
    /// plating and multi-system entries.
    /// </summary>
    protected override void OnChildTableChanged ( object? sender, EventArgs<TableKind, Key16, bool> eventArgs )
    {
        base.OnChildTableChanged( sender, eventArgs );

        var tableKind = eventArgs.FirstArgument;
        var keyValue = eventArgs.SecondArgument;
        var increaseRef = eventArgs.ThirdArgument;

        if ( tableKind == TableKind.Color )
        {
            if ( increaseRef )
            {
                AddColorTableDependendedReferences( keyValue );
            }
            else
            {
                RemoveColorTableDependendedReferences( keyValue );
            }
        }
    }

    /// <summary>
    /// Registers the references implied by one color key. The color type is derived from the key
    /// itself, and the key must also exist in TableColor, otherwise nothing extra is added. A
    /// plating color adds its PlatingColor entry and its component colors. A multi-system color
    /// adds its MultiSystemColor entry and each component, expanding components that are plating
    /// colors.
    /// </summary>
    private void AddColorTableDependendedReferences ( Key16 colorKey )
    {
        // Vergleichbare Funktion wurde auch in ColorCollection im Falle von Plaintext-Dateien implementiert, Änderungen
        // hier sollten dort evaluiert werden.
        void SetColorUsedForPlatingColor ( Key16 platingColorKey, IDataContract instance )
        {
            // Marks the plating color entry as used by the given instance, and each non-zero
            // component color as used by the plating color item itself. The calls go to the base
            // methods, so they never re-enter this class's Color expansion.
            var tablePalingColor = patternProject.TablePlatingColor;
            // A key missing from TablePlatingColor adds nothing, not even the PlatingColor
            // reference.
            if ( tablePalingColor.ContainsKey( platingColorKey ) )
            {
                var platingColorItem = tablePalingColor[platingColorKey];

                base.AddTableReference( TableKind.PlatingColor, platingColorKey, instance );

                foreach ( var plateColorKey in platingColorItem.ColorKeys )
                {
                    // Component slots whose key is 0 are skipped, so no reference is registered
                    // for them.
                    if ( plateColorKey.Key != 0 )
                    {
                        base.AddTableReference( TableKind.Color, plateColorKey, platingColorItem );
                    }
                }
            }
        }

        // Example: take a multi-system key whose entry lists a plain color A, a plating color P
        // and a 0 slot. This yields MultiSystemColor for the key with the color item as source,
        // Color A with the multi-system item as source, and PlatingColor P with the multi-system
        // item as source. It also yields Color for each non-zero component of P with P's item as
        // source; the 0 slot is ignored.
        var type = colorKey.GetTableColorType();
        if ( patternProject.TableColor.ContainsKey( colorKey ) )
        {
            var colorItem = patternProject.TableColor[colorKey];
            if ( type == TableColorTypes.PlatingColor )
            {
                SetColorUsedForPlatingColor( colorKey, colorItem );
            }
            else if ( type == TableColorTypes.MultiSystemColor )
            {
                var _tableMultiSystemColor = patternProject.TableMultiSystemColor;
                if ( _tableMultiSystemColor.ContainsKey( colorKey ) )
                {
                    var colorItemMulti = _tableMultiSystemColor[colorKey];
                    // The MultiSystemColor entry is attributed to the TableColor item, while its
                    // components below are attributed to the multi-system item. The remove path
                    // uses the same sources, so the same key and source pairs are taken away.
                    base.AddTableReference( TableKind.MultiSystemColor, colorKey, colorItem );

                    foreach ( var plateColorKey in colorItemMulti.ColorKeys )
                    {
                        if ( plateColorKey.Key != 0 )
                        {
                            // The colour can be a platingcolour so we need a special handling.
                            if ( plateColorKey.GetTableColorType() == TableColorTypes.PlatingColor )
                            {
                                SetColorUsedForPlatingColor( plateColorKey, colorItemMulti );
                            }
                            else
                            {
                                // Because the base is called directly, a component that is itself
                                // a multi-system color is recorded only as a Color reference and
                                // is not expanded further.
                                base.AddTableReference( TableKind.Color, plateColorKey, colorItemMulti );
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes the references AddColorTableDependendedReferences registers for the same key,
    /// walking the same branches with the same sources. It returns early when the key is not in
    /// TableColor, where the add path also added nothing.
    /// </summary>
    private void RemoveColorTableDependendedReferences ( Key16 colorKey )
    {
        // Vergleichbare Funktion wurde auch in ColorCollection im Falle von Plaintext-Dateien implementiert, Änderungen
        // hier sollten dort evaluiert werden.
        void SetColorUsedForPlatingColor ( Key16 platingColorKey, IDataContract instance )
        {
            // This is the removal counterpart of the plating helper in the add path: it removes
            // the plating entry with the given source, then each non-zero component with the
            // plating item as source.
            var tablePalingColor = patternProject.TablePlatingColor;
            if ( tablePalingColor.ContainsKey( platingColorKey ) )
            {
                var platingColorItem = tablePalingColor[platingColorKey];

                base.RemoveTableReference( TableKind.PlatingColor, platingColorKey, instance );

                foreach ( var plateColorKey in platingColorItem.ColorKeys )
                {
                    if ( plateColorKey.Key != 0 )
                    {
                        base.RemoveTableReference( TableKind.Color, plateColorKey, platingColorItem );
                    }
                }
            }
        }

        var type = colorKey.GetTableColorType();
        if ( !patternProject.TableColor.ContainsKey( colorKey ) )
        {
            return;
        }

        var colorItem = patternProject.TableColor[colorKey];
        if ( type == TableColorTypes.PlatingColor )
        {
            SetColorUsedForPlatingColor( colorKey, colorItem );
        }
        else if ( type == TableColorTypes.MultiSystemColor )
        {
            var tableMultiSystemColor = patternProject.TableMultiSystemColor;
            if ( tableMultiSystemColor.ContainsKey( colorKey ) )
            {
                var colorItemMulti = tableMultiSystemColor[colorKey];
                // The source is the TableColor item here too, mirroring the add path, so the same
                // key and source pair is removed.
                base.RemoveTableReference( TableKind.MultiSystemColor, colorKey, colorItem );

                foreach ( var plateColorKey in colorItemMulti.ColorKeys )
                {
                    if ( plateColorKey.Key != 0 )
                    {
                        // The colour can be a platingcolour so we need a special handling.
                        if ( plateColorKey.GetTableColorType() == TableColorTypes.PlatingColor )
                        {
                            SetColorUsedForPlatingColor( plateColorKey, colorItemMulti );
                        }
                        else
                        {
                            base.RemoveTableReference( TableKind.Color, plateColorKey, colorItemMulti );
                        }
                    }
                }
            }
        }
    }
}
