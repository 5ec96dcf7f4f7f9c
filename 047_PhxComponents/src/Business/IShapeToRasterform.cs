namespace Phx.Components.Business
{
    using System;
    using System.Runtime.InteropServices;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;

    /// <summary>
    ///   Contains methods to convert pending forms to rasterform and calculate rasterforms.
    /// </summary>
    [Guid("D5AD6B10-D684-4DCA-9D14-ED3FFEE881FB")]

    public interface IShapeToRasterform
    {
        /// <summary>
        /// Creates a new rasterform pattern based on the pending form pattern using the shape information. If the transformation was not successfull due to incompatible existing rasterform data <c>false</c>
        /// is returned otherwise <c>true</c>.
        /// </summary>
        /// <param name="singlePattern">Pending form</param>
        /// <param name="foldOutJags">
        ///   Defines whether the jags are to be folded out or not. <br />
        ///   If parameter is being ignored (value is <c>null</c>), the setting will be taken from the
        ///   pattern kind.
        /// </param>
        bool ConvertPendingFormOfSinglePatternToRasterform(ISinglePatternData singlePattern, bool? foldOutJags);

        /// <summary>
        /// Checks if the single pattern has any jags shape edges.
        /// </summary>
        /// <param name="singlePattern">Pending form</param>
        bool HasShapeJagsToFoldOut(ISinglePatternData singlePattern);

        /// <summary>
        /// Converts a single pattern element from pending form to rasterform, merging the 'Raw' layer with shape information.
        /// All pending information is removed.
        /// </summary>
        /// <param name="sourcePatternElementAsPendingForm">The pattern element to convert.</param>
        /// <param name="singleShape">The single shape which provides the preset properties.</param>
        /// <param name="is1X1">Flag whether knittingpieces indicator is 1X1. If so, the effective 1X1 width is calculated. Otherwise the knittingelement gets transformed into a knittingpiece and taken as is.</param>
        /// <param name="formBorderColorTable">Optional <see cref="TableBorderColor"/> table. If not provided, the table is loaded.</param>
        /// <param name="formMarksTable">Optional <see cref="ITableRefFormMarks"/> table. If not provided, the table is loaded</param>
        /// <param name="keyFormpiece">Optional <see cref="ModuleArrangement"/> key of the form piece table.
        /// The associated table is used for the calculation of the form piece boundaries etc. during the conversion.
        /// If not provided, the existing form piece table from the state is used. </param>
        /// <returns>The converted pattern element.</returns>
        IPatternElementData ConvertPendingFormOfPatternelementToRasterform(IPatternElementData sourcePatternElementAsPendingForm, ISingleShapeData singleShape, bool is1X1, ITableRefFormBorderColor formBorderColorTable, ITableRefFormMarks formMarksTable, Key16 keyFormpiece);

        /// <summary>
        /// Converts a single pattern element from pending form to rasterform, merging the 'Raw' layer with shape information.
        /// During conversion the existing pending and rasterform information are NOT removed.
        /// This method is intended to be used to update the border colors of the form piece boundaries in the rasterform pattern.
        /// </summary>
        /// <param name="sourcePatternElementAsPendingForm">The pattern element to convert.</param>
        /// <param name="singleShape">The single shape which provides the preset properties.</param>
        /// <returns>The converted pattern element.</returns>
        /// <exception cref="System.ArgumentException">If pattern data in pending state is missing.</exception>
        /// <exception cref="System.InvalidOperationException">If <see cref="sourcePatternElementAsPendingForm"/> does not belongs to a patternelement or if no or more than 1 rasterform pattern is assigned.</exception>
        IPatternElementData ConvertPatternElementToRasterformForBordercolorUpdate(ISingleShapeData singleShape, IPatternElementData sourcePatternElementAsPendingForm);

        /// <summary>
        /// Create a new pattern in neutral layer, clears the modules for assembling,
        /// adds a new rasterform pattern if neccessary and removes pending form data.
        /// </summary>
        /// <param name="targetState">
        /// The target single pattern.
        /// </param>
        /// <param name="removeNeedleActionAndModulData">
        /// True -> the modal value for needle actions and the modules arrangements are deleted. The default is false.
        /// </param>
        /// <param name="removeShapeData">
        /// True -> the shape data is deleted. The default is true.
        /// </param>
        void InitRasterform(IStateDataBase targetState, bool removeNeedleActionAndModulData = false, bool removeShapeData = true);

        /// <summary>
        /// In case of a pending form only operation, removes the associated tables.
        /// These are: Horizontal shape line, Vertical shape line, Grading point and Form borders.
        /// </summary>
        /// <param name="singlePattern">The single pattern.</param>
        void RemoveRasterformTableData(ISinglePatternData singlePattern);
    }
}
