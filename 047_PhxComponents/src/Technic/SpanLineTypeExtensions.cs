/*
 * Classifies span link types by direction and maps each type to a display name. NextLeft and
 * NextRight each test whether a value is one of four enumeration values, and Name looks up a
 * string by the enum's integer value.
 */
using Phx.Infrastructure.Datastructures;

namespace Phx.Components.Technic
{
    public static class SpanLineTypeExtensions
    {
        public static bool NextLeft(this SpanLinkType lt)
        {
            return lt == SpanLinkType.connectNextLeftNormal || lt == SpanLinkType.connectNextLeftInsideConnectionModule || lt == SpanLinkType.connectNextLeftLeavingConnectionModule || lt == SpanLinkType.connectNextLeftEnteringConnectionModule;
        }

        public static bool NextRight(this SpanLinkType lt)
        {
            return lt == SpanLinkType.connectNextRightNormal || lt == SpanLinkType.connectNextRightInsideConnectionModule || lt == SpanLinkType.connectNextRightLeavingConnectionModule || lt == SpanLinkType.connectNextRightEnteringConnectionModule;
        }

        /// <summary>
        /// Indexed by the integer value of a SpanLinkType, so entry 0 answers for value 0. The
        /// table has 15 entries, and Name throws IndexOutOfRangeException for any value outside 0
        /// to 14.
        /// </summary>
        static string[] linkTypeNames =
        { "InvalidLinkType",
          "ConnectToLeft",
          "ConnectToLeftInsideConnectionModule",
          "ConnectToLeftEnteringConnectionModule",
          "ConnectToLeftLeavingConnectionModule",
          "ConnectToRight",
          "ConnectToRightInsideConnectionModule",
          "ConnectToRightEnteringConnectionModule",
          "ConnectToRightLeavingConnectionModule",
          "KnitOutToTheLeft",
          "KnitOutToTheRight",
          "KnitInFromTheLeft",
          "KnitInFromTheRight",
          "ConnectNextYarnAreaLeft",
          "ConnectNextYarnAreaRight"
        };


        public static string Name(this SpanLinkType lt)
        {
            return linkTypeNames[(int)lt];
        }

    }
}
