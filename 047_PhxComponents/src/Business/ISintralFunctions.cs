namespace Phx.Components.Business
{
    using System.Runtime.InteropServices;
    using JetBrains.Annotations;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.Tables;

    /// <summary>
    /// Defines the methods used to handle sintral functions.
    /// </summary>
    [Guid("9F1880DF-5D5C-4BFE-9283-69900425AFED")]
    public interface ISintralFunctions
    {
        /// <summary>
        /// Update the raster global sintral function links to sintral functions:
        /// - Compensating knitting function 
        /// - Reinforcement knitting function between pieces
        ///  Reinforcement knitting function inside of knitting pieces.
        /// </summary>
        /// <param name="patternProjectData"> that contain the order </param>
        /// <returns>returns true = all sintral function set correctly</returns>
        bool UpdateGlobalFunction([NotNull] IPatternProjectData patternProjectData);

        /// <summary>
        /// Sintral functions are assigned to a global table item of a pattern project.
        /// This method updates the sintral functions of a global table item as well as the corresponding modal value if the assigned (predefined) sintral function call changes.
        /// </summary>
        /// <param name="patternProjectData">That contains the order.</param>
        /// <param name="sinFunction">The table item that contains the sintral function call.</param>
        /// <returns>True -> item was changed.</returns>
        bool UpdateGlobalFunction(IPatternProjectData patternProjectData, ITableItemRefGlobalSintralFunctionCall sinFunction);

        /// <summary>
        /// Load link to row sintral function.
        /// </summary>
        /// <param name="tableItem">Referenced row sintral function call.</param>
        /// <returns>If True: Reload and check row sintral function entered.</returns>
        bool LoadAndUpdateRowFunction(ITableItemRefRowSintralFunctionCall tableItem);

        /// <summary>
        /// Load link to row sintral function without check.
        /// </summary>
        /// <param name="tableItem">Referenced row sintral function call.</param>
        /// <returns>If True: Reload row sintral function.</returns>
        bool LoadRowFunction(ITableItemRefRowSintralFunctionCall tableItem);

        /// <summary>
        /// Reload sintralUsedTableKeys from sintral function.
        /// </summary>
        /// <param name="tableItem">Global function call.</param>
        /// <returns>If True: Yarncarrier use added.</returns>
        bool ReloadSintralUsedTableKeys(ITableItemRefGlobalSintralFunctionCall tableItem);

        /// <summary>
        /// Remove Yarncarrier use from table item.
        /// </summary>
        /// <param name="tableItem">The table item.</param>
        /// <returns>If any flag changed return <c>true</c>.</returns>
        bool UnloadSintralUsedTableKeys(ITableItemRefGlobalSintralFunctionCall tableItem);

        /// <summary>
        /// Remove sintral usages from table items of color tables if table item is no longer used by a sintral function
        /// </summary>
        /// <param name="patternProjectData">The pattern project data containing the global sintral functions</param>
        void ResetSintralUsedFlagsForUnusedTableItems(IPatternProjectData patternProjectData);

        /// <summary>
        /// Load knitting yarn data from sintral functions.
        /// </summary>
        /// <param name="order">Order with useful data.</param>
        /// <param name="functionOnePiece">Continue reset or continue set function.</param>
        /// <param name="functionTwoPieces">Continue reset or continue set function.</param>
        /// <param name="sintralFunctionForComp">Sintral function for used knitting yarn used for comp.</param>
        /// <param name="sintralFunctionForKnittingPieceTransition">Sintral function for used knitting yarn used for knittingPieceTransition.</param>
        /// <returns>True = any flag changed.</returns>
        bool LoadYcDataFromSintralFunctions(IOrderData order, bool functionOnePiece, bool functionTwoPieces, bool sintralFunctionForComp, bool sintralFunctionForKnittingPieceTransition);
    }
}
