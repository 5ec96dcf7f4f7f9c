using System.Windows.Input;

namespace Phx.Components.UI
{
	/// <summary>
	/// The hot key interface.
	/// </summary>
	public interface IHotKey
	{
		/// <summary>
		/// Gets the type of this HotKey
		/// </summary>
		public string Type { get; }

		/// <summary>
		/// Gets the Key the user pressed.
		/// </summary>
		Key Key { get; }

		/// <summary>
		/// Gets a value indicating whether the user pressed the Shift key.
		/// </summary>
		bool IsShift { get; }

		/// <summary>
		/// Gets a value indicating whether the user pressed the Control key.
		/// </summary>
		bool IsCtrl { get; }

		/// <summary>
		/// Gets a value indicating whether the user pressed the Alt key.
		/// </summary>
		bool IsAlt { get; }

		/// <summary>
		/// The operation the user would like to perform.
		/// </summary>
		HotkeyActions HotkeyAction { get; }

		/// <summary>
		/// Gets the full hotkey description with translated modifier keys.
		/// </summary>
		string TranslatedText { get; }

		/// <summary>
		/// Gets a value indicating whether the hotkey can be handled by mouseover.
		/// Only hotkeys which are relatively to the left side of a statebar shoul dbe set. Textboxes in statebars shoul get defined
		/// as non executed.
		/// </summary>
		bool CanHandleByMouseOver { get; }

		/// <summary>
		/// Informs the hotkey that the language was changed.
		/// </summary>
		void TranslationChanged();
	}
}
