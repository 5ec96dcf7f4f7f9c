/*
 * Stores application settings as values under the current user's registry and lets callers watch
 * keys for changes made by any process. Two locations exist, a shared Storage key and a subkey for
 * the current release line, and every read and write picks one through its isVersionIndependend
 * flag. Typed GetValue/SetValue overloads turn each type into a registry string or DWORD and back,
 * falling back to the caller's default when the key, value or text is unusable. Register records a
 * baseline value and a callback per key, and the constructor starts two registry monitors whose
 * handlers re-read every watched key and post callbacks for changed ones to the UI dispatcher.
 */
using JetBrains.Annotations;
using Microsoft.Win32;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace Phx.Components.Data
{
  public partial class InterprocessData : IInterProcessData
  {
    /// <summary>
    /// Holds the combined callback delegate for each watched key; Unregister drops the entry once
    /// its invocation list is empty, so a present entry always has at least one callback.
    /// </summary>
    private readonly Dictionary<InterProcessDataKey, Delegate> responseTable = new Dictionary<InterProcessDataKey, Delegate>();

    /// <summary>
    /// Last value seen for each watched key, the baseline the change handlers compare against; its
    /// keys follow responseTable, since Unregister removes the cache entry when the key has no
    /// callbacks left.
    /// </summary>
    private readonly Dictionary<InterProcessDataKey, string> cachedValuesofWatcher = new Dictionary<InterProcessDataKey, string>();

    #region Construction

    public InterprocessData()
    {
      // Creating the release-line subkey also creates the shared Storage key above it, so both
      // OpenSubKey calls below find existing keys on a first run.
      RegistryKey registryKeyCommon = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(false));

      registryKeyCommon?.Close();

      var registryKeyUserVi = Registry.CurrentUser.OpenSubKey(this.GetRegistryPath(true));

      this.monitorVersionIndepended = new RegistryMonitor(registryKeyUserVi);
      this.monitorVersionIndepended.RegChanged += this.OnRegistryChangedVersionIndepended;
      this.monitorVersionIndepended.Start();

      var registryKeyUserVd = Registry.CurrentUser.OpenSubKey(this.GetRegistryPath(false));

      this.monitorVersionDepended = new RegistryMonitor(registryKeyUserVd);
      this.monitorVersionDepended.RegChanged += this.OnRegistryChangedVersionDepended;
      this.monitorVersionDepended.Start();
    }

    #endregion Construction

    #region interface IInterProcessData
    public string ApplicationName
    {
      get
      {
        return "CREATEPLUS";
      }
    }

    #region privat methods

    /// <summary>
    /// Builds the path relative to HKEY_CURRENT_USER, for example ...\CREATEPLUS\Storage for shared
    /// values and ...\CREATEPLUS\Storage\&lt;ReleaseLine&gt; for values of the current release
    /// line.
    /// </summary>
    private string GetRegistryPath(bool isVersionIndependend)
    {
      if (isVersionIndependend)
        return $"SOFTWARE\\Dalranix\\{this.ApplicationName}\\Storage";
      else
        return $"SOFTWARE\\Dalranix\\{this.ApplicationName}\\Storage\\{Phx.Version.ReleaseLine}";
    }

    /// <summary>
    /// Uses CreateSubKey, so checking for a value also creates the key if it is missing; names are
    /// matched as exact strings against key.ToString().
    /// </summary>
    private bool ExistsValue(InterProcessDataKey key, bool isVersionIndependend)
    {
      bool result = false;
      RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(isVersionIndependend));

      if (registryKey != null)
      {
        result = registryKey.GetValueNames().Any(name => name == key.ToString());
        registryKey.Close();
      }

      return result;
    }

    private void Register(InterProcessDataKey key, Action<InterProcessDataKey> callback)
    {
      // The current value becomes the baseline a later registry change is compared to.
      string val = this.GetValueFromNode(key);

      // A second registration for the same key keeps the existing baseline, so a change that is
      // not yet reported is not lost.
      if (!this.cachedValuesofWatcher.ContainsKey(key))
      {
        this.cachedValuesofWatcher[key] = val;
      }

      if (this.responseTable.ContainsKey(key))
      {
        // Delegate.Combine appends the callback; registering the same callback twice makes it run
        // twice per change.
        this.responseTable[key] = Delegate.Combine(this.responseTable[key], callback);
      }
      else
      {
        this.responseTable[key] = callback;
      }
    }

    /// <summary>
    /// The key must already be registered: the dictionary indexer throws KeyNotFoundException
    /// otherwise.
    /// </summary>
    private void Unregister(InterProcessDataKey key, [NotNull] Action<InterProcessDataKey> callback)
    {
      this.responseTable[key] = Delegate.Remove(this.responseTable[key], callback);

      // Delegate.Remove returns null when the last callback goes, which the null checks turn into
      // a count of zero.
      if ((this.responseTable[key]?.GetInvocationList().Length ?? 0) == 0)
      {
        this.responseTable.Remove(key);
      }

      if (!this.responseTable.ContainsKey(key))
      {
        this.cachedValuesofWatcher.Remove(key);
      }
    }

    /// <summary>
    /// Shared-key change handler; it re-reads every watched key, not only those under the changed
    /// key, and notifies only those whose value differs from the cache.
    /// </summary>
    private void OnRegistryChangedVersionIndepended(object sender, EventArgs e)
    {
      // ToList takes a snapshot because the loop writes to cachedValuesofWatcher, and changing a
      // dictionary while enumerating it throws.
      foreach (var keyValuePair in this.cachedValuesofWatcher.ToList())
      {
        string result = this.GetValueFromNode(keyValuePair.Key);

        if (result != keyValuePair.Value)
        {
          // The cache is updated before dispatching, so a repeated event for the same value does
          // not notify again; with no UIDispatcher the value is still absorbed without a callback.
          this.cachedValuesofWatcher[keyValuePair.Key] = result;
          Delegate response = this.responseTable[keyValuePair.Key];
          ApplicationSettings.UIDispatcher?.BeginInvoke(response, keyValuePair.Key);
        }
      }
    }

    /// <summary>
    /// Same comparison as the shared-key handler, triggered by the release-line monitor.
    /// </summary>
    private void OnRegistryChangedVersionDepended(object sender, EventArgs e)
    {
      foreach (var keyValuePair in this.cachedValuesofWatcher.ToList())
      {
        string result = this.GetValueFromNode(keyValuePair.Key);

        if (result != keyValuePair.Value)
        {
          this.cachedValuesofWatcher[keyValuePair.Key] = result;
          Delegate response = this.responseTable[keyValuePair.Key];
          ApplicationSettings.UIDispatcher?.BeginInvoke(response, keyValuePair.Key);
        }
      }
    }

    /// <summary>
    /// A missing key returns defaultValue as given, even null; a missing value under an existing
    /// key returns defaultValue or the empty string when it is null.
    /// </summary>
    private string GetValue(InterProcessDataKey key, bool isVersionIndependend, string defaultValue)
    {
      RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(this.GetRegistryPath(isVersionIndependend));

      if (registryKey != null)
      {
        return (string)registryKey.GetValue(key.ToString(), defaultValue ?? string.Empty);
      }

      return defaultValue;
    }

    /// <summary>
    /// Integers are stored as text (see the int SetValue); text that does not parse, such as "abc",
    /// yields defaultValue.
    /// </summary>
    private int GetValue(InterProcessDataKey key, bool isVersionIndependend, int defaultValue)
    {
      RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(this.GetRegistryPath(isVersionIndependend));
      int result;

      if (registryKey != null && int.TryParse((string)registryKey.GetValue(key.ToString(), defaultValue.ToString()), out result))
      {
        return result;
      }

      return defaultValue;
    }

    /// <summary>
    /// Booleans are stored as DWORD 1 or 0; 2 marks a missing value, so 1 gives true, 0 gives false
    /// and a missing value gives defaultValue.
    /// </summary>
    private bool GetValue(InterProcessDataKey key, bool isVersionIndependend, bool defaultValue)
    {
      RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(this.GetRegistryPath(isVersionIndependend));

      if (registryKey != null)
      {
        int res = (int)registryKey.GetValue(key.ToString(), 2);

        if (res < 2)
          return res == 1;
      }

      return defaultValue;
    }

    private Guid GetValue(InterProcessDataKey key, bool isVersionIndependend, Guid defaultValue)
    {
      RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(this.GetRegistryPath(isVersionIndependend));
      Guid result;

      if (registryKey != null && Guid.TryParse((string)registryKey.GetValue(key.ToString(), defaultValue.ToString()), out result))
      {
        return result;
      }

      return defaultValue;
    }

    /// <summary>
    /// Written and read with the invariant culture; only a decimal point and a leading sign are
    /// allowed, so text such as "1E+20" or "1,000" does not parse and yields defaultValue.
    /// </summary>
    private double GetValue(InterProcessDataKey key, bool isVersionIndependend, double defaultValue)
    {
      RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(this.GetRegistryPath(isVersionIndependend));

      double result;

      if (registryKey != null && double.TryParse((string)registryKey.GetValue(key.ToString(), defaultValue.ToString(NumberFormatInfo.InvariantInfo)),
        NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, NumberFormatInfo.InvariantInfo, out result))
      {
        return result;
      }

      return defaultValue;
    }

    private Int32Rect GetValue(InterProcessDataKey key, bool isVersionIndependend, Int32Rect defaultValue)
    {
      RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(this.GetRegistryPath(isVersionIndependend));

      if (registryKey != null)
      {
        // Semicolons are swapped for commas as in the Int32Rect SetValue, giving text such as
        // "10,20,300,200" for X, Y, width and height, which Int32Rect.Parse reads.
        string str = (string)registryKey.GetValue(key.ToString(), defaultValue.ToString().Replace(";", ","));

        try
        {
          Int32Rect result = Int32Rect.Parse(str);
          return result;
        }
        catch
        {
        }
      }

      return defaultValue;
    }

    private WindowState GetValue(InterProcessDataKey key, bool isVersionIndependend, WindowState defaultValue)
    {
      RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(this.GetRegistryPath(isVersionIndependend));
      WindowState result;

      if (registryKey != null && Enum.TryParse((string)registryKey.GetValue(key.ToString(), defaultValue.ToString()), out result))
      {
        return result;
      }

      return defaultValue;
    }

    private DataColor GetValue(InterProcessDataKey key, bool isVersionIndependend, DataColor defaultValue)
    {
      RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(this.GetRegistryPath(isVersionIndependend));

      if (registryKey != null)
      {
        // Colors are stored as the ToHex text; any exception from the DataColor constructor on bad
        // text is swallowed and defaultValue returned.
        string str = (string)registryKey.GetValue(key.ToString(), defaultValue?.ToHex() ?? string.Empty);

        try
        {
          DataColor result = new DataColor(str);
          return result;
        }
        catch
        {
        }
      }

      return defaultValue;
    }

    private Position<double> GetValue(InterProcessDataKey key, bool isVersionIndependend, Position<double> defaultValue)
    {
      RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(this.GetRegistryPath(isVersionIndependend));
      Position<double> result;

      if (registryKey != null && Position<double>.TryParse((string)registryKey.GetValue(key.ToString(), defaultValue.ToString()), out result))
      {
        return result;
      }

      return defaultValue;
    }

    private XElement GetValue(InterProcessDataKey key, bool isVersionIndependend, XElement defaultValue)
    {
      RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(this.GetRegistryPath(isVersionIndependend));

      if (registryKey != null)
      {
        // "EMPTY" stands for a missing value; stored content is Base64 of the UTF-8 XML text.
        string source = (string)registryKey.GetValue(key.ToString(), "EMPTY");

        if (source != "EMPTY")
        {
          try
          {
            // A stored empty string, written for a null element, decodes to empty text,
            // XElement.Parse throws and defaultValue is returned.
            source = Encoding.UTF8.GetString(System.Convert.FromBase64String(source));
            XElement xelement = XElement.Parse(source);
            return xelement;
          }
          catch
          {
          }
        }
      }

      return defaultValue;
    }

    private void SetValue(InterProcessDataKey key, bool value, bool isVersionIndependend)
    {
      // Writes an int, which the registry stores as a DWORD, matching the (int) cast in the bool
      // reader.
      RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(isVersionIndependend));

      var v = value ? 1 : 0;
      registryKey?.SetValue(key.ToString(), v);
    }

    private void SetValue(InterProcessDataKey key, Guid value, bool isVersionIndependend)
    {
      RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(isVersionIndependend));
      registryKey?.SetValue(key.ToString(), value.ToString());
    }

    private void SetValue(InterProcessDataKey key, int value, bool isVersionIndependend)
    {
      RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(isVersionIndependend));
      // Stored as text, not as a DWORD, which the int reader parses back.
      registryKey?.SetValue(key.ToString(), value.ToString());
    }

    private void SetValue(InterProcessDataKey key, string value, bool isVersionIndependend)
    {
      RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(isVersionIndependend));
      registryKey?.SetValue(key.ToString(), value ?? string.Empty);
    }

    private void SetValue(InterProcessDataKey key, XElement value, bool isVersionIndependend)
    {
      if (value == null)
      {
        RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(isVersionIndependend));
        registryKey?.SetValue(key.ToString(), string.Empty);
      }
      else
      {
        RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(isVersionIndependend));
        // Base64 keeps the XML as a single plain string value.
        registryKey?.SetValue(key.ToString(), System.Convert.ToBase64String(Encoding.UTF8.GetBytes(value.ToString())));
      }
    }

    private void SetValue(InterProcessDataKey key, Position<double> value, bool isVersionIndependend)
    {
      RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(isVersionIndependend));
      registryKey?.SetValue(key.ToString(), value.ToString());
    }

    private void SetValue(InterProcessDataKey key, Int32Rect value, bool isVersionIndependend)
    {
      RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(isVersionIndependend));
      registryKey?.SetValue(key.ToString(), value.ToString().Replace(";", ","));
    }

    private void SetValue(InterProcessDataKey key, WindowState value, bool isVersionIndependend)
    {
      RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(isVersionIndependend));
      registryKey?.SetValue(key.ToString(), value.ToString());
    }

    private void SetValue(InterProcessDataKey key, double value, bool isVersionIndependend)
    {
      RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(isVersionIndependend));
      // Invariant culture keeps the decimal point the same on every machine, matching the reader.
      registryKey?.SetValue(key.ToString(), value.ToString(NumberFormatInfo.InvariantInfo));
    }

    private void SetValue(InterProcessDataKey key, DataColor value, bool isVersionIndependend)
    {
      RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.GetRegistryPath(isVersionIndependend));
      registryKey?.SetValue(key.ToString(), value?.ToHex() ?? string.Empty);
    }

    #endregion privat methods

    #region next element numbers

    /// <summary>
    /// These counters live only in instance fields and start over with each instance; nothing here
    /// writes them to the registry. Pre-increment makes each call return the new value, e.g. 0 then
    /// 1 on the first call.
    /// </summary>
    public int GetIncreasedNextKnittingElementNumber()
    {
      return ++this.increasedNextKnittingElementNumber;
    }

    public int GetIncreasedNextPatternNumber()
    {
      return ++this.increasedNextPatternNumber;
    }

    public int GetIncreasedNextShapeNumber()
    {
      return ++this.increasedNextShapeNumber;
    }

    public int GetIncreasedNextColorArrangementNumber()
    {
      return ++this.increasedNextColorArrangementNumber;
    }

    public int GetIncreasedNextModuleArrangementNumber()
    {
      return ++this.increasedIncreasedNextModuleArrangementNumber;
    }

    public int GetIncreasedNextPatternElementNumber()
    {
      return ++this.increasedIncreasedNextPatternElementNumber;
    }

    #endregion next element numbers
    #endregion interface IInterProcessData
  }
}
