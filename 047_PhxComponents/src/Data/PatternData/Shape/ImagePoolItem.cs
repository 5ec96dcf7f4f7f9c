/*
 * One pooled image: its key, its stored image bytes, possibly null, and the file name kept for it.
 */
using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Shape
{
	internal class ImagePoolItem
	{
		public ImagePoolItem(Key16 key, byte[] imageAsByteStream, string name)
		{
			Key = key;
			ImageAsByteStream = imageAsByteStream;
			Name = name;
		}

		public Key16 Key { get; set; }

		public Byte[] ImageAsByteStream { get; set; }

		public string Name { get; set; }
	}
}
