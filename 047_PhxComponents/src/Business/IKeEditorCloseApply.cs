using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using System.Runtime.InteropServices;

namespace Phx.Components.Business
{
    using Phx.Components.Data.PatternData.Yarn;

    /// <summary>
    /// Interface to close an KE editor and save the data to the DB.
    /// </summary>
    [Guid( "1EAB66DA-7A0A-49FD-BCB7-E1D2AE6ECFFC" )]
    public interface IKeEditorCloseApply
    {
        /// <summary>
        /// Closes the KE dialog and applies the data in the db.
        /// </summary>
        /// <param name="ke">The current KE.</param>
        /// <param name="isDBItemUpdate">if set to <c>true</c> [is DB item update], e.g. used in splitting.</param>
        /// <param name="workingMode">The workingMode for the apply call. </param>
        bool Apply( IModuleData ke, bool isDBItemUpdate, ApplyMode workingMode = ApplyMode.CloseAndApply );
        
        /// <summary>
        /// Closes the CA dialog and applies the data in the db.
        /// </summary>
        /// <param name="ca">The current ca.</param>
        /// <param name="isDBItemUpdate"> if set to <c>true</c> [is DB item update], e.g. used in splitting. </param>
        /// <param name="workingMode">The workingMode for the apply call. </param>
        bool Apply( IColorArrangementData ca, bool isDBItemUpdate, ApplyMode workingMode = ApplyMode.CloseAndApply );

        /// <summary>
        /// Closes the KA dialog and applies the data in the db.
        /// </summary>
        /// <param name="ka">The current ka.</param>
        /// <param name="isDBItemUpdate"> if set to <c>true</c> [is DB item update], e.g. used in splitting. </param>
        /// <param name="workingMode">The workingMode for the apply call. </param>
        bool Apply( IModuleArrangementData ka, bool isDBItemUpdate, ApplyMode workingMode = ApplyMode.CloseAndApply );

        /// <summary>
        /// Closes the PE dialog and applies the data in the db.
        /// </summary>
        /// <param name="pe">The current pe.</param>
        /// <param name="isDBItemUpdate"> if set to <c>true</c> [is DB item update], e.g. used in splitting. </param>
        /// <param name="workingMode">The workingMode for the apply call. </param>
        bool Apply( IPatternElementData pe, bool isDBItemUpdate, ApplyMode workingMode = ApplyMode.CloseAndApply );
    }
}
