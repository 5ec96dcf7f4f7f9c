/*
 * Declares the setup importer. LoadSetup reads a file against a pattern collection and returns a
 * setup-file object, reporting its outcome through an ImportSetupResult out parameter. That object
 * gives the table kinds it holds, its gauge as two strings and the XML element for each
 * Setup2Element. It also imports into arrays of single patterns or into a project and exposes a
 * non-null error list.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business.Importers;

/// <summary>
///   Result of an setup import
/// </summary>
public enum ImportSetupResult
{
    /// <summary>
    /// Success is zero, so a default or unset ImportSetupResult reads as success.
    /// </summary>
    Success = 0,
    InvalidFormat,
    FileReadFailed
}

/// <summary>
/// Each option has an explicit value from 0 to 5, so the numbers stay fixed if members are
/// reordered.
/// </summary>
public enum ImportOptionEnum
{
    Cycle = 0,
    Remove = 1,
    Optimize = 2,
    Group = 3,
    Racking = 4,
    Form = 5
}

public enum Setup2Element
{
    /// <summary>
    /// Setup is 0 and the element names follow with explicit, consecutive values up to 41, so each
    /// element maps to a fixed number.
    /// </summary>
    Setup=0,
    NP=1,NPS=2,NPGK=3,RS=4,MC1=5,
    MSECIND=6,MSEC=7,MSECK=8,PNP=9,COMMENT=10,NPK=11,NPSK=12,NPR=13,
    WM=14,WMF=15,WBF=16,WpF=17,
    VCI=18,ESCI=19,YPI=20,YCI=21,YCLI=22,YDI=23,SFOI=24,SFOII=25,SFYGA=26,YW=27,
    YLCOPMODE=28,YLCOPDATA=29,YLCLEFTYC=30,YLCRIGHTYC=31,YLCLEFTCOR=32,YLCRIGHTCOR=33,YLC5COR=34,YLC5REGWIDTH=35,YLCCOMMON=36,YLCRIGHTYARN=37,YLCLEFTYARN=38,YLCNPC=39,
    YU=40,MC2=41
}

[Guid("B8994C93-4459-48C5-8738-C1FD3D3B8B13")]
public interface IImportSetup
{
    /// <summary>
    /// The filename and pattern collection are marked NotNull; the outcome comes back in result
    /// alongside the returned file object.
    /// </summary>
    IImportSetupFile LoadSetup([NotNull] string filename, [NotNull] IPatternCollection patternCollection, out ImportSetupResult result);
    string GetYcNameFromSintralName(string sintralName, string sintralYcGroundPositionRow);
    Key16 GetYcKeyFromSintralName(string sintralName, string sintralYcGroundPositionRow);
}

public interface IImportSetupFile
{
    [NotNull]
    TableKind[] ExistingTableKinds { get; }

    (string beforeNumberString, string afterNumberString) Gauge { get; }

    /// <summary>
    /// Both arrays are marked NotNull, and the method reports only a bool.
    /// </summary>
    bool Import([NotNull] TableKind[] tableKinds, [NotNull] ISinglePatternData[] singlePatterns);
    bool ImportToProject(IPatternProjectData patternProjectData);

    [NotNull]
    IReadOnlyList<EvidenceMessage> Errors { get; }

    XElement GetSetupElement(Setup2Element setup2Element);
}
