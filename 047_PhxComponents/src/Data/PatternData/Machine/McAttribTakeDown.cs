/*
 * Holds the main take-down settings, which the constructor reads once from the machine database
 * and exposes read-only. When the database has no main take-down entry, every value stays at its
 * default: false or zero. Load and Save do nothing, and CopyTo overwrites all eight values in
 * another instance.
 */
namespace Phx.Components.Data.PatternData.Machine
{
	internal class McAttribTakeDown : IMcAttribTakeDown
	{
		#region propreties

		public bool Check
		{
			get { return dalranixData.Check; }
		}

		public int RollerTypeId
		{
			get { return dalranixData.RollerTypeId; }
		}

		public int Sensors
		{
			get { return dalranixData.Sensors; }
		}

		public int WmfIndizes
		{
			get { return dalranixData.WmfIndizes; }
		}

		public double ValueMin
		{
			get { return dalranixData.ValueMin; }
		}

		public double ValueMax
		{
			get { return dalranixData.ValueMax; }
		}

		public double NeedleBedMin
		{
			get { return dalranixData.NeedleBedMin; }
		}

		public double NeedleBedMax
		{
			get { return dalranixData.NeedleBedMax; }
		}

		#endregion propreties

		#region Data

		private readonly DalranixMcData dalranixData = new DalranixMcData();

		#endregion Data

		#region public propreties

		/// <summary>
		/// Default Constructor for Deserialisation
		/// </summary>
		public McAttribTakeDown()
		{

		}

		public McAttribTakeDown(JsonMcDbReader jsonMcDb)
		{
			// A missing main take-down is tolerated: nothing is copied and no error is raised.
			var takeDown = jsonMcDb.Stollmachine.TakeDown.MainTakeDown;
			if (takeDown != null)
			{
				dalranixData.Check = takeDown.Check;
				// The database ID is stored as RollerTypeId, and the WMF value below becomes
				// WmfIndizes.
				dalranixData.RollerTypeId = takeDown.ID;
				dalranixData.Sensors = takeDown.Sensors;
				dalranixData.WmfIndizes = takeDown.WMF;
				dalranixData.ValueMin = takeDown.ValueMin;
				dalranixData.ValueMax = takeDown.ValueMax;
				dalranixData.NeedleBedMin = takeDown.NeedlebedMin;
				dalranixData.NeedleBedMax = takeDown.NeedlebedMax;
			}
		}

		public void CopyTo(IMcAttribTakeDown destination)
		{
			if (destination == null)
				return;

			// The destination must be a McAttribTakeDown, or the cast throws.
			var takeDown = (McAttribTakeDown)destination;
			dalranixData.CopyTo(takeDown.dalranixData);
		}

		#endregion public propreties

		#region Serialization
		/// <summary>
		/// Reads nothing and always reports success. Save returns null, so nothing is stored.
		/// </summary>
		public bool Load(YElement node)
		{
			return true;
		}

		public YElement Save(IStorageSchema schema, YElement targetNode)
		{
			return null;
		}

		#endregion Serialization

		#region DalranixSpecific

		internal class DalranixMcData
		{
			public bool Check;
			public int RollerTypeId;
			public int Sensors;
			public int WmfIndizes;
			public double ValueMin;
			public double ValueMax;
			public double NeedleBedMin;
			public double NeedleBedMax;

			/// <summary>
			/// A value copy that overwrites every target field.
			/// </summary>
			public void CopyTo(DalranixMcData target)
			{
				target.Check = this.Check;
				target.RollerTypeId = this.RollerTypeId;
				target.Sensors = this.Sensors;
				target.WmfIndizes = this.WmfIndizes;
				target.ValueMin = this.ValueMin;
				target.ValueMax = this.ValueMax;
				target.NeedleBedMin = this.NeedleBedMin;
				target.NeedleBedMax = this.NeedleBedMax;
			}
		}

		#endregion DalranixSpecific
	}
}
