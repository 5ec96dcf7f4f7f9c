/*
 * Tests DataColor: reading and writing hex text with and without alpha, rejecting bad text,
 * equality by value, and the shades derived from a main colour for its sub-colours.
 */
using System;
using Phx.Components.Data;
using Xunit;

namespace Phx.Tests.Foundation
{
  public class DataColorTests
  {
    [Fact]
    public void Hex_ReadsBothFormsAndWritesAlphaFirstInLowerCase()
    {
      DataColor color = new DataColor("#FF8C632B");

      Assert.Equal((byte)0xff, color.Alpha);
      Assert.Equal((byte)0x8c, color.Red);
      Assert.Equal((byte)0x63, color.Green);
      Assert.Equal((byte)0x2b, color.Blue);
      Assert.Equal("#ff8c632b", color.ToHex());
      // Six-digit hex text gets full alpha, ff.
      Assert.Equal("#ff102030", DataColor.FromHex("#102030").ToHex());
      // The four-argument constructor takes alpha first: 0x80, 255, 0, 0 writes #80ff0000.
      Assert.Equal("#80ff0000", new DataColor(0x80, 255, 0, 0).ToHex());
    }

    [Fact]
    public void Hex_BadText_FailsOrThrows()
    {
      // Five digits match neither form, so TryParse fails and leaves Empty. FromHex throws
      // FormatException on text it can't read.
      Assert.False(DataColor.TryParse("#12345", out DataColor color));
      Assert.Equal(DataColor.Empty, color);
      Assert.False(DataColor.TryParse(null, out _));
      Assert.False(DataColor.TryParse("#ff00zz00", out _));
      Assert.Throws<FormatException>(() => DataColor.FromHex("red"));
    }

    [Fact]
    public void Equality_IsByValue()
    {
      DataColor color = new DataColor(10, 20, 30);

      // The three-argument constructor sets alpha to ff, so 10, 20, 30 equals #ff0a141e.
      Assert.True(color == new DataColor("#ff0a141e"));
      Assert.True(color.Equals(color.PhxClone()));
      Assert.False(ReferenceEquals(color, color.PhxClone()));
      Assert.True(new DataColor() == DataColor.Empty);
      // The == operator takes null on either side without throwing, and null equals null.
      Assert.False(color == null);
      Assert.True((DataColor)null == null);
    }

    [Fact]
    public void SubColor_IsTheMainColourLightenedOrDarkenedStepByStep()
    {
      DataColor main = new DataColor(100, 100, 100);

      // Sub-colour 0 is the main colour itself. Index 1 lightens, 2 darkens and 3 lightens further
      // than 1, all keeping the main colour's alpha.
      Assert.Equal(main, DataColor.GetRgbColorForSubColor(main, 0));
      DataColor sub1 = DataColor.GetRgbColorForSubColor(main, 1);
      DataColor sub2 = DataColor.GetRgbColorForSubColor(main, 2);
      DataColor sub3 = DataColor.GetRgbColorForSubColor(main, 3);
      Assert.True(sub1.Red > main.Red);
      Assert.True(sub2.Red < main.Red);
      Assert.True(sub3.Red > sub1.Red);
      Assert.Equal(main.Alpha, sub3.Alpha);
      Assert.NotEqual(sub1, sub2);
    }
  }
}
