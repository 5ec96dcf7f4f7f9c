/*
 * Classifies a knitting pattern element or module by the repeat-range marks found in its rows,
 * picks a matching repetition calculator, and builds expanded copies of the source on request.
 * Init with either kind of source resets the object, stores the source and runs
 * CheckRepetitionElement, which checks one state data object, or every region of a module, and
 * records the type, drawing size and calculator of the active one. The Get…WithRepetitions methods
 * then have the calculator turn an expansion into a repetition factor and create the element for
 * it. Pattern elements are cached by factor; knitting elements are created anew on each call.
 * HasValidRepetitions and Messages report what the last check found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Dalranix.Cps.Apoc.Interfaces;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Business
{
    internal class PatternElementRepetition : IPatternElementRepetition
    {
        /// <summary>
        /// Keyed by the repetition factor (X, Y). Only the private pattern-element builder adds
        /// entries, so the knitting path never reads an entry it created itself; Reset clears the
        /// cache along with the source.
        /// </summary>
        private readonly IDictionary<Dimension<Int32>, IDataContract> cacheRepetitionElements =
            new Dictionary<Dimension<Int32>, IDataContract>();
        /// <summary>
        /// Filled by CheckRepetitionElement and emptied only by Reset, so after Init it holds the
        /// messages of a single check.
        /// </summary>
        private readonly List<EvidenceMessage> messages = new List<EvidenceMessage>();
        /// <summary>
        /// Resolved once, when the instance is built, and used only to make the row search strings
        /// attached to messages.
        /// </summary>
        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        public PatternElementRepetition() { }

        /// <summary>
        /// True whenever the message list is empty, which includes before any check has run.
        /// </summary>
        public Boolean HasValidRepetitions => !messages.Any();

        /// <summary>
        /// Empty until a check has assigned a calculator.
        /// </summary>
        public Dimension<Int32> IncreasingStepSize => RepetitionCalculator?.IncreasingStepSize ?? Dimension<Int32>.Empty;

        public Boolean IsDesign { get; private set; }

        /// <summary>
        /// Set on every build request, including knitting elements that are never cached, so the
        /// GetLast… methods can find no entry for it.
        /// </summary>
        public Dimension<Int32> LastRepetitionFactor { get; private set; }

        public IEnumerable<EvidenceMessage> Messages => messages;

        public Size RepetitionElementDrawingSize { get; set; }

        public RepetitionType RepetitionType { get; private set; }

        public Size SourceElementSize { get; set; }

        public IModuleData SourceModule { get; private set; }

        /// <summary>
        /// Init compares this with the module's current active region to decide whether a new check
        /// is needed.
        /// </summary>
        public ModuleRegionKind SourceActiveKeRegion { get; set; }

        public IPatternElementData SourcePatternElement { get; private set; }

        /// <summary>
        /// Assigned only from a check result; Reset does not clear it.
        /// </summary>
        internal RepetitionCalculatorBase RepetitionCalculator { get; private set; }

        /// <summary>
        /// With a pattern element that has state data, one check decides everything. Otherwise the
        /// module is checked region by region through an IModuleRegionHost, using design or normal
        /// regionized modules as IsDesign says. The return value is the AND of every region's
        /// result, while type, drawing size and calculator come from the active region only.
        /// </summary>
        public Boolean CheckRepetitionElement()
        {
            var result = true;

            IStateDataBase stateData;

            if ( ( stateData = SourcePatternElement?.StateData ) != null )
            {
                var checkResult = CheckRepetitionElement(stateData);

                messages.AddRange(checkResult.Messages);

                // Copied even when the check failed, so the calculator can be null here.
                RepetitionCalculator = checkResult.RepetitionCalculator;

                RepetitionElementDrawingSize = checkResult.RepetitionElementDrawingSize;

                RepetitionType = checkResult.RepetitionType;

                result = checkResult.IsValid;
            }
            else
            {
                var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();

                // The host must know the module before any regionized module is asked for.
                moduleRegionHost.Module = SourceModule;

                // Fetched once so that the loop can find the active region by comparing state data
                // references.
                var activeStateData = ( IsDesign ? moduleRegionHost.GetActiveRegionizedDesignModule() : moduleRegionHost.GetActiveRegionizedModule() )?.StateData;

                // Every enum value is tried and regions without state data are skipped. If no
                // region matches the active state data, the type stays Invalid from Reset.
                foreach ( ModuleRegionKind regionKind in Enum.GetValues(typeof(ModuleRegionKind)) )
                {
                    if ( ( stateData = ( IsDesign ? moduleRegionHost.GetRegionizedDesignModule(regionKind) : moduleRegionHost.GetRegionizedModule(regionKind) )?.StateData ) != null )
                    {
                        var checkResult = CheckRepetitionElement(stateData);

                        messages.AddRange(checkResult.Messages);

                        // With &= one failing region makes the whole check fail, yet the loop goes
                        // on so that all regions add their messages.
                        result &= checkResult.IsValid;

                        if ( activeStateData == stateData )
                        {
                            RepetitionCalculator = checkResult.RepetitionCalculator;

                            RepetitionElementDrawingSize = checkResult.RepetitionElementDrawingSize;

                            RepetitionType = checkResult.RepetitionType;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the result for one state data object. The distinct range marks of all rows decide
        /// the type: no repeat mark gives Invalid, one gives Simply, two give SimplyAran when
        /// neither StartRange nor ChangeNeedleActionEnd occurs, ComplexAran when both occur, and
        /// Invalid with a message for the missing one when only one occurs. A calculator is then
        /// made for a valid type, and its messages and validity are merged into the result.
        /// </summary>
        private CheckResult CheckRepetitionElement(IStateDataBase stateData)
        {
            var result = new CheckResult();

            if ( stateData == null )
            {
                // Null input yields a result with IsValid false, no messages and no calculator.
                return result;
            }

            // Provisional; the final value is set from the calculator at the end.
            result.IsValid = true;

            // Width is the needle count; height is every row for a pattern element but only the
            // design rows once a module is set. Example: 24 needles and 40 rows, 10 of them design
            // rows, give 24×40 or 24×10.
            result.RepetitionElementDrawingSize = new Size(stateData.NrOfNeedles,
                                                           SourceModule == null ? stateData.NrOfRows : stateData.Rows.Count(a => a.IsDesignRow));

            // A set, so a mark that occurs in many rows or on many needles counts once.
            var distinctMarks = stateData.Rows.Select(a => a.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks))
                               .SelectMany(a => a.Occurrences).ToHashSet();

            // None is dropped so that unmarked needles do not count as a mark.
            distinctMarks.Remove(NeedleRangeMark.None);

            // Only two values can pass this filter, so the count is 0, 1 or 2 and the branches
            // below cover every case.
            var occupancyMarks = distinctMarks.Where(a => a is NeedleRangeMark.RepeatRange1 or NeedleRangeMark.RepeatRange2).ToList();

            // Also 0, 1 or 2, for the same reason.
            var startEndMarks = distinctMarks.Where(a => a is NeedleRangeMark.StartRange or NeedleRangeMark.ChangeNeedleActionEnd).ToList();

            ModuleRegionKind? moduleRegionKind = null;

            if ( stateData is IModuleStateData moduleStateData )
            {
                // First requires at least one region; the first region's kind says which region
                // this state data belongs to. For pattern element state data it stays null, which
                // selects the messages that carry no region.
                moduleRegionKind = moduleStateData.Regions.First().RegionKind;
            }

            // Only the Simply, SimplyAran and ComplexAran branches below change this.
            result.RepetitionType = RepetitionType.Invalid;

            // No repeat mark at all: the type stays Invalid and a message is added where the
            // source allows one.
            if ( occupancyMarks.Count == 0 )
            {
                if ( IsDesign )
                {
                    if ( !moduleRegionKind.HasValue )
                    {
                        result.Messages.Add(new PER_NoRepeatRangeFoundInDesignRowsMessage(null));
                    }
                    else
                    {
                        if ( SourceModule == null )
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else
                {
                    if ( !moduleRegionKind.HasValue )
                    {
                        // Refers to the pattern element's own state data, with an empty search
                        // string.
                        result.Messages.Add(new PER_NoRepeatRangeFoundMessage(SourcePatternElement.StateData, String.Empty, null));
                    }
                    else
                    {
                        if ( SourceModule != null )
                        {
                            // The region is found by kind in the source module. The search string
                            // covers its rows from first to last index so the message can point at
                            // them; it is empty when the region is missing.
                            var moduleRegionData = SourceModule.StateData.Regions.FirstOrDefault(a => a.RegionKind == moduleRegionKind.Value);

                            var searchQueryBuilder = moduleRegionData != null
                                                         ? searchSyntaxGenerator.SearchRowsByIndex(moduleRegionData.FirstRow.RowIndex,
                                                                                                   moduleRegionData.LastRow.RowIndex)
                                                         : String.Empty;

                            result.Messages.Add(
                                                new PER_NoRepeatRangeFoundMessage(
                                                                                  SourceModule.StateData,
                                                                                  searchQueryBuilder, null));
                        }
                    }
                }
            }
            else if ( occupancyMarks.Count == 1 )
            {
                // Exactly one of RepeatRange1 and RepeatRange2 occurs.
                result.RepetitionType = RepetitionType.Simply;
            }
            else if ( occupancyMarks.Count == 2 )
            {
                // Both repeat marks occur; the start and end marks decide between the two Aran
                // types.
                if ( startEndMarks.Count == 0 )
                {
                    result.RepetitionType = RepetitionType.SimplyAran;
                }
                else if ( startEndMarks.Count == 2 )
                {
                    result.RepetitionType = RepetitionType.ComplexAran;
                }
                else
                {
                    // Here exactly one of the two marks occurs, so exactly one of this block and
                    // the next adds a message, and the type stays Invalid.
                    if ( !startEndMarks.Contains(NeedleRangeMark.StartRange) )
                    {
                        if ( IsDesign )
                        {
                            if ( !moduleRegionKind.HasValue )
                            {
                                result.Messages.Add(new PER_MissingStartOrEndRangeInDesignRowsMessage(NeedleRangeMarkToString(NeedleRangeMark.StartRange),
                                                                                                      null));
                            }
                            else
                            {
                                if ( SourceModule != null )
                                {
                                    // One search string for each design row of the region, or an
                                    // empty array when the region is not found.
                                    var enumerable = SourceModule.StateData.Regions
                                                                 .FirstOrDefault(a => a.RegionKind == moduleRegionKind.Value)?.Rows.Where(
                                                                     a => a.IsDesignRow)
                                                                 .Select(a => searchSyntaxGenerator.SearchRowByIndex(a.RowIndex)) ?? new String[0];
                                    result.Messages.Add(
                                        new PER_MissingStartOrEndRangeInDesignRowsOfRegionMessage(
                                                                                                  NeedleRangeMarkToString(NeedleRangeMark.StartRange),
                                                                                                  RegionKindToString(moduleRegionKind.Value),
                                                                                                  SourceModule.StateData,
                                                                                                  enumerable, null));
                                }
                            }
                        }
                        else
                        {
                            if ( !moduleRegionKind.HasValue )
                            {
                                result.Messages.Add(
                                                    new PER_MissingStartOrEndRangeMessage(
                                                                                          NeedleRangeMarkToString(NeedleRangeMark.StartRange),
                                                                                          SourcePatternElement.StateData,
                                                                                          String.Empty, null));
                            }
                            else
                            {
                                if ( SourceModule != null )
                                {
                                    var moduleRegionData = SourceModule.StateData.Regions.FirstOrDefault(a => a.RegionKind == moduleRegionKind.Value);

                                    var searchQueryBuilder = moduleRegionData != null
                                                                 ? searchSyntaxGenerator.SearchRowsByIndex(moduleRegionData.FirstRow.RowIndex,
                                                                                                           moduleRegionData.LastRow.RowIndex)
                                                                 : String.Empty;

                                    result.Messages.Add(
                                                        new PER_MissingStartOrEndRangeMessage(
                                                                                              NeedleRangeMarkToString(NeedleRangeMark.StartRange),
                                                                                              SourceModule.StateData,
                                                                                              searchQueryBuilder, null));
                                }
                            }
                        }
                    }

                    // Same messages as above, this time for a missing ChangeNeedleActionEnd.
                    if ( !startEndMarks.Contains(NeedleRangeMark.ChangeNeedleActionEnd) )
                    {
                        if ( IsDesign )
                        {
                            if ( !moduleRegionKind.HasValue )
                            {
                                result.Messages.Add(new PER_MissingStartOrEndRangeInDesignRowsMessage(
                                                                                                      NeedleRangeMarkToString(NeedleRangeMark.ChangeNeedleActionEnd),
                                                                                                      null));
                            }
                            else
                            {
                                if ( SourceModule != null )
                                {
                                    var enumerable = SourceModule.StateData.Regions
                                                                 .FirstOrDefault(a => a.RegionKind == moduleRegionKind.Value)?.Rows
                                                                 .Where(a => a.IsDesignRow)
                                                                 .Select(a => searchSyntaxGenerator.SearchRowByIndex(a.RowIndex)) ?? new String[0];
                                    result.Messages.Add(new PER_MissingStartOrEndRangeInDesignRowsOfRegionMessage(
                                                                                                                  NeedleRangeMarkToString(
                                                                                                                      NeedleRangeMark
                                                                                                                         .ChangeNeedleActionEnd),
                                                                                                                  RegionKindToString(moduleRegionKind.Value),
                                                                                                                  SourceModule.StateData,
                                                                                                                  enumerable, null));
                                }
                            }
                        }
                        else
                        {
                            if ( !moduleRegionKind.HasValue )
                            {
                                result.Messages.Add(
                                                    new PER_MissingStartOrEndRangeMessage(
                                                                                          NeedleRangeMarkToString(
                                                                                              NeedleRangeMark.ChangeNeedleActionEnd), SourcePatternElement.StateData,
                                                                                          String.Empty, null));
                            }
                            else
                            {
                                if ( SourceModule != null )
                                {
                                    var moduleRegionData = SourceModule.StateData.Regions.FirstOrDefault(a => a.RegionKind == moduleRegionKind.Value);

                                    var searchQueryBuilder = moduleRegionData != null
                                                                 ? searchSyntaxGenerator.SearchRowsByIndex(moduleRegionData.FirstRow.RowIndex,
                                                                                                           moduleRegionData.LastRow.RowIndex)
                                                                 : String.Empty;

                                    result.Messages.Add(
                                                        new PER_MissingStartOrEndRangeMessage(
                                                                                              NeedleRangeMarkToString(
                                                                                                  NeedleRangeMark.ChangeNeedleActionEnd),
                                                                                              SourceModule.StateData, searchQueryBuilder, null));
                                }
                            }
                        }
                    }
                }
            }

            // At most one calculator is made, since the three types exclude each other. Each
            // calculator gets the module, the pattern element, the design flag and the region
            // kind; an Invalid type gets none.
            if ( result.RepetitionType == RepetitionType.Simply )
            {
                result.RepetitionCalculator = new SimplyRepetitionCalculator(SourceModule, SourcePatternElement, IsDesign, moduleRegionKind);
            }

            if ( result.RepetitionType == RepetitionType.SimplyAran )
            {
                result.RepetitionCalculator = new SimplyAranRepetitionCalculator(SourceModule, SourcePatternElement, IsDesign, moduleRegionKind);
            }

            if ( result.RepetitionType == RepetitionType.ComplexAran )
            {
                result.RepetitionCalculator = new ComplexAranRepetitionCalculator(SourceModule, SourcePatternElement, IsDesign, moduleRegionKind);
            }

            // Passes the calculator's own messages on so that they reach the object's message
            // list.
            if ( result.RepetitionCalculator?.Messages.Any() == true )
            {
                result.Messages.AddRange(result.RepetitionCalculator.Messages);
            }

            // Without a calculator this is true even for an Invalid type, so such a failure shows
            // in the messages and RepetitionType, not in IsValid.
            result.IsValid = result.RepetitionCalculator?.IsValid ?? true;

            return result;
        }

        /// <summary>
        /// Passing the current element again returns at once and keeps the cache. IsDesign is left
        /// as the last module Init set it.
        /// </summary>
        public void Init(IPatternElementData data)
        {
            if ( SourcePatternElement == data )
            {
                return;
            }

            // Reset also clears SourceModule, so the check takes the pattern element path.
            Reset();

            SourcePatternElement = data;

            if ( !CheckRepetitionElement() )
            {
                RepetitionType = RepetitionType.Invalid;
            }

            // For a valid type, an expansion of 1 by 1 is converted by the calculator, and that
            // element is built and cached at once, which also sets LastRepetitionFactor.
            if ( RepetitionType != RepetitionType.Invalid )
            {
                GetPatternElementWithRepetitions(new Dimension<Int32>(1, 1));
            }
        }

        /// <summary>
        /// Runs a new check when the module differs or its active region has changed since the last
        /// Init. Unlike the pattern element overload, it builds no element in advance.
        /// </summary>
        public void Init(IModuleData data, Boolean isDesign)
        {
            if ( SourceModule == data &&
                 SourceActiveKeRegion == data.MetaData.ActiveRegionKind )
            {
                return;
            }

            Reset();

            SourceModule = data;

            SourceActiveKeRegion = data.MetaData.ActiveRegionKind;

            IsDesign = isDesign;

            if ( !CheckRepetitionElement() )
            {
                RepetitionType = RepetitionType.Invalid;
            }
        }

        /// <summary>
        /// Finds the cache entry for the last factor; it is null when there is none or when the
        /// entry is not an IModuleData.
        /// </summary>
        public IModuleData GetLastKnittingElementWithRepetitions()
        {
            if ( cacheRepetitionElements.ContainsKey(LastRepetitionFactor) )
            {
                return cacheRepetitionElements[LastRepetitionFactor] as IModuleData;
            }

            return null;
        }

        /// <summary>
        /// Takes the factor as given, with no conversion from an expansion.
        /// </summary>
        public IPatternElementData GetPatternElementWithRepetitions(Position<Int32> repetitionFactor) => GetPatternElementWithRepetitions(repetitionFactor.X,
            repetitionFactor.Y);

        /// <summary>
        /// Converts an expansion to a factor with the calculator before building; null without a
        /// calculator.
        /// </summary>
        public IPatternElementData GetPatternElementWithRepetitions(Dimension<Int32> expansion)
        {
            if ( RepetitionCalculator == null )
            {
                return null;
            }

            var calculateRepetitionFactor = RepetitionCalculator.GetRepetitionFromExpansion(expansion);

            return GetPatternElementWithRepetitions(calculateRepetitionFactor.X, calculateRepetitionFactor.Y);
        }

        /// <summary>
        /// Returns Position.Empty when no check has produced a calculator.
        /// </summary>
        public Position<Int32> GetRepetitionFromExpansion(Dimension<Int32> expansion) => RepetitionCalculator == null
                                                                                             ? Position<Int32>.Empty
                                                                                             : RepetitionCalculator.GetRepetitionFromExpansion(expansion);

        /// <summary>
        /// A cache hit returns the stored element and marks it as the last one. A miss lets the
        /// calculator create the element, names it after the source, copies its Source and caches
        /// it under the factor.
        /// </summary>
        private IPatternElementData GetPatternElementWithRepetitions(Int32 factorX, Int32 factorY)
        {
            if ( SourcePatternElement == null )
            {
                return null;
            }

            if ( RepetitionCalculator == null )
            {
                return null;
            }

            var callingKey = new Dimension<Int32>(factorX, factorY);

            if ( cacheRepetitionElements.ContainsKey(callingKey) )
            {
                LastRepetitionFactor = callingKey;

                return cacheRepetitionElements[callingKey] as IPatternElementData;
            }

            // An Invalid type stops the build even when a calculator from an earlier check is
            // still set.
            if ( RepetitionType == RepetitionType.Invalid || SourcePatternElement == null )
            {
                return null;
            }

            LastRepetitionFactor = callingKey;

            var patternElement = RepetitionCalculator.CreatePatternElement(callingKey);

            // Example: a source named "Cable" with factor 2, 3 becomes "Cable rep x2 y3".
            patternElement.MetaData.Name = $"{SourcePatternElement.MetaData.Name} rep x{factorX} y{factorY}";

            patternElement.MetaData.Source = SourcePatternElement.MetaData.Source;

            cacheRepetitionElements.Add(callingKey, patternElement);

            return patternElement;
        }

        public IModuleData GetKnittingElementWithRepetitions(Dimension<Int32> expansion)
        {
            if ( RepetitionCalculator == null )
            {
                return null;
            }

            var calculateRepetitionFactor = RepetitionCalculator.GetRepetitionFromExpansion(expansion);

            return GetKnittingElementWithRepetitions(calculateRepetitionFactor.X, calculateRepetitionFactor.Y);
        }

        public IModuleData GetKnittingElementWithRepetitions(Position<Int32> repetitionFactor) => GetKnittingElementWithRepetitions(repetitionFactor.X,
            repetitionFactor.Y);

        /// <summary>
        /// Builds a knitting element from the module for a given factor; nothing is cached, so each
        /// call creates a new element.
        /// </summary>
        private IModuleData GetKnittingElementWithRepetitions(Int32 factorX, Int32 factorY)
        {
            if ( SourceModule == null )
            {
                return null;
            }

            // Re-checks only when the module's active region has changed since the last Init; if
            // so, Reset drops the cache and messages and the calculator is rebuilt for the new
            // region.
            Init(SourceModule, IsDesign);

            if ( RepetitionCalculator == null )
            {
                return null;
            }

            var callingKey = new Dimension<Int32>(factorX, factorY);

            if ( RepetitionType == RepetitionType.Invalid || SourceModule == null )
            {
                return null;
            }

            LastRepetitionFactor = callingKey;

            return  RepetitionCalculator.CreateKnittingElement(callingKey);

        }

        /// <summary>
        /// Clearing both sources makes the next Init with either object run in full. The type is
        /// set to Invalid so nothing is built before a new check, and the messages of the last
        /// check are dropped.
        /// </summary>
        public void Reset()
        {
            // RepetitionCalculator, IsDesign, LastRepetitionFactor, SourceActiveKeRegion and the
            // two sizes keep their values.
            cacheRepetitionElements.Clear();

            messages.Clear();

            RepetitionType = RepetitionType.Invalid;

            SourceModule = null;

            SourcePatternElement = null;
        }

        /// <summary>
        /// Same lookup as the knitting variant, with a cast to IPatternElementData; null when no
        /// entry exists for the last factor.
        /// </summary>
        public IPatternElementData GetLastPatternElementWithRepetitions()
        {
            if ( cacheRepetitionElements.ContainsKey(LastRepetitionFactor) )
            {
                return cacheRepetitionElements[LastRepetitionFactor] as IPatternElementData;
            }

            return null;
        }

        public void WriteTimeTraces()
        {
        }

        /// <summary>
        /// Gives the translated tooltip name for four region kinds; any other kind falls back to
        /// "#KM: " followed by the enum name. Used in the region-specific messages.
        /// </summary>
        public static String RegionKindToString(ModuleRegionKind regionKind)
        {
            return regionKind switch
            {
                ModuleRegionKind.RegionStandardLeft => TranslationManager.Translation[
                    "SymbolViewControlData_Tooltip_RegionInfoRegionRegionStandardLeft"].ToString(),
                ModuleRegionKind.RegionStandardRight => TranslationManager.Translation[
                    "SymbolViewControlData_Tooltip_RegionInfoRegionRegionStandardRight"].ToString(),
                ModuleRegionKind.Region1x1L1Left => TranslationManager.Translation[
                    "SymbolViewControlData_Tooltip_RegionInfoRegionRegion1x1L1Left"].ToString(),
                ModuleRegionKind.Region1x1L1Right => TranslationManager.Translation[
                    "SymbolViewControlData_Tooltip_RegionInfoRegionRegion1x1L1Right"].ToString(),
                _ => $"#KM: {regionKind}",
            };
        }

        /// <summary>
        /// Gives the translated display name of a range mark for messages; marks not listed fall
        /// back to "#KM: " followed by the enum name.
        /// </summary>
        public static String NeedleRangeMarkToString(NeedleRangeMark rangeMark)
        {
            return rangeMark switch
            {
                NeedleRangeMark.StartRange => TranslationManager.Translation["TPL_5A79B40B-BE8A-4DB9-9230-A33A42209FA5"].ToString(),
                NeedleRangeMark.ChangeNeedleActionEnd => TranslationManager.Translation["TPL_8B24E382-81E9-4274-A6B9-0D275A3A412B"].ToString(),
                NeedleRangeMark.RepeatRange1 => TranslationManager.Translation["TPL_95EC958B-35D2-474D-BEDB-CDD8CC04D7AB"].ToString(),
                NeedleRangeMark.RepeatRange2 => TranslationManager.Translation["TPL_6CC20C95-0B20-4AAA-B85A-9953E4314905"].ToString(),
                NeedleRangeMark.OccupancyGroup1 => TranslationManager.Translation["SymbolId_OccupancyGroup1"].ToString(),
                NeedleRangeMark.OccupancyGroup2 => TranslationManager.Translation["SymbolId_OccupancyGroup2"].ToString(),
                NeedleRangeMark.ChangeNeedleActionStart => TranslationManager.Translation["SymbolId_ChangeNeedleActionStart"].ToString(),
                // NeedleRangeMark.ChangeNeedleActionMulti => TranslationManager.Translation["SymbolId_ChangeNeedleActionEnd"].ToString(), (other version)
                _ => $"#KM: {rangeMark}",
            };
        }

        /// <summary>
        /// Holds the outcome of checking one state data object until CheckRepetitionElement copies
        /// it into the instance; IsValid stays false until the check sets it.
        /// </summary>
        internal class CheckResult
        {
            internal readonly List<EvidenceMessage> Messages = new List<EvidenceMessage>();
            internal Boolean IsValid;

            internal RepetitionCalculatorBase RepetitionCalculator { get; set; }

            internal Size RepetitionElementDrawingSize { get; set; }

            internal RepetitionType RepetitionType { get; set; }
        }
    }
}
