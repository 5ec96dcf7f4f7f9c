/*
 * Models a material's texture channels as JSON-mapped classes and converts them to and from
 * JObject under schema "1.0" or "1.1". Each channel pairs a constant (a colour, an integer vector
 * or a number) with an optional image-backed texture. Save recurses downward: TextureAndColor to
 * TextureColor, TextureAndNumber to TextureNumber, and TextureAndNormal to TextureNormal, each
 * ending in U3MImage, whose "dpi" layout is the main difference between the two schemas. Save
 * fills the caller's object and returns it. Load methods return false for a schema they do not
 * handle, and most pass nested failures upward while still reading the remaining keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Phx.Components.Business
{
    #region Browzwear -- Texture

    /// <summary>
    /// The StringEnumConverter makes Mode read and write as its enum name rather than its numeric
    /// value.
    /// </summary>
    public class Repeat
	{
		[JsonProperty("mode")]
		[JsonConverter(typeof(StringEnumConverter))]
		public RepeatMode Mode { get; set; } = RepeatMode.normal;
		[JsonProperty("rotation")]
		public double Rotation { get; set; }
	}

	public class U3MImage
	{
        [JsonProperty("repeat")]
        public Repeat Repeat { get; set; }

        [JsonProperty("dpi")]
        public Dpi Dpi { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("height")]
        public double Height { get; set; }

        [JsonProperty("width")]
        public double Width { get; set; }

        /// <summary>
        /// The two schemas differ only in "dpi". "1.0" writes the bare integer Dpi.X and drops Y,
        /// so Dpi must be non-null there. "1.1" writes an object built from Dpi. With Dpi X=300 and
        /// Y=150, "1.0" stores 300, while "1.1" keeps both values. Any other schema writes nothing.
        /// </summary>
        public JObject Save(string schema, JObject targetJObject)
        {
            if (schema == "1.0" || schema == "1.1")
            {
                JObject repeat = U3MExport.JObjectFromObject(this.Repeat);
                targetJObject.Add("repeat", repeat);
                if (schema.Equals("1.0"))
                {
                    targetJObject.Add("dpi", this.Dpi.X);
                }
                if (schema.Equals("1.1"))
                {
                    JObject dpi = U3MExport.JObjectFromObject(this.Dpi);
                    targetJObject.Add("dpi", dpi);
                }
                targetJObject.Add("path", this.Path);
                targetJObject.Add("height", this.Height);
                targetJObject.Add("width", this.Width);
            }
            return targetJObject;
        }

        /// <summary>
        /// A missing key, or one with the wrong token type, leaves the current value in place.
        /// result becomes true once the schema is accepted, whatever keys were found.
        /// </summary>
        public bool Load(string schema, JObject sourceJObject)
        {
            bool result = false;
            if (schema.Equals("1.0") || schema.Equals("1.1"))
            {
                JToken repeatToken;
                if (sourceJObject.TryGetValue("repeat", out repeatToken) && repeatToken.Type == JTokenType.Object)
                {
                    // Round-tripping through text lets the JsonProperty and StringEnumConverter
                    // attributes on Repeat drive the mapping, so a mode name that matches no
                    // RepeatMode member makes DeserializeObject throw.
                    string repeatData = repeatToken.ToString();
                    this.Repeat = JsonConvert.DeserializeObject<Repeat>(repeatData);
                }
                JToken dpiTokenOld;
                // Under "1.0", "dpi" is a single number that fills both axes, so "dpi": 300 yields
                // X=300 and Y=300. A non-numeric value makes the int cast throw.
                if (schema.Equals("1.0") && sourceJObject.TryGetValue("dpi", out dpiTokenOld))
                {
                    this.Dpi = new Dpi();
                    this.Dpi.X = (int)dpiTokenOld;
                    this.Dpi.Y = this.Dpi.X;
                }
                JToken dpiTokenNew;
                // Under "1.1", only an object-valued "dpi" is read. A bare number is ignored and
                // Dpi keeps its previous value.
                if (schema.Equals("1.1") && sourceJObject.TryGetValue("dpi", out dpiTokenNew) && dpiTokenNew.Type == JTokenType.Object)
                {
                    string dpiData = dpiTokenNew.ToString();
                    this.Dpi = JsonConvert.DeserializeObject<Dpi>(dpiData);
                }
                JToken pathToken;
                if (sourceJObject.TryGetValue("path", out pathToken) && pathToken.Type == JTokenType.String)
                {
                    this.Path = (string)pathToken;
                }
                JToken heightToken;
                if (sourceJObject.TryGetValue("height", out heightToken))
                {
                    this.Height = (double)heightToken;
                }
                JToken widthToken;
                if (sourceJObject.TryGetValue("width", out widthToken))
                {
                    this.Width = (double)widthToken;
                }
                result = true;
            }
            return result;
        }
    }

    public class TextureColor
	{
		[JsonProperty("factor")]
		public Color_RGB Factor { get; set; }
        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TextureColorMode Mode { get; set; } = TextureColorMode.multiply;

        [JsonProperty("image")]
        public U3MImage Image { get; set; }

        /// <summary>
        /// Image is dereferenced without a null check, so it must be set before saving under either
        /// schema. Factor may be null and is passed to JObjectFromObject as is.
        /// </summary>
        public JObject Save(string schema, JObject targetJObject)
        {
            if (schema == "1.0" || schema == "1.1")
            {
                JObject factor = U3MExport.JObjectFromObject(this.Factor);
                targetJObject.Add("factor", factor);

                JObject image = new JObject();
                JObject saveImage = Image.Save(schema, image);
                targetJObject.Add("image", saveImage);

                // Serialising with StringEnumConverter gives quoted JSON text such as "multiply".
                // JToken.Parse turns that text back into a string token, so "mode" is stored as
                // the name, not a number.
                string tmode = JsonConvert.SerializeObject(Mode, new StringEnumConverter());
                targetJObject.Add("mode", JToken.Parse(tmode));
            }
            return targetJObject;
        }
        /// <summary>
        /// The nested image is loaded with the same schema, and its failure turns the result false.
        /// A "factor" or "image" value that is not an object is skipped.
        /// </summary>
        public bool Load(string schema, JObject sourceJObject)
        {
            bool result = false;
            if (schema.Equals("1.0") || schema.Equals("1.1"))
            {
                result = true;
                JToken factorToken;
                if (sourceJObject.TryGetValue("factor", out factorToken) && factorToken.Type == JTokenType.Object)
                {
                    string factorData = factorToken.ToString();
                    this.Factor = JsonConvert.DeserializeObject<Color_RGB>(factorData);
                }
                JToken image;
                if (sourceJObject.TryGetValue("image", out image))
                {
                    if (image is JObject image_)
                    {
                        this.Image = new U3MImage();
                        if (!this.Image.Load(schema, image_))
                        {
                            result = false;
                        }
                    }
                }
                JToken modeToken;
                if (sourceJObject.TryGetValue("mode", out modeToken) && modeToken.Type == JTokenType.String)
                {
                    string mode = modeToken.ToString();
                    // Enum.Parse ignores case here, so "Multiply" and "MULTIPLY" both give
                    // multiply. A name that matches no member throws instead of returning false.
                    this.Mode = (TextureColorMode)Enum.Parse(typeof(TextureColorMode), mode, true);
                }
            }
            return result;
        }
    }

	/// <summary>
	/// All three channels default to 1.0, so a fresh instance has equal, full components.
	/// </summary>
	public class Color_RGB
	{
		[JsonProperty("r")]
		public double R { get; set; } = 1.0;
		[JsonProperty("g")]
		public double G { get; set; } = 1.0;
		[JsonProperty("b")]
		public double B { get; set; } = 1.0;
	}

	public class TextureAndColor
	{
		[JsonProperty("constant")]
		public Color_RGB Constant { get; set; }
		[JsonProperty("texture")]
		public TextureColor Texture { get; set; }

        /// <summary>
        /// Constant may be null and goes to JObjectFromObject unchanged. A null Texture puts null
        /// under "texture" through the conditional call, while a set Texture needs its Image set,
        /// because TextureColor.Save dereferences it.
        /// </summary>
        public JObject Save(string schema, JObject targetJObject)
        {
            if (schema == "1.0" || schema == "1.1")
            {
                JObject constant = U3MExport.JObjectFromObject(Constant);
                targetJObject.Add("constant", constant);
                JObject texture = new JObject();
                JObject saveTexture = Texture?.Save(schema, texture);
                targetJObject.Add("texture", saveTexture);
            }
            return targetJObject;
        }
        /// <summary>
        /// Only "1.1" is accepted here, so "1.0" and every other schema return false without
        /// reading. The nested TextureColor is loaded with "1.1", and its failure turns the result
        /// false.
        /// </summary>
        public bool Load(string schema, JObject sourceJObject)
        {
            bool result = false;
            if (schema.Equals("1.1"))
            {
                result = true;
                JToken constant;
                if (sourceJObject.TryGetValue("constant", out constant) && constant.Type == JTokenType.Object)
                {
                    string constantData = constant.ToString();
                    this.Constant = JsonConvert.DeserializeObject<Color_RGB>(constantData);
                }
                JToken texture;
                if (sourceJObject.TryGetValue("texture", out texture))
                {
                    if (texture is JObject texture_)
                    {
                        this.Texture = new TextureColor();
                        if (!this.Texture.Load(schema, texture_))
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }
    }

	/// <summary>
	/// The defaults (0, 0, 1) give a unit vector along z.
	/// </summary>
	public class ConstantXYZ
	{
		[JsonProperty("x")]
		public int X { get; set; }
		[JsonProperty("y")]
		public int Y { get; set; }
		[JsonProperty("z")]
		public int Z { get; set; } = 1;
	}

	public class TextureNormal
	{
		[JsonProperty("scale")]
		public double Scale { get; set; } = 1.0;
		[JsonProperty("image")]
		public U3MImage Image { get; set; }
        /// <summary>
        /// Writes only under "1.1", and there Image must be non-null because it is dereferenced
        /// directly. "1.0" returns the target unchanged.
        /// </summary>
        public JObject Save(string schema, JObject targetJObject)
        {
            if (schema == "1.0")
            {
            }
            else if (schema == "1.1")
            {
                targetJObject.Add("scale", this.Scale);
                JObject image = new JObject();
                JObject saveImage = Image.Save(schema, image);
                targetJObject.Add("image", saveImage);
            }
            return targetJObject;
        }
        /// <summary>
        /// Any schema but "1.1" returns false. A "scale" that cannot convert to double throws, and
        /// a failed nested U3MImage load turns the result false.
        /// </summary>
        public bool Load(string schema, JObject sourceJObject)
        {
            bool result = false;
            if (schema.Equals("1.1"))
            {
                result = true;
                JToken scaleToken;
                if (sourceJObject.TryGetValue("scale", out scaleToken))
                {
                    this.Scale = (double)scaleToken;
                }
                JToken imageToken;
                if (sourceJObject.TryGetValue("image", out imageToken))
                {
                    if (imageToken is JObject image_)
                    {
                        this.Image = new U3MImage();
                        if (!this.Image.Load(schema, image_))
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }
    }

    public class TextureAndNormal
	{
		[JsonProperty("constant")]
		public ConstantXYZ Constant { get; set; }
		[JsonProperty("texture")]
		public TextureNormal Texture { get; set; }

        /// <summary>
        /// Only "1.1" writes. The texture goes through TextureNormal.Save, or becomes null when
        /// Texture is unset.
        /// </summary>
        public JObject Save(string schema, JObject targetJObject)
        {
            if (schema == "1.0")
            {
            }
            else if (schema == "1.1")
            {
                JObject constant = U3MExport.JObjectFromObject(Constant);
                targetJObject.Add("constant", constant);
                JObject texture = new JObject();
                JObject saveTexture = Texture?.Save(schema, texture);
                targetJObject.Add("texture", saveTexture);
            }
            return targetJObject;
        }
        /// <summary>
        /// Here the texture is rebuilt with JsonConvert.DeserializeObject rather than
        /// TextureNormal.Load, so its JsonProperty attributes drive the mapping. Its image "dpi" is
        /// therefore read as a Dpi object, and Scale keeps its 1.0 default when absent. result is
        /// set true after both keys under "1.1", whatever they held.
        /// </summary>
        public bool Load(string schema, JObject sourceJObject)
        {
            bool result = false;
            if (schema.Equals("1.1"))
            {
                JToken constant;
                if (sourceJObject.TryGetValue("constant", out constant) && constant.Type == JTokenType.Object)
                {
                    string constantData = constant.ToString();
                    this.Constant = JsonConvert.DeserializeObject<ConstantXYZ>(constantData);
                }
                JToken texture;
                if (sourceJObject.TryGetValue("texture", out texture) && texture.Type == JTokenType.Object)
                {
                    string textureData = texture.ToString();
                    this.Texture = JsonConvert.DeserializeObject<TextureNormal>(textureData);
                }
                result = true;
            }
            return result;
        }
    }

	public class TextureNumber
	{
		[JsonProperty("factor")]
		public double Factor { get; set; } = 1.0;
		[JsonProperty("image")]
		public U3MImage Image { get; set; }
		[JsonProperty("offset")]
		public double Offset { get; set; }

        /// <summary>
        /// Under either schema, factor, image and offset are written in that order. Image is
        /// dereferenced without a check, so it must be set.
        /// </summary>
        public JObject Save(string schema, JObject targetJObject)
        {
            if (schema == "1.0" || schema == "1.1")
            {
                targetJObject.Add("factor", this.Factor);
                JObject image = new JObject();
                JObject saveImage = this.Image.Save(schema, image);
                targetJObject.Add("image", saveImage);
                targetJObject.Add("offset", this.Offset);
            }
            return targetJObject;
        }
        /// <summary>
        /// factor and offset are cast with no type check, so a token that cannot become a double
        /// throws. A non-object "image" is skipped, and a failed image load turns the result false.
        /// </summary>
        public bool Load(string schema, JObject sourceJObject)
        {
            bool result = false;
            if (schema.Equals("1.0") || schema.Equals("1.1"))
            {
                result = true;
                JToken factor;
                if (sourceJObject.TryGetValue("factor", out factor))
                {
                    this.Factor = (double)factor;
                }
                JToken image;
                if (sourceJObject.TryGetValue("image", out image))
                {
                    if (image is JObject image_)
                    {
                        this.Image = new U3MImage();
                        if (!this.Image.Load(schema, image_))
                        {
                            result = false;
                        }
                    }
                }
                JToken offset;
                if (sourceJObject.TryGetValue("offset", out offset))
                {
                    this.Offset = (double)offset;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// These subclasses change only the starting Constant. Load overwrites it whenever the source
    /// has a "constant" key, so the default matters only for fresh instances or for sources that
    /// omit the key.
    /// </summary>
    public class TextureAndNumber_01_1 : TextureAndNumber
    {
        public TextureAndNumber_01_1()
        {
            this.Constant = 1;
        }
    }

    public class TextureAndNumber_01_0 : TextureAndNumber
    {
        public TextureAndNumber_01_0()
        {
            this.Constant = 0;
        }
    }

    public class TextureAndNumber_0 : TextureAndNumber
    {
        public TextureAndNumber_0()
        {
            this.Constant = 0;
        }
    }

    public class TextureAndNumber_1d4 : TextureAndNumber
    {
        public TextureAndNumber_1d4()
        {
            this.Constant = 1.4;
        }
    }

    public class TextureAndNumber_0d7 : TextureAndNumber
    {
        public TextureAndNumber_0d7()
        {
            this.Constant = 0.7;
        }
    }
    public class TextureAndNumber_0d5 : TextureAndNumber
    {
        public TextureAndNumber_0d5()
        {
            this.Constant = 0.5;
        }
    }
    public class TextureAndNumber
	{
        [JsonProperty("constant")]
        public double Constant { get; set; }
        [JsonProperty("texture")]
        public TextureNumber Texture { get; set; }

        /// <summary>
        /// Both schema branches produce the same output: "constant" as a plain number, and
        /// "texture" through TextureNumber.Save, or null when Texture is unset. Any other schema
        /// writes nothing.
        /// </summary>
        public JObject Save(string schema, JObject targetJObject)
        {
            if (schema == "1.0")
            {
                targetJObject.Add("constant", this.Constant);
                JObject texture = new JObject();
                JObject saveTexture = Texture?.Save(schema, texture);
                targetJObject.Add("texture", saveTexture);
            }
            else if (schema == "1.1")
            {
                targetJObject.Add("constant", this.Constant);
                JObject texture = new JObject();
                JObject saveTexture = Texture?.Save(schema, texture);
                targetJObject.Add("texture", saveTexture);
            }
            return targetJObject;
        }
        /// <summary>
        /// constant is cast to double with no type check, so a token that cannot convert throws. A
        /// "texture" that is not an object is ignored and Texture keeps its previous value.
        /// </summary>
        public bool Load(string schema, JObject sourceJObject)
        {
            bool result = false;
            if (schema.Equals("1.0") || schema.Equals("1.1"))
            {
                result = true;
                JToken constant;
                if (sourceJObject.TryGetValue("constant", out constant))
                {
                    this.Constant = (double)constant;
                }
                JToken texture;
                if (sourceJObject.TryGetValue("texture", out texture))
                {
                    if (texture is JObject texture_)
                    {
                        this.Texture = new TextureNumber();
                        if (!this.Texture.Load(schema, texture_))
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }
    }

	#endregion
}
