namespace Phx.Components.Data.PatternData.PatternProject;

/// <summary>
/// FancyStitchMode values are implicit from 0.
/// </summary>
public enum FancyStitchMode
{
    InFrontOfBasicColor,
    BehindBasicColor,
    NotDistinguish
}

/// <summary>
/// Values are implicit from 0; Design exists for undo to detect design changes, so keep it even
/// though nothing here creates it.
/// </summary>
public enum PatternProjectKind
{
    Pattern,
    PatternKw,
    LineShapes,
    LineShapesKw,
    GradingShapes,
    RasterForms,
    KnittingElement,
    ColorArrangement,
    ModuleArrangement,

    PatternElement,
    Design, // gibt es nicht in c#-code, wird aber bei Undo verwendet, um zu erkennen, dass das Design geändert wurde!
    McJacquard,
}
