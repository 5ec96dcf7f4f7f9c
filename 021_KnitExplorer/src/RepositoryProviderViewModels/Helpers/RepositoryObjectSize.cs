/*
 * Holds an item's size as width, visual row height and technic row height, builds its display text
 * once in the constructor, and orders sizes largest first when sorted. All properties are
 * get-only, so a size never changes after construction.
 */
using Phx.Components.Data;
using Phx.Components.Data.Repository;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;

namespace KnitExplorer.RepositoryProviderViewModels.Helpers
{
	public class RepositoryObjectSize : System.IComparable
	{
		public RepositoryObjectSize()
		{
			// int.MinValue marks each dimension as unset; SizeAsDetailedText is not assigned here
			// and stays null.
			Width = int.MinValue;
			VisualRowHeight = int.MinValue;
			TechnicRowHeight = int.MinValue;
			SizeAsText = string.Empty;
		}
		public RepositoryObjectSize(int width, int visualRowHeight, int technicRowHeight)
		{
			Width = width;
			VisualRowHeight = visualRowHeight;
			TechnicRowHeight = technicRowHeight;

			// An unset visual height prints as 0, for example (20, int.MinValue, 12) gives "20 x 0
			// (12)".
			string visualRowHeightText = VisualRowHeight == int.MinValue ? "0" : VisualRowHeight.ToString();

			SizeAsText = $"{Width} x {visualRowHeightText} ({TechnicRowHeight})";
			SizeAsDetailedText = $"x: {Width}  y: {visualRowHeightText} ({TechnicRowHeight})";
		}

		public RepositoryObjectSize(int width, int technicRowHeight)
		{
			Width = width;
			VisualRowHeight = 0;
			TechnicRowHeight = technicRowHeight;

			SizeAsText = $"{Width} x {TechnicRowHeight}";
			SizeAsDetailedText = $"x: {Width}  y: {TechnicRowHeight}";
		}

		public int Width { get; }

		public int VisualRowHeight { get; }

		public int TechnicRowHeight { get; }

		public string SizeAsText { get; }

		public string SizeAsDetailedText { get; }

		public override string ToString()
		{
			return SizeAsText;
		}

		/// <summary>
		/// Compares width, then visual height, then technic height, and returns -1 when this one is
		/// larger, so sorting puts bigger sizes first; a smaller size or an argument that is not a
		/// size gives 1.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is RepositoryObjectSize otherSize)
			{
				if (Width > otherSize.Width) return (-1);
				if (Width.Equals(otherSize.Width))
				{
					if (VisualRowHeight > otherSize.VisualRowHeight) return (-1);
					if (VisualRowHeight.Equals(otherSize.VisualRowHeight))
					{
						if (TechnicRowHeight > otherSize.TechnicRowHeight) return (-1);
						if (TechnicRowHeight.Equals(otherSize.TechnicRowHeight)) return (0);
					}
				}
			}

			return (1);
		}

		/// <summary>
		/// Shared instance with every dimension unset and an empty SizeAsText.
		/// </summary>
		public static RepositoryObjectSize Empty = new RepositoryObjectSize();
	}
}
