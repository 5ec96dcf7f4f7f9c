using System;
using System.IO;
using System.IO.Compression;
using Phx.Components.Data;
using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// The importers read the buffers of the machine pattern files from Base64 text (plain, gzipped
  /// or as "{hh,hh,...}" hex bytes) through ArrayBase64.FromBase64.
  /// </summary>
  public class ArrayBase64Tests
  {
    private enum Flags16 : ushort { None = 0, A = 1, B = 0x8000 }

    private static string Gzipped(byte[] bytes)
    {
      using var stream = new MemoryStream();
      using (var zip = new GZipStream(stream, CompressionMode.Compress))
      {
        zip.Write(bytes, 0, bytes.Length);
      }
      return Convert.ToBase64String(stream.ToArray());
    }

    [Fact]
    public void Buffers_AreReadInTheMachineByteOrder_PlainAndGzipped()
    {
      // 300 is stored as 0x2C 0x01, 0x80000001 as 01 00 00 80.
      byte[] words = { 0x2C, 0x01, 0xFF, 0xFF, 0x01, 0x00 };
      byte[] longs = { 0x01, 0x00, 0x00, 0x80 };
      // 40 kB, more than one read block of the gzip stream.
      byte[] large = new byte[40000];
      new Random(5).NextBytes(large);

      Assert.Equal(new ushort[] { 300, ushort.MaxValue, 1 }, ArrayBase64.FromBase64<ushort>(Convert.ToBase64String(words), false));
      Assert.Equal(new ushort[] { 300, ushort.MaxValue, 1 }, ArrayBase64.FromBase64<ushort>(Gzipped(words), true));
      Assert.Equal(new uint[] { 0x80000001 }, ArrayBase64.FromBase64<uint>(Gzipped(longs), true));
      Assert.Equal(new Flags16[] { Flags16.B, Flags16.A }, ArrayBase64.FromBase64<Flags16>(Convert.ToBase64String(new byte[] { 0, 0x80, 1, 0 }), false));
      Assert.Equal(large, ArrayBase64.FromBase64<byte>(Gzipped(large), true));
      // The type given in place of T picks the reading: two bytes make one key.
      Assert.Equal(new ushort[] { 300 }, Array.ConvertAll(ArrayBase64.FromBase64<Key16>(Convert.ToBase64String(new byte[] { 0x2C, 0x01 }), false), k => k.Key));
    }

    [Fact]
    public void Writing_SignedUnsignedAndKeyValues_GivesTheMachineByteOrder()
    {
      string words = Convert.ToBase64String(new byte[] { 0xFF, 0xFF, 0x2C, 0x01 });
      string longs = Convert.ToBase64String(new byte[] { 0x01, 0x00, 0x00, 0x80 });

      Assert.Equal(words, ArrayBase64.ToBase64(new short[] { -1, 300 }, false));
      Assert.Equal(words, ArrayBase64.ToBase64((Array)new short[] { -1, 300 }, false));
      Assert.Equal(words, ArrayBase64.ToBase64(new[] { new Key16 { Key = ushort.MaxValue }, new Key16 { Key = 300 } }, false));
      Assert.Equal(longs, ArrayBase64.ToBase64(new uint[] { 0x80000001 }, false));
      Assert.Equal(longs, ArrayBase64.ToBase64((Array)new[] { new FKey32 { Key = 0x80000001 } }, false));
    }

    [Fact]
    public void Reading_TakesTheHexForm_DropsAnOddByte_AndGivesNullForNoText()
    {
      Assert.Equal(new ushort[] { 0x0201 }, ArrayBase64.FromBase64<ushort>("{01,02}", false));
      Assert.Equal(new byte[] { 0xAB, 0x00, 0x7F }, ArrayBase64.FromBase64<byte>("{AB,00,7F}", false));
      // Five bytes make two 16-bit values; the trailing byte is dropped.
      Assert.Equal(new ushort[] { 0x0201, 0x0403 },
        ArrayBase64.FromBase64<ushort>(Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5 }), false));
      Assert.Null(ArrayBase64.FromBase64<ushort>(string.Empty, false));
      Assert.Null(ArrayBase64.FromBase64<ushort>(null, true));
      Assert.Throws<FormatException>(() => ArrayBase64.FromBase64<double>(Convert.ToBase64String(new byte[8]), false));
    }
  }
}
