// Stand-in for ActiproSoftware.Windows.Themes: the current theme name and whether it is dark, the
// resource keys the callers put brushes under, and the theme catalog registration.
using System;
using System.Collections.Generic;
using System.Windows;

namespace ActiproSoftware.Windows.Themes
{
    public static class ThemeNames
    {
        public const string Light = "Light";
        public const string Dark = "Dark";
    }

    public static class ThemeManager
    {
        private static string currentTheme = ThemeNames.Light;
        private static readonly HashSet<string> darkThemes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ThemeNames.Dark, "MetroDark", "OfficeColorfulDark", "OfficeBlack" };

        private static int updateLevel;
        private static string themeAtBeginUpdate;

        public static bool AreNativeThemesEnabled { get; set; }

        /// <summary>Holds back the CurrentThemeChanged event until EndUpdate.</summary>
        public static void BeginUpdate()
        {
            if (updateLevel++ == 0) themeAtBeginUpdate = currentTheme;
        }

        public static void EndUpdate()
        {
            if (updateLevel == 0 || --updateLevel > 0) return;
            if (themeAtBeginUpdate != currentTheme)
                CurrentThemeChanged?.Invoke(null, new ThemeChangedRoutedEventArgs(themeAtBeginUpdate, currentTheme));
        }

        public static string CurrentTheme
        {
            get => currentTheme;
            set
            {
                if (currentTheme == value) return;
                var old = currentTheme;
                currentTheme = value;
                if (updateLevel == 0) CurrentThemeChanged?.Invoke(null, new ThemeChangedRoutedEventArgs(old, value));
            }
        }

        public static event EventHandler<ThemeChangedRoutedEventArgs> CurrentThemeChanged;

        public static bool IsDarkTheme(string themeName) => themeName != null && darkThemes.Contains(themeName);
    }

    public class ThemeChangedRoutedEventArgs : RoutedEventArgs
    {
        public ThemeChangedRoutedEventArgs(string oldValue, string newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string OldValue { get; }

        public string NewValue { get; }
    }

    public static class AssetResourceKeys
    {
        public static readonly ComponentResourceKey ContainerBackgroundLowestBrushKey = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ContainerBackgroundLowestBrushKey));
        public static readonly ComponentResourceKey LegacyRibbonTabControlBackgroundNormalBrushKey = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(LegacyRibbonTabControlBackgroundNormalBrushKey));
    }

    /// <summary>A set of theme resources that can be registered once.</summary>
    public abstract class ThemeCatalog
    {
    }

    public sealed class SystemThemeCatalog : ThemeCatalog
    {
    }

    public sealed class ThemesAeroThemeCatalog : ThemeCatalog
    {
    }

    public abstract class ThemeCatalogRegistrarBase<T> where T : ThemeCatalog, new()
    {
        private static T registered;

        public static bool IsRegistered => registered != null;

        public static void Register()
        {
            registered ??= new T();
        }
    }
}
