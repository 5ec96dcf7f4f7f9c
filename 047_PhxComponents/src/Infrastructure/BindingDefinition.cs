namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// Binds an implementation to the assembly that contains it.
    /// </summary>
    internal sealed class BindingDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BindingDefinition"/> class.
        /// </summary>
        /// <param name="implementation"></param>
        /// <param name="assembly"></param>
        public BindingDefinition(string implementation, string assembly)
        {
            // Both values are stored as given, without validation.
            this.Implementation = implementation;
            this.Assembly = assembly;
        }

        public string Implementation { get; private set; }
        /// <summary>
        /// The setter is public, unlike Implementation's, so the assembly can be reassigned after
        /// construction.
        /// </summary>
        public string Assembly { get; set; }
    }

}
