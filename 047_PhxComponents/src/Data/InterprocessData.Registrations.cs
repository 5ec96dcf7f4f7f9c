/*
 * Gives each stored setting of the partial InterprocessData class its own group of typed wrapper
 * methods, all built on the shared GetValue, SetValue, ExistsValue, Register and Unregister calls
 * keyed by an InterProcessDataKey. A getter passes the key, a bool flag and a default value. The
 * setter and the ResetToDefault method write through SetValue with that same flag, and the reset
 * writes exactly the getter's default. Each RegisterNotify method first asks ExistsValue; when the
 * key has nothing stored, it calls the matching reset to seed the default, then hands the callback
 * to Register. Value types are string, bool, int and XElement, and the type of the default
 * argument selects which one a call works with.
 */
using System;
using System.Xml.Linq;

namespace Phx.Components.Data;

public partial class InterprocessData
{
    // Getter / Setter / Reset / Notifier je Eintrag
    #region Phx.TWI.Window.FabricView

    public void UnregisterNotifyLastDisplayOptionKnittingArrangeElementView(Action<InterProcessDataKey> callback)
    {
        // Hands the key and the delegate to the shared Unregister, so it removes only this
        // callback from the fabric-view knitting-arrange key. Nothing is read or written, so the
        // stored value stays as it was. Pass the same delegate that was given when registering.
        Unregister(InterProcessDataKey.LastDisplayOptionKnittingArrangeElementView, callback);
    }

    #endregion

    #region Phx.TWI.Contnr.Doc.Window.RasterView

    public string GetLastDisplayContainerDocumentWindowRasterViewDesignState()
    {
        // string.Empty is passed as the default. It is the same value that
        // ResetToDefaultLastDisplayContainerDocumentWindowRasterViewDesignState writes, so a reset
        // entry and the getter's fallback give the same text, "".
        return GetValue(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewDesignState, false, string.Empty);
    }

    public void SetLastDisplayContainerDocumentWindowRasterViewDesignState(string value)
    {
        // Uses flag false, as the getter, the reset and the ExistsValue check for this key do. The
        // flag is identical in every call for a given key, so changing it for a key means changing
        // all of that key's wrappers together.
        SetValue(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewDesignState, value, false);
    }

