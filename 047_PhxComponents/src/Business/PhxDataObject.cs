using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Phx.Components.Business.DataObject.ExtensionMethods;

namespace Phx.Components.Business
{
	/// <summary>
	/// Written from its interface and callers (no file held it; DIFactoryConfig.xml binds it to
	/// <see cref="IPhxDataObject"/>): the data object of a drag between the programs and to the shell.
	/// A pattern project group is offered as its XML under
	/// <see cref="IPatternProjectGroupDescriptorExtensions.FormatTypeString"/> and each project's
	/// content under <see cref="NetDataObjectExtensions.PatternProjectContentFormat"/> followed by its
	/// index (what <see cref="NetDataObjectExtensions.GetPatterProjectGroupData"/> reads); a file group
	/// as the shell's virtual files ("FileGroupDescriptorW" and one "FileContents" per file). Contents
	/// are produced when a drop target asks for them. Data that others set (the managed values of
	/// <see cref="NetDataObjectExtensions.SetManagedData"/>, the shell's drop effects) is kept as it
	/// came and handed back on request. Every format travels in global memory.
	/// </summary>
	public class PhxDataObject : IPhxDataObject
	{
		private const string FileGroupDescriptorFormat = "FileGroupDescriptorW";
		private const string FileContentsFormat = "FileContents";
		private const int FdWritesTime = 0x20;
		private const int FdFileSize = 0x40;
		private const int FileDescriptorSize = 592;
		private const int MaxPath = 260;
		private const int DvEFormatEtc = unchecked((int)0x80040064);
		private const int DvETymed = unchecked((int)0x80040069);
		private const int DataSSameFormatEtc = 0x00040130;
		private const int OleEAdviseNotSupported = unchecked((int)0x80040003);

		/// <summary>
		/// The offered formats in the order they were set, each with the producer of its bytes.
		/// </summary>
		private readonly List<(FORMATETC Format, Func<byte[]?> Data)> entries = new();

		public void SetData(IFileGroupDescriptor groupDescriptor)
		{
			List<FileDescriptor> files = ((FileGroupDescriptor)groupDescriptor).Descriptors.ToList();
			Set(FileGroupDescriptorFormat, -1, () => ToFileGroupDescriptor(files));
			for (int index = 0; index < files.Count; index++)
			{
				FileDescriptor file = files[index];
				Set(FileContentsFormat, index, () =>
				{
					using var stream = new MemoryStream();
					file.FileContentAsStream?.Invoke(stream);
					return stream.ToArray();
				});
			}
		}

		public void SetData(IPatternProjectGroupDescriptor groupDescriptor)
		{
			Set(IPatternProjectGroupDescriptorExtensions.FormatTypeString, -1, ((PatternProjectGroupDescriptor)groupDescriptor).ToByteArray);
			int index = 0;
			foreach (IPatternProjectDescriptor descriptor in groupDescriptor.Descriptors)
			{
				Set(NetDataObjectExtensions.PatternProjectContentFormat + index++, -1, () => descriptor.ProjectContentAsByteArray?.Invoke());
			}
		}

		public void GetData(ref FORMATETC format, out STGMEDIUM medium)
		{
			Marshal.ThrowExceptionForHR(QueryGetData(ref format));
			byte[] bytes = Find(format).Data() ?? Array.Empty<byte>();
			IntPtr handle = Marshal.AllocHGlobal(Math.Max(bytes.Length, 1));
			Marshal.Copy(bytes, 0, handle, bytes.Length);
			medium = new STGMEDIUM { tymed = TYMED.TYMED_HGLOBAL, unionmember = handle, pUnkForRelease = null };
		}

		public void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium)
		{
			throw new NotImplementedException();
		}

		public int QueryGetData(ref FORMATETC format)
		{
			if (Find(format).Data == null)
			{
				return DvEFormatEtc;
			}
			return (format.tymed & TYMED.TYMED_HGLOBAL) != 0 ? 0 : DvETymed;
		}

		public int GetCanonicalFormatEtc(ref FORMATETC formatIn, out FORMATETC formatOut)
		{
			formatOut = formatIn;
			formatOut.ptd = IntPtr.Zero;
			return DataSSameFormatEtc;
		}

		public void SetData(ref FORMATETC formatIn, ref STGMEDIUM medium, bool release)
		{
			if (medium.tymed != TYMED.TYMED_HGLOBAL)
			{
				Marshal.ThrowExceptionForHR(DvETymed);
			}
			var bytes = new byte[(int)GlobalSize(medium.unionmember)];
			Marshal.Copy(GlobalLock(medium.unionmember), bytes, 0, bytes.Length);
			GlobalUnlock(medium.unionmember);
			if (release)
			{
				ReleaseStgMedium(ref medium);
			}
			Set(formatIn.cfFormat, formatIn.lindex, () => bytes);
		}

