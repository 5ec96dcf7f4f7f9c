/*
 * Models a fabric's physical properties as a tree of JSON-mapped classes: simulation parameters
 * grouped under a Browzwear block, and instrument readings grouped under RawData. RootPhysics.Save
 * is the entry point. It writes the resolved schema, then has RawData and PhysicsCustom each fill
 * a fresh child object, and nests the results under "raw_data" and "custom". Those two writers
 * receive the schema but do not branch on it; each hands its child objects whole to
 * U3MExport.JObjectFromObject. Many properties start from non-zero defaults, so an object created
 * with new already carries values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
namespace Phx.Components.Business
{
	#region Browzwear -- Physics

	public class Bend
	{
		[JsonProperty("length")]
		public double Length { get; set; } = 100.0;
		[JsonProperty("width")]
		public double Width { get; set; } = 100.0;
	}

	public class Hysteresis
	{
		[JsonProperty("length")]
		public double Length { get; set; }
		[JsonProperty("width")]
		public double Width { get; set; }
	}

	public class Puffy
	{
		[JsonProperty("active")]
		public bool Active { get; set; }
		[JsonProperty("firmness")]
		public double Firmness { get; set; } = 1000.0;
	}

	public class Shrink
	{
		[JsonProperty("length")]
		public double Length { get; set; }
		[JsonProperty("width")]
		public double Width { get; set; }
	}

	public class Stretch
	{
		[JsonProperty("length")]
		public double Length { get; set; } = 500.0;
		[JsonProperty("width")]
		public double Width { get; set; } = 500.0;
	}

	public class StretchLinearity
	{
		[JsonProperty("length")]
		public double Length { get; set; } = 5.0e+1;
		[JsonProperty("width")]
		public double Width { get; set; } = 5.0e+1;
	}

	/// <summary>
	/// The nested blocks (Bend, Hysteresis, Puffy, Shrink, Stretch, StretchLinearity) start as null
	/// here. Their own defaults, such as 100.0 for Bend or 500.0 for Stretch, apply only once an
	/// instance is assigned.
	/// </summary>
	public class Browzwear
	{
		[JsonProperty("bend")]
		public Bend Bend { get; set; }
		[JsonProperty("category")]
		public string Category { get; set; } = "Weaves";
		[JsonProperty("company")]
		public string Company { get; set; } = "Browzwear";
		/// <summary>
		/// 0.2f is a float literal widened to double, so the stored value is 0.20000000298023224
		/// rather than exactly 0.2.
		/// </summary>
		[JsonProperty("friction")]
		public double Friction { get; set; } = 0.2f;
		[JsonProperty("hysteresis")]
		public Hysteresis Hysteresis { get; set; }
		[JsonProperty("mass")]
		public double Mass { get; set; } = 300.0;
		[JsonProperty("name")]
		public string Name { get; set; } = "Default";
		[JsonProperty("puffy")]
		public Puffy Puffy { get; set; }
		[JsonProperty("shear")]
		public double Shear { get; set; } = 50.0;
		[JsonProperty("shear_linearity")]
		public double ShearLinearity { get; set; } = 50.0;
		[JsonProperty("shrink")]
		public Shrink Shrink { get; set; }
		[JsonProperty("stretch")]
		public Stretch Stretch { get; set; }
		[JsonProperty("stretch_linearity")]
		public StretchLinearity StretchLinearity { get; set; }
		[JsonProperty("thickness")]
		public double Thickness { get; set; }
	}

	public class PhysicsCustom
	{
		[JsonProperty("browzwear")]
		public Browzwear Browzwear { get; set; }

        public JObject Save(string schema, JObject targetJObject)
        {
            // The schema argument is not consulted. The whole Browzwear block goes through
            // U3MExport.JObjectFromObject, and it is passed null when Browzwear is unset.
            JObject browzwear = U3MExport.JObjectFromObject(this.Browzwear);
            targetJObject.Add("browzwear", browzwear);
            return targetJObject;
        }
    }

    public class MeasurementPart
	{
		[JsonProperty("freq")]
		public double Freq { get; set; }
		[JsonProperty("width")]
		public double Width { get; set; }
		[JsonProperty("length")]
		public double Length { get; set; }
		[JsonProperty("samplesTree")]
		public IList<IList<double>> SamplesTree { get; set; }
		[JsonProperty("hwSerialNumber")]
		public int HwSerialNumber { get; set; }
		[JsonProperty("hwVersion")]
		public int HwVersion { get; set; }
		[JsonProperty("testVersion")]
		public int TestVersion { get; set; }
		[JsonProperty("time")]
		public double Time { get; set; }
	}

	/// <summary>
	/// D1, D2, S1, S2 and U1 each carry their own hardware, test and time fields alongside the ones
	/// on this outer object.
	/// </summary>
	public class Measurement
	{
		[JsonProperty("D1")]
		public MeasurementPart D1 { get; set; }
		[JsonProperty("D2")]
		public MeasurementPart D2 { get; set; }
		[JsonProperty("S1")]
		public MeasurementPart S1 { get; set; }
		[JsonProperty("S2")]
		public MeasurementPart S2 { get; set; }
		[JsonProperty("U1")]
		public MeasurementPart U1 { get; set; }
		[JsonProperty("hwSerialNumber")]
		public int HwSerialNumber { get; set; }
		[JsonProperty("hwVersion")]
		public int HwVersion { get; set; }
		[JsonProperty("testVersion")]
		public int TestVersion { get; set; }
		[JsonProperty("time")]
		public double Time { get; set; }
		[JsonProperty("width")]
		public double Width { get; set; }
	}

	/// <summary>
	/// Unlike MeasurementPart, the hardware serial, hardware version and test version here are
	/// double, and there is no length field.
	/// </summary>
	public class ThicknessMeasurement
	{
		[JsonProperty("freq")]
		public double Freq { get; set; }
		[JsonProperty("width")]
		public double Width { get; set; }
		[JsonProperty("samplesTree")]
		public IList<IList<double>> SamplesTree { get; set; }
		[JsonProperty("hwSerialNumber")]
		public double HwSerialNumber { get; set; }
		[JsonProperty("hwVersion")]
		public double HwVersion { get; set; }
		[JsonProperty("testVersion")]
		public double TestVersion { get; set; }
		[JsonProperty("time")]
		public double Time { get; set; }
	}

	/// <summary>
	/// B, L and W share the Measurement shape, T uses ThicknessMeasurement, and M is a plain
	/// number.
	/// </summary>
	public class RawData
	{
		[JsonProperty("B")]
		public Measurement B { get; set; }
		[JsonProperty("L")]
		public Measurement L { get; set; }
		[JsonProperty("T")]
		public ThicknessMeasurement T { get; set; }
		[JsonProperty("W")]
		public Measurement W { get; set; }
		[JsonProperty("M")]
		public double M { get; set; }

        /// <summary>
        /// Keys are written in the order B, L, T, W, M, and the schema is ignored. Each nested
        /// object goes through U3MExport.JObjectFromObject even when it is null.
        /// </summary>
        public JObject Save(string schema, JObject targetJObject)
        {
            JObject B = U3MExport.JObjectFromObject(this.B);
            targetJObject.Add("B", B);
            JObject L = U3MExport.JObjectFromObject(this.L);
            targetJObject.Add("L", L);
            JObject T = U3MExport.JObjectFromObject(this.T);
            targetJObject.Add("T", T);
            JObject W = U3MExport.JObjectFromObject(this.W);
            targetJObject.Add("W", W);
            targetJObject.Add("M", this.M);
            return targetJObject;
        }
    }

	public class RootPhysics
	{
		[JsonProperty("custom")]
		public PhysicsCustom Custom { get; set; }
		[JsonProperty("raw_data")]
		public RawData RawData { get; set; }

        public JObject Save(JObject targetJObject)
        {
            // A null or empty Schema falls back to "1.1". That resolved value is both written
            // under "schema" and passed to the child writers.
            string dschema = string.IsNullOrEmpty(this.Schema) ? "1.1" : Schema;
            targetJObject.Add("schema", dschema);
            {
                // Each section gets its own new JObject, so the child writers never share a
                // target. When RawData or Custom is null, the conditional call yields null, and
                // that null is added under the key instead.
                JObject rawDataJObject = new JObject();
                JObject rawDataSave = this.RawData?.Save(dschema, rawDataJObject);
                targetJObject.Add("raw_data", rawDataSave);
            }
            {
                JObject customJObject = new JObject();
                JObject customSave = this.Custom?.Save(dschema, customJObject);
                targetJObject.Add("custom", customSave);
            }
            return targetJObject;
        }

        [JsonProperty("schema")]
		public string Schema { get; set; } = "1.1";

        /// <summary>
        /// Name has no JsonProperty attribute, and Save never writes it.
        /// </summary>
        public string Name { get; set; } = "physics.json";
    }

	#endregion
}