    public void ResetToDefaultLastDisplayContainerDocumentWindowRasterViewDesignState()
    {
        // The reset stores the getter's default through SetValue rather than removing the entry,
        // so the key holds "" afterwards.
        SetValue(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewDesignState, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerDocumentWindowRasterViewDesignState(Action<InterProcessDataKey> callback)
    {
        // The existence check uses the same key and flag as the getter and setter. If it looked
        // under another flag, it could miss a value the setter stored and overwrite it with the
        // default.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewDesignState, false))
        {
            // Seeding happens before Register, so the callback being added is not yet attached
            // when the default "" is written.
            this.ResetToDefaultLastDisplayContainerDocumentWindowRasterViewDesignState();
        }
        // The callback type takes an InterProcessDataKey argument, so one method can be registered
        // for several keys and switch on the key it receives.
        this.Register(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewDesignState, callback);
    }

    public void UnregisterNotifyLastDisplayContainerDocumentWindowRasterViewDesignState(Action<InterProcessDataKey> callback)
    {
        // Needs the delegate the caller registered. A caller that registers a lambda should keep a
        // reference to it so it can pass the same delegate here.
        Unregister(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewDesignState, callback);
    }

    public string GetLastDisplayContainerDocumentWindowRasterViewTechnicState()
    {
        // Technic state is read from its own key with the same string.Empty default and flag
        // false. The design, technic and expanded states of the raster view are three separate
        // entries.
        return GetValue(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewTechnicState, false, string.Empty);
    }

    public void SetLastDisplayContainerDocumentWindowRasterViewTechnicState(string value)
    {
        SetValue(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewTechnicState, value, false);
    }

    public void ResetToDefaultLastDisplayContainerDocumentWindowRasterViewTechnicState()
    {
        // Writes "", the default the getter passes, so after a reset the getter's result matches a
        // never-set entry.
        SetValue(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewTechnicState, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerDocumentWindowRasterViewTechnicState(Action<InterProcessDataKey> callback)
    {
        // Example: when no technic state is stored, the first registration writes "" through the
        // reset and then registers. A later registration finds the entry and only registers,
        // leaving whatever value was stored since untouched.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewTechnicState, false))
        {
            this.ResetToDefaultLastDisplayContainerDocumentWindowRasterViewTechnicState();
        }
        // Registration happens after seeding in every RegisterNotify here, so the entry always has
        // a value by the time this callback is attached.
        this.Register(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewTechnicState, callback);
    }

    public void UnregisterNotifyLastDisplayContainerDocumentWindowRasterViewTechnicState(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewTechnicState, callback);
    }

    public string GetLastDisplayContainerDocumentWindowRasterViewExpandedState()
    {
        // Expanded state follows the same string pattern. Any encoding inside the string belongs
        // to the callers, since these wrappers pass the text through unchanged.
        return GetValue(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewExpandedState, false, string.Empty);
    }

    public void SetLastDisplayContainerDocumentWindowRasterViewExpandedState(string value)
    {
        // Stores the given string as is, with no validation or trimming, under flag false.
        SetValue(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewExpandedState, value, false);
    }

    public void ResetToDefaultLastDisplayContainerDocumentWindowRasterViewExpandedState()
    {
        // Reset value "" matches the getter's default, so keep the two literals equal if either
        // changes.
        SetValue(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewExpandedState, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerDocumentWindowRasterViewExpandedState(Action<InterProcessDataKey> callback)
    {
        // Same guard as the other raster view states: an existing value is never overwritten by
        // registering, only a missing one is seeded.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewExpandedState, false))
        {
            this.ResetToDefaultLastDisplayContainerDocumentWindowRasterViewExpandedState();
        }
        this.Register(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewExpandedState, callback);
    }

    public void UnregisterNotifyLastDisplayContainerDocumentWindowRasterViewExpandedState(Action<InterProcessDataKey> callback)
    {
        // Removes the callback for the expanded-state key only. Registrations of the same delegate
        // on the design or technic keys stay in place.
        Unregister(InterProcessDataKey.LastDisplayContainerDocumentWindowRasterViewExpandedState, callback);
    }
    #endregion

    #region Phx.TWI.Contnr.Window.FabricView

    public string GetLastDisplayContainerWindowFabricViewTechnic()
    {
        // Fabric view technic is a string entry with default string.Empty and flag false. It is
        // stored under a key of its own, apart from the raster view states.
        return GetValue(InterProcessDataKey.LastDisplayContainerWindowFabricViewTechnic, false, string.Empty);
    }

    public void SetLastDisplayContainerWindowFabricViewTechnic(string value)
    {
        // The setter writes the raw string. A caller that needs structured data must serialise it
        // before storing it here.
        SetValue(InterProcessDataKey.LastDisplayContainerWindowFabricViewTechnic, value, false);
    }

    public void ResetToDefaultLastDisplayContainerWindowFabricViewTechnic()
    {
        // Reset writes "", the same literal the getter passes as its default.
        SetValue(InterProcessDataKey.LastDisplayContainerWindowFabricViewTechnic, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerWindowFabricViewTechnic(Action<InterProcessDataKey> callback)
    {
        // Seeds "" only when ExistsValue reports nothing for this key under flag false.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerWindowFabricViewTechnic, false))
        {
            this.ResetToDefaultLastDisplayContainerWindowFabricViewTechnic();
        }
        // Register receives the key and the callback after the seeding step.
        this.Register(InterProcessDataKey.LastDisplayContainerWindowFabricViewTechnic, callback);
    }

    public void UnregisterNotifyLastDisplayContainerWindowFabricViewTechnic(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.LastDisplayContainerWindowFabricViewTechnic, callback);
    }

    public string GetLastDisplayContainerWindowFabricViewExpanded()
    {
        // Expanded state of the fabric view is read with default "".
        return GetValue(InterProcessDataKey.LastDisplayContainerWindowFabricViewExpanded, false, string.Empty);
    }

    public void SetLastDisplayContainerWindowFabricViewExpanded(string value)
    {
        SetValue(InterProcessDataKey.LastDisplayContainerWindowFabricViewExpanded, value, false);
    }

    public void ResetToDefaultLastDisplayContainerWindowFabricViewExpanded()
    {
        // Reset writes the getter's default, "".
        SetValue(InterProcessDataKey.LastDisplayContainerWindowFabricViewExpanded, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerWindowFabricViewExpanded(Action<InterProcessDataKey> callback)
    {
        // Example: on the first RegisterNotify with nothing stored, the reset writes "", and then
        // Register attaches the callback.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerWindowFabricViewExpanded, false))
        {
            this.ResetToDefaultLastDisplayContainerWindowFabricViewExpanded();
        }
        this.Register(InterProcessDataKey.LastDisplayContainerWindowFabricViewExpanded, callback);
    }

    public void UnregisterNotifyLastDisplayContainerWindowFabricViewExpanded(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.LastDisplayContainerWindowFabricViewExpanded, callback);
    }
    #endregion

    #region Phx.TWI.Contnr.Window.LineShapeEditor

    public string GetLastDisplayContainerWindowLineShapeEditor()
    {
        // Line shape editor state is a single string entry with default "".
        return GetValue(InterProcessDataKey.LastDisplayContainerWindowLineShapeEditor, false, string.Empty);
    }

    public void SetLastDisplayContainerWindowLineShapeEditor(string value)
    {
        SetValue(InterProcessDataKey.LastDisplayContainerWindowLineShapeEditor, value, false);
    }

    public void ResetToDefaultLastDisplayContainerWindowLineShapeEditor()
    {
        // Reset stores "" and does not remove the key.
        SetValue(InterProcessDataKey.LastDisplayContainerWindowLineShapeEditor, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerWindowLineShapeEditor(Action<InterProcessDataKey> callback)
    {
        // Same check-then-seed step as the other keys, keeping the flag false used throughout this
        // entry.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerWindowLineShapeEditor, false))
        {
            this.ResetToDefaultLastDisplayContainerWindowLineShapeEditor();
        }
        this.Register(InterProcessDataKey.LastDisplayContainerWindowLineShapeEditor, callback);
    }

    public void UnregisterNotifyLastDisplayContainerWindowLineShapeEditor(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.LastDisplayContainerWindowLineShapeEditor, callback);
    }
    #endregion

    #region Phx.TWI.Contnr.Window.SyntaxEditor

    public string GetLastDisplayContainerWindowSyntaxEditor()
    {
        // Syntax editor state is read as a string with default "" and flag false.
        return GetValue(InterProcessDataKey.LastDisplayContainerWindowSyntaxEditor, false, string.Empty);
    }

    public void SetLastDisplayContainerWindowSyntaxEditor(string value)
    {
        SetValue(InterProcessDataKey.LastDisplayContainerWindowSyntaxEditor, value, false);
    }

    public void ResetToDefaultLastDisplayContainerWindowSyntaxEditor()
    {
        // Reset value "" matches the getter's default argument.
        SetValue(InterProcessDataKey.LastDisplayContainerWindowSyntaxEditor, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerWindowSyntaxEditor(Action<InterProcessDataKey> callback)
    {
        // A missing entry is seeded with "" before Register is called.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerWindowSyntaxEditor, false))
        {
            this.ResetToDefaultLastDisplayContainerWindowSyntaxEditor();
        }
        this.Register(InterProcessDataKey.LastDisplayContainerWindowSyntaxEditor, callback);
    }

    public void UnregisterNotifyLastDisplayContainerWindowSyntaxEditor(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.LastDisplayContainerWindowSyntaxEditor, callback);
    }

    #endregion
    
    #region Phx.TWI.Contnr.YarnCarrier.View
    
    public string GetLastDisplayContainerYarnCarrierView()
    {
        // Yarn carrier view state is read as a string with default "".
        return GetValue(InterProcessDataKey.LastDisplayContainerYarnCarrierView, false, string.Empty);
    }

    public void SetLastDisplayContainerYarnCarrierView(string value)
    {
        SetValue(InterProcessDataKey.LastDisplayContainerYarnCarrierView, value, false);
    }

    public void ResetToDefaultLastDisplayContainerYarnCarrierView()
    {
        // Reset writes "", the getter's default.
        SetValue(InterProcessDataKey.LastDisplayContainerYarnCarrierView, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerYarnCarrierView(Action<InterProcessDataKey> callback)
    {
        // Existence is checked with the same flag false the getter and setter use.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerYarnCarrierView, false))
        {
            this.ResetToDefaultLastDisplayContainerYarnCarrierView();
        }
        this.Register(InterProcessDataKey.LastDisplayContainerYarnCarrierView, callback);
    }

    public void UnregisterNotifyLastDisplayContainerYarnCarrierView(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.LastDisplayContainerYarnCarrierView, callback);
    }
    #endregion

    #region Phx.TWI.Contnr.KnittingElement.View
    public string GetLastDisplayContainerKnittingElementView()
    {
        // Knitting element view state is read as a string with default "".
        return GetValue(InterProcessDataKey.LastDisplayContainerKnittingElementView, false, string.Empty);
    }

    public void SetLastDisplayContainerKnittingElementView(string value)
    {
        SetValue(InterProcessDataKey.LastDisplayContainerKnittingElementView, value, false);
    }

    public void ResetToDefaultLastDisplayContainerKnittingElementView()
    {
        // Reset stores "".
        SetValue(InterProcessDataKey.LastDisplayContainerKnittingElementView, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerKnittingElementView(Action<InterProcessDataKey> callback)
    {
        // A missing entry is seeded with "" before the callback is attached.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerKnittingElementView, false))
        {
            this.ResetToDefaultLastDisplayContainerKnittingElementView();
        }
        this.Register(InterProcessDataKey.LastDisplayContainerKnittingElementView, callback);
    }

    public void UnregisterNotifyLastDisplayContainerKnittingElementView(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.LastDisplayContainerKnittingElementView, callback);
    }
    #endregion

    #region Phx.TWI.Contnr.PatternElement.View
    public string GetLastDisplayContainerPatternElementView()
    {
        // Pattern element view state is read as a string with default "".
        return GetValue(InterProcessDataKey.LastDisplayContainerPatternElementView, false, string.Empty);
    }

    public void SetLastDisplayContainerPatternElementView(string value)
    {
        SetValue(InterProcessDataKey.LastDisplayContainerPatternElementView, value, false);
    }

    public void ResetToDefaultLastDisplayContainerPatternElementView()
    {
        SetValue(InterProcessDataKey.LastDisplayContainerPatternElementView, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerPatternElementView(Action<InterProcessDataKey> callback)
    {
        // Seeding runs only when ExistsValue finds no entry, so an existing layout string is kept.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerPatternElementView, false))
        {
            this.ResetToDefaultLastDisplayContainerPatternElementView();
        }
        this.Register(InterProcessDataKey.LastDisplayContainerPatternElementView, callback);
    }

    public void UnregisterNotifyLastDisplayContainerPatternElementView(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.LastDisplayContainerPatternElementView, callback);
    }
    #endregion

    #region Phx.TWI.Contnr.Jacquard.Over.View
    public string GetLastDisplayContainerJacquardView()
    {
        // Jacquard view state is read as a string with default "". The method name drops the
        // "Over" that appears in the region name, but the key used is
        // LastDisplayContainerJacquardView.
        return GetValue(InterProcessDataKey.LastDisplayContainerJacquardView, false, string.Empty);
    }

    public void SetLastDisplayContainerJacquardView(string value)
    {
        SetValue(InterProcessDataKey.LastDisplayContainerJacquardView, value, false);
    }

    public void ResetToDefaultLastDisplayContainerJacquardView()
    {
        SetValue(InterProcessDataKey.LastDisplayContainerJacquardView, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerJacquardView(Action<InterProcessDataKey> callback)
    {
        // A missing entry is seeded with "" before Register.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerJacquardView, false))
        {
            this.ResetToDefaultLastDisplayContainerJacquardView();
        }
        this.Register(InterProcessDataKey.LastDisplayContainerJacquardView, callback);
    }

    public void UnregisterNotifyLastDisplayContainerJacquardView(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.LastDisplayContainerJacquardView, callback);
    }
    #endregion

    #region Phx.TWI.Contnr.ColorArrangeElement.View
    public string GetLastDisplayContainerColorArrangeElementView()
    {
        // Colour arrange element view state is read as a string with default "".
        return GetValue(InterProcessDataKey.LastDisplayContainerColorArrangeElementView, false, string.Empty);
    }

    public void SetLastDisplayContainerColorArrangeElementView(string value)
    {
        SetValue(InterProcessDataKey.LastDisplayContainerColorArrangeElementView, value, false);
    }

    public void ResetToDefaultLastDisplayContainerColorArrangeElementView()
    {
        SetValue(InterProcessDataKey.LastDisplayContainerColorArrangeElementView, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerColorArrangeElementView(Action<InterProcessDataKey> callback)
    {
        // A missing entry is seeded with "" before registration.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerColorArrangeElementView, false))
        {
            this.ResetToDefaultLastDisplayContainerColorArrangeElementView();
        }
        this.Register(InterProcessDataKey.LastDisplayContainerColorArrangeElementView, callback);
    }

    public void UnregisterNotifyLastDisplayContainerColorArrangeElementView(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.LastDisplayContainerColorArrangeElementView, callback);
    }
    #endregion

    #region Phx.TWI.Contnr.KnittingArrangeElement.View
    
    public string GetLastDisplayContainerKnittingArrangeElementView()
    {
        // The container-side knitting arrange element view uses its own key. It is separate from
        // LastDisplayOptionKnittingArrangeElementView, whose Unregister wrapper appears at the top
        // of the class.
        return GetValue(InterProcessDataKey.LastDisplayContainerKnittingArrangeElementView, false, string.Empty);
    }

    public void SetLastDisplayContainerKnittingArrangeElementView(string value)
    {
        SetValue(InterProcessDataKey.LastDisplayContainerKnittingArrangeElementView, value, false);
    }

    public void ResetToDefaultLastDisplayContainerKnittingArrangeElementView()
    {
        SetValue(InterProcessDataKey.LastDisplayContainerKnittingArrangeElementView, string.Empty, false);
    }
    
    public void RegisterNotifyLastDisplayContainerKnittingArrangeElementView(Action<InterProcessDataKey> callback)
    {
        // Seeds "" when absent, then registers.
        if (!ExistsValue(InterProcessDataKey.LastDisplayContainerKnittingArrangeElementView, false))
        {
            this.ResetToDefaultLastDisplayContainerKnittingArrangeElementView();
        }
        this.Register(InterProcessDataKey.LastDisplayContainerKnittingArrangeElementView, callback);
    }

    public void UnregisterNotifyLastDisplayContainerKnittingArrangeElementView(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.LastDisplayContainerKnittingArrangeElementView, callback);
    }
    #endregion

    #region IsWorkingWithGroups
    
    public bool GetIsWorkingWithGroups()
    {
        // This key and IsWorkingWithOrders are the only ones here whose wrappers all pass flag
        // true. The default false means an unset entry reads as false.
        return GetValue(InterProcessDataKey.IsWorkingWithGroups, true, false);
    }

    public void SetIsWorkingWithGroups(bool value)
    {
        // Flag true here, matching the getter, the reset and ExistsValue for this key. If it were
        // set with false, it would be written to a different place from where the getter reads
        // under true.
        SetValue(InterProcessDataKey.IsWorkingWithGroups, value, true);
    }

    public void ResetToDefaultIsWorkingWithGroups()
    {
        // Reset writes false, the getter's default.
        SetValue(InterProcessDataKey.IsWorkingWithGroups, false, true);
    }
    
    public void RegisterNotifyIsWorkingWithGroups(Action<InterProcessDataKey> callback)
    {
        // The existence check must also use true. Checked with false, it could report the entry
        // missing and the reset would overwrite a stored true.
        if (!ExistsValue(InterProcessDataKey.IsWorkingWithGroups, true))
        {
            this.ResetToDefaultIsWorkingWithGroups();
        }
        this.Register(InterProcessDataKey.IsWorkingWithGroups, callback);
    }

    public void UnregisterNotifyIsWorkingWithGroups(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.IsWorkingWithGroups, callback);
    }
    #endregion

    #region IsWorkingWithOrders
    
    public bool GetIsWorkingWithOrders()
    {
        // Read with flag true and default false, like IsWorkingWithGroups.
        return GetValue(InterProcessDataKey.IsWorkingWithOrders, true, false);
    }

    public void SetIsWorkingWithOrders(bool value)
    {
        // Set with flag true, keeping the flag identical across every wrapper for this key.
        SetValue(InterProcessDataKey.IsWorkingWithOrders, value, true);
    }

    public void ResetToDefaultIsWorkingWithOrders()
    {
        // Reset writes false, the same value as the getter's default.
        SetValue(InterProcessDataKey.IsWorkingWithOrders, false, true);
    }
    
    public void RegisterNotifyIsWorkingWithOrders(Action<InterProcessDataKey> callback)
    {
        // Checks existence under flag true; when nothing is there, false is written before
        // registering.
        if (!ExistsValue(InterProcessDataKey.IsWorkingWithOrders, true))
        {
            this.ResetToDefaultIsWorkingWithOrders();
        }
        this.Register(InterProcessDataKey.IsWorkingWithOrders, callback);
    }

    public void UnregisterNotifyIsWorkingWithOrders(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.IsWorkingWithOrders, callback);
    }
    #endregion

    #region VisibleGaugesInStitchLengthTable
    
    public string GetVisibleGaugesInStitchLengthTable()
    {
        // The default is the string "16", not an int. The entry is therefore read and written as
        // text, and callers have to parse it themselves if they need a number.
        return GetValue(InterProcessDataKey.VisibleGaugesInStitchLengthTable, false, "16");
    }

    public void SetVisibleGaugesInStitchLengthTable(string value)
    {
        // Stores any string as given, with no check that it holds numbers.
        SetValue(InterProcessDataKey.VisibleGaugesInStitchLengthTable, value, false);
    }

    public void ResetToDefaultVisibleGaugesInStitchLengthTable()
    {
        // Reset writes "16", the same literal the getter passes. Both must change together, or a
        // reset and a fallback read would disagree.
        SetValue(InterProcessDataKey.VisibleGaugesInStitchLengthTable, "16", false);
    }
    
    public void RegisterNotifyVisibleGaugesInStitchLengthTable(Action<InterProcessDataKey> callback)
    {
        // Example: with nothing stored, registration writes "16" and then attaches the callback,
        // so the getter returns "16" until someone sets another value.
        if (!ExistsValue(InterProcessDataKey.VisibleGaugesInStitchLengthTable, false))
        {
            this.ResetToDefaultVisibleGaugesInStitchLengthTable();
        }
        this.Register(InterProcessDataKey.VisibleGaugesInStitchLengthTable, callback);
    }

    public void UnregisterNotifyVisibleGaugesInStitchLengthTable(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.VisibleGaugesInStitchLengthTable, callback);
    }
    #endregion

    #region ShapeToPatternLastValueForUseOrdersForSizes
    
    public bool GetShapeToPatternLastValueForUseOrdersForSizes()
    {
        // Bool entry with flag false and default false.
        return GetValue(InterProcessDataKey.ShapeToPatternLastValueForUseOrdersForSizes, false, false);
    }

    public void SetShapeToPatternLastValueForUseOrdersForSizes(bool value)
    {
        SetValue(InterProcessDataKey.ShapeToPatternLastValueForUseOrdersForSizes, value, false);
    }

    public void ResetToDefaultShapeToPatternLastValueForUseOrdersForSizes()
    {
        // Reset writes false, the getter's default.
        SetValue(InterProcessDataKey.ShapeToPatternLastValueForUseOrdersForSizes, false, false);
    }
    
    public void RegisterNotifyShapeToPatternLastValueForUseOrdersForSizes(Action<InterProcessDataKey> callback)
    {
        // A missing entry is seeded with false before Register.
        if (!ExistsValue(InterProcessDataKey.ShapeToPatternLastValueForUseOrdersForSizes, false))
        {
            this.ResetToDefaultShapeToPatternLastValueForUseOrdersForSizes();
        }
        this.Register(InterProcessDataKey.ShapeToPatternLastValueForUseOrdersForSizes, callback);
    }

    public void UnregisterNotifyShapeToPatternLastValueForUseOrdersForSizes(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ShapeToPatternLastValueForUseOrdersForSizes, callback);
    }
    #endregion

    #region KwShapeToKwPatternLastValueForUseOrdersForSizes
    
    public bool GetKwShapeToKwPatternLastValueForUseOrdersForSizes()
    {
        // A separate bool entry from ShapeToPatternLastValueForUseOrdersForSizes, with the same
        // default false and flag false.
        return GetValue(InterProcessDataKey.KwShapeToKwPatternLastValueForUseOrdersForSizes, false, false);
    }

    public void SetKwShapeToKwPatternLastValueForUseOrdersForSizes(bool value)
    {
        SetValue(InterProcessDataKey.KwShapeToKwPatternLastValueForUseOrdersForSizes, value, false);
    }

    public void ResetToDefaultKwShapeToKwPatternLastValueForUseOrdersForSizes()
    {
        SetValue(InterProcessDataKey.KwShapeToKwPatternLastValueForUseOrdersForSizes, false, false);
    }
    
    public void RegisterNotifyKwShapeToKwPatternLastValueForUseOrdersForSizes(Action<InterProcessDataKey> callback)
    {
        // A missing entry is seeded with false, then the callback is registered.
        if (!ExistsValue(InterProcessDataKey.KwShapeToKwPatternLastValueForUseOrdersForSizes, false))
        {
            this.ResetToDefaultKwShapeToKwPatternLastValueForUseOrdersForSizes();
        }
        this.Register(InterProcessDataKey.KwShapeToKwPatternLastValueForUseOrdersForSizes, callback);
    }

    public void UnregisterNotifyKwShapeToKwPatternLastValueForUseOrdersForSizes(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.KwShapeToKwPatternLastValueForUseOrdersForSizes, callback);
    }
    #endregion

    #region ShapeToPatternLastValueForUseGroupsForShapeKinds
    
    public bool GetShapeToPatternLastValueForUseGroupsForShapeKinds()
    {
        // The default is true here, unlike the other bool entries in this class, which default to
        // false.
        return GetValue(InterProcessDataKey.ShapeToPatternLastValueForUseGroupsForShapeKinds, false, true);
    }

    public void SetShapeToPatternLastValueForUseGroupsForShapeKinds(bool value)
    {
        SetValue(InterProcessDataKey.ShapeToPatternLastValueForUseGroupsForShapeKinds, value, false);
    }

    public void ResetToDefaultShapeToPatternLastValueForUseGroupsForShapeKinds()
    {
        // Reset writes true to match the getter, so resetting this entry turns it on rather than
        // off.
        SetValue(InterProcessDataKey.ShapeToPatternLastValueForUseGroupsForShapeKinds, true, false);
    }
    
    public void RegisterNotifyShapeToPatternLastValueForUseGroupsForShapeKinds(Action<InterProcessDataKey> callback)
    {
        // Example: with nothing stored, registration writes true through the reset before
        // attaching the callback.
        if (!ExistsValue(InterProcessDataKey.ShapeToPatternLastValueForUseGroupsForShapeKinds, false))
        {
            this.ResetToDefaultShapeToPatternLastValueForUseGroupsForShapeKinds();
        }
        this.Register(InterProcessDataKey.ShapeToPatternLastValueForUseGroupsForShapeKinds, callback);
    }

    public void UnregisterNotifyShapeToPatternLastValueForUseGroupsForShapeKinds(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ShapeToPatternLastValueForUseGroupsForShapeKinds, callback);
    }
    #endregion

    #region PatternManagementLastValueWasOrderVisible
    
    public bool GetPatternManagementLastValueWasOrderVisible()
    {
        // Bool entry with default false and flag false.
        return GetValue(InterProcessDataKey.PatternManagementLastValueWasOrderVisible, false, false);
    }

    public void SetPatternManagementLastValueWasOrderVisible(bool value)
    {
        SetValue(InterProcessDataKey.PatternManagementLastValueWasOrderVisible, value, false);
    }

    public void ResetToDefaultPatternManagementLastValueWasOrderVisible()
    {
        // Reset stores false.
        SetValue(InterProcessDataKey.PatternManagementLastValueWasOrderVisible, false, false);
    }
    
    public void RegisterNotifyPatternManagementLastValueWasOrderVisible(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.PatternManagementLastValueWasOrderVisible, false))
        {
            this.ResetToDefaultPatternManagementLastValueWasOrderVisible();
        }
        this.Register(InterProcessDataKey.PatternManagementLastValueWasOrderVisible, callback);
    }

    public void UnregisterNotifyPatternManagementLastValueWasOrderVisible(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.PatternManagementLastValueWasOrderVisible, callback);
    }
    #endregion
    
    #region NewDesignSinglePatternDialogPosition
    
    public string GetNewDesignSinglePatternDialogPosition()
    {
        // Dialog position is kept as a string with default "". Callers receive "" when no position
        // was set or after a reset.
        return GetValue(InterProcessDataKey.NewDesignSinglePatternDialogPosition, false, string.Empty);
    }

    public void SetNewDesignSinglePatternDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.NewDesignSinglePatternDialogPosition, value, false);
    }

    public void ResetToDefaultNewDesignSinglePatternDialogPosition()
    {
        // Reset writes "".
        SetValue(InterProcessDataKey.NewDesignSinglePatternDialogPosition, string.Empty, false);
    }
    
    public void RegisterNotifyNewDesignSinglePatternDialogPosition(Action<InterProcessDataKey> callback)
    {
        // A missing entry is seeded with "" before Register.
        if (!ExistsValue(InterProcessDataKey.NewDesignSinglePatternDialogPosition, false))
        {
            this.ResetToDefaultNewDesignSinglePatternDialogPosition();
        }
        this.Register(InterProcessDataKey.NewDesignSinglePatternDialogPosition, callback);
    }

    public void UnregisterNotifyNewDesignSinglePatternDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.NewDesignSinglePatternDialogPosition, callback);
    }
    #endregion

