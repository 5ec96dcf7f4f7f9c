/*
 * Two data classes with identical members: a named float Value with MinValue and MaxValue bounds
 * and a LogicInteger flag, all plain auto-properties; nothing keeps Value within the bounds.
 */
using Newtonsoft.Json;

namespace Phx.Components.Native
{
    public class TestValueYcDebugView
    {
        public float Value { get; set; }

        public string Name { get; set; }

        public float MinValue { get; set; }

        public float MaxValue { get; set; }

        public bool LogicInteger { get; set; }
    }

    public class TestValueYcView
    {
        public float Value { get; set; }

        public string Name { get; set; }

        public float MinValue { get; set; }

        public float MaxValue { get; set; }

        public bool LogicInteger { get; set; }
    }
}
