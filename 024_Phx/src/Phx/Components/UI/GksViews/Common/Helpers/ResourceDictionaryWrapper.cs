/*
 * Loads a compiled XAML resource dictionary whose path is derived from the generic type argument,
 * then serves keyed lookups and string key listing through the ResourceDictionaryWrapperBase
 * contract.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
  public class ResourceDictionaryWrapper<T> : ResourceDictionaryWrapperBase
  {
    private const string XamlFileExtension = ".xaml";
    private const string UrlSplitter = "/";
    private const string Component = "component";

    private readonly ResourceDictionary loadedResourceDictionary;

    public ResourceDictionaryWrapper()
    {
      var type = typeof(T);

      var assemblyName = type.Assembly.GetName().Name;
      string newName = type.Assembly.GetName().Name.Replace("Dalranix.Cps", "Phx.Components.UI");

      // Example: assembly A.B with type A.B.Views.Styles gives subAssemblyName /Views/Styles and
      // the URI /A.B;component/Views/Styles.xaml. The dot left over after stripping the namespace
      // prefix becomes the slash after component.
      string subAssemblyName = type.FullName.Replace(newName, string.Empty).Replace(".", "/");

      var url = new StringBuilder();
      url.Append(UrlSplitter);
      url.Append(assemblyName);
      url.Append(";");
      url.Append(Component);
      url.Append(subAssemblyName);
      url.Append(XamlFileExtension);

      var urlString = url.ToString();
      loadedResourceDictionary = Application.LoadComponent(new Uri(urlString, UriKind.Relative)) as ResourceDictionary;

      // A failed cast, such as a XAML root that is not a ResourceDictionary, is reported with the
      // type's full name.
      if (loadedResourceDictionary == null)
      {
        throw new NullReferenceException(string.Format("ResourceDictionary '{0}' konnte nicht geladen werden", type.FullName));
      }
    }

    public override object GetValue(string key)
    {
      // Null or empty keys throw before the dictionary is read.
      if (string.IsNullOrEmpty(key))
      {
        throw new InvalidDataException();
      }
      return loadedResourceDictionary[key];
    }

    public override IEnumerable<string> GetAllKeys()
    {
      // Non-string keys, such as type keys, are skipped.
      return loadedResourceDictionary.Keys.OfType<string>();
    }
  }
}
