/*
 * Two small data holders: CYCFdfInfo takes colour, track, carrier type and a name from a table
 * item when one is given, and CYCFdfMovement records one movement over an inclusive column range
 * with its positions, which the analysis matches against columns.
 */
namespace Phx.Components.Technic
{
	public class CYCFdfInfo
	{
		internal readonly int RgbColor;
		internal readonly int Schiene;
		internal readonly Phx.Components.Data.PatternData.Machine.YcType YcType;
		internal readonly string Name;

		/// <summary>
		/// Without a table item the defaults stay: track -1, name "unknown", type Automatic. With
		/// one, the name joins track and base position as text, e.g. track 2 and base position 5
		/// give "25".
		/// </summary>
		internal CYCFdfInfo(Phx.Components.Data.PatternData.Tables.ITableItemRefYc ycTableItem, Phx.Components.Data.PatternData.Machine.IMcAttribSupportedYcItem ycItem, int rgbColor)
		{
			this.Schiene = -1;
			this.Name = "unknown";
			this.RgbColor = rgbColor;
			this.YcType = Phx.Components.Data.PatternData.Machine.YcType.Automatic;

			if (ycTableItem != null)
			{
				this.YcType = ycTableItem.YarnCarrierType;
				this.Schiene = ycTableItem.Track;
				this.Name = "";
				this.Name += this.Schiene.ToString() + ycTableItem.BasePosition.ToString();
			}
		}
	}

	public class CYCFdfMovement
	{
		public Phx.Components.Data.Key16 FdfKey;
		/// <summary>
		/// FindFdfsForColume treats FromCol and ToCol as inclusive, so equal values cover exactly
		/// one column.
		/// </summary>
		public int FromCol;
		public int ToCol;

		public int AbsPosBeforeNic32;
		public int AbsPosAftNic32;

		public int MaxAbsPosBeforeNic32;
		public int MaxAbsPosAftNic32;
		private Phx.Components.Data.PatternData.State.IControlDataYc FdfMovement;

		public bool IsSwing;
		public bool IsSwingBefore;
		public bool IsClamp;

		public CYCFdfMovement(Phx.Components.Data.Key16 fdfKey, int fromCol, int toCol, int absPosBeforeNic32, int absPosAftNic32,
			int maxAbsPosBeforeNic32, int maxAbsPosAftNic32, Phx.Components.Data.PatternData.State.IControlDataYc fdfMovement,
			bool isSwing,
			bool isSwingBefore,
			bool isClamp)
		{
			this.FdfKey = fdfKey;
			this.FromCol = fromCol;
			this.ToCol = toCol;
			this.AbsPosBeforeNic32 = absPosBeforeNic32;
			this.AbsPosAftNic32 = absPosAftNic32;
			this.MaxAbsPosBeforeNic32 = maxAbsPosBeforeNic32;
			this.MaxAbsPosAftNic32 = maxAbsPosAftNic32;
			this.IsSwing = isSwing;
			this.IsSwingBefore = isSwingBefore;
			this.IsClamp = isClamp;
			this.FdfMovement = fdfMovement;
		}
	}
}