		public IEnumFORMATETC EnumFormatEtc(DATADIR direction)
		{
			if (direction != DATADIR.DATADIR_GET)
			{
				throw new NotImplementedException();
			}
			return new FormatEnumerator(entries.Select(e => e.Format).ToArray());
		}

		public int DAdvise(ref FORMATETC format, ADVF advf, IAdviseSink adviseSink, out int connection)
		{
			connection = 0;
			return OleEAdviseNotSupported;
		}

		public void DUnadvise(int connection)
		{
			Marshal.ThrowExceptionForHR(OleEAdviseNotSupported);
		}

		public int EnumDAdvise(out IEnumSTATDATA enumAdvise)
		{
			enumAdvise = null!;
			return OleEAdviseNotSupported;
		}

		private void Set(string format, int index, Func<byte[]?> data)
		{
			Set((short)System.Windows.DataFormats.GetDataFormat(format).Id, index, data);
		}

		/// <summary>
		/// Offers the data under the format (and file index), in place of what it offered before.
		/// </summary>
		private void Set(short format, int index, Func<byte[]?> data)
		{
			var formatEtc = new FORMATETC { cfFormat = format, dwAspect = DVASPECT.DVASPECT_CONTENT, lindex = index, ptd = IntPtr.Zero, tymed = TYMED.TYMED_HGLOBAL };
			entries.RemoveAll(e => e.Format.cfFormat == format && e.Format.lindex == index);
			entries.Add((formatEtc, data));
		}

		/// <summary>
		/// The entry of the format; only the file contents are told apart by their index.
		/// </summary>
		private (FORMATETC Format, Func<byte[]?> Data) Find(FORMATETC format)
		{
			return entries.FirstOrDefault(e => e.Format.cfFormat == format.cfFormat && (e.Format.lindex == -1 || e.Format.lindex == format.lindex));
		}

		/// <summary>
		/// The shell's FILEGROUPDESCRIPTORW: the count, then per file its flags, write time, size and
		/// name (the other fields stay zero).
		/// </summary>
		private static byte[] ToFileGroupDescriptor(List<FileDescriptor> files)
		{
			using var stream = new MemoryStream();
			using var writer = new BinaryWriter(stream);
			writer.Write(files.Count);
			foreach (FileDescriptor file in files)
			{
				var descriptor = new byte[FileDescriptorSize];
				int flags = (file.ChangeTimeUtc.HasValue ? FdWritesTime : 0) | (file.Length.HasValue ? FdFileSize : 0);
				BitConverter.GetBytes(flags).CopyTo(descriptor, 0);
				BitConverter.GetBytes(file.ChangeTimeUtc?.ToFileTimeUtc() ?? 0L).CopyTo(descriptor, 56);
				BitConverter.GetBytes((uint)((file.Length ?? 0L) >> 32)).CopyTo(descriptor, 64);
				BitConverter.GetBytes((uint)(file.Length ?? 0L)).CopyTo(descriptor, 68);
				string name = file.Name ?? string.Empty;
				System.Text.Encoding.Unicode.GetBytes(name, 0, Math.Min(name.Length, MaxPath - 1), descriptor, 72);
				writer.Write(descriptor);
			}
			writer.Flush();
			return stream.ToArray();
		}

		[DllImport("kernel32.dll")]
		private static extern IntPtr GlobalLock(IntPtr handle);

		[DllImport("kernel32.dll")]
		private static extern bool GlobalUnlock(IntPtr handle);

		[DllImport("kernel32.dll")]
		private static extern UIntPtr GlobalSize(IntPtr handle);

		[DllImport("ole32.dll")]
		private static extern void ReleaseStgMedium(ref STGMEDIUM medium);

		/// <summary>
		/// Enumerates the offered formats for EnumFormatEtc (the drop targets' GetFormats).
		/// </summary>
		private sealed class FormatEnumerator : IEnumFORMATETC
		{
			private readonly FORMATETC[] formats;
			private int position;

			public FormatEnumerator(FORMATETC[] formats)
			{
				this.formats = formats;
			}

			public int Next(int count, FORMATETC[] result, int[] fetched)
			{
				int n = 0;
				while (n < count && position < formats.Length)
				{
					result[n++] = formats[position++];
				}
				if (fetched != null && fetched.Length > 0)
				{
					fetched[0] = n;
				}
				return n == count ? 0 : 1;
			}

			public int Skip(int count)
			{
				position += count;
				return position <= formats.Length ? 0 : 1;
			}

			public int Reset()
			{
				position = 0;
				return 0;
			}

			public void Clone(out IEnumFORMATETC clone)
			{
				clone = new FormatEnumerator(formats) { position = position };
			}
		}
	}
}
