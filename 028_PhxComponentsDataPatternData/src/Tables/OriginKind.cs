namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Defines the origin of a shape element
    /// </summary>
    public enum OriginKind
    {
        /// <summary>
        /// Values are implicit, 0 to 2, and None is the default of an unset field.
        /// </summary>
        None,
        BaseElement,
        AdditionlShapeElement,
    }
}
