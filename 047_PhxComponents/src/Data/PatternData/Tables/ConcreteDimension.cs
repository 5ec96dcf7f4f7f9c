/*
 * Pairs two keyed points with an offset and a scale factor, and matches a point pair against them.
 */
namespace Phx.Components.Data.PatternData.Tables
{
	public class ConcreteDimension
	{
		private readonly StartEndPoint startEndPoint;
		public ConcreteDimension(StartEndPoint startEndPoint, double offset, double factor = 1)
		{
			this.startEndPoint = startEndPoint;
			Offset = offset;
			Factor = factor;
		}

		public double Factor { get; set; }
		public double Offset { get; set; }
		public StartEndPoint StartEndPair => startEndPoint;

		public static double DefaultFactorValue { get; } = 1.0d;

		public bool IsSameDimension(Key16 gp1, Key16 gp2)
		{
			// Matches in either direction, so (A,B) and (B,A) count as the same dimension; only
			// the Key values are compared.
			if (startEndPoint.Start.Key == gp1.Key && startEndPoint.End.Key == gp2.Key
				|| startEndPoint.Start.Key == gp2.Key && startEndPoint.End.Key == gp1.Key)
			{
				return true;
			}

			return false;
		}
	}
}
