using System.Collections.Generic;
using Phx.Translation;
using Phx.Translation.Pool;

namespace Phx;

/// <summary>
/// Assigns translated text with to string if <see cref="ResourceString.ShowResource"/> is false
/// If ShowResource function is enabled, this structure return the resource name
/// </summary>
public struct ResourceString
{
    /// <summary>
    /// Return normal text or resource name
    /// </summary>
    /// <returns>Return normal text or resource name</returns>
    public override string ToString()
    {
        if (ShowResource)
        {
            return resourceName;
        }

        return text;
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show resource
    /// If ShowResource function is enabled, this structure return the resource name.
    /// <see cref="ResourceString.ToString"/>
    /// </summary>
    public static bool ShowResource { get; set; }

    static ResourceString()
    {
        ShowResource = false;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ResourceString" /> structure.
    /// </summary>
    /// <param name="text">Translated text</param>
    /// <param name="resourceName">Name of the resource item</param>
    public ResourceString(string text, string resourceName)
    {
        this.text = text;
        this.resourceName = resourceName;
    }

    private readonly string resourceName;
    private readonly string text;
}

/// <summary>
/// Translation Database singelton object
/// </summary>
public sealed partial class TranslationDictionary : Dictionary<string, ResourceString>
{
    /// <summary>
    /// Gets or sets the <see cref="ResourceString"/> with the specified key.
    /// </summary>
    /// <value>The <see cref="ResourceString"/></value>
    /// <param name="key">The key.</param>
    /// <returns><see cref="ResourceString"/></returns>
    public new ResourceString this[string key]
    {
        get
        {
            // Locks the dictionary so concurrent readers cannot both add the same missing key,
            // which would throw on the second Add.
            lock (this)
            {
                if (!ContainsKey(key))
                {
                    // A missing key is filled lazily from the resources, so the indexer never
                    // throws for an unknown key; unknown names come back as "#KM " plus the key.
                    Add(key, new ResourceString(TranslationManager.GetCommonText(key), key));
                }

                return base[key];
            }
        }
        set
        {
            // Writes take the getter's lock, so a set cannot race with a lazy fill from the getter.
            lock (this)
            {
                base[key] = value;
            }
        }
    }

    /// <summary>
    /// Does nothing; the dictionary is cleared when the language changes.
    /// </summary>
    public new void Clear()
    {
    }

    /// <summary>
    /// Gets the value associated with the specified key
    /// </summary>
    /// <param name="key">The key of the value to get</param>
    /// <param name="value">When this method returns, contains the value associated with the specified key,
    /// if the key is found; otherwise, the default value for the type of value parameter. This parameter is passed uninitialized</param>
    /// <returns><see cref="true"/> if the object that implements System.Collections.Generic.IDictionary<TKey,TValue> contains
    /// an element with the specified key; otherwise, <see cref="false"/></returns>
    public new bool TryGetValue(string key, out ResourceString value)
    {
        // Fills a missing key like the indexer, under its lock, so this always returns true.
        lock (this)
        {
            if (!ContainsKey(key))
            {
                base.Add(key, new ResourceString(TranslationManager.GetCommonText(key), key));
            }

            return base.TryGetValue(key, out value);
        }
    }

    /// <summary>
    /// Preloads a few common texts; Add throws if any of these keys is already present, so this
    /// runs only on an emptied dictionary.
    /// </summary>
    private void AddStaticCommonData()
    {
        Add("AppTitle", new ResourceString(TranslationManager.GetCommonText("AppTitle"), "AppTitle"));
        Add("MainWindowSupport_PhxAppTitleDescription", new ResourceString(TranslationManager.GetCommonText("MainWindowSupport_PhxAppTitleDescription"), "MainWindowSupport_PhxAppTitleDescription"));
        Add("MainWindowSupport_ProductDetails_CreatePlus", new ResourceString(TranslationManager.GetCommonText("MainWindowSupport_ProductDetails_CreatePlus"), "MainWindowSupport_ProductDetails_CreatePlus"));
    }

    internal TranslationDictionary()
    {
        // Subscribed through the weak event with this instance as target; the dictionary stays
        // subscribed only while it is alive, and the static Translation property keeps it alive.
        TranslationManager.PreviewLanguageChanged += (_, _) =>
        {
            // Clearing and refilling before LanguageChanged fires means listeners read texts in
            // the new language.
            base.Clear();
            AddStaticCommonData();
        };
        AddStaticCommonData();
    }
}
