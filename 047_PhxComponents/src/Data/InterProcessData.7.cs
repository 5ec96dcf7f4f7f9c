using System;
using System.Windows;
using System.Xml.Linq;

namespace Phx.Components.Data
{
    public partial class InterprocessData : IInterProcessData
    {
        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultViewModelDataNewDesignPatternSerializeV2()
        {
            // The default here is a null element, the same value the getters of the other XElement
            // keys fall back to. The trailing false matches the flag every accessor of this key
            // passes, so keep the three in step.
            SetValue(InterProcessDataKey.ViewModelDataNewDesignPatternSerializeV2, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyViewModelDataNewDesignPatternSerializeV2(Action<InterProcessDataKey> callback)
        {
            // The default is written only when the key is absent. Registering a second time leaves
            // a value that another process already stored untouched.
            if (!this.ExistsValue(InterProcessDataKey.ViewModelDataNewDesignPatternSerializeV2, false))
            {
                // For this key the default is a null element, so the seeding write stores null.
                this.ResetToDefaultViewModelDataNewDesignPatternSerializeV2();
            }

            // Registration follows the seeding step. Keep this order so the key exists before
            // anyone listens for it.
            this.Register(InterProcessDataKey.ViewModelDataNewDesignPatternSerializeV2, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyViewModelDataNewDesignPatternSerializeV2(Action<InterProcessDataKey> callback)
        {
            // Pass the same delegate instance that was registered, so this call can match it
            // against the one that was added.
            this.Unregister(InterProcessDataKey.ViewModelDataNewDesignPatternSerializeV2, callback);
        }

        /// <summary>
        /// Liefert den Wert der Einstellung 'ViewModelDataNewMcJacquardSerializeV2' aus den Einstellungen. 
        /// </summary>
        public XElement GetViewModelDataNewMcJacquardSerializeV2()
        {
            // The getter falls back to null, so callers must handle a null element as "nothing
            // stored".
            return this.GetValue<XElement>(InterProcessDataKey.ViewModelDataNewMcJacquardSerializeV2, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'ViewModelDataNewMcJacquardSerializeV2' in den Einstellungen. 
        /// </summary>
        public void SetViewModelDataNewMcJacquardSerializeV2(XElement value)
        {
            // A null value is accepted as is. It is the same value that
            // ResetToDefaultViewModelDataNewMcJacquardSerializeV2 writes.
            this.SetValue<XElement>(InterProcessDataKey.ViewModelDataNewMcJacquardSerializeV2, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultViewModelDataNewMcJacquardSerializeV2()
        {
            // Reset stores null, matching the getter's fallback.
            SetValue(InterProcessDataKey.ViewModelDataNewMcJacquardSerializeV2, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyViewModelDataNewMcJacquardSerializeV2(Action<InterProcessDataKey> callback)
        {
            // The key is seeded with the null default only if no process has stored it yet.
            if (!this.ExistsValue(InterProcessDataKey.ViewModelDataNewMcJacquardSerializeV2, false))
            {
                this.ResetToDefaultViewModelDataNewMcJacquardSerializeV2();
            }

            // The listener is added after seeding, so the seeding write happens before it is
            // registered.
            this.Register(InterProcessDataKey.ViewModelDataNewMcJacquardSerializeV2, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyViewModelDataNewMcJacquardSerializeV2(Action<InterProcessDataKey> callback)
        {
            // This removes only the given delegate. Other listeners on the same key stay
            // registered.
            this.Unregister(InterProcessDataKey.ViewModelDataNewMcJacquardSerializeV2, callback);
        }

        /// <summary>
        /// Liefert den Wert der Einstellung 'ArgyleDialogViewModelSerialize' aus den Einstellungen. 
        /// </summary>
        public XElement GetArgyleDialogViewModelSerialize()
        {
            // The getter returns null when the dialog layout has never been stored.
            return this.GetValue<XElement>(InterProcessDataKey.ArgyleDialogViewModelSerialize, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'ArgyleDialogViewModelSerialize' in den Einstellungen. 
        /// </summary>
        public void SetArgyleDialogViewModelSerialize(XElement value)
        {
            // The serialized layout is stored under this key. Passing null here gives the same
            // result as ResetToDefaultArgyleDialogViewModelSerialize.
            this.SetValue<XElement>(InterProcessDataKey.ArgyleDialogViewModelSerialize, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultArgyleDialogViewModelSerialize()
        {
            // The default null must agree with the getter's fallback.
            SetValue(InterProcessDataKey.ArgyleDialogViewModelSerialize, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyArgyleDialogViewModelSerialize(Action<InterProcessDataKey> callback)
        {
            // Seeding only happens when the key is absent, so an existing layout survives
            // registration.
            if (!this.ExistsValue(InterProcessDataKey.ArgyleDialogViewModelSerialize, false))
            {
                this.ResetToDefaultArgyleDialogViewModelSerialize();
            }

            // The callback receives the key rather than the value. One delegate can therefore
            // serve several keys and must read the value itself through the getter.
            this.Register(InterProcessDataKey.ArgyleDialogViewModelSerialize, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyArgyleDialogViewModelSerialize(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.ArgyleDialogViewModelSerialize, callback);
        }

        /// <summary>
        /// Liefert den Wert der Einstellung 'WindowPositionTemplateEditor' aus den Einstellungen. 
        /// </summary>
        public System.Windows.Int32Rect GetWindowPositionTemplateEditor()
        {
            // The fallback rectangle places the editor at X 0, Y 0 with width 1600 and height
            // 1200. It must stay identical to the rectangle written in
            // ResetToDefaultWindowPositionTemplateEditor, or a reset value would differ from a
            // never-stored value.
            return this.GetValue<System.Windows.Int32Rect>(InterProcessDataKey.WindowPositionTemplateEditor, false, new Int32Rect(0, 0, 1600, 1200));
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'WindowPositionTemplateEditor' in den Einstellungen. 
        /// </summary>
        public void SetWindowPositionTemplateEditor(System.Windows.Int32Rect value)
        {
            this.SetValue<System.Windows.Int32Rect>(InterProcessDataKey.WindowPositionTemplateEditor, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultWindowPositionTemplateEditor()
        {
            // This repeats the getter's fallback of 0, 0, 1600, 1200. Change both places together
            // so that reset and unset read back the same placement.
            SetValue(InterProcessDataKey.WindowPositionTemplateEditor, (System.Windows.Int32Rect)(new Int32Rect(0, 0, 1600, 1200)), false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyWindowPositionTemplateEditor(Action<InterProcessDataKey> callback)
        {
            // The key is seeded with the default before the callback is added. This means every
            // registered listener finds a stored value for the window placement.
            if (!this.ExistsValue(InterProcessDataKey.WindowPositionTemplateEditor, false))
            {
                this.ResetToDefaultWindowPositionTemplateEditor();
            }

            // The callback is added only after the default was written. So the seeding write in
            // this same call happens before the callback is in place.
            this.Register(InterProcessDataKey.WindowPositionTemplateEditor, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyWindowPositionTemplateEditor(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WindowPositionTemplateEditor, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'WindowStateTemplateEditor' aus den Einstellungen. 
        /// </summary>
        public System.Windows.WindowState GetWindowStateTemplateEditor()
        {
            // Normal is the fallback state. Keep it equal to the value written in
            // ResetToDefaultWindowStateTemplateEditor.
            return this.GetValue<System.Windows.WindowState>(InterProcessDataKey.WindowStateTemplateEditor, false, (System.Windows.WindowState)(WindowState.Normal));
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'WindowStateTemplateEditor' in den Einstellungen. 
        /// </summary>
        public void SetWindowStateTemplateEditor(System.Windows.WindowState value)
        {
            // Any WindowState member is passed through as given. Nothing in this method restricts
            // the value to one of the defined members.
            this.SetValue<System.Windows.WindowState>(InterProcessDataKey.WindowStateTemplateEditor, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultWindowStateTemplateEditor()
        {
            // Reset writes Normal, the same value the getter falls back to.
            SetValue(InterProcessDataKey.WindowStateTemplateEditor, (System.Windows.WindowState)(WindowState.Normal), false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyWindowStateTemplateEditor(Action<InterProcessDataKey> callback)
        {
            // The window state is seeded with Normal only when no value exists yet.
            if (!this.ExistsValue(InterProcessDataKey.WindowStateTemplateEditor, false))
            {
                this.ResetToDefaultWindowStateTemplateEditor();
            }

            // The callback is added after seeding, so the seeding write happens before it is
            // registered.
            this.Register(InterProcessDataKey.WindowStateTemplateEditor, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyWindowStateTemplateEditor(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.WindowStateTemplateEditor, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'RepositoryDataChanged' aus den Einstellungen. 
        /// </summary>
        public XElement GetRepositoryDataChanged()
        {
            // The getter returns null when no repository change data has been stored.
            return this.GetValue<XElement>(InterProcessDataKey.RepositoryDataChanged, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'RepositoryDataChanged' in den Einstellungen. 
        /// </summary>
        public void SetRepositoryDataChanged(XElement value)
        {
            // Each call replaces the stored element for this key as a whole.
            this.SetValue<XElement>(InterProcessDataKey.RepositoryDataChanged, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultRepositoryDataChanged()
        {
            // Reset stores null, in step with the getter's default.
            SetValue(InterProcessDataKey.RepositoryDataChanged, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyRepositoryDataChanged(Action<InterProcessDataKey> callback)
        {
            // Registration seeds null only if the key is absent, so existing change data is kept.
            if (!this.ExistsValue(InterProcessDataKey.RepositoryDataChanged, false))
            {
                this.ResetToDefaultRepositoryDataChanged();
            }

            // Listeners are told the key only and have to fetch the element themselves.
            this.Register(InterProcessDataKey.RepositoryDataChanged, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyRepositoryDataChanged(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.RepositoryDataChanged, callback);
        }

        /// <summary>
        /// Liefert den Wert der Einstellung 'QuickAccessToolBarConfigurationKnittingElement' aus den Einstellungen. 
        /// </summary>
        public XElement GetQuickAccessToolBarConfigurationKnittingElement()
        {
            // Like every quick access toolbar key, this one falls back to null when nothing is
            // stored.
            return this.GetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'QuickAccessToolBarConfigurationKnittingElement' in den Einstellungen. 
        /// </summary>
        public void SetQuickAccessToolBarConfigurationKnittingElement(XElement value)
        {
            this.SetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultQuickAccessToolBarConfigurationKnittingElement()
        {
            // Each toolbar configuration key uses null as its default in both the getter and the
            // reset.
            SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyQuickAccessToolBarConfigurationKnittingElement(Action<InterProcessDataKey> callback)
        {
            // Seeding is skipped if any process already stored a toolbar configuration for this
            // key.
            if (!this.ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement, false))
            {
                this.ResetToDefaultQuickAccessToolBarConfigurationKnittingElement();
            }

            // Registration comes after seeding, matching the pattern used for every key in this
            // class.
            this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyQuickAccessToolBarConfigurationKnittingElement(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement, callback);
        }

        /// <summary>
        /// Liefert den Wert der Einstellung 'QuickAccessToolBarConfigurationPatternElement' aus den Einstellungen. 
        /// </summary>
        public XElement GetQuickAccessToolBarConfigurationPatternElement()
        {
            // The getter falls back to null. Callers treat null as "no saved toolbar
            // configuration".
            return this.GetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'QuickAccessToolBarConfigurationPatternElement' in den Einstellungen. 
        /// </summary>
        public void SetQuickAccessToolBarConfigurationPatternElement(XElement value)
        {
            this.SetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultQuickAccessToolBarConfigurationPatternElement()
        {
            // Reset writes null, in line with the getter.
            SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyQuickAccessToolBarConfigurationPatternElement(Action<InterProcessDataKey> callback)
        {
            // Seeding happens only for an absent key.
            if (!this.ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement, false))
            {
                this.ResetToDefaultQuickAccessToolBarConfigurationPatternElement();
            }

            this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyQuickAccessToolBarConfigurationPatternElement(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement, callback);
        }

        /// <summary>
        /// Liefert den Wert der Einstellung 'QuickAccessToolBarConfigurationMcJacquard' aus den Einstellungen. 
        /// </summary>
        public XElement GetQuickAccessToolBarConfigurationMcJacquard()
        {
            // Null is returned when no configuration exists for this key.
            return this.GetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'QuickAccessToolBarConfigurationMcJacquard' in den Einstellungen. 
        /// </summary>
        public void SetQuickAccessToolBarConfigurationMcJacquard(XElement value)
        {
            this.SetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultQuickAccessToolBarConfigurationMcJacquard()
        {
            // The null default must match the getter.
            SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyQuickAccessToolBarConfigurationMcJacquard(Action<InterProcessDataKey> callback)
        {
            // Seeding is skipped when a value is present.
            if (!this.ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard, false))
            {
                this.ResetToDefaultQuickAccessToolBarConfigurationMcJacquard();
            }

            this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyQuickAccessToolBarConfigurationMcJacquard(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'QuickAccessToolBarConfigurationColorArrangeElement' aus den Einstellungen. 
        /// </summary>
        public XElement GetQuickAccessToolBarConfigurationColorArrangeElement()
        {
            // The fallback is null, so check for it before reading the element.
            return this.GetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'QuickAccessToolBarConfigurationColorArrangeElement' in den Einstellungen. 
        /// </summary>
        public void SetQuickAccessToolBarConfigurationColorArrangeElement(XElement value)
        {
            this.SetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultQuickAccessToolBarConfigurationColorArrangeElement()
        {
            // Reset stores the same null that the getter returns by default.
            SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyQuickAccessToolBarConfigurationColorArrangeElement(Action<InterProcessDataKey> callback)
        {
            // A value is written only when the key is missing.
            if (!this.ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement, false))
            {
                this.ResetToDefaultQuickAccessToolBarConfigurationColorArrangeElement();
            }

            this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyQuickAccessToolBarConfigurationColorArrangeElement(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'QuickAccessToolBarConfigurationKnittingArrangeElement' aus den Einstellungen. 
        /// </summary>
        public XElement GetQuickAccessToolBarConfigurationKnittingArrangeElement()
        {
            // The getter returns null if nothing has been saved yet.
            return this.GetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'QuickAccessToolBarConfigurationKnittingArrangeElement' in den Einstellungen. 
        /// </summary>
        public void SetQuickAccessToolBarConfigurationKnittingArrangeElement(XElement value)
        {
            this.SetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultQuickAccessToolBarConfigurationKnittingArrangeElement()
        {
            // Reset writes null, consistent with the getter.
            SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyQuickAccessToolBarConfigurationKnittingArrangeElement(Action<InterProcessDataKey> callback)
        {
            // The default is seeded only for an absent key, before the listener is added.
            if (!this.ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement, false))
            {
                this.ResetToDefaultQuickAccessToolBarConfigurationKnittingArrangeElement();
            }

            this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyQuickAccessToolBarConfigurationKnittingArrangeElement(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement, callback);
        }

        /// <summary>
        /// Liefert den Wert der Einstellung 'QuickAccessToolBarConfigurationPattern' aus den Einstellungen. 
        /// </summary>
        public XElement GetQuickAccessToolBarConfigurationPattern()
        {
            // Null stands for "not stored" here as well.
            return this.GetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationPattern, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'QuickAccessToolBarConfigurationPattern' in den Einstellungen. 
        /// </summary>
        public void SetQuickAccessToolBarConfigurationPattern(XElement value)
        {
            this.SetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationPattern, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultQuickAccessToolBarConfigurationPattern()
        {
            // Reset stores null, matching the getter.
            SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationPattern, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyQuickAccessToolBarConfigurationPattern(Action<InterProcessDataKey> callback)
        {
            // The same check-then-seed-then-register order as the other keys applies here.
            if (!this.ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationPattern, false))
            {
                this.ResetToDefaultQuickAccessToolBarConfigurationPattern();
            }

            this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationPattern, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyQuickAccessToolBarConfigurationPattern(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationPattern, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'QuickAccessToolBarConfigurationKwPattern' aus den Einstellungen. 
        /// </summary>
        public XElement GetQuickAccessToolBarConfigurationKwPattern()
        {
            // Null is the fallback for this toolbar key.
            return this.GetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'QuickAccessToolBarConfigurationKwPattern' in den Einstellungen. 
        /// </summary>
        public void SetQuickAccessToolBarConfigurationKwPattern(XElement value)
        {
            this.SetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultQuickAccessToolBarConfigurationKwPattern()
        {
            // Reset stores null, matching the getter.
            SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyQuickAccessToolBarConfigurationKwPattern(Action<InterProcessDataKey> callback)
        {
            // An existing value blocks the seeding write.
            if (!this.ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern, false))
            {
                this.ResetToDefaultQuickAccessToolBarConfigurationKwPattern();
            }

            this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyQuickAccessToolBarConfigurationKwPattern(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'QuickAccessToolBarConfigurationLineShape' aus den Einstellungen. 
        /// </summary>
        public XElement GetQuickAccessToolBarConfigurationLineShape()
        {
            // The getter falls back to null.
            return this.GetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationLineShape, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'QuickAccessToolBarConfigurationLineShape' in den Einstellungen. 
        /// </summary>
        public void SetQuickAccessToolBarConfigurationLineShape(XElement value)
        {
            this.SetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationLineShape, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultQuickAccessToolBarConfigurationLineShape()
        {
            // Reset and getter share the null default.
            SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationLineShape, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyQuickAccessToolBarConfigurationLineShape(Action<InterProcessDataKey> callback)
        {
            // Seeding is done only when no value is stored.
            if (!this.ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationLineShape, false))
            {
                this.ResetToDefaultQuickAccessToolBarConfigurationLineShape();
            }

            this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationLineShape, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyQuickAccessToolBarConfigurationLineShape(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationLineShape, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'QuickAccessToolBarConfigurationLineShapeKw' aus den Einstellungen. 
        /// </summary>
        public XElement GetQuickAccessToolBarConfigurationLineShapeKw()
        {
            // Null is returned when unset.
            return this.GetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'QuickAccessToolBarConfigurationLineShapeKw' in den Einstellungen. 
        /// </summary>
        public void SetQuickAccessToolBarConfigurationLineShapeKw(XElement value)
        {
            this.SetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultQuickAccessToolBarConfigurationLineShapeKw()
        {
            // Reset writes null, the same as the getter's fallback.
            SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyQuickAccessToolBarConfigurationLineShapeKw(Action<InterProcessDataKey> callback)
        {
            // An existing configuration is left as it is during registration.
            if (!this.ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw, false))
            {
                this.ResetToDefaultQuickAccessToolBarConfigurationLineShapeKw();
            }

            this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyQuickAccessToolBarConfigurationLineShapeKw(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'QuickAccessToolBarConfigurationGradingShape' aus den Einstellungen. 
        /// </summary>
        public XElement GetQuickAccessToolBarConfigurationGradingShape()
        {
            // The getter falls back to null.
            return this.GetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape, false, (XElement)null);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'QuickAccessToolBarConfigurationGradingShape' in den Einstellungen. 
        /// </summary>
        public void SetQuickAccessToolBarConfigurationGradingShape(XElement value)
        {
            this.SetValue<XElement>(InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultQuickAccessToolBarConfigurationGradingShape()
        {
            // Reset and getter share the null default.
            SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape, (XElement)null, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyQuickAccessToolBarConfigurationGradingShape(Action<InterProcessDataKey> callback)
        {
            // The key is seeded only if absent, then the callback is added.
            if (!this.ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape, false))
            {
                this.ResetToDefaultQuickAccessToolBarConfigurationGradingShape();
            }

            this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyQuickAccessToolBarConfigurationGradingShape(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'KnittingElementListToolTipShowPreview' aus den Einstellungen. 
        /// </summary>
        public bool GetKnittingElementListToolTipShowPreview()
        {
            // Tooltip previews default to shown, so the fallback is true. Keep it equal to the
            // value in ResetToDefaultKnittingElementListToolTipShowPreview.
            return this.GetValue<bool>(InterProcessDataKey.KnittingElementListToolTipShowPreview, false, (bool)true);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'KnittingElementListToolTipShowPreview' in den Einstellungen. 
        /// </summary>
        public void SetKnittingElementListToolTipShowPreview(bool value)
        {
            this.SetValue<bool>(InterProcessDataKey.KnittingElementListToolTipShowPreview, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultKnittingElementListToolTipShowPreview()
        {
            // Reset writes true, the same value as the getter's fallback.
            SetValue(InterProcessDataKey.KnittingElementListToolTipShowPreview, (bool)true, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyKnittingElementListToolTipShowPreview(Action<InterProcessDataKey> callback)
        {
            // True is seeded only when the key is absent. A stored false is never overwritten by
            // registering.
            if (!this.ExistsValue(InterProcessDataKey.KnittingElementListToolTipShowPreview, false))
            {
                this.ResetToDefaultKnittingElementListToolTipShowPreview();
            }

            this.Register(InterProcessDataKey.KnittingElementListToolTipShowPreview, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyKnittingElementListToolTipShowPreview(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.KnittingElementListToolTipShowPreview, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'KnittingElementListToolTipShowName' aus den Einstellungen. 
        /// </summary>
        public bool GetKnittingElementListToolTipShowName()
        {
            // The name in the tooltip defaults to shown, so the fallback is true.
            return this.GetValue<bool>(InterProcessDataKey.KnittingElementListToolTipShowName, false, (bool)true);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'KnittingElementListToolTipShowName' in den Einstellungen. 
        /// </summary>
        public void SetKnittingElementListToolTipShowName(bool value)
        {
            this.SetValue<bool>(InterProcessDataKey.KnittingElementListToolTipShowName, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultKnittingElementListToolTipShowName()
        {
            // Reset writes true, matching the getter.
            SetValue(InterProcessDataKey.KnittingElementListToolTipShowName, (bool)true, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyKnittingElementListToolTipShowName(Action<InterProcessDataKey> callback)
        {
            // Seeding is done only for a missing key.
            if (!this.ExistsValue(InterProcessDataKey.KnittingElementListToolTipShowName, false))
            {
                this.ResetToDefaultKnittingElementListToolTipShowName();
            }

            this.Register(InterProcessDataKey.KnittingElementListToolTipShowName, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyKnittingElementListToolTipShowName(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.KnittingElementListToolTipShowName, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'PatternElementListToolTipShowPreview' aus den Einstellungen. 
        /// </summary>
        public bool GetPatternElementListToolTipShowPreview()
        {
            // The fallback is true, as for the other tooltip preview keys.
            return this.GetValue<bool>(InterProcessDataKey.PatternElementListToolTipShowPreview, false, (bool)true);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'PatternElementListToolTipShowPreview' in den Einstellungen. 
        /// </summary>
        public void SetPatternElementListToolTipShowPreview(bool value)
        {
            this.SetValue<bool>(InterProcessDataKey.PatternElementListToolTipShowPreview, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultPatternElementListToolTipShowPreview()
        {
            // Reset writes true, matching the getter.
            SetValue(InterProcessDataKey.PatternElementListToolTipShowPreview, (bool)true, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyPatternElementListToolTipShowPreview(Action<InterProcessDataKey> callback)
        {
            // A user's stored false survives registration because seeding needs an absent key.
            if (!this.ExistsValue(InterProcessDataKey.PatternElementListToolTipShowPreview, false))
            {
                this.ResetToDefaultPatternElementListToolTipShowPreview();
            }

            this.Register(InterProcessDataKey.PatternElementListToolTipShowPreview, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyPatternElementListToolTipShowPreview(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.PatternElementListToolTipShowPreview, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'PatternElementListToolTipShowName' aus den Einstellungen. 
        /// </summary>
        public bool GetPatternElementListToolTipShowName()
        {
            // The fallback is true.
            return this.GetValue<bool>(InterProcessDataKey.PatternElementListToolTipShowName, false, (bool)true);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'PatternElementListToolTipShowName' in den Einstellungen. 
        /// </summary>
        public void SetPatternElementListToolTipShowName(bool value)
        {
            this.SetValue<bool>(InterProcessDataKey.PatternElementListToolTipShowName, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultPatternElementListToolTipShowName()
        {
            // Reset writes true, matching the getter.
            SetValue(InterProcessDataKey.PatternElementListToolTipShowName, (bool)true, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyPatternElementListToolTipShowName(Action<InterProcessDataKey> callback)
        {
            // Seeding is done only when no value exists.
            if (!this.ExistsValue(InterProcessDataKey.PatternElementListToolTipShowName, false))
            {
                this.ResetToDefaultPatternElementListToolTipShowName();
            }

            this.Register(InterProcessDataKey.PatternElementListToolTipShowName, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyPatternElementListToolTipShowName(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.PatternElementListToolTipShowName, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'PatternElementToolWindowIsSmallVariant' aus den Einstellungen. 
        /// </summary>
        public bool GetPatternElementToolWindowIsSmallVariant()
        {
            // Unlike the tooltip flags, the small variant flag defaults to false.
            return this.GetValue<bool>(InterProcessDataKey.PatternElementToolWindowIsSmallVariant, false, (bool)false);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'PatternElementToolWindowIsSmallVariant' in den Einstellungen. 
        /// </summary>
        public void SetPatternElementToolWindowIsSmallVariant(bool value)
        {
            this.SetValue<bool>(InterProcessDataKey.PatternElementToolWindowIsSmallVariant, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultPatternElementToolWindowIsSmallVariant()
        {
            // Reset writes false, matching the getter's fallback. Do not align it with the tooltip
            // defaults of true.
            SetValue(InterProcessDataKey.PatternElementToolWindowIsSmallVariant, (bool)false, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyPatternElementToolWindowIsSmallVariant(Action<InterProcessDataKey> callback)
        {
            // Seeding writes false only for an absent key.
            if (!this.ExistsValue(InterProcessDataKey.PatternElementToolWindowIsSmallVariant, false))
            {
                this.ResetToDefaultPatternElementToolWindowIsSmallVariant();
            }

            this.Register(InterProcessDataKey.PatternElementToolWindowIsSmallVariant, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyPatternElementToolWindowIsSmallVariant(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.PatternElementToolWindowIsSmallVariant, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'YarnElementListToolTipShowPreview' aus den Einstellungen. 
        /// </summary>
        public bool GetYarnElementListToolTipShowPreview()
        {
            // The fallback is true.
            return this.GetValue<bool>(InterProcessDataKey.YarnElementListToolTipShowPreview, false, (bool)true);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'YarnElementListToolTipShowPreview' in den Einstellungen. 
        /// </summary>
        public void SetYarnElementListToolTipShowPreview(bool value)
        {
            this.SetValue<bool>(InterProcessDataKey.YarnElementListToolTipShowPreview, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultYarnElementListToolTipShowPreview()
        {
            // Reset writes true, matching the getter.
            SetValue(InterProcessDataKey.YarnElementListToolTipShowPreview, (bool)true, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyYarnElementListToolTipShowPreview(Action<InterProcessDataKey> callback)
        {
            // The key is seeded only when it is absent.
            if (!this.ExistsValue(InterProcessDataKey.YarnElementListToolTipShowPreview, false))
            {
                this.ResetToDefaultYarnElementListToolTipShowPreview();
            }

            this.Register(InterProcessDataKey.YarnElementListToolTipShowPreview, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyYarnElementListToolTipShowPreview(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.YarnElementListToolTipShowPreview, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'YarnElementListToolTipShowName' aus den Einstellungen. 
        /// </summary>
        public bool GetYarnElementListToolTipShowName()
        {
            // The fallback is true.
            return this.GetValue<bool>(InterProcessDataKey.YarnElementListToolTipShowName, false, (bool)true);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'YarnElementListToolTipShowName' in den Einstellungen. 
        /// </summary>
        public void SetYarnElementListToolTipShowName(bool value)
        {
            this.SetValue<bool>(InterProcessDataKey.YarnElementListToolTipShowName, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultYarnElementListToolTipShowName()
        {
            // Reset writes true, matching the getter.
            SetValue(InterProcessDataKey.YarnElementListToolTipShowName, (bool)true, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyYarnElementListToolTipShowName(Action<InterProcessDataKey> callback)
        {
            // Seeding is done only for a missing key.
            if (!this.ExistsValue(InterProcessDataKey.YarnElementListToolTipShowName, false))
            {
                this.ResetToDefaultYarnElementListToolTipShowName();
            }

            this.Register(InterProcessDataKey.YarnElementListToolTipShowName, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyYarnElementListToolTipShowName(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.YarnElementListToolTipShowName, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'YarnElementToolWindowIsSmallVariant' aus den Einstellungen. 
        /// </summary>
        public bool GetYarnElementToolWindowIsSmallVariant()
        {
            // The small variant flag defaults to false, like its pattern element counterpart.
            return this.GetValue<bool>(InterProcessDataKey.YarnElementToolWindowIsSmallVariant, false, (bool)false);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'YarnElementToolWindowIsSmallVariant' in den Einstellungen. 
        /// </summary>
        public void SetYarnElementToolWindowIsSmallVariant(bool value)
        {
            this.SetValue<bool>(InterProcessDataKey.YarnElementToolWindowIsSmallVariant, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultYarnElementToolWindowIsSmallVariant()
        {
            // Reset writes false, matching the getter.
            SetValue(InterProcessDataKey.YarnElementToolWindowIsSmallVariant, (bool)false, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyYarnElementToolWindowIsSmallVariant(Action<InterProcessDataKey> callback)
        {
            // An existing value blocks seeding.
            if (!this.ExistsValue(InterProcessDataKey.YarnElementToolWindowIsSmallVariant, false))
            {
                this.ResetToDefaultYarnElementToolWindowIsSmallVariant();
            }

            this.Register(InterProcessDataKey.YarnElementToolWindowIsSmallVariant, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyYarnElementToolWindowIsSmallVariant(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.YarnElementToolWindowIsSmallVariant, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'NewShapeSizesDialogPosition' aus den Einstellungen. 
        /// </summary>
        public string GetNewShapeSizesDialogPosition()
        {
            // The string fallback must be identical to the value written in
            // ResetToDefaultNewShapeSizesDialogPosition.
            return this.GetValue<string>(InterProcessDataKey.NewShapeSizesDialogPosition, false, (string)(""));
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'NewShapeSizesDialogPosition' in den Einstellungen. 
        /// </summary>
        public void SetNewShapeSizesDialogPosition(string value)
        {
            // The position is stored as an opaque string. This method does not check its format.
            this.SetValue<string>(InterProcessDataKey.NewShapeSizesDialogPosition, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultNewShapeSizesDialogPosition()
        {
            // This default string must match the getter's fallback.
            SetValue(InterProcessDataKey.NewShapeSizesDialogPosition, (string)(""), false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifyNewShapeSizesDialogPosition(Action<InterProcessDataKey> callback)
        {
            // The string default is seeded only when the key is absent.
            if (!this.ExistsValue(InterProcessDataKey.NewShapeSizesDialogPosition, false))
            {
                this.ResetToDefaultNewShapeSizesDialogPosition();
            }

            this.Register(InterProcessDataKey.NewShapeSizesDialogPosition, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifyNewShapeSizesDialogPosition(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.NewShapeSizesDialogPosition, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'SelectionInKnitExplorer' aus den Einstellungen. 
        /// </summary>
        public System.Guid GetSelectionInKnitExplorer()
        {
            // Guid.Empty is the fallback. Callers compare against it to tell whether a selection
            // was ever stored.
            return this.GetValue<System.Guid>(InterProcessDataKey.SelectionInKnitExplorer, false, Guid.Empty);
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'SelectionInKnitExplorer' in den Einstellungen. 
        /// </summary>
        public void SetSelectionInKnitExplorer(System.Guid value)
        {
            // Any Guid, including Guid.Empty, is stored as given.
            this.SetValue<System.Guid>(InterProcessDataKey.SelectionInKnitExplorer, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultSelectionInKnitExplorer()
        {
            // Reset writes Guid.Empty, the same value the getter returns when unset.
            SetValue(InterProcessDataKey.SelectionInKnitExplorer, Guid.Empty, false);
        }

        /// <summary>
        /// Registriert den callback, es wird automatisch die Einstellung auf den 
        /// Default gesetzt, wenn es sie noch nicht in den Einstellungen gibt. 
        /// </summary>
        public void RegisterNotifySelectionInKnitExplorer(Action<InterProcessDataKey> callback)
        {
            // Guid.Empty is seeded only if no selection is stored yet.
            if (!this.ExistsValue(InterProcessDataKey.SelectionInKnitExplorer, false))
            {
                this.ResetToDefaultSelectionInKnitExplorer();
            }

            // Listeners get the key and read the Guid through GetSelectionInKnitExplorer.
            this.Register(InterProcessDataKey.SelectionInKnitExplorer, callback);
        }

        /// <summary>
        /// Unregistriert den callback, so dass er von den Einstellungen nichts mehr mitbekommt. 
        /// </summary>
        public void UnregisterNotifySelectionInKnitExplorer(Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.SelectionInKnitExplorer, callback);
        }
        /// <summary>
        /// Liefert den Wert der Einstellung 'KnittingExplorerTeamRepositoryServer' aus den Einstellungen. 
        /// </summary>
        public string GetKnittingExplorerTeamRepositoryServer()
        {
            // The string fallback must match the value written in
            // ResetToDefaultKnittingExplorerTeamRepositoryServer.
            return this.GetValue<string>(InterProcessDataKey.KnittingExplorerTeamRepositoryServer, false, (string)(""));
        }


        /// <summary>
        /// Setzt den Wert der Einstellung 'KnittingExplorerTeamRepositoryServer' in den Einstellungen. 
        /// </summary>
        public void SetKnittingExplorerTeamRepositoryServer(string value)
        {
            // The server string is stored unchanged. This method does not check it.
            this.SetValue<string>(InterProcessDataKey.KnittingExplorerTeamRepositoryServer, value, false);
        }

        /// <summary>
        /// Setzt die Einstellung auf den Default zurück.
        /// </summary>
        public void ResetToDefaultKnittingExplorerTeamRepositoryServer()
        {
            // Reset writes the same string as the getter's fallback. Keep the two literals
            // identical.
            SetValue(InterProcessDataKey.KnittingExplorerTeamRepositoryServer, "", false);
        }
    }
}
