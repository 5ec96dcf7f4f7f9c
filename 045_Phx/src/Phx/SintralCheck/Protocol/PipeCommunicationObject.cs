using Newtonsoft.Json;

namespace Phx.SintralCheck.Protocol
{
    /// <summary>
    /// Class used to communicate via the Messaging Pipe to other Applications e.g. SintralCheck, HostPenetrationCompanion
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class PipeCommunicationObject
    {
        /// <summary>
        /// The constructor writes its own literal rather than this constant, so both must be
        /// changed together.
        /// </summary>
        public const string VERSION = "2.0";

        public PipeCommunicationObject()
        {
            // Version has a private setter; Newtonsoft.Json can still assign it on
            // deserialization, so a received message reports the sender's version.
            this.Version = "2.0";
        }

        /// <summary>
        /// Gets or sets the command that should be executed on the other site
        /// </summary>
        [JsonProperty("Command")]
        public PipeCommunicationCommand Command { get; set; }

        /// <summary>
        /// Gets or sets the current line number of the knitting
        /// </summary>
        [JsonProperty("LineNumber")]
        public int LineNumber { get; set; }

        /// <summary>
        /// Null strings are omitted from the JSON because of ItemNullValueHandling on the class.
        /// </summary>
        [JsonProperty("SiErrorMessage")]
        public string SiErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the operating time since knitting start.
        /// </summary>
        [JsonProperty("KnittingTimeSeconds")]
        public int KnittingTimeSeconds { get; set; }

        [JsonProperty("Version")]
        public string Version { get; private set; }
    }
}
