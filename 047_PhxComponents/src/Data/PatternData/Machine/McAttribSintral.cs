using Phx.Components.Infrastructure;
using System;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// Data transfer object for machine config attribute Sintral.
    /// </summary>
    class McAttribSintral : IMcAttribSintral, IDataContract
    {
        /// <summary>
        /// The Dalranix-machine-related data.
        /// </summary>
        readonly DalranixMcData dalranixData = new DalranixMcData();

        /// <summary>
        /// Initializes a new instance of the <see cref="McAttribSintral"/> class.
        /// </summary>
        public McAttribSintral()
        {
        }

        /// <summary>
        /// Constructor for json-reader.
        /// </summary>
        /// <param Name="jsonMcDb"></param>
        public McAttribSintral(JsonMcDbReader jsonMcDb)
        {
            // All values come from the machine database when the object is built; nothing here
            // changes them later.
            JsonSintral sintral = jsonMcDb.Stollmachine.Sintral;
            dalranixData.TypeNameSintral = sintral.TypeName;
            dalranixData.JacLineCount = sintral.JacLineCount;
            dalranixData.SintralLineCount = sintral.SintralLineCount;
            dalranixData.PABufferWidth = sintral.PABufferWidth;
            dalranixData.PANPBufferWidth = sintral.PANPBufferWidth;
            // The JSON name ProgramLinesWidth is stored as SintralLinesWidth.
            dalranixData.SintralLinesWidth = sintral.ProgramLinesWidth;
        }

        #region IMcAttribSintral properties
        #region Dalranix-machine-related properties

        /// <summary>
        /// Gets the name of the type.
        /// </summary>
        public string TypeNameSintral
        {
            get { return dalranixData.TypeNameSintral; }
        }

        /// <summary>
        /// Gets the number of parallel Jacquard selector lines.
        /// </summary>
        public int JacLineCount
        {
            get { return dalranixData.JacLineCount; }
        }

        /// <summary>
        /// Gets the number of serial selector lines.
        /// </summary>
        public int SintralLineCount
        {
            get { return dalranixData.SintralLineCount; }
        }

        /// <summary>
        /// Gets the width of the serial lines.
        /// </summary>
        public int SintralLinesWidth
        {
            get { return dalranixData.SintralLinesWidth; }
        }

        /// <summary>
        /// Gets the PA buffer width.
        /// </summary>
        public int PABufferWidth
        {
            get { return dalranixData.PABufferWidth; }
        }

        /// <summary>
        /// Gets the PA NP buffer width.
        /// </summary>
        public int PANPBufferWidth
        {
            get { return dalranixData.PANPBufferWidth; }
        }
        #endregion
        #endregion

        #region IMcAttribSintral methods
        /// <summary>
        /// Copies content to IMcAttribSintral target.
        /// </summary>
        /// <param name="destination"></param>
        public void CopyTo(IMcAttribSintral destination)
        {
            if (destination == null)
                return;

            // The cast assumes the destination is a McAttribSintral; any other implementation
            // throws InvalidCastException.
            McAttribSintral target = (McAttribSintral)destination;
            dalranixData.CopyTo(target.dalranixData);
        }

        /// <summary>
        /// Saves Attribute or data-transfer objects to file or sql database.
        /// </summary>
        /// <param name="schema">The target storage schema.</param>
        /// <param Name="targetNode">YElement to write</param>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Returning null means Sintral data is never written to the pattern file.
            return null;
        }

        /// <summary>
        /// Loads Attribute or data-transfer objects from file or sql.
        /// </summary>
        /// <param Name="node">YElement from file or sql</param>
        /// <returns>false if some part was not saved or was not readable</returns>
        public bool Load(YElement node)
        {
            // Nothing is read; the data always comes from the machine database and loading always
            // reports success.
            return true;
        }
        #endregion

        #region DalranixMcData class
        /// <summary>
        /// Dalranix machine data.
        /// </summary>
        internal class DalranixMcData
        {
            public string TypeNameSintral;
            public int JacLineCount;
            public int SintralLineCount;
            public int SintralLinesWidth;
            public int PABufferWidth;
            public int PANPBufferWidth;

            /// <summary>
            /// Every field has to be listed here, or copies will lose the new field.
            /// </summary>
            public void CopyTo(McAttribSintral.DalranixMcData target)
            {
                target.TypeNameSintral = TypeNameSintral;
                target.JacLineCount = JacLineCount;
                target.SintralLineCount = SintralLineCount;
                target.SintralLinesWidth = SintralLinesWidth;
                target.PABufferWidth = PABufferWidth;
                target.PANPBufferWidth = PANPBufferWidth;
            }
        }
        #endregion
    }
}
