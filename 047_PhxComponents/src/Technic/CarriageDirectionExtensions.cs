/*
 * Translates carriage direction instructions between three forms: the control-data form, the
 * CarriageDirection enum and the three-state CarriageDirectionForExpand used during expansion.
 * Each YCA variant collapses to the same left or right value as its plain counterpart. The YCA
 * property therefore travels separately through IsYCA or IsYCACarriageDirection, and
 * ToCarriageDirectionEnum with isYCA combines the two again. An Auto setting is treated as having
 * no declared direction.
 */
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    /// <summary>
    /// This extension is tied to Yarn carrier and returns carriage direction values.
    /// </summary>
    internal static class CarriageDirectionExtensions
    {
        /// <summary>
        /// Auto wins over any stored instruction and yields unknown. A missing or unlisted
        /// instruction also falls through to unknown.
        /// </summary>
        internal static CarriageDirectionForExpand ToCarriageDirection(this IControlDataCarriageDirection carDir)
        {
            if (carDir.IsAuto)
                return CarriageDirectionForExpand.unknown;

            if (carDir.CarriageDirectionInstruction == CarriageDirection.LeftToRight || carDir.CarriageDirectionInstruction == CarriageDirection.LeftToRightYCA)
                return CarriageDirectionForExpand.toTheRight;

            if (carDir.CarriageDirectionInstruction == CarriageDirection.RightToLeft || carDir.CarriageDirectionInstruction == CarriageDirection.RightToLeftYCA)
                return CarriageDirectionForExpand.toTheLeft;

            return CarriageDirectionForExpand.unknown;
        }

        /// <summary>
        /// Auto is never YCA. Only the two plain directions give false. An unset instruction and
        /// any enum value not listed in the switch give true.
        /// </summary>
        internal static bool IsYCA(this IControlDataCarriageDirection carDir)
        {
            if (carDir.IsAuto)
            {
                return false;
            }

            if (carDir.CarriageDirectionInstruction == null)
                return true;

            switch (carDir.CarriageDirectionInstruction)
            {
                case CarriageDirection.RightToLeft:
                case CarriageDirection.LeftToRight:
                    return false;

                case CarriageDirection.RightToLeftYCA:
                case CarriageDirection.LeftToRightYCA:
                // case CarriageDirection.YCAToTheLeftWithPause: (other version)
                // case CarriageDirection.YCAToTheRightWithPause: (other version)
                    return true;
            }

            return true;

        }

        /// <summary>
        /// Discriminate values from Auto and what is declared in Dalranix Language.
        /// </summary>
        internal static CarriageDirection? ToCarriageDirectionEnum(this IControlDataCarriageDirection carDir)
        {
            // Auto returns null even when an instruction is stored, so a null result here means
            // either Auto or no instruction.
            if (carDir.IsAuto)
                return null;

            return carDir.CarriageDirectionInstruction;
        }

        /// <summary>
        /// Converts the expanded direction back to a carriage direction instruction.
        /// </summary>
        internal static CarriageDirection? ToCarriageDirectionEnum(this CarriageDirectionForExpand carDir, bool isYCA)
        {
            // This is the inverse of ToCarriageDirection. For example, toTheLeft with isYCA true
            // gives RightToLeftYCA, which maps back to toTheLeft. Unknown, or any value outside
            // the three, gives null and ignores isYCA.
            switch (carDir)
            {
                case CarriageDirectionForExpand.unknown:
                    return null;
                case CarriageDirectionForExpand.toTheLeft:
                    if (isYCA)
                    {
                        return CarriageDirection.RightToLeftYCA;
                    }
                    else
                    {
                        return CarriageDirection.RightToLeft;
                    }

                case CarriageDirectionForExpand.toTheRight:
                    if (isYCA)
                    {
                        return CarriageDirection.LeftToRightYCA;
                    }
                    else
                    {
                        return CarriageDirection.LeftToRight;
                    }
            }
            return null;
        }

        /// <summary>
        /// Only the direction survives, so LeftToRightYCA and LeftToRight both give toTheRight. Any
        /// other value gives unknown.
        /// </summary>
        internal static CarriageDirectionForExpand ToCarriageDirection(this CarriageDirection carDir)
        {
            if (carDir == CarriageDirection.LeftToRight || carDir == CarriageDirection.LeftToRightYCA)
                return CarriageDirectionForExpand.toTheRight;

            if (carDir == CarriageDirection.RightToLeft || carDir == CarriageDirection.RightToLeftYCA)
                return CarriageDirectionForExpand.toTheLeft;

            return CarriageDirectionForExpand.unknown;
        }

        /// <summary>
        /// Null gives unknown, the same result as an unlisted enum value.
        /// </summary>
        internal static CarriageDirectionForExpand ToCarriageDirection(this CarriageDirection? carDir)
        {
            if (carDir == null)
                return CarriageDirectionForExpand.unknown;

            return carDir.Value.ToCarriageDirection();
        }

        /// <summary>
        /// Unlike IsYCA, this does not look at IsAuto, and an unset instruction gives false.
        /// </summary>
        internal static bool IsYCACarriageDirection(this IControlDataCarriageDirection carDir)
        {
            if (carDir.CarriageDirectionInstruction==null)
                return false;

            return carDir.CarriageDirectionInstruction.Value.IsYCACarriageDirection();
        }

        /// <summary>
        /// Values outside the four listed cases give false.
        /// </summary>
        internal static bool IsYCACarriageDirection(this CarriageDirection carDir)
        {
            switch (carDir)
            {
                case CarriageDirection.RightToLeft:
                case CarriageDirection.LeftToRight:
                    return false;
                case CarriageDirection.RightToLeftYCA:
                case CarriageDirection.LeftToRightYCA:
                // case CarriageDirection.YCAToTheRightWithPause: (other version)
                    return true;

            }

            return false;

        }

        /// <summary>
        /// Unknown has no opposite and stays unknown. toTheLeft becomes toTheRight, and every other
        /// value, including toTheRight, becomes toTheLeft.
        /// </summary>
        internal static CarriageDirectionForExpand Oposite(this CarriageDirectionForExpand carDir)
        {
            if (carDir == CarriageDirectionForExpand.unknown)
                return CarriageDirectionForExpand.unknown;

            if (carDir == CarriageDirectionForExpand.toTheLeft)
                return CarriageDirectionForExpand.toTheRight;

            return CarriageDirectionForExpand.toTheLeft;
        }
    }
}
