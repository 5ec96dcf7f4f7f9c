namespace Phx.Components.Technic
{
	/// <summary>
	/// Shape borders, structure to structure
	/// </summary>
	public class StructStructTranfer : IStructStructTranfer
	{
		private bool isBStructTranfer;

		/// <summary>
		/// The value uint.MaxValue means no row has been assigned yet.
		/// </summary>
		private uint rowUid = uint.MaxValue;

		private Phx.Components.Data.PatternData.State.IRowData fIRowData;

		/// <summary>
		/// Gets or sets the value of the physical row index 
		/// </summary>
		public uint RowUid
		{
			get
			{
				return rowUid;
			}
			set
			{
				rowUid = value;
			}
		}

		public bool IsBStructTranfer
		{
			get
			{
				return isBStructTranfer;
			}
			set
			{
				isBStructTranfer = value;
			}
		}

		/// <summary>
		/// Gets the used state to be mapped onto byte / word technique
		/// </summary>
		public Phx.Components.Data.PatternData.State.IRowData FormIRowData
		{
			get
			{
				return fIRowData;
			}
			set
			{
				fIRowData = value;
			}
		}
	}
}
