/*
 * Saves the explorer's last environment settings as one compact XML element named "ks" and
 * restores them from it. ToString writes the format version and the sort direction, and writes
 * each other setting under a short attribute name only when it differs from its default. Parse
 * reverses this: it gives up on the whole element if the name or version does not match, then
 * applies each recognised attribute whose value parses. Anything absent, unknown or unparseable
 * keeps its initial value. Enums are stored by member name, and column lists are stored as names
 * joined with colons.
 */
using JetBrains.Annotations;
using Phx.Components.Data.Repository;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace KnitExplorer.MainWindow.ViewModel.Helpers
{
    /// <summary>
    ///     Class which holds properties for saving the last enviroment settings
    /// </summary>
    class KnitExplorerLastSettings
    {
        /// <summary>
        ///     The actual version of the settings format
        /// </summary>
        private const byte VERSION = 1;

        /// <summary>
        /// Starting zoom for the raster view; ToString leaves out "rz" when the zoom equals this
        /// value, so a saved zoom of 10 reads back as 10 through this initializer.
        /// </summary>
        private const Double RASTERVIEW_DEFAULTZOOMVALUE = 10;


        /// <summary>
        /// Stored verbatim under "sp" and omitted when null or empty; this class never interprets
        /// the text.
        /// </summary>
        public String SizeAndPositionAsString { get; set; }

        /// <summary>
        /// Saved as the layout's XML text inside the "lo" attribute; on reading, a malformed value
        /// makes XDocument.Parse throw out of Parse, because nothing catches it.
        /// </summary>
        public XDocument DockingLayout { get; set; }

        /// <summary>
        /// Guid.Empty means no directory: ToString skips it, and it stays empty when "ld" is
        /// missing or not a valid Guid.
        /// </summary>
        public Guid LastActiveDirectory { get; set; }

        /// <summary>
        /// The view type, thumbnail state, sort property and preview state are each written only
        /// when they differ from their Default member.
        /// </summary>
        public ActiveViewType DefaultViewType { get; set; }

        public FabricThumbnailStateType DefaultFabricThumbnailState { get; set; }

        public PreviewStateType DefaultPreviewState { get; set; }

        public SortPropertyType DefaultSortProperty { get; set; }

        /// <summary>
        /// Unlike the other enum settings, this is always written as "dd", even when it holds the
        /// default value.
        /// </summary>
        public ListSortDirection DefaultSortDirection { get; set; }

        /// <summary>
        /// Round-trips as "vc"; a list of A then B is written as "A:B", and Parse rebuilds it in
        /// that order.
        /// </summary>
        public List<SortPropertyType> VisibleDetailColumns { get; set; } = new List<SortPropertyType>();


        /// <summary>
        /// Same colon format under "co", but kept separate so that column order can differ from
        /// which columns are visible.
        /// </summary>
        public List<SortPropertyType> DetailColumnsOrder { get; set; } = new List<SortPropertyType>();

        public Double RasterViewZoomValue { get; set; } = RASTERVIEW_DEFAULTZOOMVALUE;

        /// <summary>
        /// Returns defaults when the element is null, is not named "ks", or has the wrong version;
        /// otherwise each attribute overrides only the property it names.
        /// </summary>
        [CanBeNull]
        public static KnitExplorerLastSettings Parse(XElement stream)
        {
            var theSettings = new KnitExplorerLastSettings();

            if (stream != null && stream.Name.LocalName == "ks")
            {
                // A missing "v" gives an empty string, which fails to parse, so the result stays
                // all defaults; "v" of "2" also fails the check.
                if (uint.TryParse(stream.Attribute("v")?.Value ?? string.Empty, out uint version) && version == VERSION)
                {
                    foreach (var attrib in stream.Attributes())
                    {
                        // Attribute names are matched case-sensitively against XAttribName member
                        // names; unknown names are skipped, and "v" matches a member but has no
                        // case below.
                        if (Enum.TryParse(attrib.Name.LocalName, out XAttribName attribName))
                        {
                            switch (attribName)
                            {
                                case XAttribName.sp:
                                    theSettings.SizeAndPositionAsString = attrib.Value;
                                    break;

                                case XAttribName.lo:
                                    theSettings.DockingLayout = XDocument.Parse(attrib.Value);
                                    break;

                                case XAttribName.ld:
                                    if (Guid.TryParse(attrib.Value, out Guid lastActiveDirectory))
                                    {
                                        theSettings.LastActiveDirectory = lastActiveDirectory;
                                    }

                                    break;

                                case XAttribName.dv:
                                    if (Enum.TryParse(attrib.Value, out ActiveViewType defaultViewType))
                                    {
                                        theSettings.DefaultViewType = defaultViewType;
                                    }

                                    break;

                                case XAttribName.dt:
                                    if (Enum.TryParse(attrib.Value, out FabricThumbnailStateType defaultFabricThumbnailState))
                                    {
                                        theSettings.DefaultFabricThumbnailState = defaultFabricThumbnailState;
                                    }

                                    break;

                                case XAttribName.dp:
                                    if (Enum.TryParse(attrib.Value, out SortPropertyType defaultSortProperty))
                                    {
                                        theSettings.DefaultSortProperty = defaultSortProperty;
                                    }

                                    break;

                                case XAttribName.dd:
                                    if (Enum.TryParse(attrib.Value, out ListSortDirection defaultSortDirection))
                                    {
                                        theSettings.DefaultSortDirection = defaultSortDirection;
                                    }

                                    break;

                                case XAttribName.ps:
                                    if (Enum.TryParse(attrib.Value, out PreviewStateType defaultPreviewState))
                                    {
                                        theSettings.DefaultPreviewState = defaultPreviewState;
                                    }

                                    break;

                                case XAttribName.vc:
                                    if (!String.IsNullOrEmpty(attrib.Value))
                                    {
                                        // Splitting a non-empty string always yields at least one
                                        // entry, so the list is cleared and refilled; "A::B" gives
                                        // an empty middle entry that fails TryParse and is
                                        // dropped.
                                        String[] columnsAsString = attrib.Value.Split(':');
                                        if (columnsAsString.Any())
                                        {
                                            // Clearing first means the saved list replaces the
                                            // initial contents instead of adding to them; if no
                                            // entry parses, the list ends up empty.
                                            theSettings.VisibleDetailColumns.Clear();
                                            foreach (String columnAsString in columnsAsString)
                                            {
                                                if (Enum.TryParse(columnAsString, out SortPropertyType sortProperty))
                                                {
                                                    theSettings.VisibleDetailColumns.Add(sortProperty);
                                                }
                                            }
                                        }
                                    }

                                    break;

                                case XAttribName.co:
                                {
                                    if (!string.IsNullOrEmpty(attrib.Value))
                                    {
                                        string[] columnsAsString = attrib.Value.Split(':');

                                        if (columnsAsString.Any())
                                        {
                                            // Same replace-then-fill rule as for the visible
                                            // columns, applied to the column order.
                                            theSettings.DetailColumnsOrder.Clear();

                                            foreach (string columnAsString in columnsAsString)
                                            {
                                                if (Enum.TryParse(columnAsString, out SortPropertyType sortProperty))
                                                {
                                                    theSettings.DetailColumnsOrder.Add(sortProperty);
                                                }
                                            }
                                        }
                                    }

                                    break;
                                }

                                case XAttribName.rz:
                                    // Uses invariant culture without thousands separators, so
                                    // "12.5" parses while "1,5" fails and leaves the zoom at 10.
                                    if (Double.TryParse(attrib.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out Double rzoomvalue))
                                    {
                                        theSettings.RasterViewZoomValue = rzoomvalue;
                                    }

                                    break;


                            }
                        }
                    }
                }
            }

            // Partially applied settings are returned as they are; a bad value in one attribute
            // does not undo the others.
            return theSettings;
        }

        /// <summary>
        ///     Gets the settings as string
        /// </summary>
        /// <returns>Returns the settings as XML string</returns>
        public override String ToString()
        {
            // Attribute names written here must match XAttribName member names, or Parse will not
            // recognise them.
            var output = new XElement("ks");

            // Always save the version of the file format
            output.SetAttributeValue("v", VERSION);

            if (!String.IsNullOrEmpty(this.SizeAndPositionAsString))
            {
                output.SetAttributeValue("sp", this.SizeAndPositionAsString);
            }

            if (this.DockingLayout != null)
            {
                output.SetAttributeValue("lo", this.DockingLayout.ToString());
            }

            if (this.LastActiveDirectory != Guid.Empty)
            {
                output.SetAttributeValue("ld", this.LastActiveDirectory.ToString());
            }

            if (this.DefaultViewType != ActiveViewType.Default)
            {
                output.SetAttributeValue("dv", this.DefaultViewType.ToString());
            }

            if (this.DefaultFabricThumbnailState != FabricThumbnailStateType.Default)
            {
                output.SetAttributeValue("dt", this.DefaultFabricThumbnailState.ToString());
            }

            if (this.DefaultSortProperty != SortPropertyType.Default)
            {
                output.SetAttributeValue("dp", this.DefaultSortProperty.ToString());
            }

            // Written unconditionally, so every saved element has "dd", even when other values are
            // at their defaults.
            output.SetAttributeValue("dd", this.DefaultSortDirection.ToString());

            if (this.DefaultPreviewState != PreviewStateType.Default)
            {
                output.SetAttributeValue("ps", this.DefaultPreviewState.ToString());
            }

            if (this.VisibleDetailColumns?.Any() == true)
            {
                var asString = String.Empty;
                // The first item starts the string and each later item is appended after a colon,
                // so a single column gives just its name with no separator.
                this.VisibleDetailColumns.ForEach(d =>
                {
                    if (String.IsNullOrEmpty(asString))
                    {
                        asString = d.ToString();
                    }
                    else
                    {
                        asString = asString + ":" + d.ToString();
                    }
                });

                output.SetAttributeValue("vc", asString);
            }

            // The null-conditional check skips the attribute when the list is null or empty; Parse
            // then keeps its new empty list.
            if (this.DetailColumnsOrder?.Any() == true)
            {
                string asString = string.Empty;

                this.DetailColumnsOrder.ForEach(d =>
                {
                    if (string.IsNullOrEmpty(asString))
                    {
                        asString = d.ToString();
                    }
                    else
                    {
                        asString = asString + ":" + d.ToString();
                    }
                });

                output.SetAttributeValue("co", asString);
            }

            // Exact double equality: 10.0 is omitted, while 10.5 is written as "10.5" in invariant
            // format so that Parse's invariant reading returns the same value.
            if (!this.RasterViewZoomValue.Equals(RASTERVIEW_DEFAULTZOOMVALUE))
            {
                output.SetAttributeValue("rz", this.RasterViewZoomValue.ToString(NumberFormatInfo.InvariantInfo));
            }

            // Disable formating - we don't need a prettified output, also we save a few bytes of size!
            return output.ToString(SaveOptions.DisableFormatting);
        }

        #region Nested type: XAttribName

        /// <summary>
        /// Only the member names matter, because Parse matches them by name, so their order here
        /// has no effect on the stored format; "ks" names the element, not an attribute.
        /// </summary>
        private enum XAttribName
        {
            v,
            ks,
            sp,
            lo,
            ld,
            dv,
            dp,
            dd,
            ps,
            vc,
            co,
            rz,
            dt
        }
        #endregion
    }
}
