/*
 * Performs one-time global UI setup: it sets ribbon tab sizes, enables screen tips on context
 * menus and merges a shared resource dictionary into the application's resources. Load also
 * enables native themes and registers two theme catalogs, which LoadForSetupEditor skips. Both
 * methods share one flag, so whichever runs first wins and the other then returns at once.
 * Application.Current must exist before either is called.
 */
using ActiproSoftware.Windows.Controls.Ribbon.UI;
using ActiproSoftware.Windows.Themes;
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows;
using System.Windows.Resources;

namespace Phx.Components.UI.Theme
{
    public static class GenericLoader
    {
        /// <summary>
        /// Shared by both loaders and never reset, so the setup runs at most once per process.
        /// </summary>
        private static bool isLoaded = false;

        public static void Load()
        {
            if (isLoaded)
                return;

            RibbonMeasurements.TabMinHeight = 21;
            RibbonMeasurements.BackstageTabWidth = 180;
            ScreenTipService.AllowScreenTipsOnContextMenus = true;
            ThemeManager.AreNativeThemesEnabled = true;
            ThemeCatalogRegistrarBase<SystemThemeCatalog>.Register();
            ThemeCatalogRegistrarBase<ThemesAeroThemeCatalog>.Register();

            SharedResourceDictionary resource = new SharedResourceDictionary("pack://application:,,,/Dalranix.Cps.Vision;Component/Output.xaml");
            Application.Current.Resources.MergedDictionaries.Add(resource);

            // The guard above returns when the flag is true, so flipping it here always sets it to
            // true.
            isLoaded = !isLoaded;
        }

        public static void LoadForSetupEditor()
        {
            if (isLoaded)
                return;

            RibbonMeasurements.TabMinHeight = 21;
            RibbonMeasurements.BackstageTabWidth = 180;
            ScreenTipService.AllowScreenTipsOnContextMenus = true;
            
            SharedResourceDictionary resource = new SharedResourceDictionary("pack://application:,,,/Dalranix.Cps.Vision;Component/Output.xaml");
            Application.Current.Resources.MergedDictionaries.Add(resource);

            isLoaded = !isLoaded;
        }

    }

}
