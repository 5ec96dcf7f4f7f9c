/*
 * Keeps a set of string-valued display options in the shared inter-process store, each under its
 * own InterProcessDataKey. Every key gets up to five members: a getter, a setter, a reset, a
 * notification register and a notification unregister, all delegating to the class's GetValue,
 * SetValue, ExistsValue, Register and Unregister helpers with the same false flag. Before a
 * callback is attached, its key is given a value if it has none. The first block of keys resets to
 * "Right", "Float" or "Main"; the "Last" block resets to the empty string.
 */
using System;

namespace Phx.Components.Data
{
    public partial class InterprocessData : IInterProcessData
    {
        /// <summary>
        /// Writes "Main" for the design Kw state: nameof yields only the member's simple name, so
        /// nameof(ViewStateSectionValues.Main) is the string "Main", not a qualified name.
        /// </summary>
        public void ResetToDefaultDisplayOptionDocumentWindowRasterViewDesignKwState()
        {
            SetValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignKwState, nameof(ViewStateSectionValues.Main), false);
        }

        /// <summary>
        /// Registers a change callback on the design Kw state key, first seeding the key with
        /// "Main" if the store holds nothing for it, so the listener starts from a known value.
        /// </summary>
        public void RegisterNotifyDisplayOptionDocumentWindowRasterViewDesignKwState(Action<InterProcessDataKey> callback)
        {
            // ExistsValue is called with the same false flag as the other helpers in this file; if
            // the key is present, whatever value it holds (even one different from "Main") is left
            // as it is.
            if (!ExistsValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignKwState, false))
            {
                // Seeding goes through the reset method, not a direct SetValue, so the register
                // path and an explicit reset write the same value.
                ResetToDefaultDisplayOptionDocumentWindowRasterViewDesignKwState();
            }

