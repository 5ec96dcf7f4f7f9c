/*
 * Settable holder for a named float value with its minimum, maximum and integer flag.
 */
namespace Phx.Components.Native
{
    public class TestValueCli
    {
		public float Value { get; set; }
        public string Name { get; set; }        
		public float MinValue { get; set; }
		public float MaxValue { get; set; }
        public bool LogicInteger { get; set; }
    }
}
