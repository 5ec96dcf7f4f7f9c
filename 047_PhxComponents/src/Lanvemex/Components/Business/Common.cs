/*
 * Describes image resolution, previews and a metadata record as JSON-mapped classes, and gives Dpi
 * and Preview writers and readers that depend on the schema. Each Save appends properties to the
 * JObject the caller passes and returns that same object, so a parent can nest the result under
 * its own key. JObject.Add throws if a key is already present. Each Load copies only the keys
 * found in the source and returns false for a schema it does not know. Preview passes its "dpi"
 * sub-object to Dpi with the same schema.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows;

namespace Phx.Components.Business
{
    #region Browzwear -- Common classes

    public class Metadata
	{
		[JsonProperty("beproduct")]
		public string Beproduct { get; set; }
		[JsonProperty("centric")]
		public string Centric { get; set; }
		[JsonProperty("swatchbook")]
		public string Swatchbook { get; set; }
	}

    public class Dpi
    {
        [JsonProperty("x")]
        public int X { get; set; }

        [JsonProperty("y")]
        public int Y { get; set; }

        public JObject Save(string schema, JObject targetJObject)
        {
            if (schema == "1.0")
            {
                return targetJObject;
            }
            else if (schema == "1.1")
            {
                targetJObject.Add("x", (int)this.X);
                targetJObject.Add("y", (int)this.Y);
            }
            return targetJObject;
        }

        /// <summary>
        /// schema must be non-null because Equals is called on it. "1.0" succeeds without reading
        /// anything. "1.1" copies x and y only when they are present, so a missing key keeps the
        /// current value, which is 0 on a fresh Dpi.
        /// </summary>
        public bool Load(string schema, JObject sourceJObject)
        {
            if (schema.Equals("1.0"))
            {
                return true;
            }
            else if (schema.Equals("1.1"))
            {
                JToken x;
                if (sourceJObject.TryGetValue("x", out x))
                {
                    this.X = (int)x;
                }
                JToken y;
                if (sourceJObject.TryGetValue("y", out y))
                {
                    this.Y = (int)y;
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public class Preview
	{
        [JsonProperty("dpi")]
        public Dpi Dpi { get; set; }
        [JsonProperty("height")]
		public double Height { get; set; }
		[JsonProperty("path")]
		public string Path { get; set; }
		[JsonProperty("width")]
		public double Width { get; set; }

        /// <summary>
        /// Only "1.1" writes anything. When Dpi is unset, the conditional call yields null, and
        /// that null is what gets added under "dpi".
        /// </summary>
        public JObject Save(string schema, JObject targetJObject)
        {
            if (schema == "1.0")
            {
            }
            else if (schema == "1.1")
            {
                JObject d = new JObject();
                JObject saveDpi = Dpi?.Save(schema, d);
                targetJObject.Add("dpi", saveDpi);
                targetJObject.Add("height", this.Height);
                targetJObject.Add("path", Path);
                targetJObject.Add("width", this.Width);
            }
            return targetJObject;
        }
        public bool Load(string schema, JObject sourceJObject)
        {
            // result starts false and the switch has no default, so any schema other than "1.0" or
            // "1.1" returns false and leaves the instance unchanged.
            bool result = false;
            switch (schema)
            {
                case "1.0":
                    result = true;
                    break;
                case "1.1":
                    result = true;
                    JToken dpiToken;
                    if (sourceJObject.TryGetValue("dpi", out dpiToken))
                    {
                        // A "dpi" value that is not an object is skipped. A failed Dpi load turns
                        // the result false, but the remaining keys are still read.
                        if (dpiToken is JObject dpi)
                        {
                            this.Dpi = new Dpi();
                            if (!this.Dpi.Load(schema, dpi))
                            {
                                result = false;
                            }
                        }
                    }
                    JToken height;
                    if (sourceJObject.TryGetValue("height", out height))
                    {
                        // Height and width are cast with no type check, so a token that cannot
                        // become a double throws. Path is read only when it is a string.
                        this.Height = (double)height;
                    }
                    JToken path;
                    if (sourceJObject.TryGetValue("path", out path) && path.Type == JTokenType.String)
                    {
                        this.Path = (string)path;
                    }
                    JToken width;
                    if (sourceJObject.TryGetValue("width", out width))
                    {
                        this.Width = (double)width;
                    }
                    break;

            }
            return result;
        }
    }

	#endregion
}
