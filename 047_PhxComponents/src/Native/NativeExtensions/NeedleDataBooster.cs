using System;
using K4os.Compression.LZ4;
using Phx.Components.Data;

namespace Phx.Components.Native.NativeExtensions
{
    /// <summary>
    /// The needle data booster, which is in no file: the needle data and states unflag their keyed
    /// data with it and compress their streams of the Lz4 kind with it. The flags are dropped by the
    /// keys' own UnFlaggedKey; compression is LZ4 (the K4os package), with the length of the
    /// uncompressed data in front, so that Uncompress reads back what Compress wrote.
    /// </summary>
    internal class NeedleDataBooster : INeedleDataBooster
    {
        public Key16[] CreateUnflaggedDataAsKey16(KeKey16[] input) => Array.ConvertAll(input, key => key.UnFlaggedKey);

        public ushort[] CreateUnflaggedDataAsUshort(KeKey16[] input) => Array.ConvertAll(input, key => (ushort)key.UnFlaggedKey);

        public Key16[] CreateUnflaggedDataAsKey16(JKey16[] input) => Array.ConvertAll(input, key => key.UnFlaggedKey);

        public ushort[] CreateUnflaggedDataAsUshort(JKey16[] input) => Array.ConvertAll(input, key => (ushort)key.UnFlaggedKey);

        public byte[] Uncompress(byte[] source) => LZ4Pickler.Unpickle(source);

        public byte[] Compress(byte[] source) => LZ4Pickler.Pickle(source);
    }
}
