using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Phx.Components.Business.TypeDefinition
{
    /// <summary>
    /// A box of colours for the median cut of <see cref="MedianBasedCube"/> (declared nowhere;
    /// written from its caller): its range is the widest spread of one channel, a split cuts it at
    /// the median of that channel, its colour is the average of its colours.
    /// </summary>
    internal class ColorBox
    {
        public ColorBox(List<Color> colors)
        {
            this.Colors = colors;
        }

        public List<Color> Colors { get; }

        /// <summary>
        /// The largest difference between the highest and lowest value of one channel (R, G or B).
        /// </summary>
        public int GetColorRange()
        {
            return this.Colors.Count == 0 ? 0 : Channels.Max(ch => this.GetChannelRange(ch));
        }

        /// <summary>
        /// Two boxes: the colours sorted by the widest channel, the lower half and the upper half
        /// (the upper one holds the middle colour of an odd count).
        /// </summary>
        public IEnumerable<ColorBox> Split()
        {
            var channel = Channels.OrderByDescending(ch => this.GetChannelRange(ch)).First();
            var sorted = this.Colors.OrderBy(channel).ToList();
            var half = sorted.Count / 2;
            return new[] { new ColorBox(sorted.Take(half).ToList()), new ColorBox(sorted.Skip(half).ToList()) };
        }

        public Color GetAverageColor()
        {
            if (this.Colors.Count == 0)
            {
                return Color.FromRgb(0, 0, 0);
            }

            return Color.FromRgb(
                (byte)Math.Round(this.Colors.Average(c => c.R)),
                (byte)Math.Round(this.Colors.Average(c => c.G)),
                (byte)Math.Round(this.Colors.Average(c => c.B)));
        }

        private static readonly Func<Color, byte>[] Channels = { c => c.R, c => c.G, c => c.B };

        private int GetChannelRange(Func<Color, byte> channel)
        {
            return this.Colors.Max(channel) - this.Colors.Min(channel);
        }
    }
}
