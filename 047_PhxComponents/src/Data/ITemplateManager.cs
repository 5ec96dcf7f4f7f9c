using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Data
{
    /// <summary>
    /// Defines a contract for managing templates that are used to initially create new pattern data.
    /// </summary>
    [Guid("41DAAE9F-CA85-4B2B-8CA7-2929B31D7ADE")]
    public interface ITemplateManager
    {
        /// <summary>
        /// Loads templates.
        /// </summary>
        /// <param name="patternCollection">The pattern collection.</param>
        /// <returns>succeed or failed</returns>
        bool LoadTemplates(IPatternCollection patternCollection);

        /// <summary>
        /// Loads templates.
        /// </summary>
        /// <param name="patternElement">The pattern element.</param>
        /// <param name="gaugeIdOption">The jacquard gauge value. If it is <see langword="null"/> the specified element is used or the element with first jacquard gauge value</param>
        /// <returns>succeed or failed</returns>
        bool LoadTemplates(IPatternElementData patternElement, byte? gaugeIdOption = null);

        /// <summary>
        /// Loads templates.
        /// </summary>
        /// <param name="knittingelement">The knittingelement.</param>
        /// <returns>succeed or failed</returns>
        bool LoadTemplates(IModuleData knittingelement);

        /// <summary>
        /// Loads templates.
        /// </summary>
        /// <param name="ca">The ca.</param>
        /// <returns>succeed or failed</returns>
        bool LoadTemplates(IColorArrangementData ca);

        /// <summary>
        /// Loads templates.
        /// </summary>
        /// <param name="ka">The ka.</param>
        /// <returns>succeed or failed</returns>
        bool LoadTemplates(IModuleArrangementData ka);

        /// <summary>
        /// Loads templates.
        /// </summary>
        /// <param name="shapeCollection">The shape collection.</param>
        /// <returns>succeed or failed</returns>
        bool LoadTemplates(IShapeCollection shapeCollection);

        /// <summary>
        /// Reloads color RGB values from the color table into the referenced color rows.
        /// </summary>
        /// <param name="colorTable">The color table.</param>
        /// <returns><see langword="true"/> if the values could be found else <see langword="false"/></returns>
        bool ReloadColortableRGBs(ITableRefColor colorTable);

        /// <summary>
        /// Loads the spezific template for the specific tables.
        /// </summary>
        /// <param name="tableColor">The tables.</param>
        /// <returns>Returns <see langword="true"/> if the template could be loaded else <see langword="false"/></returns>
        bool LoadSpezificTemplate(ITableRefColor tableColor);

        /// <summary>
        /// Loads the jump YD value from the template for the specific table.
        /// </summary>
        /// <param name="tableYdi">The table.</param>
        /// <returns><see langword="true"/> if the jump YD value could be found else <see langword="false"/></returns>
        bool ReloadYdValues(ITableRefYdi tableYdi);

        /// <summary>
        /// Loads the spezific template for the specific tables.
        /// </summary>
        /// <param name="tableRowRangeMark">The tables.</param>
        /// <returns>Returns <see langword="true"/> if the template could be loaded else <see langword="false"/></returns>
        bool LoadSpezificTemplate(ITableRefRowRangeMark tableRowRangeMark);

        /// <summary>
        /// Loads the spezific template for the specific tables.
        /// </summary>
        /// <param name="tableStitchDensity">The tables.</param>
        /// <returns>Returns <see langword="true"/> if the template could be loaded else <see langword="false"/></returns>
        bool LoadSpezificTemplate(ITableRefStitchDensity tableStitchDensity);

        /// <summary>
        /// Loads the spezific template for the specific tables.
        /// </summary>
        /// <param name="tableRefStitchLength">The tables.</param>
        /// <returns>Returns <see langword="true"/> if the template could be loaded else <see langword="false"/></returns>
        bool LoadSpezificTemplateForOptionDialog(ITableRefStitchLength tableRefStitchLength);

        /// <summary>
        /// Loads the default control data of the specified region.
        /// </summary>
        /// <param name="singlePattern">The region to initialize.</param>
        /// <param name="controlData">The control data to initialize or <see langword="null"/> if method has no succeed</param>
        /// <returns><see langword="true"/> if the initialization was successful else <see langword="false"/></returns>
        /// <remarks>When this method fails the output control data is <see langword="null"/></remarks>
        bool LoadDefaultControlDataOfRegion(ISinglePatternData singlePattern, out IDefaultControlDataOfState controlData);

        /// <summary>
        /// Changes the gauge ID in the project with the specified ID.
        /// </summary>
        /// <param name="patternProjectData">The project in which the gauge should be changed.</param>
        /// <param name="newGaugeId">The new gauge ID to set to project.</param>
        /// <remarks>Before the gague is changed all data will deleted if is unused and will load updated.</remarks>
        void ChangeGauge(IPatternProjectData patternProjectData, byte newGaugeId);

        /// <summary>
        /// Loads GKS templates for a shape data, fabric type and template type.
        /// </summary>
        /// <param name="shapeData">The shape data to load the templates for.</param>
        /// <param name="fabricType">The fabric type to filter the templates.</param>
        /// <param name="templateType">The template type guid to filter the templates.</param>
        /// <param name="variations">A dictionary containing the variation guids as key and
        /// the respective option guid as value or <see langword="null"/> to load all templates.</param>
        /// <param name="variationOrder">The variation keys in the order defined by the first assigned variation or <see langword="null"/> to load all templates.</param>
        /// <returns><see langword="true"/> if the templates could be loaded for the shape data else <see langword="false"/></returns>
        /// <remarks>Yor can check if method has succeed due all yc (GkVy) and all ea (GkFr) tables are filled at least once.</remarks>
        bool LoadGksTemplate(
            IShapeCollection shapeData,
            FabricType fabricType,
            Guid templateType,
            Dictionary<Guid, Guid> variations,
            Guid[] variationOrder);

        /// <summary>
        /// Initialized a configuration data for the specified pattern collection.
        /// </summary>
        /// <param name="patternCollection">The pattern collection to initialize or <see langword="null"/> to use a new collection.</param>
        /// <returns>Returns initialized configuration.</returns>
        IConfigurationData LoadTemplateConfiguration(IPatternCollection patternCollection = null);

        /// <summary>
        /// Reloads the parameter tables for new machine.
        /// </summary>
        /// <param name="patternProject">The pattern project.</param>
        void ReloadParameterTablesForNewMachine(IPatternProjectData patternProject);

        /// <summary>
        /// Creates all items of all YC table collections in the pattern collection.
        /// </summary>
        /// <param name="patternCollection">The pattern collection.</param>
        void CreateItemsOfAllYcTables(IPatternCollection patternCollection);

        /// <summary>
        /// Creates all items of the YC table.
        /// </summary>
        /// <param name="tableYc">The tables.</param>
        /// <param name="isCleanBeforeInit">Set it <see langword="true"/> in order to remove all Items of the table else <see langword="false"/></param>
        void CreateItemsOfYcTable(ITableRefYc tableYc, bool isCleanBeforeInit);

        /// <summary>
        /// Reloads values of current active pattern region of table item value types.
        /// Should be used in transaction state context.
        /// </summary>
        void ReloadTemplateValues(IPatternProjectData patternProjectData, ITableItemRefBase dataItem);

        /// <summary>
        /// Finds the table item of the given kind with the given key and loads it into the project
        /// when the project lacks it, returning whether this succeeded. The collection is passed by
        /// ref, so the method may replace the caller's variable. Callers that look up several
        /// missing items in a row should pass the same variable each time so that a collection set
        /// by one call is seen by the next. Pass null only where the caller is ready for the method
        /// to assign a new collection to it.
        /// </summary>
        bool SearchAndLoadMissingTableItem(IPatternProjectData patternProject, ref IPatternCollection tmpPatternCollection, TableKind tableKind, Key16 keyOfItemToLoad, bool isKwEnty);
    }
}
