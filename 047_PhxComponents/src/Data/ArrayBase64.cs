/*
 * Converts arrays of 8-, 16- and 32-bit integers, of enums over them, and of the key structs
 * Key16, JKey16, KeKey16 and FKey32 to Base64 strings and back. Encoding picks a branch by element
 * type name, with an enum replaced by its underlying type. It writes each element's raw bits in
 * BitConverter byte order into a memory stream, optionally gzips that, and Base64-encodes the
 * result. Decoding reverses this, rebuilding elements from the byte layout. Nothing in the string
 * marks compression, so the caller must pass the same flag both ways.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Phx.Components.Data
{
	public static class ArrayBase64
	{
		/// <summary>
		/// Takes the element type from T, so it also works on an array whose slots are all default
		/// values.
		/// </summary>
		public static string ToBase64<T>(T[] data, bool compress)
		{
			// A null or empty array yields an empty string, and FromBase64 turns that back into
			// null rather than an empty array.
			if (data == null || data.Length == 0) { return string.Empty; }

			byte[] compressedData;

			using (var stream = new MemoryStream())
			{
				var type = typeof(T);

				if (type.IsEnum)
				{
					type = type.GetEnumUnderlyingType();
				}

				// The switch matches the simple type name only, so a type with one of these names
				// in any namespace takes the same branch.
				switch (type.Name)
				{
					case "Byte":
					case "SByte":
						// Bytes are copied in one block through the byte[] view; when that cast
						// yields null, no bytes are written.
						var byteData = data as byte[];
						if (byteData != default(byte[]))
							stream.Write(byteData, 0, data.Length);
						break;
					case "Int16":
					case "UInt16":
					case "Key16":
					case "JKey16":
					case "KeKey16":
						for (int i = 0; i < data.Length; i++)
						{
							// Each element is boxed by GetValue and reduced to its low 16 bits, so
							// the output is exactly two bytes per element.
							var bytes = BitConverter.GetBytes(ToUInt16Bits(data.GetValue(i)));
							stream.Write(bytes, 0, 2);
						}
						break;
					case "Int32":
					case "UInt32":
					case "FKey32":
						for (int i = 0; i < data.Length; i++)
						{
							// Each element becomes four bytes; a UInt32 above int.MaxValue keeps
							// its bit pattern through the unchecked cast in ToInt32Bits.
							var bytes = BitConverter.GetBytes(ToInt32Bits(data.GetValue(i)));
							stream.Write(bytes, 0, 4);
						}
						break;
					default:
						// Any other element type, such as Int64 or Double, is rejected here.
						throw new FormatException();
				}

				compressedData = stream.ToArray();
			}

			if (compress)
			{
				using (var stream = new MemoryStream())
				{
					// The GZipStream must be disposed before ToArray is called, because disposal
					// writes the final compressed block and the gzip trailer.
					using (GZipStream zip = new GZipStream(stream, CompressionMode.Compress))
						zip.Write(compressedData, 0, compressedData.Length);

					compressedData = stream.ToArray();
				}
			}

			return Convert.ToBase64String(compressedData);
		}

		/// <summary>
		/// Same encoding as the generic overload, but the branch comes from the runtime type of
		/// element 0. That element must be non-null, and every later element is assumed to be of
		/// the same kind.
		/// </summary>
		public static string ToBase64(Array data, bool compress)
		{
			if (data == null || data.Length <= 0) { return string.Empty; }

			byte[] compressedData;

			using (var stream = new MemoryStream())
			{
				var type = data.GetValue(0).GetType();

				if (type.IsEnum)
				{
					type = type.GetEnumUnderlyingType();
				}

				switch (type.Name)
				{
					case "Byte":
					case "SByte":
						var byteData = data as byte[];
						if (byteData != default(byte[]))
							stream.Write(byteData, 0, data.Length);
						break;
					case "Int16":
					case "UInt16":
					case "Key16":
					case "JKey16":
					case "KeKey16":
						for (int i = 0; i < data.Length; i++)
						{
							var bytes = BitConverter.GetBytes(ToUInt16Bits(data.GetValue(i)));
							stream.Write(bytes, 0, 2);
						}
						break;
					case "Int32":
					case "UInt32":
					case "FKey32":
						for (int i = 0; i < data.Length; i++)
						{
							var bytes = BitConverter.GetBytes(ToInt32Bits(data.GetValue(i)));
							stream.Write(bytes, 0, 4);
						}
						break;
					default:
						throw new FormatException();
				}

				compressedData = stream.ToArray();
			}

			if (compress)
			{
				using (var stream = new MemoryStream())
				{
					using (GZipStream zip = new GZipStream(stream, CompressionMode.Compress))
						zip.Write(compressedData, 0, compressedData.Length);

					compressedData = stream.ToArray();
				}
			}

			return Convert.ToBase64String(compressedData);
		}

		/// <summary>
		/// typeOfValue, when given, replaces the type name used to choose the branch, while T still
		/// decides the result's element type. Returns null for a null or empty string.
		/// </summary>
		public static T[] FromBase64<T>(string value, bool compressed, Type typeOfValue = null)
		{
			if (!string.IsNullOrEmpty(value))
			{
				byte[] decompressedData;

				if (compressed)
				{
					// An 8192-byte buffer is reused for each read; the decompressed bytes collect
					// in outputStream until Read returns 0.
					decompressedData = new byte[8192];

					using (var zippedStream = new MemoryStream(Convert.FromBase64String(value)))
					using (GZipStream zstream = new GZipStream(zippedStream, CompressionMode.Decompress))
					using (var outputStream = new MemoryStream())
					{
						int read;
						do
						{
							read = zstream.Read(decompressedData, 0, 8192);
							if (read != 0)
								outputStream.Write(decompressedData, 0, read);
						} while (read > 0);

						decompressedData = outputStream.ToArray();
					}
				}
				else if (value[0] == '{')
				{
					// Reads a brace-delimited hex form with two hex digits plus one separator per
					// byte. For example, "{0A,1B}" has '}' at index 6, giving 6 / 3 = 2 bytes,
					// 0x0A and 0x1B, read from offsets 1 and 4.
					int length = value.IndexOf('}') / 3;
					decompressedData = new byte[length];

					for (int i = 0; i < length; i++)
					{
						decompressedData[i] = byte.Parse(value.Substring(1 + i * 3, 2), System.Globalization.NumberStyles.HexNumber);
					}
				}
				else
				{
					decompressedData = Convert.FromBase64String(value);
				}

				var orgType = typeof(T);

				// For an enum T without an override, the underlying type selects the branch, and
				// each value is then boxed back into T with Enum.ToObject.
				var type = typeOfValue ?? (orgType.IsEnum ? orgType.GetEnumUnderlyingType() : orgType);

				switch (type.Name)
				{
					case "Byte":
					case "SByte":
						return orgType.IsEnum
							? decompressedData.Select(b => (T)Enum.ToObject(orgType, b)).ToArray()
							: decompressedData as T[];

					case "UInt16":
						// Leftover bytes that do not fill a whole element are dropped, so five
						// bytes yield two ushort values.
						var ushortValues = new T[decompressedData.Length / sizeof(ushort)];
						if (orgType.IsEnum)
						{
							for (int i = 0; i < ushortValues.Length; i++)
							{
								var elementValue = BitConverter.ToUInt16(decompressedData, i * sizeof(ushort));
								ushortValues[i] = (T)Enum.ToObject(orgType, elementValue);
							}
						}
						else
						{
							for (int i = 0; i < ushortValues.Length; i++)
							{
								var elementValue = BitConverter.ToUInt16(decompressedData, i * sizeof(ushort));
								ushortValues.SetValue(elementValue, i);
							}
						}
						return ushortValues;

					case "Int16":
						var shortValues = new T[decompressedData.Length / sizeof(short)];
						if (orgType.IsEnum)
						{
							for (int i = 0; i < shortValues.Length; i++)
							{
								var elementValue = BitConverter.ToInt16(decompressedData, i * sizeof(short));
								shortValues[i] = (T)Enum.ToObject(orgType, elementValue);
							}
						}
						else
						{
							for (int i = 0; i < shortValues.Length; i++)
							{
								var elementValue = BitConverter.ToInt16(decompressedData, i * sizeof(short));
								shortValues.SetValue(elementValue, i);
							}
						}
						return shortValues;

					case "Key16":
						var key16Values = new T[decompressedData.Length / 2];
						if (orgType.IsEnum)
						{
							for (int i = 0; i < key16Values.Length; i++)
							{
								// The key struct is built only to carry the 16 bits; in the enum
								// case its Key value becomes the enum.
								var key = new Key16 { Key = BitConverter.ToUInt16(decompressedData, i * 2) };
								key16Values[i] = (T)Enum.ToObject(orgType, key.Key);
							}
						}
						else
						{
							for (int i = 0; i < key16Values.Length; i++)
							{
								var key = new Key16 { Key = BitConverter.ToUInt16(decompressedData, i * 2) };
								key16Values.SetValue(key, i);
							}
						}
						return key16Values;

					case "KeKey16":
						var keKey16Values = new T[decompressedData.Length / 2];
						if (orgType.IsEnum)
						{
							for (int i = 0; i < keKey16Values.Length; i++)
							{
								var key = new KeKey16() { Key = BitConverter.ToUInt16(decompressedData, i * 2) };
								keKey16Values[i] = (T)Enum.ToObject(orgType, key.Key);
							}
						}
						else
						{
							for (int i = 0; i < keKey16Values.Length; i++)
							{
								var key = new KeKey16() { Key = BitConverter.ToUInt16(decompressedData, i * 2) };
								keKey16Values.SetValue(key, i);
							}
						}
						return keKey16Values;

					case "JKey16":
						var jKey16Values = new T[decompressedData.Length / 2];
						if (orgType.IsEnum)
						{
							for (int i = 0; i < jKey16Values.Length; i++)
							{
								var key = new JKey16() { Key = BitConverter.ToUInt16(decompressedData, i * 2) };
								jKey16Values[i] = (T)Enum.ToObject(orgType, key.Key);
							}
						}
						else
						{
							for (int i = 0; i < jKey16Values.Length; i++)
							{
								var key = new JKey16() { Key = BitConverter.ToUInt16(decompressedData, i * 2) };
								jKey16Values.SetValue(key, i);
							}
						}
						return jKey16Values;

					case "FKey32":
						var fKey32Values = new T[decompressedData.Length / 4];
						if (orgType.IsEnum)
						{
							for (int i = 0; i < fKey32Values.Length; i++)
							{
								// FKey32 values are read as unsigned 32-bit numbers, four bytes
								// each.
								var key = new FKey32() { Key = BitConverter.ToUInt32(decompressedData, i * 4) };
								fKey32Values[i] = (T)Enum.ToObject(orgType, key.Key);
							}
						}
						else
						{
							for (int i = 0; i < fKey32Values.Length; i++)
							{
								var key = new FKey32() { Key = BitConverter.ToUInt32(decompressedData, i * 4) };
								fKey32Values.SetValue(key, i);
							}
						}
						return fKey32Values;

					case "UInt32":
						var uintValues = new T[decompressedData.Length / 4];
						if (orgType.IsEnum)
						{
							for (int i = 0; i < uintValues.Length; i++)
							{
								var elementValue = BitConverter.ToUInt32(decompressedData, i * sizeof(uint));
								uintValues[i] = (T)Enum.ToObject(orgType, elementValue);
							}
						}
						else
						{
							for (int i = 0; i < uintValues.Length; i++)
							{
								var elementValue = BitConverter.ToUInt32(decompressedData, i * sizeof(uint));
								uintValues.SetValue(elementValue, i);
							}
						}
						return uintValues;

					case "Int32":
						var intValues = new T[decompressedData.Length / 4];
						if (orgType.IsEnum)
						{
							for (int i = 0; i < intValues.Length; i++)
							{
								var elementValue = BitConverter.ToInt32(decompressedData, i * 4);
								intValues[i] = (T)Enum.ToObject(orgType, elementValue);
							}
						}
						else
						{
							for (int i = 0; i < intValues.Length; i++)
							{
								var elementValue = BitConverter.ToInt32(decompressedData, i * 4);
								intValues.SetValue(elementValue, i);
							}
						}
						return intValues;

					default:
						// Element types outside the encoder's set are rejected here, just as when
						// encoding.
						throw new FormatException();
				}
			}
			return null;
		}

		// Gives the 16 raw bits of a 16-bit value, enum or key struct.
		private static ushort ToUInt16Bits(object value)
		{
			unchecked
			{
				if (value is Key16) return ((Key16)value).Key;
				if (value is JKey16) return ((JKey16)value).Key;
				if (value is KeKey16) return ((KeKey16)value).Key;
				// Convert.ToInt64 widens signed, unsigned and enum values alike, and the unchecked
				// cast keeps the low 16 bits. For example, (short)-1 becomes -1L and then 0xFFFF.
				return (ushort)Convert.ToInt64(value);
			}
		}

		// Gives the 32 raw bits of a 32-bit value, enum or key struct.
		private static int ToInt32Bits(object value)
		{
			unchecked
			{
				if (value is FKey32) return (int)((FKey32)value).Key;
				// A uint such as 4294967295 widens to a long unchanged, and the unchecked cast to
				// int keeps its bits as -1.
				return (int)Convert.ToInt64(value);
			}
		}
	}
}
