namespace Phx.Components.Business.DataObject.ExtensionMethods
{
    /// <summary>
    /// Written from its caller (no file held it): the drag and drop data format under which a
    /// pattern project group (<see cref="IPatternProjectGroupDescriptor"/>) travels, the format name
    /// every drop target of the code tests for.
    /// </summary>
    public static class IPatternProjectGroupDescriptorExtensions
    {
        public const string FormatTypeString = "PatternProjectGroupDescriptor";
    }
}
