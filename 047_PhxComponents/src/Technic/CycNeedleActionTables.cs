using System;
using System.Collections.Generic;
using System.Linq;
using data = Phx.Components.Data.PatternData;

// Decode raw action bits as stored in the pattern into something more comfortable to work with.

namespace Phx.Components.Technic
{
    internal class CycNeedleActionTables
    {
        // BitMask for CycSysFunction.g[0..3]
        public enum CycSysFunction
        {
            /// <summary>
            /// These values are bit positions, not masks. Callers shift 1 by them, so CycStitch = 5
            /// becomes mask 32.
            /// </summary>
            CycTuck = 0,
            CycGiveToFrontNeedleBed = 1,          // a = a + 1
                                                             // when this bit is not set -> p_wirkwerkzeug lesen!
            CycGiveToBackNeedleBed = 2,           // c = c + 1
            CycGiveToAdditionalFrontNeedleBed = 3, // b = b + 1
            CycGiveToAdditionalBackNeedleBed = 4,  // d = d + 1

            CycStitch = 5,                  // Schlaufenbildung
            CycGiveFromAdditionalFrontNeedleBed = 6, // b = b - 1
            CycGiveFromAdditionalBackNeedleBed = 7,  // d = d - 1
            CycGiveSplitt = 8,                  // b = 0, c = 0, d = 0;
            CycLoopSinking = 9,                // Schlaufenabzug (unvollst. Schlaeufe auf Platine zieht das gesamte System)
            CycNonLoopSunkenTuck = 10,          // wie CycTuck, versenkt aber unvollständige Schlaufe
            CycNonLoopSunkenStitch = 11         // wie CycStitch, aber bringt keine Schlaufe C in den Schlaufenen
        }

        // The position II part of the pattern is only interpreted in YC_LEX mode and can contain commands to move needles into a transfer position.
        internal static readonly ushort[] CycNeedleActionToCycSysfunction = new ushort[]{
            0, // 0: stitch(Position I) & tuck(Position II) -> no influence on R1 system
            (ushort)(1 << (int)CycSysFunction.CycStitch), // 1: tuck(Position I) & stitch(Position II)

            (ushort)(1 << (int)CycSysFunction.CycTuck),                         // 2: EmptyNeedle - must be ignored
            (ushort)(1 << (int)CycSysFunction.CycGiveToBackNeedleBed),          // 3: TransferDown
            (ushort)(1 << (int)CycSysFunction.CycGiveToFrontNeedleBed),          // 4: TransferUp
            (ushort)(1 << (int)CycSysFunction.CycGiveToAdditionalBackNeedleBed),   // 5: TransferDownOut
            (ushort)(1 << (int)CycSysFunction.CycGiveToAdditionalFrontNeedleBed),  // 6: TransferUpOut
            (ushort)(1 << (int)CycSysFunction.CycGiveFromAdditionalFrontNeedleBed),            // 7: TransferDownIn
            (ushort)(1 << (int)CycSysFunction.CycGiveFromAdditionalBackNeedleBed),             // 8: TransferUpIn

            (ushort)(1 << (int)CycSysFunction.CycGiveSplitt), // 9: split & tuck

            (ushort)(1 << (int)CycSysFunction.CycGiveSplitt), // 10: split & stitch

            0, // 11
            (ushort)(1 << (int)CycSysFunction.CycLoopSinking),            // 12: CYC specific: merge system into sated pattern (pull unfinished loop from tuck races)
            0, // 13
            (ushort)(1 << (int)CycSysFunction.CycNonLoopSunkenTuck),                    // 14: CYC specific: tuck (does sink incomplete loops) - originally found in position 1 only
            (ushort)(1 << (int)CycSysFunction.CycNonLoopSunkenStitch),                     // 15: CYC specific: stitch (no empty loop)
            0, 0, 0, 0
            };
        /// <summary>
        /// This is a three-state cache indexed directly by a mask value. NotCached must be 0 so
        /// that a freshly allocated array means nothing has been checked yet.
        /// </summary>
        private enum sysFunctionCacheValue : byte {
            NotCached = 0,
            IsValid,
            IsInvalid,
        }
        private readonly ushort[] validSysFunctionMasks;
        private readonly sysFunctionCacheValue[] sysFunctionCache;

