using System.Diagnostics;

namespace Phx.Components.Business.Importers.M1Import
{
    /// <summary>
    /// An integer held by reference: elements placed relative to one anchor share the same
    /// instance, so setting <see cref="Value"/> moves all of them. The name only tells the anchors
    /// apart while debugging.
    /// </summary>
    [DebuggerDisplay("{name} = {Value}")]
    internal sealed class RefInt
    {
        private readonly string name;

        public RefInt(string name)
        {
            this.name = name;
        }

        public int Value { get; set; }
    }
}