            // Runs after the seeding step, so the write made by the reset has already happened
            // before this callback is attached.
            Register(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignKwState, callback);
        }

        /// <summary>
        /// Detaches a callback from the design Kw state key; no value is read or written here.
        /// </summary>
        public void UnregisterNotifyDisplayOptionDocumentWindowRasterViewDesignKwState(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewDesignKwState, callback);
        }
            
        /// <summary>
        /// Reads the raster view technic state, passing "Right" as the extra argument; that literal
        /// matches what the reset method below stores for this key.
        /// </summary>
        public string GetDisplayOptionDocumentWindowRasterViewTechnicState()
        {
            return GetValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewTechnicState, false, "Right");
        }

        /// <summary>
        /// Stores the value exactly as given; this method does not check it against the
        /// ViewStateSectionValues names, so any string, empty included, is passed on to SetValue.
        /// </summary>
        public void SetDisplayOptionDocumentWindowRasterViewTechnicState(string value)
        {
            SetValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewTechnicState, value, false);
        }

        /// <summary>
        /// Writes "Right" via nameof. The getter above uses a plain "Right" literal, so renaming
        /// ViewStateSectionValues.Right would change only this reset value and the two would no
        /// longer match.
        /// </summary>
        public void ResetToDefaultDisplayOptionDocumentWindowRasterViewTechnicState()
        {
            SetValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewTechnicState, nameof(ViewStateSectionValues.Right), false);
        }

        /// <summary>
        /// Example: on a store with no entry for this key, ExistsValue returns false, the reset
        /// writes "Right", then the callback is registered; if the key already held "Float", the
        /// check passes and "Float" is kept.
        /// </summary>
        public void RegisterNotifyDisplayOptionDocumentWindowRasterViewTechnicState(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewTechnicState, false))
            {
                ResetToDefaultDisplayOptionDocumentWindowRasterViewTechnicState();
            }

            Register(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewTechnicState, callback);
        }

        /// <summary>
        /// Uses the same callback type as the matching register method; it only removes the
        /// subscription and leaves the stored technic state untouched.
        /// </summary>
        public void UnregisterNotifyDisplayOptionDocumentWindowRasterViewTechnicState(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewTechnicState, callback);
        }
            
        /// <summary>
        /// Reads the expanded raster view state, with "Right" passed as the extra argument, the
        /// same string the reset below writes.
        /// </summary>
        public string GetDisplayOptionDocumentWindowRasterViewExpandedState()
        {
            return GetValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewExpandedState, false, "Right");
        }

        /// <summary>
        /// Writes the expanded raster view state unchanged; the getter and the register method do
        /// not re-check it.
        /// </summary>
        public void SetDisplayOptionDocumentWindowRasterViewExpandedState(string value)
        {
            SetValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewExpandedState, value, false);
        }

        /// <summary>
        /// Resets the expanded raster view state to "Right", the name of
        /// ViewStateSectionValues.Right.
        /// </summary>
        public void ResetToDefaultDisplayOptionDocumentWindowRasterViewExpandedState()
        {
            SetValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewExpandedState, nameof(ViewStateSectionValues.Right), false);
        }

        /// <summary>
        /// Seeds the expanded state with "Right" only when ExistsValue reports it absent, then
        /// registers the callback.
        /// </summary>
        public void RegisterNotifyDisplayOptionDocumentWindowRasterViewExpandedState(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewExpandedState, false))
            {
                ResetToDefaultDisplayOptionDocumentWindowRasterViewExpandedState();
            }

            Register(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewExpandedState, callback);
        }

        /// <summary>
        /// Removes a callback from the expanded raster view state key.
        /// </summary>
        public void UnregisterNotifyDisplayOptionDocumentWindowRasterViewExpandedState(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionDocumentWindowRasterViewExpandedState, callback);
        }
            
        /// <summary>
        /// Reads the fabric view technic option; like the raster view entries above, its literal
        /// and its reset value are both "Right".
        /// </summary>
        public string GetDisplayOptionWindowFabricViewTechnic()
        {
            return GetValue(InterProcessDataKey.DisplayOptionWindowFabricViewTechnic, false, "Right");
        }

        /// <summary>
        /// Stores the fabric view technic option as passed in.
        /// </summary>
        public void SetDisplayOptionWindowFabricViewTechnic(string value)
        {
            SetValue(InterProcessDataKey.DisplayOptionWindowFabricViewTechnic, value, false);
        }

        /// <summary>
        /// Resets the fabric view technic option to "Right" through nameof, keeping it tied to the
        /// member name.
        /// </summary>
        public void ResetToDefaultDisplayOptionWindowFabricViewTechnic()
        {
            SetValue(InterProcessDataKey.DisplayOptionWindowFabricViewTechnic, nameof(ViewStateSectionValues.Right), false);
        }

        /// <summary>
        /// Ensures the fabric view technic key holds a value, "Right" if it was absent, before the
        /// callback is registered.
        /// </summary>
        public void RegisterNotifyDisplayOptionWindowFabricViewTechnic(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionWindowFabricViewTechnic, false))
            {
                ResetToDefaultDisplayOptionWindowFabricViewTechnic();
            }

            Register(InterProcessDataKey.DisplayOptionWindowFabricViewTechnic, callback);
        }

        /// <summary>
        /// Detaches a fabric view technic callback; any seeding done at register time stays in the
        /// store.
        /// </summary>
        public void UnregisterNotifyDisplayOptionWindowFabricViewTechnic(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionWindowFabricViewTechnic, callback);
        }
            
        /// <summary>
        /// Reads the fabric view expanded option with "Right" as the extra argument, matching its
        /// reset value.
        /// </summary>
        public string GetDisplayOptionWindowFabricViewExpanded()
        {
            return GetValue(InterProcessDataKey.DisplayOptionWindowFabricViewExpanded, false, "Right");
        }

        /// <summary>
        /// Stores the fabric view expanded option unchanged.
        /// </summary>
        public void SetDisplayOptionWindowFabricViewExpanded(string value)
        {
            SetValue(InterProcessDataKey.DisplayOptionWindowFabricViewExpanded, value, false);
        }

        /// <summary>
        /// Writes "Right" for the fabric view expanded option.
        /// </summary>
        public void ResetToDefaultDisplayOptionWindowFabricViewExpanded()
        {
            SetValue(InterProcessDataKey.DisplayOptionWindowFabricViewExpanded, nameof(ViewStateSectionValues.Right), false);
        }

        /// <summary>
        /// If the fabric view expanded key is missing, writes "Right" first; the callback is
        /// registered in either case.
        /// </summary>
        public void RegisterNotifyDisplayOptionWindowFabricViewExpanded(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionWindowFabricViewExpanded, false))
            {
                ResetToDefaultDisplayOptionWindowFabricViewExpanded();
            }

            Register(InterProcessDataKey.DisplayOptionWindowFabricViewExpanded, callback);
        }

        /// <summary>
        /// Removes a callback from the fabric view expanded key.
        /// </summary>
        public void UnregisterNotifyDisplayOptionWindowFabricViewExpanded(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionWindowFabricViewExpanded, callback);
        }
            
        /// <summary>
        /// Reads the line shape editor option; it is the last of the keys whose getter literal and
        /// reset value are "Right".
        /// </summary>
        public string GetDisplayOptionWindowLineShapeEditor()
        {
            return GetValue(InterProcessDataKey.DisplayOptionWindowLineShapeEditor, false, "Right");
        }

        /// <summary>
        /// Stores the line shape editor option as given.
        /// </summary>
        public void SetDisplayOptionWindowLineShapeEditor(string value)
        {
            SetValue(InterProcessDataKey.DisplayOptionWindowLineShapeEditor, value, false);
        }

        /// <summary>
        /// Resets the line shape editor option to "Right".
        /// </summary>
        public void ResetToDefaultDisplayOptionWindowLineShapeEditor()
        {
            SetValue(InterProcessDataKey.DisplayOptionWindowLineShapeEditor, nameof(ViewStateSectionValues.Right), false);
        }

        /// <summary>
        /// Seeds the line shape editor key with "Right" when absent, then attaches the callback.
        /// </summary>
        public void RegisterNotifyDisplayOptionWindowLineShapeEditor(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionWindowLineShapeEditor, false))
            {
                ResetToDefaultDisplayOptionWindowLineShapeEditor();
            }

            Register(InterProcessDataKey.DisplayOptionWindowLineShapeEditor, callback);
        }

        /// <summary>
        /// Removes a line shape editor callback.
        /// </summary>
        public void UnregisterNotifyDisplayOptionWindowLineShapeEditor(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionWindowLineShapeEditor, callback);
        }
            
        /// <summary>
        /// Reads the syntax editor option; from here through the knitting arrange view, the getter
        /// literal and the reset value are "Float" instead of "Right".
        /// </summary>
        public string GetDisplayOptionWindowSyntaxEditor()
        {
            return GetValue(InterProcessDataKey.DisplayOptionWindowSyntaxEditor, false, "Float");
        }

        /// <summary>
        /// Stores the syntax editor option unchanged.
        /// </summary>
        public void SetDisplayOptionWindowSyntaxEditor(string value)
        {
            SetValue(InterProcessDataKey.DisplayOptionWindowSyntaxEditor, value, false);
        }

        /// <summary>
        /// Resets the syntax editor option to "Float", the simple name nameof gives for
        /// ViewStateSectionValues.Float.
        /// </summary>
        public void ResetToDefaultDisplayOptionWindowSyntaxEditor()
        {
            SetValue(InterProcessDataKey.DisplayOptionWindowSyntaxEditor, nameof(ViewStateSectionValues.Float), false);
        }

        /// <summary>
        /// When the syntax editor key is absent, the reset writes "Float" before the callback is
        /// registered; a key that already exists keeps its value.
        /// </summary>
        public void RegisterNotifyDisplayOptionWindowSyntaxEditor(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionWindowSyntaxEditor, false))
            {
                ResetToDefaultDisplayOptionWindowSyntaxEditor();
            }

            Register(InterProcessDataKey.DisplayOptionWindowSyntaxEditor, callback);
        }

        /// <summary>
        /// Detaches a callback from the syntax editor key.
        /// </summary>
        public void UnregisterNotifyDisplayOptionWindowSyntaxEditor(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionWindowSyntaxEditor, callback);
        }
            
        /// <summary>
        /// Reads the yarn carrier view option with "Main" as the extra argument, the same string
        /// its reset writes and the one the design Kw reset at the top uses.
        /// </summary>
        public string GetDisplayOptionYarnCarrierView()
        {
            return GetValue(InterProcessDataKey.DisplayOptionYarnCarrierView, false, "Main");
        }

        /// <summary>
        /// Stores the yarn carrier view option as given.
        /// </summary>
        public void SetDisplayOptionYarnCarrierView(string value)
        {
            SetValue(InterProcessDataKey.DisplayOptionYarnCarrierView, value, false);
        }

        /// <summary>
        /// Resets the yarn carrier view option to "Main".
        /// </summary>
        public void ResetToDefaultDisplayOptionYarnCarrierView()
        {
            SetValue(InterProcessDataKey.DisplayOptionYarnCarrierView, nameof(ViewStateSectionValues.Main), false);
        }

        /// <summary>
        /// Seeds the yarn carrier view key with "Main" when absent, then registers the callback.
        /// </summary>
        public void RegisterNotifyDisplayOptionYarnCarrierView(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionYarnCarrierView, false))
            {
                ResetToDefaultDisplayOptionYarnCarrierView();
            }

            Register(InterProcessDataKey.DisplayOptionYarnCarrierView, callback);
        }

        /// <summary>
        /// Removes a yarn carrier view callback.
        /// </summary>
        public void UnregisterNotifyDisplayOptionYarnCarrierView(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionYarnCarrierView, callback);
        }
            
        /// <summary>
        /// Reads the knitting element view option; its literal and its reset value are both
        /// "Float".
        /// </summary>
        public string GetDisplayOptionKnittingElementView()
        {
            return GetValue(InterProcessDataKey.DisplayOptionKnittingElementView, false, "Float");
        }

        /// <summary>
        /// Stores the knitting element view option unchanged.
        /// </summary>
        public void SetDisplayOptionKnittingElementView(string value)
        {
            SetValue(InterProcessDataKey.DisplayOptionKnittingElementView, value, false);
        }

        /// <summary>
        /// Resets the knitting element view option to "Float".
        /// </summary>
        public void ResetToDefaultDisplayOptionKnittingElementView()
        {
            SetValue(InterProcessDataKey.DisplayOptionKnittingElementView, nameof(ViewStateSectionValues.Float), false);
        }

        /// <summary>
        /// Writes "Float" to the knitting element view key only if it has no value yet, then
        /// attaches the callback.
        /// </summary>
        public void RegisterNotifyDisplayOptionKnittingElementView(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionKnittingElementView, false))
            {
                ResetToDefaultDisplayOptionKnittingElementView();
            }

            Register(InterProcessDataKey.DisplayOptionKnittingElementView, callback);
        }

        /// <summary>
        /// Detaches a knitting element view callback.
        /// </summary>
        public void UnregisterNotifyDisplayOptionKnittingElementView(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionKnittingElementView, callback);
        }
            
        /// <summary>
        /// Reads the pattern element view option with "Float" as the extra argument.
        /// </summary>
        public string GetDisplayOptionPatternElementView()
        {
            return GetValue(InterProcessDataKey.DisplayOptionPatternElementView, false, "Float");
        }

        /// <summary>
        /// Stores the pattern element view option as given.
        /// </summary>
        public void SetDisplayOptionPatternElementView(string value)
        {
            SetValue(InterProcessDataKey.DisplayOptionPatternElementView, value, false);
        }

        /// <summary>
        /// Resets the pattern element view option to "Float".
        /// </summary>
        public void ResetToDefaultDisplayOptionPatternElementView()
        {
            SetValue(InterProcessDataKey.DisplayOptionPatternElementView, nameof(ViewStateSectionValues.Float), false);
        }

        /// <summary>
        /// Seeds the pattern element view key with "Float" when absent, then registers the
        /// callback.
        /// </summary>
        public void RegisterNotifyDisplayOptionPatternElementView(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionPatternElementView, false))
            {
                ResetToDefaultDisplayOptionPatternElementView();
            }

            Register(InterProcessDataKey.DisplayOptionPatternElementView, callback);
        }

        /// <summary>
        /// Removes a pattern element view callback.
        /// </summary>
        public void UnregisterNotifyDisplayOptionPatternElementView(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionPatternElementView, callback);
        }
            
        /// <summary>
        /// Reads the jacquard view option; its literal and its reset value are both "Float".
        /// </summary>
        public string GetDisplayOptionJacquardView()
        {
            return GetValue(InterProcessDataKey.DisplayOptionJacquardView, false, "Float");
        }

        /// <summary>
        /// Stores the jacquard view option unchanged.
        /// </summary>
        public void SetDisplayOptionJacquardView(string value)
        {
            SetValue(InterProcessDataKey.DisplayOptionJacquardView, value, false);
        }

        /// <summary>
        /// Resets the jacquard view option to "Float".
        /// </summary>
        public void ResetToDefaultDisplayOptionJacquardView()
        {
            SetValue(InterProcessDataKey.DisplayOptionJacquardView, nameof(ViewStateSectionValues.Float), false);
        }

        /// <summary>
        /// When the jacquard view key is absent, "Float" is written before the callback is
        /// registered.
        /// </summary>
        public void RegisterNotifyDisplayOptionJacquardView(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionJacquardView, false))
            {
                ResetToDefaultDisplayOptionJacquardView();
            }

            Register(InterProcessDataKey.DisplayOptionJacquardView, callback);
        }

        /// <summary>
        /// Detaches a jacquard view callback.
        /// </summary>
        public void UnregisterNotifyDisplayOptionJacquardView(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionJacquardView, callback);
        }
            
        /// <summary>
        /// Reads the color arrange element view option with "Float" as the extra argument.
        /// </summary>
        public string GetDisplayOptionColorArrangeElementView()
        {
            return GetValue(InterProcessDataKey.DisplayOptionColorArrangeElementView, false, "Float");
        }

        /// <summary>
        /// Stores the color arrange element view option as given.
        /// </summary>
        public void SetDisplayOptionColorArrangeElementView(string value)
        {
            SetValue(InterProcessDataKey.DisplayOptionColorArrangeElementView, value, false);
        }

        /// <summary>
        /// Resets the color arrange element view option to "Float".
        /// </summary>
        public void ResetToDefaultDisplayOptionColorArrangeElementView()
        {
            SetValue(InterProcessDataKey.DisplayOptionColorArrangeElementView, nameof(ViewStateSectionValues.Float), false);
        }

        /// <summary>
        /// Seeds the color arrange element view key with "Float" when absent, then attaches the
        /// callback.
        /// </summary>
        public void RegisterNotifyDisplayOptionColorArrangeElementView(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionColorArrangeElementView, false))
            {
                ResetToDefaultDisplayOptionColorArrangeElementView();
            }

            Register(InterProcessDataKey.DisplayOptionColorArrangeElementView, callback);
        }

        /// <summary>
        /// Removes a color arrange element view callback.
        /// </summary>
        public void UnregisterNotifyDisplayOptionColorArrangeElementView(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionColorArrangeElementView, callback);
        }
            
        /// <summary>
        /// Reads the knitting arrange element view option, the last key in the first block, with
        /// "Float" as the extra argument.
        /// </summary>
        public string GetDisplayOptionKnittingArrangeElementView()
        {
            return GetValue(InterProcessDataKey.DisplayOptionKnittingArrangeElementView, false, "Float");
        }

        /// <summary>
        /// Stores the knitting arrange element view option unchanged.
        /// </summary>
        public void SetDisplayOptionKnittingArrangeElementView(string value)
        {
            SetValue(InterProcessDataKey.DisplayOptionKnittingArrangeElementView, value, false);
        }

        /// <summary>
        /// Resets the knitting arrange element view option to "Float".
        /// </summary>
        public void ResetToDefaultDisplayOptionKnittingArrangeElementView()
        {
            SetValue(InterProcessDataKey.DisplayOptionKnittingArrangeElementView, nameof(ViewStateSectionValues.Float), false);
        }

        /// <summary>
        /// Writes "Float" to the knitting arrange element view key only if it is absent, then
        /// registers the callback.
        /// </summary>
        public void RegisterNotifyDisplayOptionKnittingArrangeElementView(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DisplayOptionKnittingArrangeElementView, false))
            {
                ResetToDefaultDisplayOptionKnittingArrangeElementView();
            }

            Register(InterProcessDataKey.DisplayOptionKnittingArrangeElementView, callback);
        }

        /// <summary>
        /// Detaches a knitting arrange element view callback.
        /// </summary>
        public void UnregisterNotifyDisplayOptionKnittingArrangeElementView(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.DisplayOptionKnittingArrangeElementView, callback);
        }
            
        /// <summary>
        /// Starts the block of "Last" keys, one for each option above; these pass string.Empty as
        /// the getter's extra argument, not a ViewStateSectionValues name.
        /// </summary>
        public string GetLastDisplayOptionDocumentWindowRasterViewDesignState()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignState, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" design state as given; nothing here relates it to the current design
        /// Kw state key.
        /// </summary>
        public void SetLastDisplayOptionDocumentWindowRasterViewDesignState(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignState, value, false);
        }

        /// <summary>
        /// Resets to string.Empty, which matches the getter's extra argument, so a reset "Last" key
        /// and one read with that fallback return the same value.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionDocumentWindowRasterViewDesignState()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignState, string.Empty, false);
        }

        /// <summary>
        /// Seeds the "Last" design state with an empty string when absent, so after this call the
        /// key exists even though its value is empty.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionDocumentWindowRasterViewDesignState(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignState, false))
            {
                ResetToDefaultLastDisplayOptionDocumentWindowRasterViewDesignState();
            }

            Register(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignState, callback);
        }

        /// <summary>
        /// Removes a callback from the "Last" design state key.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionDocumentWindowRasterViewDesignState(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignState, callback);
        }
            
        /// <summary>
        /// Reads the "Last" design Kw state with an empty-string fallback.
        /// </summary>
        public string GetLastDisplayOptionDocumentWindowRasterViewDesignKwState()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignKwState, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" design Kw state unchanged.
        /// </summary>
        public void SetLastDisplayOptionDocumentWindowRasterViewDesignKwState(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignKwState, value, false);
        }

        /// <summary>
        /// Clears the "Last" design Kw state to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionDocumentWindowRasterViewDesignKwState()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignKwState, string.Empty, false);
        }

        /// <summary>
        /// Seeds the "Last" design Kw key with an empty string when absent, then registers the
        /// callback.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionDocumentWindowRasterViewDesignKwState(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignKwState, false))
            {
                ResetToDefaultLastDisplayOptionDocumentWindowRasterViewDesignKwState();
            }

            Register(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignKwState, callback);
        }

        /// <summary>
        /// Detaches a "Last" design Kw callback.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionDocumentWindowRasterViewDesignKwState(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewDesignKwState, callback);
        }
            
        /// <summary>
        /// Reads the "Last" raster view technic state; unlike the current key, whose value is
        /// "Right", this one's fallback and reset value are empty.
        /// </summary>
        public string GetLastDisplayOptionDocumentWindowRasterViewTechnicState()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewTechnicState, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" raster view technic state as given.
        /// </summary>
        public void SetLastDisplayOptionDocumentWindowRasterViewTechnicState(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewTechnicState, value, false);
        }

        /// <summary>
        /// Resets the "Last" raster view technic state to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionDocumentWindowRasterViewTechnicState()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewTechnicState, string.Empty, false);
        }

        /// <summary>
        /// An absent "Last" technic key is set to empty before the callback is registered.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionDocumentWindowRasterViewTechnicState(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewTechnicState, false))
            {
                ResetToDefaultLastDisplayOptionDocumentWindowRasterViewTechnicState();
            }

            Register(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewTechnicState, callback);
        }

        /// <summary>
        /// Removes a "Last" raster view technic callback.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionDocumentWindowRasterViewTechnicState(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewTechnicState, callback);
        }
            
        /// <summary>
        /// Reads the "Last" expanded raster view state with an empty-string fallback.
        /// </summary>
        public string GetLastDisplayOptionDocumentWindowRasterViewExpandedState()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewExpandedState, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" expanded raster view state unchanged.
        /// </summary>
        public void SetLastDisplayOptionDocumentWindowRasterViewExpandedState(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewExpandedState, value, false);
        }

        /// <summary>
        /// Resets the "Last" expanded raster view state to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionDocumentWindowRasterViewExpandedState()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewExpandedState, string.Empty, false);
        }

        /// <summary>
        /// Seeds the "Last" expanded raster view key with an empty string when absent, then
        /// attaches the callback.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionDocumentWindowRasterViewExpandedState(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewExpandedState, false))
            {
                ResetToDefaultLastDisplayOptionDocumentWindowRasterViewExpandedState();
            }

            Register(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewExpandedState, callback);
        }

        /// <summary>
        /// Detaches a "Last" expanded raster view callback.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionDocumentWindowRasterViewExpandedState(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionDocumentWindowRasterViewExpandedState, callback);
        }
            
        /// <summary>
        /// Reads the "Last" fabric view technic option with an empty-string fallback.
        /// </summary>
        public string GetLastDisplayOptionWindowFabricViewTechnic()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionWindowFabricViewTechnic, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" fabric view technic option as given.
        /// </summary>
        public void SetLastDisplayOptionWindowFabricViewTechnic(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionWindowFabricViewTechnic, value, false);
        }

        /// <summary>
        /// Resets the "Last" fabric view technic option to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionWindowFabricViewTechnic()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionWindowFabricViewTechnic, string.Empty, false);
        }

        /// <summary>
        /// Ensures the "Last" fabric view technic key exists, empty if it was absent, before
        /// registering.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionWindowFabricViewTechnic(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionWindowFabricViewTechnic, false))
            {
                ResetToDefaultLastDisplayOptionWindowFabricViewTechnic();
            }

            Register(InterProcessDataKey.LastDisplayOptionWindowFabricViewTechnic, callback);
        }

        /// <summary>
        /// Removes a "Last" fabric view technic callback.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionWindowFabricViewTechnic(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionWindowFabricViewTechnic, callback);
        }
            
        /// <summary>
        /// Reads the "Last" fabric view expanded option with an empty-string fallback.
        /// </summary>
        public string GetLastDisplayOptionWindowFabricViewExpanded()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionWindowFabricViewExpanded, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" fabric view expanded option unchanged.
        /// </summary>
        public void SetLastDisplayOptionWindowFabricViewExpanded(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionWindowFabricViewExpanded, value, false);
        }

        /// <summary>
        /// Resets the "Last" fabric view expanded option to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionWindowFabricViewExpanded()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionWindowFabricViewExpanded, string.Empty, false);
        }

        /// <summary>
        /// Seeds the "Last" fabric view expanded key with an empty string when absent, then
        /// registers the callback.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionWindowFabricViewExpanded(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionWindowFabricViewExpanded, false))
            {
                ResetToDefaultLastDisplayOptionWindowFabricViewExpanded();
            }

            Register(InterProcessDataKey.LastDisplayOptionWindowFabricViewExpanded, callback);
        }

        /// <summary>
        /// Detaches a "Last" fabric view expanded callback.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionWindowFabricViewExpanded(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionWindowFabricViewExpanded, callback);
        }
            
        /// <summary>
        /// Reads the "Last" line shape editor option with an empty-string fallback.
        /// </summary>
        public string GetLastDisplayOptionWindowLineShapeEditor()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionWindowLineShapeEditor, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" line shape editor option as given.
        /// </summary>
        public void SetLastDisplayOptionWindowLineShapeEditor(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionWindowLineShapeEditor, value, false);
        }

        /// <summary>
        /// Resets the "Last" line shape editor option to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionWindowLineShapeEditor()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionWindowLineShapeEditor, string.Empty, false);
        }

        /// <summary>
        /// An absent "Last" line shape editor key is set to empty before the callback is attached.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionWindowLineShapeEditor(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionWindowLineShapeEditor, false))
            {
                ResetToDefaultLastDisplayOptionWindowLineShapeEditor();
            }

            Register(InterProcessDataKey.LastDisplayOptionWindowLineShapeEditor, callback);
        }

        /// <summary>
        /// Removes a "Last" line shape editor callback.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionWindowLineShapeEditor(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionWindowLineShapeEditor, callback);
        }
            
        /// <summary>
        /// Reads the "Last" syntax editor option; its fallback is empty, while the current syntax
        /// editor key uses "Float".
        /// </summary>
        public string GetLastDisplayOptionWindowSyntaxEditor()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionWindowSyntaxEditor, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" syntax editor option unchanged.
        /// </summary>
        public void SetLastDisplayOptionWindowSyntaxEditor(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionWindowSyntaxEditor, value, false);
        }

        /// <summary>
        /// Resets the "Last" syntax editor option to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionWindowSyntaxEditor()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionWindowSyntaxEditor, string.Empty, false);
        }

        /// <summary>
        /// Seeds the "Last" syntax editor key with an empty string when absent, then registers the
        /// callback.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionWindowSyntaxEditor(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionWindowSyntaxEditor, false))
            {
                ResetToDefaultLastDisplayOptionWindowSyntaxEditor();
            }

            Register(InterProcessDataKey.LastDisplayOptionWindowSyntaxEditor, callback);
        }

        /// <summary>
        /// Detaches a "Last" syntax editor callback.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionWindowSyntaxEditor(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionWindowSyntaxEditor, callback);
        }
            
        /// <summary>
        /// Reads the "Last" yarn carrier view option with an empty-string fallback, where the
        /// current key uses "Main".
        /// </summary>
        public string GetLastDisplayOptionYarnCarrierView()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionYarnCarrierView, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" yarn carrier view option as given.
        /// </summary>
        public void SetLastDisplayOptionYarnCarrierView(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionYarnCarrierView, value, false);
        }

        /// <summary>
        /// Resets the "Last" yarn carrier view option to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionYarnCarrierView()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionYarnCarrierView, string.Empty, false);
        }

        /// <summary>
        /// Ensures the "Last" yarn carrier view key exists, empty if it was absent, before
        /// registering the callback.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionYarnCarrierView(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionYarnCarrierView, false))
            {
                ResetToDefaultLastDisplayOptionYarnCarrierView();
            }

            Register(InterProcessDataKey.LastDisplayOptionYarnCarrierView, callback);
        }

        /// <summary>
        /// Removes a "Last" yarn carrier view callback.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionYarnCarrierView(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionYarnCarrierView, callback);
        }
            
        /// <summary>
        /// Reads the "Last" knitting element view option with an empty-string fallback.
        /// </summary>
        public string GetLastDisplayOptionKnittingElementView()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionKnittingElementView, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" knitting element view option unchanged.
        /// </summary>
        public void SetLastDisplayOptionKnittingElementView(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionKnittingElementView, value, false);
        }

        /// <summary>
        /// Resets the "Last" knitting element view option to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionKnittingElementView()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionKnittingElementView, string.Empty, false);
        }

        /// <summary>
        /// Seeds the "Last" knitting element view key with an empty string when absent, then
        /// attaches the callback.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionKnittingElementView(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionKnittingElementView, false))
            {
                ResetToDefaultLastDisplayOptionKnittingElementView();
            }

            Register(InterProcessDataKey.LastDisplayOptionKnittingElementView, callback);
        }

        /// <summary>
        /// Detaches a "Last" knitting element view callback.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionKnittingElementView(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionKnittingElementView, callback);
        }
            
        /// <summary>
        /// Reads the "Last" pattern element view option with an empty-string fallback.
        /// </summary>
        public string GetLastDisplayOptionPatternElementView()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionPatternElementView, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" pattern element view option as given.
        /// </summary>
        public void SetLastDisplayOptionPatternElementView(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionPatternElementView, value, false);
        }

        /// <summary>
        /// Resets the "Last" pattern element view option to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionPatternElementView()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionPatternElementView, string.Empty, false);
        }

        /// <summary>
        /// An absent "Last" pattern element view key is set to empty before registering.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionPatternElementView(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionPatternElementView, false))
            {
                ResetToDefaultLastDisplayOptionPatternElementView();
            }

            Register(InterProcessDataKey.LastDisplayOptionPatternElementView, callback);
        }

        /// <summary>
        /// Removes a "Last" pattern element view callback.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionPatternElementView(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionPatternElementView, callback);
        }
            
        /// <summary>
        /// Reads the "Last" jacquard view option with an empty-string fallback.
        /// </summary>
        public string GetLastDisplayOptionJacquardView()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionJacquardView, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" jacquard view option unchanged.
        /// </summary>
        public void SetLastDisplayOptionJacquardView(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionJacquardView, value, false);
        }

        /// <summary>
        /// Resets the "Last" jacquard view option to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionJacquardView()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionJacquardView, string.Empty, false);
        }

        /// <summary>
        /// Seeds the "Last" jacquard view key with an empty string when absent, then registers the
        /// callback.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionJacquardView(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionJacquardView, false))
            {
                ResetToDefaultLastDisplayOptionJacquardView();
            }

            Register(InterProcessDataKey.LastDisplayOptionJacquardView, callback);
        }

        /// <summary>
        /// Detaches a "Last" jacquard view callback.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionJacquardView(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionJacquardView, callback);
        }
            
        /// <summary>
        /// Reads the "Last" color arrange element view option with an empty-string fallback.
        /// </summary>
        public string GetLastDisplayOptionColorArrangeElementView()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionColorArrangeElementView, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" color arrange element view option as given.
        /// </summary>
        public void SetLastDisplayOptionColorArrangeElementView(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionColorArrangeElementView, value, false);
        }

        /// <summary>
        /// Resets the "Last" color arrange element view option to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionColorArrangeElementView()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionColorArrangeElementView, string.Empty, false);
        }

        /// <summary>
        /// Ensures the "Last" color arrange element view key exists, empty if it was absent, before
        /// attaching the callback.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionColorArrangeElementView(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionColorArrangeElementView, false))
            {
                ResetToDefaultLastDisplayOptionColorArrangeElementView();
            }

            Register(InterProcessDataKey.LastDisplayOptionColorArrangeElementView, callback);
        }

        /// <summary>
        /// Removes a "Last" color arrange element view callback.
        /// </summary>
        public void UnregisterNotifyLastDisplayOptionColorArrangeElementView(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.LastDisplayOptionColorArrangeElementView, callback);
        }
            
        /// <summary>
        /// Reads the "Last" knitting arrange element view option, the final key here, with an
        /// empty-string fallback.
        /// </summary>
        public string GetLastDisplayOptionKnittingArrangeElementView()
        {
            return GetValue(InterProcessDataKey.LastDisplayOptionKnittingArrangeElementView, false, string.Empty);
        }

        /// <summary>
        /// Stores the "Last" knitting arrange element view option unchanged.
        /// </summary>
        public void SetLastDisplayOptionKnittingArrangeElementView(string value)
        {
            SetValue(InterProcessDataKey.LastDisplayOptionKnittingArrangeElementView, value, false);
        }

        /// <summary>
        /// Resets the "Last" knitting arrange element view option to string.Empty.
        /// </summary>
        public void ResetToDefaultLastDisplayOptionKnittingArrangeElementView()
        {
            SetValue(InterProcessDataKey.LastDisplayOptionKnittingArrangeElementView, string.Empty, false);
        }

        /// <summary>
        /// Seeds the "Last" knitting arrange element view key with an empty string when ExistsValue
        /// reports it absent; a stored value, empty or not, is kept.
        /// </summary>
        public void RegisterNotifyLastDisplayOptionKnittingArrangeElementView(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.LastDisplayOptionKnittingArrangeElementView, false))
            {
                ResetToDefaultLastDisplayOptionKnittingArrangeElementView();
            }

            // Registers the callback once the key is known to hold a value, following the same
            // order as every register method above.
            Register(InterProcessDataKey.LastDisplayOptionKnittingArrangeElementView, callback);
        }
    }
}
