using System.Collections.Generic;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;


namespace Phx.Components.Business;

/// <summary>
/// Umfasst die Parameter für den RasterformUpdate-Aufruf.
/// </summary>
public class RasterformUpdateParameter
{
    /// <summary>
    /// Informationen zu den zu aktualisierenden Elementen aus Rasterform-Designer zusammengefasst werden sollen
    /// </summary>
    public List<RasterformUpdateTypes> RasterformUpdateTypeList = null;

    /// <summary>
    /// Neue Breite (für Verbreitern/Verschmälern)
    /// </summary>
    public ushort? NewFunctionWidth = null;

    /// <summary>
    /// Breitendifferenz (für Verschmälern)
    /// </summary>
    public int? DeltaWidth = null;

    /// <summary>
    /// Gibt den Verschmälerungslook der Änderung an
    /// </summary>
    public ShapeNarrowingLook? NarrowingLook = null;

    /// <summary>
    /// Der aus dem PHX-Muster geparste und glattgestrichene Spezialdatenstock zu gültigen Spezialdatenzeilen eines Bezugs innerhalb des Muster.
    /// </summary>
    [CanBeNull] public IModuleData ModuleData = null;

    /// <summary>
    /// Die Stufenrichtung für Verschmälerung oder Verbreiterung.
    /// </summary>
    public ShapeSteppingDirection? SteppingDirectionForNarrowingOrWidening = null;

    /// <summary>
    /// Die überlappende Verschmälerung.
    /// </summary>
    public ShapeOverlapWidthNarrowing? OverlappingWidthNarrowing = null;

    /// <summary>
    /// Die überlappende Verbreiterung.
    /// </summary>
    public ShapeOverlapWidthWidening? OverlappingWidthWidening = null;
}
