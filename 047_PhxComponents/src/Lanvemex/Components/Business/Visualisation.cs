/*
 * Holds a material's rendering inputs, one typed sub-object per shader input plus a shader name
 * and a preview, and converts them to and from a JObject for a given schema string. The
 * schema-taking constructor fills each input with an empty sub-object. Save has each sub-object
 * write itself into a fresh JObject and adds the result under a fixed key, and Load builds a new
 * sub-object for each key it finds and calls that sub-object's Load. The schema decides which of
 * two types backs "normal" and "clearcoat_normal", and whether "preview" is handled at all. The
 * same schema string has to reach the constructor, Save and Load for the matching variants to be
 * created, written and read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// ClearcoatNormal_V10/_V11 and Normal_V10/_V11 each share one JSON key. Save and Load use just
    /// one member of each pair, chosen by schema, and leave the other as it is.
    /// </summary>
    public class Visualisation
    {
        /// <summary>
        /// <see cref="TextureAndNumber_01_1"/> for details
        /// </summary>
        [JsonProperty("alpha")]
        public TextureAndNumber_01_1 Alpha { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0"/> for details
        /// </summary>
        [JsonProperty("anisotropy_value")]
        public TextureAndNumber_0 AnisotropyValue { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_01_0"/> for details
        /// </summary>
        [JsonProperty("anisotropy_rotation")]
        public TextureAndNumber_01_0 AnisotropyRotation { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0"/> for details
        /// </summary>
        [JsonProperty("clearcoat_value")]
        public TextureAndNumber_0 ClearcoatValue { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0"/> for details
        /// </summary>
        [JsonProperty("clearcoat_normal")]
        public TextureAndNumber_0 ClearcoatNormal_V10 { get; set; }

        /// <summary>
        /// Carries the same key as ClearcoatNormal_V10 but holds a normal-typed value; Save and
        /// Load use it only under schema "1.1".
        /// </summary>
        [JsonProperty("clearcoat_normal")]
        public TextureAndNormal ClearcoatNormal_V11 { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0"/> for details
        /// </summary>
        [JsonProperty("clearcoat_roughness")]
        public TextureAndNumber_0 ClearcoatRoughness { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_1d4"/> for details
        /// </summary>
        [JsonProperty("ior")]
        public TextureAndNumber_1d4 Ior { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_01_0"/> for details
        /// </summary>
        [JsonProperty("metalness")]
        public TextureAndNumber_01_0 Metalness { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0"/> for details
        /// </summary>
        [JsonProperty("normal")]
        public TextureAndNumber_0 Normal_V10 { get; set; }

        /// <summary>
        /// Same key as Normal_V10; this is the variant Save and Load use under schema "1.1".
        /// </summary>
        [JsonProperty("normal")]
        public TextureAndNormal Normal_V11 { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0"/> for details
        /// </summary>
        [JsonProperty("displacement")]
        public TextureAndNumber_0 Displacement { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0d7"/> for details
        /// </summary>
        [JsonProperty("roughness")]
        public TextureAndNumber_0d7 Roughness { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0"/> for details
        /// </summary>
        [JsonProperty("sheen_value")]
        public TextureAndNumber_0 SheenValue { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0"/> for details
        /// </summary>
        [JsonProperty("sheen_tint")]
        public TextureAndNumber_0 SheenTint { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0d5"/> for details
        /// </summary>
        [JsonProperty("specular_value")]
        public TextureAndNumber_0d5 SpecularValue { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0"/> for details
        /// </summary>
        [JsonProperty("specular_tint")]
        public TextureAndNumber_0 SpecularTint { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0"/> for details
        /// </summary>
        [JsonProperty("subsurface_radius")]
        public TextureAndNumber_0 SubsurfaceRadius { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_0"/> for details
        /// </summary>
        [JsonProperty("subsurface_value")]
        public TextureAndNumber_0 SubsurfaceValue { get; set; }

        /// <summary>
        /// <see cref="TextureAndNumber_01_0"/> for details
        /// </summary>
        [JsonProperty("transmission")]
        public TextureAndNumber_01_0 Transmission { get; set; }

        /// <summary>
        /// <see cref="TextureAndColor"/> for details
        /// </summary>
        [JsonProperty("basecolor")]
        public TextureAndColor Basecolor { get; set; }

        /// <summary>
        /// <see cref="TextureAndColor"/> for details
        /// </summary>
        [JsonProperty("subsurface_color")]
        public TextureAndColor SubsurfaceColor { get; set; }

        /// <summary>
        /// Handled by Save and Load only under schema "1.1", and neither constructor creates it.
        /// </summary>
        [JsonProperty("preview")]
        public Preview Preview { get; set; }

        /// <summary>
        /// Load replaces this only when the source has a "shader" key. A load without one keeps
        /// "principled" or whatever value was there before.
        /// </summary>
        [JsonProperty("shader")]
        public string Shader { get; set; } = "principled";

        /// <summary>
        /// Every input stays null and Shader keeps its default, so a following Load sets only the
        /// keys present in the source.
        /// </summary>
        public Visualisation()
        {
        }

        public Visualisation(string schema)
        {
            // A null schema skips all creation and gives the same result as the parameterless
            // constructor.
            if (schema != null)
            {
                this.Alpha = new TextureAndNumber_01_1();
                this.AnisotropyValue = new TextureAndNumber_0();
                this.AnisotropyRotation = new TextureAndNumber_01_0();
                this.ClearcoatValue = new TextureAndNumber_0();
                // This is an exact, case-sensitive match: "1.0" gets the numeric variant and "1.1"
                // the normal-typed one. Any other string, such as "2.0", gets neither, leaving
                // both members of each pair null.
                if (schema.Equals("1.0"))
                {
                    this.ClearcoatNormal_V10 = new TextureAndNumber_0();
                }
                if (schema.Equals("1.1"))
                {
                    this.ClearcoatNormal_V11 = new TextureAndNormal();
                    // The "1.1" normal variants get an empty ConstantXYZ here, so their Constant
                    // is non-null right after construction.
                    this.ClearcoatNormal_V11.Constant = new ConstantXYZ();
                }
                this.ClearcoatRoughness = new TextureAndNumber_0();
                this.Ior = new TextureAndNumber_1d4();
                this.Metalness = new TextureAndNumber_01_0();
                if (schema.Equals("1.0"))
                {
                    this.Normal_V10 = new TextureAndNumber_0();
                }
                if (schema.Equals("1.1"))
                {
                    this.Normal_V11 = new TextureAndNormal();
                    this.Normal_V11.Constant = new ConstantXYZ();
                }
                this.Displacement = new TextureAndNumber_0();
                this.Roughness = new TextureAndNumber_0d7();
                this.SheenValue = new TextureAndNumber_0();
                this.SheenTint = new TextureAndNumber_0();
                this.SpecularValue = new TextureAndNumber_0d5();
                this.SpecularTint = new TextureAndNumber_0();
                this.SubsurfaceRadius = new TextureAndNumber_0();
                this.SubsurfaceValue = new TextureAndNumber_0();
                this.Transmission = new TextureAndNumber_01_0();
                this.Basecolor = new TextureAndColor();
                // Both colors start with an empty Color_RGB Constant. Load builds a new
                // TextureAndColor when it finds the key, so this Constant is discarded then.
                this.Basecolor.Constant = new Color_RGB();
                this.SubsurfaceColor = new TextureAndColor();
                this.SubsurfaceColor.Constant = new Color_RGB();
            }
        }

        /// <summary>
        /// Writes the inputs in a fixed order, each through the sub-object's own Save on a new
        /// empty JObject. JObject.Add throws if a key already exists, so targetJObject must not
        /// already hold any of these keys. A null input still adds its key, with the null result of
        /// the ?. call as the value. schema must not be null, since Equals is called on it.
        /// </summary>
        public JObject Save(string schema, JObject targetJObject)
        {
            {
                JObject subJobject = new JObject();
                // The value returned by the sub-object's Save, not subJobject itself, is what gets
                // added under the key.
                JObject jSub = this.Alpha?.Save(schema, subJobject);
                targetJObject.Add("alpha", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.AnisotropyValue?.Save(schema, subJobject);
                targetJObject.Add("anisotropy_value", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.AnisotropyRotation?.Save(schema, subJobject);
                targetJObject.Add("anisotropy_rotation", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.ClearcoatValue?.Save(schema, subJobject);
                targetJObject.Add("clearcoat_value", jSub);
            }
            // For "1.0" only the numeric clearcoat normal is written, and for "1.1" only the
            // normal-typed one. Any other schema writes no "clearcoat_normal" key at all.
            if (schema.Equals("1.0"))
            {
                JObject subJobject = new JObject();
                JObject jSub = this.ClearcoatNormal_V10?.Save(schema, subJobject);
                targetJObject.Add("clearcoat_normal", jSub);
            }
            if (schema.Equals("1.1"))
            {
                JObject subJobject = new JObject();
                JObject jSub = this.ClearcoatNormal_V11?.Save(schema, subJobject);
                targetJObject.Add("clearcoat_normal", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.ClearcoatRoughness?.Save(schema, subJobject);
                targetJObject.Add("clearcoat_roughness", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.Ior?.Save(schema, subJobject);
                targetJObject.Add("ior", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.Metalness?.Save(schema, subJobject);
                targetJObject.Add("metalness", jSub);
            }
            // The "normal" key follows the same schema choice as "clearcoat_normal".
            if (schema.Equals("1.0"))
            {
                JObject subJobject = new JObject();
                JObject jSub = this.Normal_V10?.Save(schema, subJobject);
                targetJObject.Add("normal", jSub);
            }
            if (schema.Equals("1.1"))
            {
                JObject subJobject = new JObject();
                JObject jSub = this.Normal_V11?.Save(schema, subJobject);
                targetJObject.Add("normal", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.Displacement?.Save(schema, subJobject);
                targetJObject.Add("displacement", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.Roughness?.Save(schema, subJobject);
                targetJObject.Add("roughness", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.SheenValue?.Save(schema, subJobject);
                targetJObject.Add("sheen_value", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.SheenTint?.Save(schema, subJobject);
                targetJObject.Add("sheen_tint", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.SpecularValue?.Save(schema, subJobject);
                targetJObject.Add("specular_value", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.SpecularTint?.Save(schema, subJobject);
                targetJObject.Add("specular_tint", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.SubsurfaceRadius?.Save(schema, subJobject);
                targetJObject.Add("subsurface_radius", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.SubsurfaceValue?.Save(schema, subJobject);
                targetJObject.Add("subsurface_value", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.Transmission?.Save(schema, subJobject);
                targetJObject.Add("transmission", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.Basecolor?.Save(schema, subJobject);
                targetJObject.Add("basecolor", jSub);
            }
            {
                JObject subJobject = new JObject();
                JObject jSub = this.SubsurfaceColor?.Save(schema, subJobject);
                targetJObject.Add("subsurface_color", jSub);
            }
            // Written as a plain string value, which is null if Shader was set to null.
            targetJObject.Add("shader", this.Shader);
            // Only "1.1" writes a preview. A schema-constructed Visualisation has no Preview, so
            // saving it under "1.1" adds the "preview" key from a null result.
            if (schema.Equals("1.1"))
            {
                JObject subJobject = new JObject();
                JObject jSub = this.Preview?.Save(schema, subJobject);
                targetJObject.Add("preview", jSub);
            }
            return targetJObject;
        }

        /// <summary>
        /// Returns true unless some sub-object's Load reports failure. One failure does not stop
        /// the rest, so later keys are still read and false comes back at the end. A key that is
        /// missing, or whose value is not a JSON object, leaves the current property untouched. So
        /// loading into a schema-constructed instance keeps its constructor defaults for absent
        /// keys.
        /// </summary>
        public bool Load(string schema, JObject sourceJObject)
        {
            // Starts true, unlike Composition and Physics, which start false. An unknown schema is
            // not rejected here; it only causes the schema-bound keys to be skipped.
            bool retValue = true;
            if (sourceJObject.TryGetValue("alpha", out var jAlpha))
            {
                // A non-object value, such as a number or a JSON null, is skipped silently and
                // does not turn the result false.
                if (jAlpha is JObject jAlphaSub)
                {
                    // A new instance replaces the old one before loading, so nothing from the
                    // previous Alpha is merged in. The same replace-then-load pattern holds for
                    // every input below.
                    this.Alpha = new TextureAndNumber_01_1();
                    if (!this.Alpha.Load(schema, jAlphaSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("anisotropy_value", out var jAnisotropyValue))
            {
                if (jAnisotropyValue is JObject jAnisValSub)
                {
                    this.AnisotropyValue = new TextureAndNumber_0();
                    if (!this.AnisotropyValue.Load(schema, jAnisValSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("anisotropy_rotation", out var jAnisotropyRot))
            {
                if (jAnisotropyRot is JObject jAnisRotSub)
                {
                    this.AnisotropyRotation = new TextureAndNumber_01_0();
                    if (!this.AnisotropyRotation.Load(schema, jAnisRotSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("clearcoat_value", out var jClearcoatValue))
            {
                if (jClearcoatValue is JObject jClearcoatValueSub)
                {
                    this.ClearcoatValue = new TextureAndNumber_0();
                    if (!this.ClearcoatValue.Load(schema, jClearcoatValueSub))
                    {
                        retValue = false;
                    }
                }
            }
            // The key is looked up once and then read into whichever variant the schema selects.
            // For a schema other than "1.0" or "1.1", it is found but ignored.
            if (sourceJObject.TryGetValue("clearcoat_normal", out var jClearcoatNormal))
            {
                if (schema.Equals("1.0"))
                {
                    if (jClearcoatNormal is JObject jClearcoatNormalSub)
                    {
                        this.ClearcoatNormal_V10 = new TextureAndNumber_0();
                        if (!this.ClearcoatNormal_V10.Load(schema, jClearcoatNormalSub))
                        {
                            retValue = false;
                        }
                    }
                }
                if (schema.Equals("1.1"))
                {
                    if (jClearcoatNormal is JObject jClearcoatNormalSub)
                    {
                        // This new TextureAndNormal gets no ConstantXYZ here, unlike in the schema
                        // constructor, so whether Constant is set depends on the sub-object's own
                        // Load.
                        this.ClearcoatNormal_V11 = new TextureAndNormal();
                        if (!this.ClearcoatNormal_V11.Load(schema, jClearcoatNormalSub))
                        {
                            retValue = false;
                        }
                    }
                }
            }
            if (sourceJObject.TryGetValue("clearcoat_roughness", out var jClearcoatRoughness))
            {
                if (jClearcoatRoughness is JObject jClearcoatRoughnessSub)
                {
                    this.ClearcoatRoughness = new TextureAndNumber_0();
                    if (!this.ClearcoatRoughness.Load(schema, jClearcoatRoughnessSub))
                    {
                        retValue = false;
                    }

                }
            }
            if (sourceJObject.TryGetValue("ior", out var jIor))
            {
                if (jIor is JObject jIorSub)
                {
                    this.Ior = new TextureAndNumber_1d4();
                    if (!this.Ior.Load(schema, jIorSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("metalness", out var jMetalness))
            {
                if (jMetalness is JObject jMetalnessSub)
                {
                    this.Metalness = new TextureAndNumber_01_0();
                    if (!this.Metalness.Load(schema, jMetalnessSub))
                    {
                        retValue = false;
                    }

                }
            }
            // Same schema split as "clearcoat_normal". A "normal" object loaded with schema "1.1"
            // is handed to TextureAndNormal.Load, and that call's result decides the return value.
            if (sourceJObject.TryGetValue("normal", out var jNormal))
            {
                if (schema.Equals("1.0"))
                {
                    if (jNormal is JObject jNormalSub)
                    {
                        this.Normal_V10 = new TextureAndNumber_0();
                        if (!this.Normal_V10.Load(schema, jNormalSub))
                        {
                            retValue = false;
                        }
                    }
                }
                if (schema.Equals("1.1"))
                {
                    if (jNormal is JObject jNormalSub)
                    {
                        this.Normal_V11 = new TextureAndNormal();
                        if (!this.Normal_V11.Load(schema, jNormalSub))
                        {
                            retValue = false;
                        }
                    }
                }
            }
            if (sourceJObject.TryGetValue("displacement", out var jDisplacement))
            {
                if (jDisplacement is JObject jDisplacementSub)
                {
                    this.Displacement = new TextureAndNumber_0();
                    if (!this.Displacement.Load(schema, jDisplacementSub))
                    {
                        retValue = false;
                    }

                }
            }
            if (sourceJObject.TryGetValue("roughness", out var jRoughness))
            {
                if (jRoughness is JObject jRoughnessSub)
                {
                    this.Roughness = new TextureAndNumber_0d7();
                    if (!this.Roughness.Load(schema, jRoughnessSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("sheen_value", out var jSheenVal))
            {
                if (jSheenVal is JObject jSheenValSub)
                {
                    this.SheenValue = new TextureAndNumber_0();
                    if (!this.SheenValue.Load(schema, jSheenValSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("sheen_tint", out var jSheenTint))
            {
                if (jSheenTint is JObject jSheenTintSub)
                {
                    this.SheenTint = new TextureAndNumber_0();
                    if (!this.SheenTint.Load(schema, jSheenTintSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("specular_value", out var jSpecularVal))
            {
                if (jSpecularVal is JObject jSpecularValSub)
                {
                    this.SpecularValue = new TextureAndNumber_0d5();
                    if (!this.SpecularValue.Load(schema, jSpecularValSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("specular_tint", out var jSpecularTint))
            {
                if (jSpecularTint is JObject jSpecularTintSub)
                {
                    this.SpecularTint = new TextureAndNumber_0();
                    if (!this.SpecularTint.Load(schema, jSpecularTintSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("subsurface_radius", out var jSubsurfaceRadius))
            {
                if (jSubsurfaceRadius is JObject jSubsurfaceRadiusSub)
                {
                    this.SubsurfaceRadius = new TextureAndNumber_0();
                    if (!this.SubsurfaceRadius.Load(schema, jSubsurfaceRadiusSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("subsurface_value", out var jSubsurfaceValue))
            {
                if (jSubsurfaceValue is JObject jSubsurfaceValueSub)
                {
                    this.SubsurfaceValue = new TextureAndNumber_0();
                    if (!this.SubsurfaceValue.Load(schema, jSubsurfaceValueSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("transmission", out var jTransmission))
            {
                if (jTransmission is JObject jTransmissionSub)
                {
                    this.Transmission = new TextureAndNumber_01_0();
                    if (!this.Transmission.Load(schema, jTransmissionSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("basecolor", out var jBasecolor))
            {
                if (jBasecolor is JObject jBasecolorSub)
                {
                    this.Basecolor = new TextureAndColor();
                    if (!this.Basecolor.Load(schema, jBasecolorSub))
                    {
                        retValue = false;
                    }
                }
            }
            if (sourceJObject.TryGetValue("subsurface_color", out var jSubsurfaceColor))
            {
                if (jSubsurfaceColor is JObject jSubsurfaceColorSub)
                {
                    this.SubsurfaceColor = new TextureAndColor();
                    if (!this.SubsurfaceColor.Load(schema, jSubsurfaceColorSub))
                    {
                        retValue = false;
                    }
                }
            }
            // The shader value has no type check here. A JSON null gives a null Shader, numbers
            // and booleans become their text, and an object or array makes the explicit string
            // conversion throw.
            if (sourceJObject.TryGetValue("shader", out var jShader))
            {
                this.Shader = (string)jShader;
            }
            // Under any schema other than "1.1", a "preview" key is ignored and the current
            // Preview is kept.
            if (schema.Equals("1.1"))
            {
                if (sourceJObject.TryGetValue("preview", out var jPreview))
                {
                    if (jPreview is JObject jPreviewSub)
                    {
                        this.Preview = new Preview();
                        if (!this.Preview.Load(schema, jPreviewSub))
                        {
                            retValue = false;
                        }
                    }
                }
            }
            // For example, if only roughness fails to load, every other input found in the source
            // is still replaced and false is returned.
            return retValue;
        }
    }
}
