namespace Phx.Components.UI.BasicControls.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;

    /// <summary>
    /// Das ist eine <see cref="ResourceDictionary"/> Wrapper Klasse.
    /// </summary>
    /// <typeparam name="T">
    /// Der Type einer Klasse der im ResourceDictionary verwendet wird.
    /// </typeparam>
    /// <example>
    /// <code>
    /// // Folgendes Codebeispiel zeigt die Verwendung dieser Hilfsklasse.
    ///
    /// // Es wird ein neues ResourceDictionaryWrapper angelegt.
    /// // Der benötigte Type ist die Klasse 'UserControl1'.
    /// // Der Pfad zu dieser Klasse kann beim Konstruktor angegeben werden.
    /// // Der Pfad muss 'UserControl1' beinhalten.
    /// // Wird kein Pfad übergeben, wird der Pfad anhand des Klassentype gebildet.
    /// ResourceDictionaryWrapper&lt;UserControl1&gt; tmp = new ResourceDictionaryWrapper&lt;UserControl1&gt;();
    ///
    /// // Werte aus dem Wrapper holen.
    /// object tmpValue = tmp.GetValue("SomeKeyFromTheResourceDictionary");
    /// </code>
    /// </example>
    public class ResourceDictionaryWrapper<T>
    {
        /// <summary>
        /// The component
        /// </summary>
        private const string Component = "component";

        /// <summary>
        /// The URL splitter
        /// </summary>
        private const string UrlSplitter = "/";

        private const string XamlFileExtension = ".xaml";

        /// <summary>
        /// Das geladene ResourceDictionary
        /// </summary>
        private ResourceDictionary loadedResourceDictionary;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ResourceDictionaryWrapper{T}"/> class.
        /// </summary>
        public ResourceDictionaryWrapper()
        {
            // Builds a pack-style path from the type name, for example
            // "/Asm;component/Sub/Folder/Control.xaml" when the full name starts with the adjusted
            // assembly name.
            var type = typeof(T);
            var assemblyName = type.Assembly.GetName().Name;
            // The assembly name with the "Dalranix.Cps" part replaced is what is stripped from the
            // front of the type name, leaving the folder path under the assembly root.
            var compAssemblyMask = type.Assembly.GetName().Name.Replace("Dalranix.Cps", "Phx.Components.UI");

            var relativePath = type.FullName.Replace(compAssemblyMask, string.Empty);
            // Namespace dots become folder separators, so the XAML file must sit in a folder
            // matching the class namespace.
            relativePath = relativePath.Replace(".", UrlSplitter);

            var stringBuilder = new StringBuilder();

            stringBuilder.Append(UrlSplitter);
            stringBuilder.Append(assemblyName);
            stringBuilder.Append(";");
            stringBuilder.Append(Component);
            stringBuilder.Append(relativePath);
            stringBuilder.Append(XamlFileExtension);

            var resourceUrl = stringBuilder.ToString();

            this.LoadResourceDictionary(resourceUrl);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceDictionaryWrapper{T}"/> class.
        /// </summary>
        /// <param name="resourceDictionaryUrl">
        /// Der Pfad zum ResourceDictionary.
        /// </param>
        public ResourceDictionaryWrapper(string resourceDictionaryUrl)
        {
            this.LoadResourceDictionary(resourceDictionaryUrl);
        }

        /// <summary>
        /// Gibt alle Key's aus der Resource zurück.
        /// </summary>
        /// <returns>
        /// Eine aufzählbare Liste der Key's.
        /// </returns>
        public IEnumerable<string> GetAllKeys()
        {
            // Only string keys are listed; entries keyed by types or other objects are left out.
            return this.loadedResourceDictionary.Keys.OfType<string>();
        }

        /// <summary>
        /// Returns a value for the passed key
        /// </summary>
        /// <param name="key">
        /// The key for the value which should be returned.
        /// </param>
        /// <returns>
        /// Returns the value of the passed key in the resource.
        /// </returns>
        public object GetValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                // Null or empty keys are rejected before the lookup; a missing key gives null from
                // the dictionary.
                throw new InvalidDataException();
            }

            return this.loadedResourceDictionary[key];
        }

        /// <summary>
        /// Lädt das <see cref="ResourceDictionary"/>
        /// </summary>
        /// <param name="resourceDictionaryUrl">
        /// Der Pfad zum ResourceDictionary.
        /// </param>
        private void LoadResourceDictionary(string resourceDictionaryUrl)
        {
            // Any XAML that does not have a ResourceDictionary as its root ends up here as null
            // and is reported below.
            this.loadedResourceDictionary =
                Application.LoadComponent(new Uri(resourceDictionaryUrl, UriKind.RelativeOrAbsolute))
                as ResourceDictionary;

            if (this.loadedResourceDictionary == null)
            {
                throw new NullReferenceException("ResourceDictionary '" + typeof(T).FullName + "' konnte nicht geladen werden");
            }
        }
    }
}
