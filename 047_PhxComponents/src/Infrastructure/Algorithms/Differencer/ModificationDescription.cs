/*
 * Holds one step of a diff trace, an edit kind and its value, and renders it as a prefixed line.
 */
namespace Phx.Components.Infrastructure.Algorithms.Differencer
{
    /// <summary>
    /// Describes a single modification of a difference trace
    /// </summary>
    public class ModificationDescription<T>
    {
        public enum KindOfModification { Keep = 1, Remove = 2, Insert = 3, ChangeTo = 4 };
        public KindOfModification Kind;
        public T Value;

        public ModificationDescription(KindOfModification kind, T value)
        {
            this.Kind = kind;
            this.Value = value;
        }

        /// <summary>
        /// Indexed by the enum value; the named kinds start at 1, so index 0 matches none of them.
        /// </summary>
        static readonly string[] modText = { "", "  ", "- ", "+ ", "* " }; 

        public override string ToString()
        {
            return modText[(int)Kind] + Value.ToString();
        }


    }
}