        internal CycNeedleActionTables(data.Machine.IMachineData machine)
        {
            // Each entry lists the system functions one machine system can perform together. Each
            // entry becomes one bitmask in validSysFunctionMasks.
            var functionCombinations = machine.Attrib.SystemFunction.SysFuncCombinations;
            List<ushort> validMasksFromMachine = new List<ushort>();
            foreach (var maskFuncs in functionCombinations)
            {
                int mask = 0;
                // Machine functions with no case below add no bit. Such a combination contributes
                // only its known functions.
                foreach (data.Machine.SysFunction func in maskFuncs)
                {
                    switch (func)
                    {
                        case data.Machine.SysFunction.Tuck:
                            mask |= (1 << (int)CycSysFunction.CycTuck); break;
                        case data.Machine.SysFunction.Stitch:
                            mask |= (1 << (int)CycSysFunction.CycStitch); break;
                        case data.Machine.SysFunction.GiveToBackNeedleBed:
                            mask |= (1 << (int)CycSysFunction.CycGiveToBackNeedleBed); break;
                        case data.Machine.SysFunction.GiveToFrontNeedleBed:
                            mask |= (1 << (int)CycSysFunction.CycGiveToFrontNeedleBed); break;
                        case data.Machine.SysFunction.GiveToAdditionalBackNeedleBed:
                            mask |= (1 << (int)CycSysFunction.CycGiveToAdditionalBackNeedleBed); break;
                        case data.Machine.SysFunction.GiveToAdditionalFrontNeedleBed:
                            mask |= (1 << (int)CycSysFunction.CycGiveToAdditionalFrontNeedleBed); break;
                        case data.Machine.SysFunction.GiveFromAdditionalFrontNeedleBed:
                            mask |= (1 << (int)CycSysFunction.CycGiveFromAdditionalFrontNeedleBed); break;
                        case data.Machine.SysFunction.GiveFromAdditionalBackNeedleBed:
                            mask |= (1 << (int)CycSysFunction.CycGiveFromAdditionalBackNeedleBed); break;
                        case data.Machine.SysFunction.GiveSplitt:
                            mask |= (1 << (int)CycSysFunction.CycGiveSplitt); break;
                        case data.Machine.SysFunction.LoopSinking:
                            mask |= (1 << (int)CycSysFunction.CycLoopSinking); break;
                        case data.Machine.SysFunction.NonLoopSunkenTuck:
                            mask |= (1 << (int)CycSysFunction.CycNonLoopSunkenTuck); break;
                        case data.Machine.SysFunction.NonLoopSunkenStitch:
                            mask |= (1 << (int)CycSysFunction.CycNonLoopSunkenStitch); break;
                    }
                }
                // Duplicate combinations are kept as separate entries. This is harmless, because
                // matching only needs one hit.
                validMasksFromMachine.Add((ushort)mask);
            }
            validSysFunctionMasks = validMasksFromMachine.ToArray();
            // The cache is indexed by the raw mask, so its size covers every ushort value,
            // including masks with bits that no machine combination contains.
            int sysFuncCacheSize = ushort.MaxValue + 1;
            sysFunctionCache = new sysFunctionCacheValue[sysFuncCacheSize];
        }

        // check whether a given mask contains any combination of the system functions understood by the machine
        // Regular pattern bits are allowed to set even if they do not exist on the machine (eg GiveToAdditionalFrontBed on mono-machines)
        internal bool SysFunctionMaskIsValid(ushort maskFront, ushort maskRear)
        {
            // A mask is valid when all of its bits are contained in at least one machine
            // combination. For example, stitch alone (32) is valid against Tuck|Stitch (33), but
            // 32|4 is not. Both maskFront and maskRear are used directly as cache indices, so each
            // must be smaller than the cache size.
            bool frontIsValid = false;
            bool rearIsValid = false;
            if (sysFunctionCache[maskFront] != sysFunctionCacheValue.NotCached)
            {
                // A cached invalid result on either side decides the answer at once, without
                // scanning.
                if (sysFunctionCache[maskFront] != sysFunctionCacheValue.IsValid)
                    return false;
                frontIsValid = true;
            }
            if (sysFunctionCache[maskRear] != sysFunctionCacheValue.NotCached)
            {
                if (sysFunctionCache[maskRear] != sysFunctionCacheValue.IsValid)
                    return false;
                rearIsValid = true;
            }
            // This is the fast path when both sides were already cached as valid.
            if (frontIsValid & rearIsValid) return true;

            if (!frontIsValid)
            {
                // This is a linear scan over the machine combinations. Mask 0 is a subset of every
                // entry, so it is valid whenever at least one combination exists. With no
                // combinations, every mask is stored as invalid.
                foreach (ushort m in validSysFunctionMasks)
                {
                    if ((m & maskFront) == maskFront)
                    {
                        sysFunctionCache[maskFront] = sysFunctionCacheValue.IsValid;
                        frontIsValid = true;
                        break;
                    }
                }
                // Negative results are cached too, so repeated invalid masks also skip the scan.
                if (!frontIsValid) // not found in reference table
                    sysFunctionCache[maskFront] = sysFunctionCacheValue.IsInvalid;
            }
            if (!rearIsValid)
            {
                // This repeats the front logic for the rear mask. If front and rear are equal and
                // the front scan just cached that value, the rear is still scanned again because
                // rearIsValid was decided before the front was cached.
                foreach (ushort m in validSysFunctionMasks)
                {
                    if ((m & maskRear) == maskRear)
                    {
                        sysFunctionCache[maskRear] = sysFunctionCacheValue.IsValid;
                        rearIsValid = true;
                        break;
                    }
                }
                if (!rearIsValid) // not found in reference table
                    sysFunctionCache[maskRear] = sysFunctionCacheValue.IsInvalid;
            }
            // This returns true only when both beds pass. Each side's result stays in the cache
            // for later calls.
            return (frontIsValid & rearIsValid);
        }

    }
}
