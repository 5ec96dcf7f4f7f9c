using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Enums;

namespace Phx.Components.UI.BasicControls.Contracts;

   /// <summary>
   /// Dialogs handle hot keys and release their resources through ICleanup when closed.
   /// </summary>
   public interface IDialogBase : ICleanup, IHotKeyClient
   {
   event EventHandler Closed;
   /// <summary>
   /// Closing can be canceled through its event args; Closed is raised after the window has closed.
   /// </summary>
   event CancelEventHandler Closing;

   /// <summary>
   /// Settable so the dialog code can record how the dialog was ended before it closes.
   /// </summary>
   DialogExitState ExitState { get; set; }

   /// <summary>
   ///   Shows the window as a modal dialog, with the specified owner.
   /// </summary>
   void DoModal (Window owner = null, bool openByMousePosition = false);

   /// <summary>
   ///   Shows the window as a non-modal dialog, with the specified owner.
   /// </summary>
   void DoNonModal (Window owner, bool openByMousePosition = false);

   ImageSource Icon { get; }

   /// <summary>
   /// Gets or sets the title.
   /// </summary>
   /// <value>
   /// The dialog title.
   /// </value>
   string Title { get; set; }

   /// <summary>
   /// Gets or sets a value indicating whether this instance is topmost.
   /// </summary>
   /// <value>
   /// <c>true</c> if this instance is topmost; otherwise, <c>false</c>.
   /// </value>
   bool Topmost { get; set; }

   /// <summary>
   /// Gets or sets a value indicating whether this instance is shown in the
   /// Windows taskbar.
   /// </summary>
   /// <value>
   /// <c>true</c> if this instance is shown in taskbar; otherwise, <c>false</c>.
   /// </value>
   bool ShowInTaskbar { get; set; }

   void Close ();

   /// <summary>
   ///   Activates the window and attempts to move focus to it.
   /// </summary>
   /// <returns>
   ///   true if the activate call succeeds; otherwise, false.
   /// </returns>
   bool Activate ();

   WindowState WindowState { get; set; }
   /// <summary>
   /// Pushes the focused element's pending value to its source, so an edit still in the box is not
   /// lost on close.
   /// </summary>
   void UpdateBindingSourceOfFocusedElement ();
   }
