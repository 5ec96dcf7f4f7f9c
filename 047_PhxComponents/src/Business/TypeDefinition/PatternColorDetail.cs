/*
 * Ties a pattern color to a reduced original color and a needle state for data binding. The brush
 * for the mapped color is cached and built lazily, and it is dropped whenever the color changes.
 * Equality and hashing use the mapped color, the reduced color and the needle state.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Linq.Expressions;
using System.Windows.Media;

namespace Phx.Components.Business.TypeDefinition
{
	public class PatternColorDetail : BindingBase, IEquatable<PatternColorDetail>
	{
		private Color mappedPatternColor;
		private Brush mappedPatternColorBrush;

		public PatternColorDetail()
		{
		}

		public PatternColorDetail(Color patternColor, Color reducedColor, NeedleAssignmentState needleState)
		{
			this.mappedPatternColor = patternColor;
			this.ReducedOriginalColor = reducedColor;
			this.NeedleState = needleState;
		}

		#region Properties
		public Color MappedPatternColor
		{
			get { return mappedPatternColor; }
			set
			{
				if (this.MappedPatternColor != value)
				{
					mappedPatternColor = value;
					// Clearing the cache here and signalling both properties makes bindings read
					// the brush again, so it is rebuilt from the new color.
					mappedPatternColorBrush = null;

					this.OnPropertyChanged(() => this.MappedPatternColor);
					this.OnPropertyChanged(() => this.MappedPatternColorBrush);
				}
			}
		}

		public Brush MappedPatternColorBrush
		{
			get
			{
				if (mappedPatternColorBrush == null)
				{
					mappedPatternColorBrush = new SolidColorBrush(this.MappedPatternColor);
				}

				return mappedPatternColorBrush;
			}
		}

		public Color ReducedOriginalColor { get; set; }

		public NeedleAssignmentState NeedleState { get; set; }
		#endregion

		#region Methods
		public bool Equals(PatternColorDetail other)
		{
			if (other is null) return false;
			if (ReferenceEquals(this, other)) return true;
			return mappedPatternColor.Equals(other.mappedPatternColor) && ReducedOriginalColor.Equals(other.ReducedOriginalColor) && NeedleState == other.NeedleState;
		}

		public override bool Equals(object obj)
		{
			if (obj is null) return false;
			if (ReferenceEquals(this, obj)) return true;
			// The runtime types must match exactly, so an instance of a subclass never equals a
			// base instance through this overload.
			if (obj.GetType() != GetType()) return false;
			return Equals((PatternColorDetail)obj);
		}

		/// <summary>
		/// The hash uses all three mutable values, so keep them unchanged while the object sits in
		/// a hash set or is a dictionary key. The multiply runs unchecked, so overflow wraps.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = mappedPatternColor.GetHashCode();
				hashCode = (hashCode * 397) ^ ReducedOriginalColor.GetHashCode();
				hashCode = (hashCode * 397) ^ (int)NeedleState;
				return hashCode;
			}
		}
		#endregion
	}
}
