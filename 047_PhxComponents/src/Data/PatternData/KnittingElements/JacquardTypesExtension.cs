/*
 * Maps each JacquardTypes value onto its jacquard counterpart in ModuleSubTypes, as an extension
 * method so a caller can turn a jacquard value into a knitting element subtype with one call.
 */
namespace Phx.Components.Data.PatternData.KnittingElements
{
    public static class JacquardTypesExtension
    {
        public static ModuleSubTypes ConvertToKnittingElementSubTypes(this JacquardTypes jacquardTypes)
        {
            // Starting at Undefined means any JacquardTypes value the switch does not list, such
            // as an integer cast to the enum, falls through and returns Undefined instead of
            // throwing.
            ModuleSubTypes result = ModuleSubTypes.Undefined;

            switch (jacquardTypes)
            {
                // Undefined gives the same result as the starting value, so listing it changes
                // nothing.
                case JacquardTypes.Undefined:
                    result = ModuleSubTypes.Undefined;
                    break;
                case JacquardTypes.Empty:
                    result = ModuleSubTypes.JacquardEmpty;
                    break;
                case JacquardTypes.NetFull:
                    result = ModuleSubTypes.JacquardNetFull;
                    break;
                case JacquardTypes.Net1x1:
                    result = ModuleSubTypes.JacquardNet1x1;
                    break;
                case JacquardTypes.Net1x2:
                    result = ModuleSubTypes.JacquardNet1x2;
                    break;
                case JacquardTypes.Net1x3:
                    result = ModuleSubTypes.JacquardNet1x3;
                    break;
                case JacquardTypes.Net1x4:
                    result = ModuleSubTypes.JacquardNet1x4;
                    break;
                case JacquardTypes.StripeTwill:
                    result = ModuleSubTypes.JacquardStripeTwill;
                    break;
            }
            // Every case leaves through this single return.
            return result;
        }
    }
}
