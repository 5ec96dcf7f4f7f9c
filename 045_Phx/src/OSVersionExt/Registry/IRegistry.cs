/*
 * Abstracts reading one named value under a key, given a fallback default.
 */
namespace OSVersionExt.Registry
{
    public interface IRegistry
    {
        object GetValue(string keyName, string valueName, object defaultValue);
    }
}
