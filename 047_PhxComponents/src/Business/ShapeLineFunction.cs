namespace Phx.Components.Business
{
    /// <summary>
    /// The function of a shape line as its parameters carry it (IShapeLineParameter.LineFunction);
    /// BasicShapeLineFcts derives it from the line function type and, for multi-step lines, the
    /// jag type. WithoutFunction is the value of a line without function.
    /// </summary>
    public enum ShapeLineFunction
    {
        WithoutFunction,
        Narrowing,
        Widen,
        MultiStepNarrowing,
        MultiStepWiden,
        SpikeV,
        SpikeLeft,
        Pleat,
        BindOff,
        Gore
    }
}