    #region ShapeToDesignPatternLastValueForUseGroupsForShapeKinds
    
    public bool GetShapeToDesignPatternLastValueForUseGroupsForShapeKinds()
    {
        // Like ShapeToPatternLastValueForUseGroupsForShapeKinds, this entry defaults to true, but
        // it is stored under its own key.
        return GetValue(InterProcessDataKey.ShapeToDesignPatternLastValueForUseGroupsForShapeKinds, false, true);
    }

    public void SetShapeToDesignPatternLastValueForUseGroupsForShapeKinds(bool value)
    {
        SetValue(InterProcessDataKey.ShapeToDesignPatternLastValueForUseGroupsForShapeKinds, value, false);
    }

    public void ResetToDefaultShapeToDesignPatternLastValueForUseGroupsForShapeKinds()
    {
        // Reset writes true, matching the getter.
        SetValue(InterProcessDataKey.ShapeToDesignPatternLastValueForUseGroupsForShapeKinds, true, false);
    }
    
    public void RegisterNotifyShapeToDesignPatternLastValueForUseGroupsForShapeKinds(Action<InterProcessDataKey> callback)
    {
        // A missing entry is seeded with true, then the callback is registered.
        if (!ExistsValue(InterProcessDataKey.ShapeToDesignPatternLastValueForUseGroupsForShapeKinds, false))
        {
            this.ResetToDefaultShapeToDesignPatternLastValueForUseGroupsForShapeKinds();
        }
        this.Register(InterProcessDataKey.ShapeToDesignPatternLastValueForUseGroupsForShapeKinds, callback);
    }

