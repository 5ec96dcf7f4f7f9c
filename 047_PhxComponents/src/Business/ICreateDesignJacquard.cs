namespace Phx.Components.Business
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using JetBrains.Annotations;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;

    [Guid("C87F69DA-84AD-4757-8413-678BDA322E7D")]
    public interface ICreateDesignJacquard
    {
        /// <summary>
        /// Stays false until one of the Init overloads has run.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// One BitArray per row of the working area; a set bit marks a position in the area.
        /// </summary>
        BitArray[] JacquardArea { get; set; }

        /// <summary>
        /// When true, the pending form is taken into account when working areas are built.
        /// </summary>
        bool DoConsiderPendingForm { get; set; }

        /// <summary>
        /// Reports through the out values which colours the jacquard uses in the current state and
        /// in other states, and why an update is refused. When statesToCheck is null the method
        /// chooses the states itself.
        /// </summary>
        bool CanUpdateJacquardInPattern(Key16 jacquardTableKey, HashSet<Key16> drawingColors, BitArray[] updateArea, out HashSet<Key16> colorsInJacquardInCurrentState, out HashSet<Key16> colorsInJacquardInOtherStates, out JacquardErrorState errorState, IStateDataBase[] statesToCheck = null);

        /// <summary>
        /// Same check as the pattern variant, but run against the given work area instead of the
        /// one in the pattern.
        /// </summary>
        bool CanUpdateJacquardInStateWorkArea(Key16 jacquardTableKey, BitArray[] jacquardWorkArea, HashSet<Key16> drawingColors, BitArray[] updateArea, out HashSet<Key16> colorsInJacquardInCurrentState, out HashSet<Key16> colorsInJacquardInOtherStates, out JacquardErrorState errorState, IStateDataBase[] statesToCheck = null);


        /// <summary>
        /// Checks and updates all related jacquards in the pattern.
        /// </summary>
        void CheckAndUpdateJacquards(HashSet<Key16> jacquardKeys, bool doReduceJacColorsIfPossible = true);

        /// <summary>
        /// Checks all net and stripe twill jacquards in the state, removes and replaces them with intarsia jacquards if necessary 
        /// </summary>
        void CheckAndUpdateAllNetAndStripeTwillJacquardsInState([NotNull] IStateDataBase stateData, bool doReduceJacColorsIfPossible = true);

        /// <summary>
        /// Checks the current working area and returns the error state that applies to it.
        /// </summary>
        JacquardErrorState CheckWorkingArea();

        /// <summary>
        /// Returns the key of the combined jacquard; onlyWithSameAttributes limits merging to
        /// jacquards with matching attributes.
        /// </summary>
        Key16 CombineJacquards(IEnumerable<Key16> jacquardTableKeys, bool onlyWithSameAttributes, IStateDataBase[] statesToCheck = null);
        bool AreJacquardInSameCA(IEnumerable<Key16> jacquardTableKeys, IColorArrangementStateData[] statesToCheck = null);
        /// <summary>
        /// doMerge is nullable, so callers can pass a third choice besides merge and no merge.
        /// </summary>
        bool DrawJacquardToWorkingArea(ITableItemRefJacquard tableItem, bool? doMerge = true);

        /// <summary>
        /// Returns the key of the duplicate that replaces the old jacquard in the given state.
        /// </summary>
        Key16 DuplicateAndReplaceJacquardInPattern(IStateDataBase state, Key16 jacKeyOld);

        /// <summary>
        /// If externTable is null, another table is searched.
        /// </summary>
        IEnumerable<ITableItemRefJacquard> FindTableItemsWithSameAttributes(ITableItemRefJacquard tableItemFromVM, ITableRefJacquard externTable = null);

        bool HasSameAttributesStatic(ITableItemRefJacquard item1, ITableItemRefJacquard item2);

        /// <summary>
        /// Returns the lowest and highest colour count of the module for the given picture side.
        /// </summary>
        void GetColorCountFromKe(UnionKeKeyOrId jacquardKeyOrId, JacquardPictureSide pictureSide, out int minimal, out int maximum);
        IEnumerable<Key16> GetColorsFromWorkingArea(bool isSuitedJacquard, IStateDataBase extState = null);

        IEnumerable<Key16> GetColorsInPatternFromJacquard(Key16 jacKey);

        /// <summary>
        /// Returns the index of the relief colour among colorsCount colours for the given picture
        /// side.
        /// </summary>
        int GetIndexOfReliefColor(UnionKeKeyOrId jacquardKeyOrId, int colorsCount, JacquardPictureSide pictureSide);

        IEnumerable<JacquardPictureSide> GetPictureSidesFromKe(UnionKeKeyOrId jacquardKeyOrId, int colorsCount);

        /// <summary>
        /// Returns the states whose needle area holds the jacquard with the given key.
        /// </summary>
        IStateDataBase[] GetStatesWithJacquardInNeedleArea(Key16 jacKey);

        /// <summary>
        /// Marked obsolete; new code should not call it.
        /// </summary>
        [Obsolete]
        ITableItemRefJacquard GetStitchLengthFromKe(ITableItemRefJacquard tableItem);

        /// <summary>
        /// Returns the jacquards which overlap the surroundingJacquardItem to the left and to the right in the jacquard table (the next item in the collection).
        /// This means that the first potential left jacquard item is the one before the surroundedJacquardItem in the jacquard table and from the returned collection we are checking if the jacquards are really there and
        /// in the same CA/CT.
        /// Preselection from repository: If no right jacquard is found we return the next jacquards in the table
        /// Otherwise only the left and right jacquards with the same technologies will be returned.
        /// </summary>
        IReadOnlyCollection<ITableItemRefJacquard> GetSurroundedJacquardsInPattern(ITableItemRefJacquard surroundingJacquardItem);

        /// <summary>
        /// By default the module key is ignored and the pending form is considered; returns whether
        /// a work area was found.
        /// </summary>
        bool GetWorkingAreaFromTableKey(Key16 jacquardTableKey, out BitArray[] workArea, bool doIgnoreModuleKey = true, bool doIgnorePendingForm = false);

        /// <summary>
        /// Call one Init overload before the other members, since IsInitialized reports that state.
        /// </summary>
        void Init(IPatternElementStateData patternElementState1);

        void Init(IDesignStateData designState1);

        /// <summary>
        /// Removes jacquards from the table that the pattern no longer uses.
        /// </summary>
        void RemoveNotUsedJacuardsFromTable();

        /// <summary>
        /// In case the checks might fail (e.g. in case of paste operations) adding can fail.
        /// </summary>
        bool SelectJacquardInPattern(Key16 jacquardTableKey, IStateDataBase[] states = null);

        /// <summary>
        /// In case the checks might fail (e.g. in case of paste operations) adding can fail.
        /// </summary>
        bool SelectJacquardsInPattern(HashSet<Key16> jacquardTableKeys, IStateDataBase[] states = null);

        /// <summary>
        /// Returns the table items that result from the conversion to intarsia.
        /// </summary>
        ITableItemRefJacquard[] SetJacquardsToIntarsia(IEnumerable<ITableItemRefJacquard> tableItems, IStateDataBase[] states = null);
        /// <summary>
        /// removeItemFromTableIfPossible also removes the converted item from the jacquard table
        /// where possible.
        /// </summary>
        void SetJacquardToIntarsia(ITableItemRefJacquard tableItem, bool removeItemFromTableIfPossible, IStateDataBase[] states = null);

        /// <summary>
        /// The caller name is filled in by the compiler, so a failed test can name the calling
        /// member.
        /// </summary>
        bool TestStateForNotExistingJacquardsInTable(IStateDataBase state, [CallerMemberName] string caller = null);

        /// <summary>
        /// changedProperty names the property that changed, so that related data can be updated.
        /// </summary>
        void UpdateJacquard(ITableItemRefJacquard changedItem, TableItemRefJacquardProperties changedProperty);

        void UpdateUserAddedInfoOfJacquardColors(ITableItemRefJacquard jacItem, IStateDataBase[] statesToCheck = null);

        /// <summary>
        /// oldColorKey is the key the colour item had before the change, so the old colour can be
        /// found in the pattern.
        /// </summary>
        void UpdateJacquardColorItemsInPattern(ITableItemRefJacquard changedItem, IJacquardColorItemRef changedColorItemRef, Key16 oldColorKey);

        /// <summary>
        /// Returns whether the jacquard in the pattern was updated.
        /// </summary>
        bool UpdateJacquardInPattern(Key16 jacquardTableKey);

        /// <summary>
        /// Removes the data of the given jacquards from technic states of the design.
        /// </summary>
        void RemoveJacuardDataForTechnicState(Key16 jacquardKey, IDesignStateData designStateData);
        void RemoveJacuardsDataForTechnicStates(HashSet<Key16> jacquardKeys, IDesignStateData[] designStateDatas);
    }
}
