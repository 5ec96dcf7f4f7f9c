/*
 * Describes a header record of six unsigned fields, laid out in declaration order with one-byte
 * packing. Its fields total 16 bytes (4+2+2+2+2+4), and the members hold no other state.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.DataStructures
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]

    internal struct CryptedFileHeader
    {
        public uint lMagic1;                 // helper
        public ushort usMagic2;
        public ushort HeaderVersionMajor;      // version of header
        public ushort HeaderVersionMinor;
        public ushort usHeaderLen;             // header data length in bytes
        public uint lAdditionalDataLen;       // additional data length 
        /// <summary>
        /// Assigns the six arguments to the fields in declaration order, p1 through p6, with no
        /// validation.
        /// </summary>
        public CryptedFileHeader(uint p1, ushort p2, ushort p3, ushort p4, ushort p5, uint p6)
        {
            lMagic1 = p1;
            usMagic2 = p2;
            HeaderVersionMajor = p3;
            HeaderVersionMinor = p4;
            usHeaderLen = p5;
            lAdditionalDataLen = p6;
        }// CryptedFileHeader	

    }// CryptedFileHeader
}