    public void UnregisterNotifyShapeToDesignPatternLastValueForUseGroupsForShapeKinds(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ShapeToDesignPatternLastValueForUseGroupsForShapeKinds, callback);
    }
    #endregion

    #region ShapeToDesignPatternDialogPosition
    
    public string GetShapeToDesignPatternDialogPosition()
    {
        // String entry with default "" and flag false.
        return GetValue(InterProcessDataKey.ShapeToDesignPatternDialogPosition, false, string.Empty);
    }

    public void SetShapeToDesignPatternDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.ShapeToDesignPatternDialogPosition, value, false);
    }

    public void ResetToDefaultShapeToDesignPatternDialogPosition()
    {
        // Reset writes "", the getter's default.
        SetValue(InterProcessDataKey.ShapeToDesignPatternDialogPosition, string.Empty, false);
    }
    
    public void RegisterNotifyShapeToDesignPatternDialogPosition(Action<InterProcessDataKey> callback)
    {
        // A missing entry is seeded with "" before registration.
        if (!ExistsValue(InterProcessDataKey.ShapeToDesignPatternDialogPosition, false))
        {
            this.ResetToDefaultShapeToDesignPatternDialogPosition();
        }
        this.Register(InterProcessDataKey.ShapeToDesignPatternDialogPosition, callback);
    }

    public void UnregisterNotifyShapeToDesignPatternDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ShapeToDesignPatternDialogPosition, callback);
    }
    #endregion

    #region ShapeToDesignPatternLastUsedGauge
    public int GetShapeToDesignPatternLastUsedGauge()
    {
        // The int literal 8 makes this the one int-typed entry here, so GetValue is called with an
        // int default.
        return GetValue(InterProcessDataKey.ShapeToDesignPatternLastUsedGauge, false, 8);
    }

    public void SetShapeToDesignPatternLastUsedGauge(int value)
    {
        // Stores the given int with no range check, so zero or negative values are written as
        // given.
        SetValue(InterProcessDataKey.ShapeToDesignPatternLastUsedGauge, value, false);
    }

    public void ResetToDefaultShapeToDesignPatternLastUsedGauge()
    {
        // Reset writes 8, the same literal the getter passes as its default.
        SetValue(InterProcessDataKey.ShapeToDesignPatternLastUsedGauge, 8, false);
    }

    public void RegisterNotifyShapeToDesignPatternLastUsedGauge(Action<InterProcessDataKey> callback)
    {
        // Example: with nothing stored, registration writes 8, and the getter then returns 8 until
        // SetShapeToDesignPatternLastUsedGauge stores another number.
        if (!ExistsValue(InterProcessDataKey.ShapeToDesignPatternLastUsedGauge, false))
        {
            this.ResetToDefaultShapeToDesignPatternLastUsedGauge();
        }
        this.Register(InterProcessDataKey.ShapeToDesignPatternLastUsedGauge, callback);
    }

    public void UnregisterNotifyShapeToDesignPatternLastUsedGauge(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ShapeToDesignPatternLastUsedGauge, callback);
    }
    #endregion

    #region DesignToPatternDialogPosition
    
    public string GetDesignToPatternDialogPosition()
    {
        // String entry with default "" and flag false.
        return GetValue(InterProcessDataKey.DesignToPatternDialogPosition, false, string.Empty);
    }

    public void SetDesignToPatternDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.DesignToPatternDialogPosition, value, false);
    }

    public void ResetToDefaultDesignToPatternDialogPosition()
    {
        // Reset writes "".
        SetValue(InterProcessDataKey.DesignToPatternDialogPosition, string.Empty, false);
    }
    
    public void RegisterNotifyDesignToPatternDialogPosition(Action<InterProcessDataKey> callback)
    {
        // A missing entry is seeded with "" before Register.
        if (!ExistsValue(InterProcessDataKey.DesignToPatternDialogPosition, false))
        {
            this.ResetToDefaultDesignToPatternDialogPosition();
        }
        this.Register(InterProcessDataKey.DesignToPatternDialogPosition, callback);
    }

    public void UnregisterNotifyDesignToPatternDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.DesignToPatternDialogPosition, callback);
    }
    #endregion

    #region DesignToPatternV2LastMachine
    
    public XElement GetDesignToPatternV2LastMachine()
    {
        // The cast gives null a type. Without it, a bare null carries no type from which the
        // compiler could pick the XElement form of the call. Null is both the default passed here
        // and the value the reset writes, so callers must be ready for null.
        return GetValue(InterProcessDataKey.DesignToPatternV2LastMachine, false, (XElement)null);
    }

    public void SetDesignToPatternV2LastMachine(XElement value)
    {
        // Stores the given XElement, null included, under flag false.
        SetValue(InterProcessDataKey.DesignToPatternV2LastMachine, value, false);
    }

    public void ResetToDefaultDesignToPatternV2LastMachine()
    {
        // The same cast is needed here so that SetValue is called with the XElement form and a
        // null value.
        SetValue(InterProcessDataKey.DesignToPatternV2LastMachine, (XElement)null, false);
    }
    
    public void RegisterNotifyDesignToPatternV2LastMachine(Action<InterProcessDataKey> callback)
    {
        // When no machine element is stored, the reset writes null. The entry is then present,
        // holding null, when the callback is registered.
        if (!ExistsValue(InterProcessDataKey.DesignToPatternV2LastMachine, false))
        {
            this.ResetToDefaultDesignToPatternV2LastMachine();
        }
        this.Register(InterProcessDataKey.DesignToPatternV2LastMachine, callback);
    }

    public void UnregisterNotifyDesignToPatternV2LastMachine(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.DesignToPatternV2LastMachine, callback);
    }
    
    #endregion
    
    #region DesignToPatternCombClampSettings
    
    public string GetDesignToPatternCombClampSettings()
    {
        // Clamp settings are read as a string with default "" and flag false.
        return GetValue(InterProcessDataKey.DesignToPatternCombClampSettings, false, string.Empty);
    }

    public void SetDesignToPatternCombClampSettings(string value)
    {
        // Stores the string as given, under the same flag false as the getter.
        SetValue(InterProcessDataKey.DesignToPatternCombClampSettings, value, false);
    }

    public void ResetToDefaultDesignToPatternCombClampSettings()
    {
        // Reset writes "", the same value the getter passes as its default.
        SetValue(InterProcessDataKey.DesignToPatternCombClampSettings, string.Empty, false);
    }
    
    #endregion
}
