/*
 * Error codes numbered 0 to 8; NoError is 0, so default(JacquardErrorState) means no error.
 */
namespace Phx.Components.Business
{
    public enum JacquardErrorState
    {
        NoError,
        NoKnittingElement,
        MinimumColors,
        MaximumColors,
        AnyMultiSystemColor,
        MainAndSubColors,
        NoWorkingArea,
        WorkingAreaInMultipleRegions,
        UndefinedError
    }
}
