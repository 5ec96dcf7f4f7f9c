using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;

#nullable enable

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// The base of the node reference
    /// </summary>
    internal abstract class TableItemRefNodeBase
    {

        #region Fields

        /// <summary>
        /// Key (index of single pattern)
        /// </summary>
        protected Key16 singlePatternKey;

        #endregion


        #region Properties

        /// <summary>
        /// Null when the node is not connected to a pattern project.
        /// </summary>
        public abstract PatternProjectData? PatternProject { get; }

        /// <summary>
        /// Key (pattern index)
        /// </summary>
        public Key16 SinglePatternKey { get { return singlePatternKey; } }

        #endregion
    }
}
