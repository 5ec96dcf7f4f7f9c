/*
 * Four start kinds numbered 0 to 3; default(KwStartTubeKind) is Tube.
 */
namespace Phx.Components.Business
{
    public enum KwStartTubeKind
    {
        Tube,
        FrontOpening,
        RearOpening,
        ShortTube
    }
}
