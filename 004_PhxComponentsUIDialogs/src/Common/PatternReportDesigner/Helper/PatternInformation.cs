/*
 * Holds one pattern's general values and yarn consumption rows for a report. Each value property
 * has a matching *String property that returns its translated caption. Callers set the values
 * directly. The captions are looked up in TranslationManager on every read, so they follow
 * whatever translation is active when the report reads them.
 */
using System;
using System.Collections.Generic;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    public class PatternInformation
    {
        #region general information
        public string PatternName { get; set; }
        /// <summary>
        /// Evaluated on each access rather than stored, so no caption is cached here.
        /// </summary>
        public string PatternNameString => TranslationManager.Translation["SingleShapeTypePropertyControl_Label_Name"]
            .ToString();
        /// <summary>
        /// Raw image bytes; null unless a caller sets it.
        /// </summary>
        public byte[] Thumbnail { get; set; }
        public int PatternWidth { get; set; }
        public string PatternWidthString => TranslationManager.Translation["WidthPatternRegionPropsDiaTextBox"].ToString();
        public int PatternHeight { get; set; }
        public string PatternHeightString => TranslationManager.Translation["PatternRowsRegionPatternPropsDiaTextBox"]
            .ToString();
        public int TechnicalRows { get; set; }
        public string TechnicalRowsString => TranslationManager.Translation["TechRowsRegionPatternPropsDiaTextBox"]
            .ToString();
        /// <summary>
        /// Kept as a TimeSpan; any formatting for display is left to the report layout.
        /// </summary>
        public TimeSpan RunTime { get; set; }
        public string RunTimeString => TranslationManager.Translation["RunTimeRegionPatternPropsDiaTextBox"].ToString();
        public string ShapeName { get; set; }
        public string ShapeNameString => TranslationManager.Translation["PatternReport_ShapeName_Label"].ToString();
        /// <summary>
        /// Unlike the other general values, Comment has no caption property in this class.
        /// </summary>
        public string Comment { get; set; }
        #endregion general information

        #region yarn consumption table
        /// <summary>
        /// Starts empty rather than null, so a report can bind to it before any rows are added.
        /// </summary>
        public List<SinglePatternYarnConsumptionViewModel> YarnConsumptionList { get; set; } = new List<SinglePatternYarnConsumptionViewModel>();
        public string YarnConsumptionNameString => TranslationManager.Translation["Dialog_SinglePatternProperties_TableConsumption_Name"].ToString();
        public string YarnConsumptionWeightString => TranslationManager.Translation["WeightPatternPropsDiaTableHead"].ToString();
        public string YarnConsumptionLengthString => TranslationManager.Translation["LengthPatternPropsDiaTableHead"].ToString();
        public string YarnConsumptionDescriptionString => TranslationManager.Translation["Dialog_SinglePatternProperties_TableConsumption_Description"].ToString();
        public string YarnConsumptionHeaderString => TranslationManager.Translation["ConsumptionRegionPatternPropsDiaTableTitle"].ToString();
        #endregion
    }
}
