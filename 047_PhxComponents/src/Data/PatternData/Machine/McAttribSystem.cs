/*
 * Exposes read-only carriage and system attributes that the constructor copies once from the
 * machine database. The only value that can change later is the ADF flag set by SetADF, which
 * affects the reported presser foot type. Load and Save do nothing, so an instance made with the
 * default constructor keeps default values unless CopyTo fills it. CopyTo transfers the database
 * values but not IsADF, so the destination keeps its own flag.
 */
namespace Phx.Components.Data.PatternData.Machine
{
	internal class McAttribSystem : IMcAttribSystem
	{
		/// <summary>
		/// Set only through SetADF. It defaults to false.
		/// </summary>
		public bool IsADF { get; private set; }
		#region propreties

		public int SysCount
		{
			get { return dalranixData.SysCount; }
		}

		public double SysDistance
		{
			get { return dalranixData.SysDistance; }
		}

		public bool IsSecondStitchLength
		{
			get { return dalranixData.IsSecondStitchLength; }
		}

		public bool IsReclaiming
		{
			get { return dalranixData.IsReclaiming; }
		}

		/// <summary>
		/// The stored type is reported unchanged, except that TypeW becomes TypeWK while ADF is
		/// set. For example, TypeW with ADF false stays TypeW, and TypeW with ADF true becomes
		/// TypeWK.
		/// </summary>
		public PresserFootType PresserFootType
		{
			get
			{
				var presserFootType = dalranixData.PresserFootType;

				if (dalranixData.PresserFootType == PresserFootType.TypeW && IsADF)
				{
					presserFootType = PresserFootType.TypeWK;
				}

				return presserFootType;
			}
		}

		public bool IsSinkerControllable
		{
			get { return dalranixData.IsSinkerControllable; }
		}

		public double VMax
		{
			get { return dalranixData.VMax; }
		}

		public double VMaxS0
		{
			get { return dalranixData.VMaxS0; }
		}

		public double VDefaultS0
		{
		  get { return dalranixData.VDefaultS0; }
		}
	  
		public double VMaxIntarsia
		{
			get { return dalranixData.VMaxIntarsia; }
		}

		public bool IsSplit
		{
			get { return dalranixData.IsSplit; }
		}

		public bool IsSplitDoubleJersey
		{
			get { return dalranixData.IsSplitDoubleJersey; }
		}

		public bool IsPTS
		{
			get { return dalranixData.IsPTS; }
		}

		public OptionalAttrib HasNoneLoopTuck
		{
			get { return dalranixData.NoneLoopTuck; }
		}

		public OptionalAttrib HasNoneLoopStitch
		{
			get { return dalranixData.NoneLoopStitch; }
		}
        #endregion propreties

        #region Data

        private readonly DalranixMcData dalranixData = new DalranixMcData();

		#endregion Data

		#region public propreties

		/// <summary>
		/// Default Constructor for Deserialisation
		/// </summary>
		public McAttribSystem()
		{

		}

		public McAttribSystem(JsonMcDbReader jsonMcDb)
		{
			var system = jsonMcDb.Stollmachine.System;
			dalranixData.SysCount = system.SysCount;
			dalranixData.SysDistance = system.SysDistance;
			dalranixData.IsSecondStitchLength = system.SecondStitchLength;
			dalranixData.IsReclaiming = system.Reclaiming;
			// The database ID is cast directly, so the PresserFootType values must match those
			// IDs.
			dalranixData.PresserFootType = (PresserFootType)system.SinkerTypeAsID();
			dalranixData.IsSinkerControllable = system.SinkerControllable;
			dalranixData.VMax = system.VMaxCarriage;
            dalranixData.VMaxS0 = system.VMaxCarriageS0;
			dalranixData.VDefaultS0 = system.VDefaultCarriageS0;
			dalranixData.VMaxIntarsia = system.VMaxCarriageIntarsia;
			dalranixData.IsSplit = system.Split;
			dalranixData.IsSplitDoubleJersey = system.SplitDoubleJersey;
			dalranixData.IsPTS = system.PowerTension;
			dalranixData.NoneLoopTuck = system.NoneLoopTuck;
			dalranixData.NoneLoopStitch = system.NoneLoopStitch;
		}

		public void SetADF(bool flag)
		{
			IsADF = flag;
		}
		
		public void CopyTo(IMcAttribSystem destination)
		{
			if (destination == null)
				return;

			var system = (McAttribSystem)destination; 
			dalranixData.CopyTo(system.dalranixData);
		}

		#endregion public propreties

		#region Serialization
		/// <summary>
		/// Reads nothing and always reports success.
		/// </summary>
		public bool Load(YElement node)
		{
			return true;
		}

		/// <summary>
		/// Returns null, so nothing is written for this data.
		/// </summary>
		public YElement Save(IStorageSchema schema, YElement targetNode)
		{
			return null;
		}

		#endregion Serialization

		#region DalranixSpecific

		internal class DalranixMcData
		{
			public int SysCount;
			public double SysDistance;
			public bool IsSecondStitchLength;
			public bool IsReclaiming;
			public PresserFootType PresserFootType;
			public bool IsSinkerControllable;
			public double VMax;
			public double VMaxS0;
			public double VDefaultS0;
			public double VMaxIntarsia;
			public bool IsSplit;
			public bool IsSplitDoubleJersey;
			public bool IsPTS;
			public OptionalAttrib NoneLoopTuck;
			public OptionalAttrib NoneLoopStitch;

			/// <summary>
			/// A field-by-field value copy that overwrites all fifteen target fields.
			/// </summary>
			public void CopyTo(DalranixMcData target)
			{
				target.SysCount = this.SysCount;
				target.SysDistance = this.SysDistance;
				target.IsSecondStitchLength = this.IsSecondStitchLength;
				target.IsReclaiming = this.IsReclaiming;
				target.PresserFootType = this.PresserFootType;
				target.IsSinkerControllable = this.IsSinkerControllable;
				target.VMax = this.VMax;
				target.VMaxS0 = this.VMaxS0;
				target.VDefaultS0 = this.VDefaultS0;
				target.VMaxIntarsia = this.VMaxIntarsia;
				target.IsSplit = this.IsSplit;
				target.IsSplitDoubleJersey = this.IsSplitDoubleJersey;
				target.IsPTS = this.IsPTS;
				target.NoneLoopTuck = this.NoneLoopTuck;
				target.NoneLoopStitch = this.NoneLoopStitch;
			}
		}

		#endregion DalranixSpecific
	}
}
