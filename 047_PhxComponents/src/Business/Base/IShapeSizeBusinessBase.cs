namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Shape size operations; the callers reach them through the editing-mode interfaces
    /// (IShapeSizeBusinessForGrading, IShapeSizeBusinessForLineShape).
    /// </summary>
    public interface IShapeSizeBusinessBase : IShapingBusinessBase
    {
    }
}
