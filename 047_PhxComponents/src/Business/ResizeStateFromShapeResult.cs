namespace Phx.Components.Business
{
    /// <summary>
    /// Outcome of IResizeStateFromShape.Resize: the design state was big enough already, was
    /// resized to hold the form, or the user cancelled the resizing.
    /// </summary>
    public enum ResizeStateFromShapeResult
    {
        NoResizingRequired,
        ResizeSucessfull,
        ResizingCanceled,
    }
}
