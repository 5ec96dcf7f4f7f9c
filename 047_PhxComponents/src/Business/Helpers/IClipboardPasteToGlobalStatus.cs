/*
 * Tells whether pasting into the global status is possible and performs it, returning a bool.
 */
using System;
using System.Runtime.InteropServices;
namespace Phx.Components.Business.Helpers;

[Singleton, Guid("32B16320-AC75-42FC-B5CE-D8F4FE635114")]
public interface IClipboardPasteToGlobalStatus
{
   bool CanPaste { get; }
   bool Paste();
}
