using System.IO;
using System.Xml.Linq;

using Newtonsoft.Json;

namespace MachineDbCryptTool
{
    /// <summary>
    /// Reads the JSON text that a machine database element (a table file loaded as
    /// <see cref="YElement"/>) holds as its value, token by token, as the Json* table readers walk it.
    /// Depth and line numbers are those of the JSON text.
    /// </summary>
    public class YElementJsonTextReader
    {
        private readonly JsonTextReader m_reader;

        public YElementJsonTextReader(YElement element)
        {
            m_reader = new JsonTextReader(new StringReader(element.Value))
            {
                DateParseHandling = DateParseHandling.None,
                FloatParseHandling = FloatParseHandling.Double,
            };
        }

        /// <summary>
        /// Moves to the next token; false at the end of the text.
        /// </summary>
        public bool Read()
        {
            return m_reader.Read();
        }

        // Both enumerations number their tokens alike.
        internal JsonToken TokenType => (JsonToken)(int)m_reader.TokenType;

        public object Value => m_reader.Value;

        public int Depth => m_reader.Depth;

        public int LineNumber => m_reader.LineNumber;
    }
}
