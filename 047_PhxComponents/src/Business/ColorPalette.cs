using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
    /// <summary>
    /// Reads and writes a colour table as a colour swatch file (.aco) or a swatch exchange file
    /// (.ase). Neither format has the table's keys, so a file holds the table's colours in key
    /// order (the empty colour and the reserved delete colour left out, as SavePalette does), and
    /// a loader gives the n-th colour of the file to the n-th of these entries. Like LoadPalette,
    /// loading only overwrites entries the table has: extra colours in the file are not added.
    /// Both formats are big-endian.
    /// </summary>
    internal class ColorPalette : IColorPalette
    {
        private const ushort ColorSpaceRgb = 0;
        private const ushort ColorSpaceHsb = 1;
        private const ushort ColorSpaceCmyk = 2;

        private const ushort AseBlockColor = 0x0001;
        private const ushort AseColorTypeNormal = 2;

        public void LoadM1Palette(string fileName, ITableRefColor tableRefColor)
        {
            // The M1 palette (.scpx) layout is shown by no file of the project, so it is not read.
            throw new NotSupportedException("The M1 palette format (.scpx) is not supported.");
        }

        public void LoadPhotoshopColorSwatchPalette(string fileName, ITableRefColor tableRefColor)
        {
            // As LoadPalette: a missing file loads nothing.
            if (!File.Exists(fileName))
            {
                return;
            }

            var swatches = new List<(DataColor? Color, string Name)>();
            using (var reader = new BinaryReader(File.OpenRead(fileName)))
            {
                // Version 1 holds the colours only; an optional version 2 section follows with the
                // same colours and their names. The last section read wins.
                while (reader.BaseStream.Position + 4 <= reader.BaseStream.Length)
                {
                    var version = ReadUInt16(reader);
                    var count = ReadUInt16(reader);
                    if (version != 1 && version != 2)
                    {
                        // Not a colour swatch file: the table stays as it is.
                        return;
                    }

                    swatches.Clear();
                    for (var i = 0; i < count; i++)
                    {
                        var space = ReadUInt16(reader);
                        var w = ReadUInt16(reader);
                        var x = ReadUInt16(reader);
                        var y = ReadUInt16(reader);
                        var z = ReadUInt16(reader);
                        var name = string.Empty;
                        if (version == 2)
                        {
                            // The length counts UTF-16 units with the closing zero.
                            var length = (int)ReadUInt32(reader);
                            name = Encoding.BigEndianUnicode.GetString(reader.ReadBytes(length * 2)).TrimEnd('\0');
                        }
                        swatches.Add((AcoColor(space, w, x, y, z), name));
                    }
                }
            }
            ApplySwatches(tableRefColor, swatches);
        }

        public void LoadPhotoshopSwatchExchangePalette(string fileName, ITableRefColor tableRefColor)
        {
            // As LoadPalette: a missing file loads nothing.
            if (!File.Exists(fileName))
            {
                return;
            }

            var swatches = new List<(DataColor? Color, string Name)>();
            using (var reader = new BinaryReader(File.OpenRead(fileName)))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "ASEF")
                {
                    // Not a swatch exchange file: the table stays as it is.
                    return;
                }
                ReadUInt16(reader); // major version
                ReadUInt16(reader); // minor version
                var blockCount = ReadUInt32(reader);
                for (var i = 0; i < blockCount; i++)
                {
                    var type = ReadUInt16(reader);
                    var length = (int)ReadUInt32(reader);
                    var block = reader.ReadBytes(length);
                    // Group start and end blocks only frame the colours; their colours are read
                    // in file order like the others.
                    if (type != AseBlockColor)
                    {
                        continue;
                    }

                    using var blockReader = new BinaryReader(new MemoryStream(block));
                    var nameLength = ReadUInt16(blockReader);
                    var name = Encoding.BigEndianUnicode.GetString(blockReader.ReadBytes(nameLength * 2)).TrimEnd('\0');
                    var model = Encoding.ASCII.GetString(blockReader.ReadBytes(4));
                    swatches.Add((AseColor(model, blockReader), name));
                }
            }
            ApplySwatches(tableRefColor, swatches);
        }

        public void SaveAsPhotoshopColorSwatchPalette(string fileName, ITableRefColor tableRefColor)
        {
            var colors = PaletteItems(tableRefColor);
            using var writer = new BinaryWriter(File.Create(fileName));
            // Version 1 for readers that know only that, then version 2 with the descriptions.
            for (ushort version = 1; version <= 2; version++)
            {
                WriteUInt16(writer, version);
                WriteUInt16(writer, (ushort)colors.Count);
                foreach (var color in colors)
                {
                    WriteUInt16(writer, ColorSpaceRgb);
                    // 16 bits a channel: 255 * 257 = 65535.
                    WriteUInt16(writer, (ushort)(color.ItemColor.Red * 257));
                    WriteUInt16(writer, (ushort)(color.ItemColor.Green * 257));
                    WriteUInt16(writer, (ushort)(color.ItemColor.Blue * 257));
                    WriteUInt16(writer, 0);
                    if (version == 2)
                    {
                        WriteUInt32(writer, (uint)color.Description.Length + 1);
                        writer.Write(Encoding.BigEndianUnicode.GetBytes(color.Description + "\0"));
                    }
                }
            }
        }

        public void SaveAsPhotoshopSwatchExchangePalette(string fileName, ITableRefColor tableRefColor)
        {
            var colors = PaletteItems(tableRefColor);
            using var writer = new BinaryWriter(File.Create(fileName));
            writer.Write(Encoding.ASCII.GetBytes("ASEF"));
            WriteUInt16(writer, 1);
            WriteUInt16(writer, 0);
            WriteUInt32(writer, (uint)colors.Count);
            foreach (var color in colors)
            {
                var name = Encoding.BigEndianUnicode.GetBytes(color.Description + "\0");
                WriteUInt16(writer, AseBlockColor);
                // name length, name, model, three floats, colour type
                WriteUInt32(writer, (uint)(2 + name.Length + 4 + 12 + 2));
                WriteUInt16(writer, (ushort)(name.Length / 2));
                writer.Write(name);
                writer.Write(Encoding.ASCII.GetBytes("RGB "));
                WriteSingle(writer, color.ItemColor.Red / 255f);
                WriteSingle(writer, color.ItemColor.Green / 255f);
                WriteSingle(writer, color.ItemColor.Blue / 255f);
                WriteUInt16(writer, AseColorTypeNormal);
            }
        }

        /// <summary>
        /// The entries a palette file holds: every colour but the empty and the reserved delete
        /// colour (as SavePalette), in key order so that a loaded file meets the same entries.
        /// </summary>
        private static List<ITableItemRefColor> PaletteItems(ITableRefColor tableRefColor)
        {
            return tableRefColor
                .Where(color => color.Key.Key != 0 && color.Key.Key != ColorKeys.ReservedForDelete.Key)
                .OrderBy(color => color.Key.Key)
                .ToList();
        }

        /// <summary>
        /// Gives the n-th file colour (and its name, where it has one) to the n-th palette entry.
        /// A colour of a space that is not read leaves its entry's colour as it is.
        /// </summary>
        private static void ApplySwatches(ITableRefColor tableRefColor, List<(DataColor? Color, string Name)> swatches)
        {
            var items = PaletteItems(tableRefColor);
            for (var i = 0; i < items.Count && i < swatches.Count; i++)
            {
                if (swatches[i].Color != null)
                {
                    items[i].ItemColor = swatches[i].Color!;
                }
                if (!string.IsNullOrEmpty(swatches[i].Name))
                {
                    items[i].Description = swatches[i].Name;
                }
            }
        }

        /// <summary>
        /// One colour of a colour swatch file: RGB and HSB channels run 0..65535, CMYK 0..65535
        /// with 0 for full ink. Other spaces (Lab, grey ...) are not read.
        /// </summary>
        private static DataColor? AcoColor(ushort space, ushort w, ushort x, ushort y, ushort z)
        {
            switch (space)
            {
                case ColorSpaceRgb:
                    return new DataColor((byte)(w / 257), (byte)(x / 257), (byte)(y / 257));
                case ColorSpaceHsb:
                    return FromHsb(w / 65535.0 * 360.0, x / 65535.0, y / 65535.0);
                case ColorSpaceCmyk:
                    return FromCmyk(1 - w / 65535.0, 1 - x / 65535.0, 1 - y / 65535.0, 1 - z / 65535.0);
                default:
                    return null;
            }
        }

        /// <summary>
        /// One colour of a swatch exchange file: floats 0..1 for "RGB " and "CMYK" (1 is full
        /// ink). Lab and grey are not read.
        /// </summary>
        private static DataColor? AseColor(string model, BinaryReader reader)
        {
            switch (model)
            {
                case "RGB ":
                    return new DataColor(ToByte(ReadSingle(reader)), ToByte(ReadSingle(reader)), ToByte(ReadSingle(reader)));
                case "CMYK":
                    return FromCmyk(ReadSingle(reader), ReadSingle(reader), ReadSingle(reader), ReadSingle(reader));
                default:
                    return null;
            }
        }

        private static DataColor FromCmyk(double cyan, double magenta, double yellow, double black)
        {
            return new DataColor(ToByte((1 - cyan) * (1 - black)), ToByte((1 - magenta) * (1 - black)), ToByte((1 - yellow) * (1 - black)));
        }

        private static DataColor FromHsb(double hue, double saturation, double brightness)
        {
            var chroma = brightness * saturation;
            var sector = hue / 60.0 % 6;
            var second = chroma * (1 - Math.Abs(sector % 2 - 1));
            var (red, green, blue) = (int)sector switch
            {
                0 => (chroma, second, 0.0),
                1 => (second, chroma, 0.0),
                2 => (0.0, chroma, second),
                3 => (0.0, second, chroma),
                4 => (second, 0.0, chroma),
                _ => (chroma, 0.0, second)
            };
            var m = brightness - chroma;
            return new DataColor(ToByte(red + m), ToByte(green + m), ToByte(blue + m));
        }

        private static byte ToByte(double value) => (byte)Math.Round(Math.Clamp(value, 0, 1) * 255);

        private static ushort ReadUInt16(BinaryReader reader)
        {
            var bytes = reader.ReadBytes(2);
            if (bytes.Length < 2)
            {
                throw new EndOfStreamException();
            }
            return (ushort)(bytes[0] << 8 | bytes[1]);
        }

        private static uint ReadUInt32(BinaryReader reader) => (uint)ReadUInt16(reader) << 16 | ReadUInt16(reader);

        private static float ReadSingle(BinaryReader reader) => BitConverter.Int32BitsToSingle((int)ReadUInt32(reader));

        private static void WriteUInt16(BinaryWriter writer, ushort value)
        {
            writer.Write((byte)(value >> 8));
            writer.Write((byte)value);
        }

        private static void WriteUInt32(BinaryWriter writer, uint value)
        {
            WriteUInt16(writer, (ushort)(value >> 16));
            WriteUInt16(writer, (ushort)value);
        }

        private static void WriteSingle(BinaryWriter writer, float value) => WriteUInt32(writer, (uint)BitConverter.SingleToInt32Bits(value));
    }
}
