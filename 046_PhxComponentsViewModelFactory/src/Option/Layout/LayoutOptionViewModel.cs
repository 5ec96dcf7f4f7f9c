/*
 * Builds, saves and resets the layout configuration for a main window. LoadConfiguration reads the
 * saved selection through LayoutPresetsManager, drops any saved Default and Current entries, and
 * adds a new Default and Current pair. The pair takes its layout from a user-defined startup
 * layout file or from an XML resource embedded in this assembly. SaveConfiguration writes the data
 * back, so it needs LoadConfiguration to have run first. ResetLayout deletes the files kept by the
 * three managers.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Option.Layout.Enum;
using Phx.Components.ViewModelFactory.Option.Layout.LoadSaveHelper;

namespace Phx.Components.ViewModelFactory.Option.Layout
{
    public class LayoutOptionViewModel : ILayoutOptionViewModel
    {
        public ILayoutConfigurationViewModel ConfigurationViewModel { get; private set; }

        public void LoadConfiguration(MainWindowType mainWindowType)
        {
            // Replaces the configuration view model each time it is called; the previous instance
            // is discarded.
            this.ConfigurationViewModel = LoadLayoutConfigurationInternal(mainWindowType);
        }

        public void SaveConfiguration(MainWindowType mainWindowType)
        {
            // The cast requires the view model created by LoadConfiguration; if LoadConfiguration
            // has not run yet, this property is still null.
            var configuration = ((LayoutConfigurationViewModel)this.ConfigurationViewModel).LayoutConfigurationData.Save();
            LayoutPresetsManager.SaveLayoutSelection(mainWindowType, configuration);
        }

        public void ResetLayout()
        {
            // Deletes only the stored files. The in-memory ConfigurationViewModel is unchanged
            // until LoadConfiguration runs again.
            LayoutUserDefinedStartupLayoutManager.RemoveAllFiles();
            LayoutPresetsManager.RemoveAllFiles();
            LayoutFileManager.RemoveAllFiles();
        }

        /// <summary>
        /// Maps the window type to the file name of an embedded layout resource and loads that
        /// resource as XML.
        /// </summary>
        private XElement GetDefaultLayout(MainWindowType mainWindowType)
        {
            XElement returnValue = null;

            string layoutXml = string.Empty;

            switch (mainWindowType)
            {
                case MainWindowType.Pattern:
                    layoutXml = "MainWindowPatternLayout.xml";
                    break;
                case MainWindowType.KwPattern:
                    layoutXml = "MainWindowKwPatternLayout.xml";
                    break;
                case MainWindowType.McJacquard:
                    layoutXml = "MainWindowMcJacquardLayout.xml";
                    break;
                case MainWindowType.DesignPattern:
                    layoutXml = "MainWindowDesignPatternLayout.xml";
                    break;
                case MainWindowType.PatternElement:
                    layoutXml = "MainWindowPatternElementLayout.xml";
                    break;
                case MainWindowType.ColorArrangeElement:
                    layoutXml = "MainWindowColorArrangeElementLayout.xml";
                    break;
                case MainWindowType.KnittingArrangeElement:
                    layoutXml = "MainWindowKnittingArrangeElementLayout.xml";
                    break;
                case MainWindowType.KnittingElement:
                    layoutXml = "MainWindowKnittingElementLayout.xml";
                    break;
                case MainWindowType.LineShape:
                    layoutXml = "MainWindowShapeEditorLayout.xml";
                    break;
                case MainWindowType.LineShapeKw:
                    layoutXml = "MainWindowShapeEditorKwLayout.xml";
                    break;
                case MainWindowType.GradingShape:
                    layoutXml = "MainWindowShapeGradingLayout.xml";
                    break;
            }

            // Embedded resource names carry a prefix before the file name, so the first name that
            // contains the file name is used.
            var resourceName = Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(name => name.Contains(layoutXml));

            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            // Returns null when the resource stream cannot be opened.
            if (stream != null)
            {
                returnValue = XElement.Load(stream);
            }

            return returnValue;
        }

        /// <summary>
        /// Same lookup as GetDefaultLayout, but for the view configuration resources.
        /// </summary>
        private XElement GetDefaultViewConfiguration(MainWindowType mainWindowType)
        {
            XElement returnValue = null;

            string viewConfigurationXml = string.Empty;

            switch (mainWindowType)
            {
                case MainWindowType.Pattern:
                    viewConfigurationXml = "MainWindowPatternViewConfiguration.xml";
                    break;
                case MainWindowType.KwPattern:
                    viewConfigurationXml = "MainWindowKwPatternViewConfiguration.xml";
                    break;
                case MainWindowType.McJacquard:
                    viewConfigurationXml = "MainWindowMcJacquardViewConfiguration.xml";
                    break;
                case MainWindowType.DesignPattern:
                    viewConfigurationXml = "MainWindowDesignPatternViewConfiguration.xml";
                    break;
                case MainWindowType.PatternElement:
                    viewConfigurationXml = "MainWindowPatternElementViewConfiguration.xml";
                    break;
                case MainWindowType.ColorArrangeElement:
                    viewConfigurationXml = "MainWindowColorArrangeElementViewConfiguration.xml";
                    break;
                case MainWindowType.KnittingArrangeElement:
                    viewConfigurationXml = "MainWindowKnittingArrangeElementViewConfiguration.xml";
                    break;
                case MainWindowType.KnittingElement:
                    viewConfigurationXml = "MainWindowKnittingElementViewConfiguration.xml";
                    break;
                case MainWindowType.LineShape:
                    viewConfigurationXml = "MainWindowShapeEditorViewConfiguration.xml";
                    break;
                case MainWindowType.LineShapeKw:
                    viewConfigurationXml = "MainWindowShapeEditorKwViewConfiguration.xml";
                    break;
                case MainWindowType.GradingShape:
                    viewConfigurationXml = "MainWindowShapeGradingViewConfiguration.xml";
                    break;
            }

            var resourceName = Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(name => name.Contains(viewConfigurationXml));

            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            if (stream != null)
            {
                returnValue = XElement.Load(stream);
            }

            return returnValue;
        }

        /// <summary>
        /// Example: with no saved selection, configuration is null, loadFail stays true, and only
        /// the new Default and Current entries are created, with the Default one selected. A saved
        /// selection that loads keeps its user-defined entries and gets a new pair, with Current
        /// selected.
        /// </summary>
        private LayoutConfigurationViewModel LoadLayoutConfigurationInternal(MainWindowType mainWindowType)
        {
            XElement configuration = LayoutPresetsManager.LoadLayoutSelection(mainWindowType);
            bool loadFail = true;

            var layoutConfigurationData = new LayoutConfigurationData();

            if (configuration != null)
            {
                loadFail = !layoutConfigurationData.Load(configuration);

                if (!loadFail)
                {
                    // remove all Layouts, that are saved in the XML
                    if (layoutConfigurationData.Items.Any(itm => itm.Type == LayoutType.Default))
                    {
                        // ToList makes a copy, because removing from a list while iterating over
                        // it with foreach would throw.
                        foreach (var item in layoutConfigurationData.Items.ToList())
                        {
                            switch (item.Type)
                            {
                                case LayoutType.Current:
                                case LayoutType.Default:
                                    layoutConfigurationData.Items.Remove(item);
                                    break;
                            }
                        }
                    }
                }

                // add the new default layout and current configuration
                if (!loadFail)
                {
                    LoadDefaultLayoutItems(layoutConfigurationData, mainWindowType);

                    // First cannot fail here, because LoadDefaultLayoutItems always adds a Current
                    // entry. If the saved data had Current entries but no Default one, those
                    // Current entries were kept and come before the new one, so the earliest saved
                    // Current is selected.
                    layoutConfigurationData.LastTimeSelectedLayout = layoutConfigurationData.Items.First(itm => itm.Type == LayoutType.Current).Id;
                }
            }

            // Also covers saved XML that failed to load.
            if (loadFail)
            {
                // if load fail, create new LayoutConfigurationData
                LoadDefaultLayoutItems(layoutConfigurationData, mainWindowType);

                layoutConfigurationData.LastTimeSelectedLayout = layoutConfigurationData.Items.First(itm => itm.Type == LayoutType.Default).Id;
            }

            return new LayoutConfigurationViewModel(layoutConfigurationData, mainWindowType);
        }

        /// <summary>
        /// Appends two entries with new Ids: a Default entry with SortIndex 0 and a Current entry
        /// with SortIndex 2. A saved user-defined startup layout takes priority over the embedded
        /// resource.
        /// </summary>
        private void LoadDefaultLayoutItems(LayoutConfigurationData layoutConfigurationData, MainWindowType mainWindowType)
        {
            // add the new default layout
            var layout = LayoutUserDefinedStartupLayoutManager.LoadLayoutFile(mainWindowType);

            if (layout == null)
            {
                layout = GetDefaultLayout(mainWindowType);
            }

            // The Guids are new on every load, so any Id stored for the previous Default or
            // Current entry no longer matches; the caller therefore sets LastTimeSelectedLayout
            // again afterwards.
            var defaultLayoutId = Guid.NewGuid();
            var newItem = new LayoutConfigurationItemData
            {
                Id = defaultLayoutId,
                SortIndex = 0,
                Type = LayoutType.Default,
                TranslationNameKey = "MainWindowLayout_DefaultLayout",
                Layout = layout,
                ViewConfiguration = GetDefaultViewConfiguration(mainWindowType),
            };
            layoutConfigurationData.Items.Add(newItem);

            // add the new current configuration
            newItem = new LayoutConfigurationItemData
            {
                Id = Guid.NewGuid(),
                SortIndex = 2,
                Type = LayoutType.Current,
                Layout = new XElement(layout),
                ViewConfiguration = GetDefaultViewConfiguration(mainWindowType)
            };
            layoutConfigurationData.Items.Add(newItem);
        }
    }
}
