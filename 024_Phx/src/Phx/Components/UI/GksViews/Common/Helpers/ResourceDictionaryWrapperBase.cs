/*
 * Abstract contract for keyed resource lookup and key listing, implemented by
 * ResourceDictionaryWrapper.
 */
using System.Collections.Generic;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
  public abstract class ResourceDictionaryWrapperBase
  {
    public abstract object GetValue(string key);

    public abstract IEnumerable<string> GetAllKeys();
  }
}
