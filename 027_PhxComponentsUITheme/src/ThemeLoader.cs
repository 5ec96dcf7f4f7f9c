/*
 * Switches the application-wide theme to a ThemeInfo's theme name and defines an attached string
 * property, UseCase, that can be set on any DependencyObject with a default of null.
 */
using ActiproSoftware.Windows.Themes;

namespace Phx.Components.UI.Theme
{
    using System.Windows;
    using System.Windows.Controls;

    public static class ThemeLoader
    {
        public static void LoadTheme(ThemeInfo info)
        {
            // Skips the update when the requested theme is already active.
            if (ThemeManager.CurrentTheme == info.ThemeName)
                return;

            // BeginUpdate and EndUpdate bracket the change to the current theme.
            ThemeManager.BeginUpdate();
            ThemeManager.CurrentTheme = info.ThemeName;
            ThemeManager.EndUpdate();
        }

        /// <summary>
        /// Registered with UIPropertyMetadata and a default of null.
        /// </summary>
        public static readonly DependencyProperty UseCaseProperty =
            DependencyProperty.RegisterAttached("UseCase", typeof(string), typeof(ThemeLoader), new UIPropertyMetadata(null));

        public static string GetUseCase(DependencyObject dp)
        {
            return (string)dp.GetValue(UseCaseProperty);
        }

        public static void SetUseCase(DependencyObject dp, string value)
        {
            dp.SetValue(UseCaseProperty, value);
        }
    }
}
