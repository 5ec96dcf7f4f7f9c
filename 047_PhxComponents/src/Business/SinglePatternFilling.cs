/*
 * Holds default fill values for a pattern: a color key, optional needle data and a pattern-element
 * flag, settable independently.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;


namespace Phx.Components.Business
{
    public class SinglePatternFilling
    {

        #region other information
        public Key16 DefaultColorIndex { get; set; }

        /// <summary>
        /// Unlike DefaultColorIndex this is nullable, so it may stay unset.
        /// </summary>
        public UnionKeKeyOrId? DefaultNeedleData { get; set; }

        public bool IsPatternElement { get; set; }
        #endregion
    }
}
