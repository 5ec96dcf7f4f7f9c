/*
 * Loads hotkey definitions once, in the static constructor, from the embedded resource whose name
 * contains "HotkeyConfiguration.xml". Under the root "Hotkeys", each child element's name is a
 * type key and its children are hotkeys for that type. Lookups group the loaded hotkeys by that
 * type key. A group applies when the sender's type implements an interface with that name or has
 * that full name. Within matching groups, list order decides the result: the first hotkey with the
 * right key and exact modifier set, or the right action, is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Phx.Components.UI;

public static class HotkeyConfiguration
{
    private static readonly List<Hotkey> hotKeys = new();

    static HotkeyConfiguration()
    {
        var assembly = Assembly.GetExecutingAssembly();

        var assemblyName = assembly.GetManifestResourceNames().FirstOrDefault(name => name.Contains("HotkeyConfiguration.xml"));

        XDocument xml;
        using (var stream = assembly.GetManifestResourceStream(assemblyName))
        {
            xml = XDocument.Load(stream);
        }
            

        // With a missing or differently named root, the list stays empty, so every lookup returns
        // null or HotkeyActions.Empty.
        if (xml.Root != null && xml.Root.Name == "Hotkeys")
            foreach (var window in xml.Root.Elements())
            {
                var windowName = window.Name.ToString();
                foreach (var element in window.Elements())
                {
                    var hotKey = new Hotkey { Type = windowName };
                    // Elements for which Load returns false are dropped silently.
                    if (hotKey.Load(element))
                        hotKeys.Add(hotKey);
                }
            }
    }

    public static HotkeyActions GetHotKeyAction(object sender, KeyEventArgs e)
    {
        var key = GetHotKey(sender, e);
        // No match yields HotkeyActions.Empty instead of null.
        return key?.HotkeyAction ?? HotkeyActions.Empty;
    }

    /// <summary>
    ///     Gets HotKey using xml file.
    /// </summary>
    /// <param name="sender">Sender of a message.</param>
    /// <param name="e">KeyEventArgs</param>
    /// <returns>HotKey object</returns>
    [CanBeNull]
    public static Hotkey GetHotKey([NotNull] object sender, KeyEventArgs e)
    {
        // A modifier pressed on its own never matches a hotkey.
        if (e.Key is Key.RWin or Key.LeftShift or Key.RightShift or Key.LeftCtrl
            or Key.RightCtrl or Key.LeftAlt or Key.RightAlt)
            return null;

        // Left and right variants of each modifier count as the same flag.
        var keyStates = default(SysKeyStates);
        if (e.KeyboardDevice.IsKeyDown(Key.LeftShift) || e.KeyboardDevice.IsKeyDown(Key.RightShift))
            keyStates |= SysKeyStates.Shift;

        if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
            keyStates |= SysKeyStates.Ctrl;

        if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
            keyStates |= SysKeyStates.Alt;

        return Find(sender.GetType(), e, keyStates);
    }

    public static Hotkey GetHotKeyForCommand(HotkeyActions action, Type type)
    {
        if (type == null)
            return null;

        // GetInterface matches by interface name, so a group keyed by an interface name applies to
        // every implementing type.
        foreach (var itm in hotKeys.GroupBy(itm => itm.Type))
            if (type.GetInterface(itm.Key) != null || type.FullName == itm.Key)
                foreach (var item in itm)
                    if (item.HotkeyAction == action)
                        return item;

        return null;
    }

    private static Hotkey Find(Type type, KeyEventArgs e, SysKeyStates keyStates)
    {
        foreach (var itm in hotKeys.GroupBy(itm => itm.Type))
            if (type.GetInterface(itm.Key) != null || type.FullName == itm.Key)
                foreach (var item in itm)
                {
                    // While Alt is held, WPF reports Key.System and puts the real key in
                    // SystemKey. So Alt+F compares "F", not "System", case-insensitively.
                    var key = e.Key == Key.System ? e.SystemKey.ToString() : e.Key.ToString();
                    // Modifiers must match exactly, so a Ctrl+S entry does not fire for
                    // Ctrl+Shift+S.
                    if (string.Compare(item.Key.ToString(), key, StringComparison.OrdinalIgnoreCase) == 0 &&
                        keyStates == GetElementKeyState(item))
                        return item;
                }

        return null;
    }

    private static SysKeyStates GetElementKeyState(Hotkey element)
    {
        var keyState = default(SysKeyStates);
        if (element.IsShift)
            keyState |= SysKeyStates.Shift;

        if (element.IsCtrl)
            keyState |= SysKeyStates.Ctrl;

        if (element.IsAlt)
            keyState |= SysKeyStates.Alt;

        return keyState;
    }

    /// <summary>
    /// The values are distinct bits, so any combination of modifiers has its own value.
    /// </summary>
    [Flags]
    private enum SysKeyStates
    {
        Shift = 1,
        Ctrl = 2,
        Alt = 4
    }
}
