/*
 * Outcome codes; Success is 0, so default(ImageToPatternElementResult) reads as Success.
 */
namespace Phx.Components.Business
{
    public enum ImageToPatternElementResult
    {
        Success,
        FileError,
        ToManyColors,
        TemplateLoadError
    }
}
