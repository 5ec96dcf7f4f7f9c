using System;
using System.Runtime.InteropServices;
using System.Windows.Input;
using JetBrains.Annotations;

namespace Phx.Components.UI
{
	/// <summary>
	/// The session config interface.
	/// </summary>
	[Singleton]
	[Guid("530cf0e9-e26e-4d34-80f5-c5f0373cfd7a")]
	public interface IHotkeyConfiguration
	{
		/// <summary>
		/// Gets the requested HotKey action for the given Key, shift, CTRL shift, alt combination.
		/// </summary>
		/// <param name="sender">sender object.</param>
		/// <param name="e">event arguments.</param>
		/// <returns>The requested action.</returns>
		HotkeyActions GetHotKeyAction(object sender, KeyEventArgs e);

		/// <summary>
		/// Gets the requested hot key for the given Key, shift, CTRL shift, alt combination.
		/// </summary>
		/// <param name="sender">sender object.</param>
		/// <param name="e">event arguments.</param>
		/// <returns>Requested hot key</returns>
		[CanBeNull]
		IHotKey GetHotKey(object sender, KeyEventArgs e);

		/// <summary>
		/// Gets HotKey for given action.
		/// </summary>
		/// <param name="action">Action for which hotkey should be found.</param>
		/// <param name="type">The CLRType.</param>
		/// <returns>Returns requested hotkey if it was found, otherwise null.</returns>
		IHotKey? GetHotKeyForCommand(HotkeyActions action, Type type);
	}
}
