/*
 * A message dialog contract that takes a title, text, icon and any number of button captions and
 * returns a string.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;


namespace Phx.Components.UI.Dialogs.Common.MultipleChoiceMessage;

[Guid("4ED343C6-2DEA-4DE8-A583-97A81283EE15")]

public interface IMultipleChoiceMessageDialog
{
    string Show(string title, string messageBoxText, MessageBoxImage icon, IEnumerable<string> buttons);
}
