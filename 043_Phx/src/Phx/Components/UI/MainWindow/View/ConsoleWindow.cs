using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.MainWindow;

/// <summary>
/// The debug output console of the ribbon's "show debug output" command (declared nowhere; written
/// from its caller): a window with the lines entered so far and an input line; each line entered
/// with Enter is raised as <see cref="ProcessCommand"/>.
/// </summary>
public class ConsoleWindow : Window
{
    private readonly TextBox output = new() { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
    private readonly TextBox input = new();

    /// <summary>A line entered in the console.</summary>
    public event EventHandler<EventArgs<string>> ProcessCommand;

    /// <summary>Builds the console's content and shows it.</summary>
    public void CreateConsole()
    {
        Title = "Console";
        Width = 600;
        Height = 300;
        DockPanel panel = new();
        DockPanel.SetDock(input, Dock.Bottom);
        panel.Children.Add(input);
        panel.Children.Add(output);
        Content = panel;
        input.KeyDown += OnInputKeyDown;
        Show();
        input.Focus();
    }

    private void OnInputKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
        {
            return;
        }

        string command = input.Text;
        input.Clear();
        output.AppendText(command + Environment.NewLine);
        ProcessCommand?.Invoke(this, new EventArgs<string>(command));
        e.Handled = true;
    }
}
