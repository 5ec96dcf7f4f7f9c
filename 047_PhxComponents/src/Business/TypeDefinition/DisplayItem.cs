/*
 * Holds one row entry for a display: a count, a text, a fill color and a height. Height is Count
 * multiplied by the static ZoomFactor, which every instance shares and which starts at 1.
 */
using Phx.Components.Infrastructure;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Phx.Components.Business.TypeDefinition
{
	public class DisplayItem : INotifyPropertyChanged
	{
		static DisplayItem()
		{
			ZoomFactor = 1;
		}

		public static int ZoomFactor { get; set; }

		/// <summary>
		/// Computed on each read, so a change to ZoomFactor affects the height of every item; for
		/// example, Count 3 at zoom 4 gives 12.
		/// </summary>
		public int Height => Count * ZoomFactor;

		public int Count { get; set; }

		public string Text { get; set; }

		public Color FillColor { get; set; } = Colors.White;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
