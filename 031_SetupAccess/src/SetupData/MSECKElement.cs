/*
 * Setup element that adds a double value and an integer row count to SetupElementBase.
 */
namespace SetupAccess.SetupData
{
    public class MSECKElement : SetupElementBase
    {
        public double Value { get; set; }

        public int Rows { get; set; }
    }
}
