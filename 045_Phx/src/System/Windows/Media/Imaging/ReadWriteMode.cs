/*
 * Two access modes: read-only is 0, the default; read-write is 1.
 */
namespace System.Windows.Media.Imaging
{
    public enum ReadWriteMode
    {
        ReadOnly,

        ReadWrite,
    }
}
