/*
 * Setup element that adds one double value to SetupElementBase.
 */
namespace SetupAccess.SetupData
{
    public class MSECElement : SetupElementBase
    {
        public double Value { get; set; }
    }
}
