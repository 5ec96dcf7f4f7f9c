/*
 * Declares a disposable importer that loads content from a file path or from a raw buffer, then
 * returns it through GetContent as a list of yarns and a list of typed records.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business.Importers;

/// <summary>
///   Defines the interface of an importer
/// </summary>
[Guid("7CD623D0-CEB8-40E6-81B9-41791EFE314C")]
public interface IImportYdt : IDisposable
{
    void LoadFile(string filePath);

    /// <summary>
    /// The buffer is an unmanaged pointer, and its length in bytes comes as a long.
    /// </summary>
    void LoadFromBuffer(IntPtr buffer, long size);

    string FilePath { get; }

    IYdtContent GetContent();
}

public interface IYdtContent
{
    IList<IYdtYarn> Yarns { get; }
    IList<IYdtRecord> Records { get; }
}

public interface IYdtRecord
{
    long Size { get; }
    ushort TypeIndex { get; }
    string TypeName { get; }
    string DataAsString { get; }
}

/// <summary>
/// Each of the three images comes both as a managed byte array and as a raw pointer, each with its
/// own bytes-per-pixel count; only images one and two have border begin and end arrays.
/// </summary>
public interface IYdtYarn
{
    string Name { get; }
    int Width { get; }
    int Height { get; }
    byte[] Image1 { get; }
    IntPtr Image1Ptr { get; }
    IntPtr Image2Ptr { get; }
    IntPtr Image3Ptr { get; }
    int BytesPerPixel1 { get; }
    byte[] Image2 { get; }
    int BytesPerPixel2 { get; }
    byte[] Image3 { get; }
    int BytesPerPixel3 { get; }
    float[] BorderBeginImage1 { get; }
    float[] BorderEndImage1 { get; }
    float[] BorderBeginImage2 { get; }
    float[] BorderEndImage2 { get; }
}
