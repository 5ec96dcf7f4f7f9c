#region

using System;
using System.Runtime.InteropServices;

#endregion

namespace Phx.Components.Tools.ExplorerExtensions
{
   /// <summary>
   /// Please refer to MSDN - https://msdn.microsoft.com/en-us/library/windows/desktop/bb774630(v=vs.85).aspx
   /// for more details on implementing a QueryInfoProvider.
   /// </summary>
   [Guid("00021500-0000-0000-C000-000000000046")]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   [ComImport]
   internal interface IQueryInfo
   {
      /// <summary>
      /// Gets the InfoTip from IQueryInfo handler
      /// </summary>
      /// <param name="dwFlags">Flag indicating whether Files view InfoTip or Tileview
      /// Info is requested.</param>
      [return: MarshalAs(UnmanagedType.LPWStr)]
      string GetInfoTip(uint dwFlags);

      /// <summary>
      /// Not used - for future use; but required to implement interface
      /// </summary>
      int GetInfoFlags();
   }
}
