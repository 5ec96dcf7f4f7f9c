// Stand-in for ActiproSoftware.Windows.Themes: the current theme name and whether it is dark, the
// resource keys the callers put brushes under, the theme catalog registration and the window chrome.
using System;
using System.Collections.Generic;
using System.Windows;

namespace ActiproSoftware.Windows.Themes
{
    public static class ThemeManager
    {
        private static string currentTheme = "Light";
        private static readonly HashSet<string> darkThemes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Dark", "MetroDark", "OfficeColorfulDark", "OfficeBlack" };

        private static int updateLevel;
        private static string themeAtBeginUpdate;

        /// <summary>
        /// Setting this changes no styles in this stub, unlike Actipro, which applies its themes to
        /// the native WPF controls when it is true.
        /// </summary>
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

        /// <summary>
        /// Here Register only makes one catalog instance and keeps it, so no theme resources become
        /// available, unlike Actipro, where registering a catalog adds its resources to the themes.
        /// </summary>
        public static void Register()
        {
            registered ??= new T();
        }
    }

    /// <summary>The window chrome of a window: the content templates of its title bar. The stand-in
    /// keeps the templates; the window keeps its standard title bar.</summary>
    public class WindowChrome : DependencyObject
    {
        public static readonly DependencyProperty ChromeProperty =
            DependencyProperty.RegisterAttached("Chrome", typeof(WindowChrome), typeof(WindowChrome), new PropertyMetadata(null));

        public static readonly DependencyProperty TitleBarRightContentTemplateProperty =
            DependencyProperty.Register(nameof(TitleBarRightContentTemplate), typeof(DataTemplate), typeof(WindowChrome));

        public DataTemplate TitleBarRightContentTemplate
        {
            get => (DataTemplate)GetValue(TitleBarRightContentTemplateProperty);
            set => SetValue(TitleBarRightContentTemplateProperty, value);
        }

        /// <summary>The chrome of the window, made on first use.</summary>
        public static WindowChrome GetChrome(Window window)
        {
            var chrome = (WindowChrome)window.GetValue(ChromeProperty);
            if (chrome == null)
            {
                chrome = new WindowChrome();
                window.SetValue(ChromeProperty, chrome);
            }
            return chrome;
        }

        public static void SetChrome(Window window, WindowChrome value) => window.SetValue(ChromeProperty, value);
    }
}
