/*
 * Holds filter settings: whether design and technic rows are shown, a list of region kinds, a list
 * of row range marks, and on/off switches for the filters. It raises Changed when these change.
 * Setters fire Changed themselves while DoFireChangeEventAutomatically is true. Load turns
 * automatic firing off, writes the backing fields directly and fires once at the end. Save and
 * Load exchange the settings as one XML element, with flags as attributes and list entries as
 * child elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions;

namespace Phx.Components.UI.BasicControls.Helpers {
    public class KnittingElementFilterOptions {
        #region data

        private bool isFilterActive;
        private bool isRowRangeMarkFilterActive;
        private bool isRegionFilterActive;
        /// <summary>
        /// Both row kinds are shown by default; all other flags start false.
        /// </summary>
        private bool showDesignRows = true;
        private bool showTechnicRows = true;
        /// <summary>
        /// Starts null, unlike rowRangeMarks. In this class, only Load,
        /// InitializeAsKnittingElementStandalone and the property setter assign it a list.
        /// </summary>
        private IList<ModuleRegionKind> knittingElementRegionKinds;
        private IList<Key16> rowRangeMarks = new List<Key16>();
        #endregion

        #region properties

        public KnittingElementFilterOptions() {
            DoFireChangeEventAutomatically = true;
        }

        public bool DoFireChangeEventAutomatically { get; set; }

        public bool IsFilterActive {
            get => this.isFilterActive;
            set {
                // Assigning the current value does nothing and raises nothing. Every bool setter
                // below follows the same pattern.
                if (this.isFilterActive == value)
                    return;
                this.isFilterActive = value;
                if (DoFireChangeEventAutomatically)
                    FireChangedEvent();
            }
        }
        public bool ShowDesignRows {
            get => this.showDesignRows;
            set {
                if (this.showDesignRows == value)
                    return;
                this.showDesignRows = value;
                if (DoFireChangeEventAutomatically)
                    FireChangedEvent();
            }
        }
        public bool ShowTechnicRows {
            get => this.showTechnicRows;
            set {
                if (this.showTechnicRows == value)
                    return;
                this.showTechnicRows = value;
                if (DoFireChangeEventAutomatically)
                    FireChangedEvent();
            }
        }
        public bool IsRowRangeMarkFilterActive {
            get => this.isRowRangeMarkFilterActive;
            set {
                if (this.isRowRangeMarkFilterActive == value)
                    return;
                this.isRowRangeMarkFilterActive = value;
                if (DoFireChangeEventAutomatically)
                    FireChangedEvent();
            }
        }

        public bool IsRegionFilterActive
        {
            get => this.isRegionFilterActive;
            set
            {
                if (this.isRegionFilterActive == value)
                    return;
                this.isRegionFilterActive = value;
                if (DoFireChangeEventAutomatically)
                    FireChangedEvent();
            }
        }

        public IList<Key16> RowRangeMarks {
            get => this.rowRangeMarks;
            set {
                // The list setters have no equality check, so assigning even the same list raises
                // Changed. Adding to or removing from the list in place raises nothing.
                this.rowRangeMarks = value;
                if (DoFireChangeEventAutomatically)
                    FireChangedEvent();
            }
        }


        public IList<ModuleRegionKind> KnittingElementRegionKinds {
            get => this.knittingElementRegionKinds;
            set {
                this.knittingElementRegionKinds = value;
                if (DoFireChangeEventAutomatically)
                    FireChangedEvent();
            }
        }

        #endregion

        #region public methods

        internal static readonly Key16 RowRangeMarkKeyOfTransitionMainItem = new Key16(400);

        /// <summary>
        /// Resets the options for standalone use. If either argument is null or there are no
        /// regions, nothing changes. Otherwise the region filter is switched on, the general and
        /// row-range-mark filters are switched off and both row kinds are shown. The region list is
        /// set to RegionStandardLeft alone when such a region exists, or to an empty list
        /// otherwise. Row range marks are left as they were. Each flag that actually changes, and
        /// the final list assignment, may raise its own Changed event.
        /// </summary>
        public void InitializeAsKnittingElementStandalone(
            ITableRefRowRangeMark rowRangeMarkTable,
            IList<IModuleRegionData> existingRegions) {

            if (rowRangeMarkTable == null || existingRegions == null)
                return;
            if (!existingRegions.Any())
                return;

            var knittingElementRegionKinds = new List<ModuleRegionKind>();

            //Add first region to select if we have content
            if (existingRegions.Any(d => d.RegionKind == ModuleRegionKind.RegionStandardLeft)) {
                knittingElementRegionKinds.Add(ModuleRegionKind.RegionStandardLeft);
            }


            IsFilterActive = false;
            IsRegionFilterActive = true;
            IsRowRangeMarkFilterActive = false;
            ShowDesignRows = true;
            ShowTechnicRows = true;

            KnittingElementRegionKinds = knittingElementRegionKinds;
        }

        #endregion

        #region Events, Delegates and Callbacks

        public event Action Changed;


        public void FireChangedEvent() {
            Changed?.Invoke();
        }

        #endregion


        #region Serialization Implementation

        private const string SelfTag = "KnittingElementFilterOptions";
        private const string RegionFilterTag = "FilteredRegion";
        private const string RowRangeMarkFilterTag = "FilteredRowRangeMarkKey";

        /// <summary>
        ///     Loads the component's properties from XML.
        /// </summary>
        /// <param name="content">The string content to load.</param>
        /// <returns>
        ///     <see langword="true" /> if loaded successfully; otherwise, <see langword="false" />.
        /// </returns>
        public bool Load(string content) {
            // Returns false without changing anything in three cases: empty content, text that
            // XmlHelper.TryParseXElement rejects, or a root element not named
            // KnittingElementFilterOptions.
            if (string.IsNullOrEmpty(content))
                return false;

            if (!XmlHelper.TryParseXElement(content, out var xmlNode, System.Xml.Linq.LoadOptions.None))
                return false;

            if (xmlNode.Name.LocalName != SelfTag)
                return false;

            // Automatic firing stays off until the end, so the single FireChangedEvent call below
            // reports the whole load. The caller's setting is restored afterwards.
            var doFireChangeBefore = DoFireChangeEventAutomatically;
            DoFireChangeEventAutomatically = false;

            foreach (var xmlNodeAttribute in xmlNode.Attributes()) {
                switch (xmlNodeAttribute.Name.LocalName) {
                    case nameof(IsFilterActive):
                        // Attributes go straight to the backing fields, bypassing the setters.
                        // bool.TryParse sets the field to false when a value cannot be parsed. A
                        // missing attribute leaves the field's current value, and unknown
                        // attribute names are ignored.
                        bool.TryParse(xmlNodeAttribute.Value, out isFilterActive);
                        break;
                    case nameof(ShowDesignRows):
                        bool.TryParse(xmlNodeAttribute.Value, out showDesignRows);
                        break;
                    case nameof(ShowTechnicRows):
                        bool.TryParse(xmlNodeAttribute.Value, out showTechnicRows);
                        break;
                    case nameof(IsRegionFilterActive):
                        bool.TryParse(xmlNodeAttribute.Value, out isRegionFilterActive);
                        break;
                    case nameof(IsRowRangeMarkFilterActive):
                        bool.TryParse(xmlNodeAttribute.Value, out isRowRangeMarkFilterActive);
                        break;
                }
            }

            // Existing list instances are cleared in place, so a list passed in earlier through a
            // setter is emptied too. A null list is replaced with a new one.
            if (knittingElementRegionKinds != null)
                knittingElementRegionKinds.Clear();
            else
                knittingElementRegionKinds = new List<ModuleRegionKind>();

            if (rowRangeMarks != null)
                rowRangeMarks.Clear();
            else
                rowRangeMarks = new List<Key16>();

            foreach (var xmlNodeElement in xmlNode.Elements()) {
                switch (xmlNodeElement.Name.LocalName) {
                    case RegionFilterTag:
                        // Enum.TryParse accepts member names and also numeric strings. Child
                        // elements that fail to parse are skipped, as are unknown element names.
                        if (Enum.TryParse(xmlNodeElement.Value, out ModuleRegionKind kind))
                            KnittingElementRegionKinds.Add(kind);
                        break;
                    case RowRangeMarkFilterTag:
                        Key16 rowKey;
                        if (Key16.TryParse(xmlNodeElement.Value, out rowKey))
                            rowRangeMarks.Add(rowKey);
                        break;
                }
            }

            // Fires even when the loaded values equal the old ones, whatever the caller's
            // DoFireChangeEventAutomatically setting.
            FireChangedEvent();
            DoFireChangeEventAutomatically = doFireChangeBefore;
            return true;
        }

        /// <summary>
        /// Example: with IsFilterActive true, the other flags at their defaults, one region
        /// RegionStandardLeft and no marks, the result has five attributes: IsFilterActive="True",
        /// ShowDesignRows="True", ShowTechnicRows="True", IsRegionFilterActive="False",
        /// IsRowRangeMarkFilterActive="False". It also has one FilteredRegion child containing
        /// RegionStandardLeft.
        /// </summary>
        public string Save() {
            // bool.ToString writes True or False, and bool.TryParse in Load reads these back
            // case-insensitively, so the flags round-trip.
            System.Xml.Linq.XElement xmlNode = new System.Xml.Linq.XElement(SelfTag,
                new System.Xml.Linq.XAttribute(nameof(IsFilterActive), IsFilterActive.ToString()),
                new System.Xml.Linq.XAttribute(nameof(ShowDesignRows), ShowDesignRows.ToString()),
                new System.Xml.Linq.XAttribute(nameof(ShowTechnicRows), ShowTechnicRows.ToString()),
                new System.Xml.Linq.XAttribute(nameof(IsRegionFilterActive), IsRegionFilterActive.ToString()),
                new System.Xml.Linq.XAttribute(nameof(IsRowRangeMarkFilterActive), IsRowRangeMarkFilterActive.ToString()));

            // A null list writes no child elements, and Load then turns that into an empty list.
            KnittingElementRegionKinds?.ForEach(k =>
                xmlNode.Add(new System.Xml.Linq.XElement(RegionFilterTag, k.ToString())));

            RowRangeMarks?.ForEach(k =>
                xmlNode.Add(new System.Xml.Linq.XElement(RowRangeMarkFilterTag, k.ToString())));

            // DisableFormatting keeps the whole element on one line without indentation.
            return xmlNode.ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
        }

        #endregion
    }
}
