/*
 * Pairs a filling element, held as a UnionKeKeyOrId, with a flag saying whether it is a pattern
 * element; both are plain settable properties.
 */
namespace Phx.Components.Data
{
	namespace PatternData
	{
		using global::System.Linq;

		using KnittingElements;
		using State;

		using global::System;
		using global::System.Collections.Generic;
		using global::System.Diagnostics;
		using global::System.Windows.Media;

		using Color = global::System.Windows.Media.Color;

		public struct FillingInformation
		{
			public UnionKeKeyOrId FillingElement { get; set; }
			public bool IsPatternElement { get; set; }
		}
	}
}
