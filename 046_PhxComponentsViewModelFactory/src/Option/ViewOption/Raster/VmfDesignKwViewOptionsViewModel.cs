/*
 * Holds the display options of the single-pattern design Kw raster view as boolean flags plus a
 * docking layout, and persists them to and from XML. A property setter does nothing when the value
 * is unchanged. Otherwise it stores the field, raises Changed with the matching
 * DesignViewOptionProperties member, marks the options modified, and then calls
 * OnAutoPropertyChanged. Save writes a Version 1 attribute, one attribute for each of seven flags
 * and a Layout child element, then passes the element to the base class. Load reads the same shape
 * back straight into the fields before deferring to the base. Changes the base class reports under
 * its own enum are translated by name into the same Changed event.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Docking.Serialization;

using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Option.Layout;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.StaticRepositories;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    /// <summary>
    /// Kw variant of the design view options: it reports
    /// ViewOptionType.SinglePatternDesignKwRasterView, implements IVmfDesignKwViewOptionsViewModel,
    /// and its UseValues takes that interface as the source.
    /// </summary>
    public class VmfDesignKwViewOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfDesignKwViewOptionsViewModel
    {
        /// <summary>
        /// Backs the Changed event: subscriptions are added to and removed from this UiWeakEvent
        /// instead of a delegate field, and the private FireChangedEvent raises it.
        /// </summary>
        private readonly UiWeakEvent changedEvent = new UiWeakEvent();

        #region properties

        private bool showKnittingElementBorder;

        /// <summary>
        /// Starts true, like isMoveShapeLinePointsViaCursorKeys and showPendingForm, while the
        /// other flags start false; Load only overwrites a field when its attribute is present and
        /// non-empty, so these defaults survive a missing attribute.
        /// </summary>
        private bool isControlDimensionVisible = true;

        private bool isMoveShapeLinePointsViaCursorKeys = true;

        private bool showPendingForm = true;

        private bool showRasterformBorderColors;

        private bool showRasterformSymbols;

        private bool isRasterformSymbolsTableVisible;

        private bool isRasterformBorderColorTableVisible;

        /// <summary>
        /// Docking layout of the view; it stays null until set or loaded, and while it is null Save
        /// writes no Layout element.
        /// </summary>
        private XmlDockSiteLayout layout;

        #endregion

        #region IVmfKwDesignViewOptionsViewModel Members

        public bool IsRasterformBorderColorTableVisible
        {
            get { return this.isRasterformBorderColorTableVisible; }

            set
            {
                // Setter pattern shared by every option here: an equal value returns with no
                // effect; a new value is stored first so handlers read it, then Changed fires with
                // IsRasterformBorderColorsTableVisible (plural Colors in the enum member) and the
                // modified flag is set, and OnAutoPropertyChanged runs last.
                if (this.IsRasterformBorderColorTableVisible != value)
                {
                    this.isRasterformBorderColorTableVisible = value;
                    this.FireChangedEvent(DesignViewOptionProperties.IsRasterformBorderColorsTableVisible);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region IVmfDesignViewOptionsViewModel

        /// <summary>
        /// Reports which option changed through the DesignViewOptionProperties argument; Load does
        /// not raise it, because Load writes the fields directly.
        /// </summary>
        public event System.EventHandler<EventArgs<DesignViewOptionProperties>> Changed
        {
            add { this.changedEvent.Add(value); }
            remove { this.changedEvent.Remove(value); }
        }

        /// <summary>
        /// Saved and loaded under the attribute ShowKnittingElementBorder and also copied by
        /// UseValues.
        /// </summary>
        public bool ShowKnittingElementBorder
        {
            get { return this.showKnittingElementBorder; }

            set
            {
                if (this.ShowKnittingElementBorder != value)
                {
                    this.showKnittingElementBorder = value;
                    this.FireChangedEvent(DesignViewOptionProperties.ShowKnittingElementBorder);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowPendingForm
        {
            get { return this.showPendingForm; }

            set
            {
                if (this.ShowPendingForm != value)
                {
                    this.showPendingForm = value;
                    this.FireChangedEvent(DesignViewOptionProperties.ShowPendingForm);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsControlDimensionVisible
        {
            get { return this.isControlDimensionVisible; }

            set
            {
                if (this.isControlDimensionVisible != value)
                {
                    this.isControlDimensionVisible = value;
                    this.FireChangedEvent(DesignViewOptionProperties.IsControlDimensionVisible);
                    OnAutoPropertyChanged();
                }
            }
        }

        public XmlDockSiteLayout Layout
        {
            get { return layout; }
            set
            {
                // Assigning a different layout fires Changed with
                // DesignViewOptionProperties.Layout; Save serializes whichever layout is held at
                // that moment.
                if (layout != value)
                {
                    layout = value;
                    FireChangedEvent(DesignViewOptionProperties.Layout);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsMoveShapeLinePointsViaCursorKeys
        {
            get { return this.isMoveShapeLinePointsViaCursorKeys; }

            set
            {
                if (this.isMoveShapeLinePointsViaCursorKeys != value)
                {
                    this.isMoveShapeLinePointsViaCursorKeys = value;
                    this.FireChangedEvent(DesignViewOptionProperties.IsMoveShapeLinePointsViaCursorKeys);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Save the current settings in to the passed xml element
        /// </summary>
        /// <param name="targetElement">Xmle element to save the data</param>
        public override XElement Save(XElement targetElement)
        {
            // Version is written as the number 1, which becomes the text "1" that Load's switch
            // matches; any other value here would make Load reject the element.
            targetElement.SetAttributeValue("Version", 1);
            // Booleans are written as "true" or "false", which Convert.ToBoolean in Load reads
            // back.
            targetElement.SetAttributeValue(DesignViewOptionProperties.ShowKnittingElementBorder.ToString(), this.ShowKnittingElementBorder);

            targetElement.SetAttributeValue(DesignViewOptionProperties.ShowRasterformBorderColors.ToString(), this.ShowRasterformBorderColors);
            targetElement.SetAttributeValue(DesignViewOptionProperties.ShowRasterformSymbols.ToString(), this.ShowRasterformSymbols);
            // This literal must stay equal to the enum member name
            // IsRasterformBorderColorsTableVisible, because Load maps attribute names back through
            // Enum.TryParse; the property itself is spelled without the s.
            targetElement.SetAttributeValue("IsRasterformBorderColorsTableVisible", this.IsRasterformBorderColorTableVisible);
            targetElement.SetAttributeValue(DesignViewOptionProperties.IsRasterformSymbolsTableVisible.ToString(), this.IsRasterformSymbolsTableVisible);

            targetElement.SetAttributeValue(DesignViewOptionProperties.IsControlDimensionVisible.ToString(), this.IsControlDimensionVisible);
            targetElement.SetAttributeValue(DesignViewOptionProperties.IsMoveShapeLinePointsViaCursorKeys.ToString(), this.IsMoveShapeLinePointsViaCursorKeys);
            // The layout goes into a child element named Layout that wraps the element built by
            // DockSiteLayoutHelper, because Load looks for the layout among child elements, not
            // attributes.
            if (layout != null)
            {
                var layoutElement = new XElement(DesignViewOptionProperties.Layout.ToString());
                layoutElement.Add(DockSiteLayoutHelper.XmlDockSiteLayoutToXElement(this.Layout));
                targetElement.Add(layoutElement);
            }
            // The base class adds its own settings to the same element, and its return value is
            // passed on to the caller.
            return base.Save(targetElement);
        }

        /// <summary>
        /// Load the data from the passed XML element and update the configuration model
        /// </summary>
        /// <param name="node">Xml element to use for the update	of the settings</param>
        public override bool Load(XElement node)
        {
            // A missing Version attribute makes Load return false before any field is touched and
            // without calling base.Load.
            var versionAttribute = node.Attribute("Version");
            if (versionAttribute == null)
            {
                return false;
            }

            // Only the text "1" is accepted; any other value, for example "2", returns false and
            // leaves both these options and the base settings unchanged.
            switch (versionAttribute.Value)
            {
                case "1":
                    foreach (var loadAttribute in node.Attributes())
                    {
                        // Empty values are skipped, so the field keeps its current or default
                        // value.
                        if (string.IsNullOrEmpty(loadAttribute.Value))
                        {
                            continue;
                        }

                        // Names that don't parse to a DesignViewOptionProperties member are
                        // ignored, as are members with no case below, so unknown attributes don't
                        // fail the load; the name match is case-sensitive.
                        if (!Enum.TryParse(loadAttribute.Name.LocalName, out DesignViewOptionProperties designViewOptionProperty))
                        {
                            continue;
                        }

                        // Fields are assigned directly, not through the setters, so loading
                        // neither raises Changed nor calls SetModified. Convert.ToBoolean accepts
                        // "true" or "false" in any letter case and throws FormatException for
                        // other text such as "yes".
                        switch (designViewOptionProperty)
                        {
                            case DesignViewOptionProperties.ShowKnittingElementBorder:
                                this.showKnittingElementBorder = Convert.ToBoolean(loadAttribute.Value);
                                break;

                            case DesignViewOptionProperties.IsControlDimensionVisible:
                                this.isControlDimensionVisible = Convert.ToBoolean(loadAttribute.Value);
                                break;

                            case DesignViewOptionProperties.IsMoveShapeLinePointsViaCursorKeys:
                                this.isMoveShapeLinePointsViaCursorKeys = Convert.ToBoolean(loadAttribute.Value);
                                break;

                            case DesignViewOptionProperties.ShowRasterformBorderColors:
                                this.showRasterformBorderColors = Convert.ToBoolean(loadAttribute.Value);
                                break;

                            case DesignViewOptionProperties.ShowRasterformSymbols:
                                this.showRasterformSymbols = Convert.ToBoolean(loadAttribute.Value);
                                break;

                            case DesignViewOptionProperties.IsRasterformSymbolsTableVisible:
                                this.isRasterformSymbolsTableVisible = Convert.ToBoolean(loadAttribute.Value);
                                break;

                            case DesignViewOptionProperties.IsRasterformBorderColorsTableVisible:
                                this.isRasterformBorderColorTableVisible = Convert.ToBoolean(loadAttribute.Value);
                                break;

                            // case DesignViewOptionProperties.DockingLayout: (other version: a layout string attribute; the layout is read from the Layout element)
                            //     var layoutString = Convert.ToString(loadAttribute.Value);
                            //     layout = DockSiteLayoutHelper.ConvertLayoutStringToXmlLayout(layoutString);
                            //     break;
                        }
                    }

                    // A second pass over the child elements picks up the Layout element that Save
                    // writes; elements with any other name are skipped.
                    foreach (var childElement in node.Elements())
                    {
                        if (!Enum.TryParse(childElement.Name.LocalName, out DesignViewOptionProperties designViewOptionProperty))
                        {
                            continue;
                        }

                        switch (designViewOptionProperty)
                        {
                            case DesignViewOptionProperties.Layout:
                                // The whole Layout wrapper element is handed to
                                // DockSiteLayoutHelper for conversion; when no Layout element
                                // exists, the current layout is kept.
                                layout = DockSiteLayoutHelper.XElementToXmlDockSiteLayout(childElement);
                                break;
                        }
                    }

                    break;

                default:
                    return false;
            }

            // Reached only for Version "1"; the base class's load result becomes this method's
            // result.
            return base.Load(node);
        }

        #endregion

        /// <summary>
        /// Identifies these options as the Kw design raster view; VmfDesignViewOptionsViewModel
        /// returns SinglePatternDesignRasterView instead.
        /// </summary>
        internal override ViewOptionType ViewOptionType { get; } = ViewOptionType.SinglePatternDesignKwRasterView;

        #region public properties

        /// <summary>
        /// Saved and loaded under its enum member name and copied by UseValues.
        /// </summary>
        public bool ShowRasterformBorderColors
        {
            get { return this.showRasterformBorderColors; }

            set
            {
                if (this.ShowRasterformBorderColors != value)
                {
                    this.showRasterformBorderColors = value;
                    this.FireChangedEvent(DesignViewOptionProperties.ShowRasterformBorderColors);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowRasterformSymbols
        {
            get { return this.showRasterformSymbols; }

            set
            {
                if (this.ShowRasterformSymbols != value)
                {
                    this.showRasterformSymbols = value;
                    this.FireChangedEvent(DesignViewOptionProperties.ShowRasterformSymbols);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Saved and loaded under the IsRasterformSymbolsTableVisible attribute.
        /// </summary>
        public bool IsRasterformSymbolsTableVisible
        {
            get { return this.isRasterformSymbolsTableVisible; }

            set
            {
                if (this.IsRasterformSymbolsTableVisible != value)
                {
                    this.isRasterformSymbolsTableVisible = value;
                    this.FireChangedEvent(DesignViewOptionProperties.IsRasterformSymbolsTableVisible);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// Translates a base-class property into DesignViewOptionProperties by member name, so a
        /// base member maps to the member spelled the same way; Enum.Parse throws ArgumentException
        /// when no such member exists, so each base member that can fire needs a counterpart.
        /// </summary>
        protected override void FireChangedEvent(RasterViewBaseOptionProperties property)
        {
            this.FireChangedEvent((DesignViewOptionProperties)Enum.Parse(typeof(DesignViewOptionProperties), property.ToString()));
        }

        /// <summary>
        /// Registers five default display-parameter entries in this order: yarn colors, background
        /// pattern color with foreground disabled, stitch length, knitting element colors, and
        /// background and foreground disabled. Each entry leaves MiddleHorizontal null.
        /// </summary>
        protected override void SetDefaultDisplayParameter()
        {
            this.DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.YarnColorsId,
                // Foreground = RasterImageForegroundMode.RasterViewImageForegroundMode.None, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.InnerPatternColor, (other version: no such background mode here)
            });
            this.DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.BackgroundPatternColorAndForegroundDisabled,
                // Foreground = RasterImageForegroundMode.RasterViewImageForegroundMode.BackgroundColor, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.InnerPatternColor, (other version: no such background mode here)
            });
            this.DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.StitchLengthId,
                // Foreground = RasterImageForegroundMode.RasterViewImageForegroundMode.None, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.StitchLengthValue, (other version: no such background mode here)
            });
            this.DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.KnittingElementColorsId,
                // Foreground = RasterImageForegroundMode.RasterViewImageForegroundMode.Symbol, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.None, (other version: no such background mode here)
            });
            this.DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.BackgroundAndForegroundDisabled,
                // Foreground = RasterImageForegroundMode.RasterViewImageForegroundMode.BackgroundColor, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.SimulationViewBackgroundColor, (other version: no such background mode here)
            });
        }

        /// <summary>
        /// Copies five options through their setters, so each value that differs raises Changed and
        /// marks the options modified; the base class then copies its own values from the same
        /// source.
        /// </summary>
        internal void UseValues(IVmfDesignKwViewOptionsViewModel source)
        {
            this.ShowKnittingElementBorder = source.ShowKnittingElementBorder;
            this.ShowPendingForm = source.ShowPendingForm;
            this.ShowStitchDensityScaling = source.ShowStitchDensityScaling;

            this.ShowRasterformBorderColors = source.ShowRasterformBorderColors;
            this.ShowRasterformSymbols = source.ShowRasterformSymbols;
            base.UseValues(source);
        }

        /// <summary>
        /// Handlers run before SetModified(true), so inside a Changed callback the modified flag is
        /// not yet set by this change.
        /// </summary>
        private void FireChangedEvent(DesignViewOptionProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<DesignViewOptionProperties>(property));
            this.SetModified(true);
        }
    }
}
