/*
 * Holds the outcome of reading an image file: its path, whether it decoded, and its pixel width
 * and height. YarnCacheCli.LoadImageFromFile sets FilePath first and fills the other values only
 * when the image decodes. On failure, Success stays false and both sizes stay 0.
 */
using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.Yarn
{
    public class FileImportResult : IFileImportResult
    {
        #region Private fields
        private bool success;
        private UInt32 width;
        private UInt32 height;
        private String filePath;        
        #endregion

        #region Interface methods (IFileImportResult)
        public virtual String FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
            }
        }

        public virtual bool Success
        {
            // U1 marshals the bool as one byte rather than the default four-byte BOOL when this
            // getter crosses into unmanaged code.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return success;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                success = value;
            }
        }

        public virtual UInt32 Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        public virtual UInt32 Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }
        
        #endregion

    }
}
