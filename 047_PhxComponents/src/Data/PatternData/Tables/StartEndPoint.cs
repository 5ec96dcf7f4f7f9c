/*
 * Exposes a key pair as a start point (the pair's key) and an end point (its value).
 */
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Tables
{
	public class StartEndPoint
	{
		private KeyValuePair<Key16, Key16> startEndPoint;
		public StartEndPoint(KeyValuePair<Key16, Key16> startEndPoint)
		{
			this.startEndPoint = startEndPoint;
		}

		public Key16 Start => startEndPoint.Key;
		public Key16 End => startEndPoint.Value;
	}
}
