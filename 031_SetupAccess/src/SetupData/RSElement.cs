/*
 * Setup element that adds one integer value to SetupElementBase.
 */
namespace SetupAccess.SetupData
{
    public class RSElement : SetupElementBase
    {
        public int Value { get; set; }
    }
}
