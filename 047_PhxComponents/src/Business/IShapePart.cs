namespace Phx.Components.Business
{
    /// <summary>
    /// A part of a shape line: a single line object or a group of them.
    /// </summary>
    public interface IShapePart
    {
    }
}
