namespace Phx.Components.UI.BasicControls.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Represents a ResourceDictionary which contains reused values
    /// </summary>
    /// <seealso cref="System.Windows.ResourceDictionary" />
    public class SharedResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// The shared dictionaries
        /// </summary>
        private static readonly Dictionary<Uri, ResourceDictionary> SharedDictionaries =
            new Dictionary<Uri, ResourceDictionary>();

        /// <summary>
        /// The source URI
        /// </summary>
        private Uri sourceUri;

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedResourceDictionary"/> class.
        /// </summary>
        /// <param name="uri">
        /// The URI.
        /// </param>
        public SharedResourceDictionary(string uri)
        {
            // The URI must be absolute, since the single-argument Uri constructor does not accept
            // relative paths.
            this.Source = new Uri(uri);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedResourceDictionary"/> class.
        /// </summary>
        public SharedResourceDictionary()
        {
        }

        /// <summary>
        /// Gets or sets the Source of the ResourceDictionary.
        /// </summary>
        public new Uri Source
        {
            get => this.sourceUri;

            set
            {
                this.sourceUri = value;
                // The first dictionary set to a URI loads it and is cached for the process; later
                // ones merge that same instance instead of parsing the XAML again.
                if (!SharedDictionaries.ContainsKey(value))
                {
                    // Cached entries are never removed, so loaded dictionaries live as long as the
                    // process.
                    base.Source = value;
                    SharedDictionaries.Add(value, this);
                }
                else
                {
                    // Sharing one instance means a change made through any user is seen by all of
                    // them.
                    this.MergedDictionaries.Add(SharedDictionaries[value]);
                }
            }
        }
    }
}
