/*
 * Wraps a native object reached through YcAssignmentBridge and forwards each operation to a bridge
 * call on the pointer it owns. The constructor allocates and constructs the native object. Init
 * stores the order, fills the native tables from it, initializes the color factory and then sends
 * every pattern's state across. CalculateYarnAreas, GetSerializedSize and both Serialize overloads
 * then act on that native state. Dispose or FreeNativeData destroys and frees the object and nulls
 * the pointer, and the GC.KeepAlive after each bridge call keeps this wrapper reachable until the
 * native call has returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Phx.Components.Native
{
    public partial class YcAssignment : IYcAssignment, IDisposable
    {
        /// <summary>
        /// Owned native instance passed to every bridge call; it is null if allocation failed in
        /// the constructor, and it is set back to null once the object is freed.
        /// </summary>
        private unsafe YcAssignmentNative* m_pNativeImpl;

        /// <summary>
        /// Runs the native destructor, then frees the 8 bytes allocated in the constructor. Because
        /// the field is nulled afterwards, a second call skips the null check and does nothing.
        /// </summary>
        public virtual unsafe void FreeNativeData()
        {
            YcAssignmentNative* pNativeImpl = m_pNativeImpl;
            if (pNativeImpl != null)
            {
                YcAssignmentBridge.DestructorYcAssignment(pNativeImpl);
                YcAssignmentBridge.delete(pNativeImpl, 8UL);
            }
            m_pNativeImpl = null;
        }

        /// <summary>
        /// Init calls this with -1 before any table is filled.
        /// </summary>
        public virtual unsafe int DebugTest(int debugValue)
        {
            int result = YcAssignmentBridge.DebugTest(m_pNativeImpl, debugValue);
            GC.KeepAlive(this);
            return result;
        }
        
        /// <summary>
        /// The declaration order fixes the integers sent to SendPatternData: DesignColors is 0,
        /// YCColorsDesignColors is 1 and DesignColorsYcColors is 2, so reordering the members
        /// changes what native receives.
        /// </summary>
        public enum FindSpansInputRule : int
        {
            DesignColors,
            YCColorsDesignColors,
            DesignColorsYcColors
        };

        /// <summary>
        /// Assigned by Init and read later by Init_KnittingElements, so it must be set before that
        /// call.
        /// </summary>
        private Phx.Components.Data.PatternData.Pattern.IOrderData m_order;

        private unsafe void Init_ColorFactory()
        {
            YcAssignmentBridge.Init_ColorFactory(m_pNativeImpl);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The steps run in a fixed order: the order is stored, all nine tables are filled, the
        /// color factory is initialized, and only then are the patterns sent through
        /// Init_KnittingElements, which reads m_order.
        /// </summary>
        public virtual unsafe void Init(Phx.Components.Data.PatternData.Pattern.IOrderData order)
        {
            m_order = order;
            DebugTest(-1);
            InitTable_PlatingTableIn(order);
            InitTable_PlatingYcTableIn(order);
            InitTable_YpiTable(order);
            InitTable_copyOfMultiSystemColors(order);
            InitTable_copyOfPlatingColors(order);
            InitTable_copyOfAllColors(order);
            InitTable_colorTable(order);
            InitTable_ycTable(order);
            InitTable_cpTable(order);
            YcAssignmentBridge.Init_ColorFactory(m_pNativeImpl);
            GC.KeepAlive(this);
            Init_KnittingElements();
        }

        /// <summary>
        /// Each pattern is sent under its position in OrderedSinglePatterns. For example, with
        /// three patterns where only pattern 1 has a YcState, the calls are (0, DesignColors), (1,
        /// DesignColors), (1, YCColorsDesignColors), (2, DesignColors).
        /// </summary>
        public static unsafe void SendOrderDataToNative(Phx.Components.Data.PatternData.Pattern.IOrderData orderData, YcAssignmentNative* ycAssignment)
        {
            Phx.Components.Data.PatternData.State.IStateDataBase recolorSlimState = orderData.RecolorSlimState;
            // Materialized once, so the index passed as patternIndex matches the enumeration
            // order.
            Phx.Components.Data.PatternData.Pattern.ISinglePatternData[] patternDataArray = orderData.OrderedSinglePatterns.ToArray();


            for (int patternIndex = 0; patternIndex < patternDataArray.Length; patternIndex++)
            {
                Phx.Components.Data.PatternData.Pattern.ISinglePatternData pattern = patternDataArray[patternIndex];
                int nrOfNeedles = pattern.ExpandedState.NrOfNeedles;
                // The design pass sends this pattern's row indexes into the shared recolor slim
                // state, with the needle count taken from ExpandedState.
                SendPatternDataToNative(pattern.RowIndexsInRecolorSlimState, nrOfNeedles, recolorSlimState, FindSpansInputRule.DesignColors, ycAssignment, patternIndex);
                if (pattern.YcState != null)
                {
                    Phx.Components.Data.PatternData.State.IYcStateData ycState = pattern.YcState;
                    nrOfNeedles = pattern.YcState.NrOfNeedles;
                    // The YC pass sends null row indexes and the pattern's own YcState, with the
                    // needle count taken from that state.
                    SendPatternDataToNative(null, nrOfNeedles, ycState, FindSpansInputRule.YCColorsDesignColors, ycAssignment, patternIndex);
                }
            }
        }

        public virtual unsafe ulong GetSerializedSize()
        {
            ulong result = YcAssignmentBridge.GetSerializedSize(m_pNativeImpl, true);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns the raw pointer without keeping this object alive. A copy taken before Dispose
        /// points to freed memory afterwards.
        /// </summary>
        public unsafe YcAssignmentNative* GetYcAssignmentNative()
        {
            return m_pNativeImpl;
        }

        private unsafe void DestructorYcAssignment()
        {
            YcAssignmentNative* pNativeImpl = m_pNativeImpl;
            if (pNativeImpl != null)
            {
                YcAssignmentBridge.DestructorYcAssignment(pNativeImpl);
                YcAssignmentBridge.delete(pNativeImpl, 8UL);
            }
            m_pNativeImpl = null;
        }

        /// <summary>
        /// Native memory is released only when disposing is true; a call with false frees nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DestructorYcAssignment();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        public unsafe YcAssignment()
        {
            YcAssignmentNative* pNativeImpl = (YcAssignmentNative*)YcAssignmentBridge.@new(8UL);
            m_pNativeImpl = (pNativeImpl == null) ? null : YcAssignmentBridge.ConstructorYcAssignment(pNativeImpl);
        }

        private unsafe void InitTable_PlatingTableIn(Phx.Components.Data.PatternData.Pattern.IOrderData order)
        {
            YcAssignmentBridge.InitTable_PlatingTableIn(m_pNativeImpl, order);
            GC.KeepAlive(this);
        }

        private unsafe void InitTable_PlatingYcTableIn(Phx.Components.Data.PatternData.Pattern.IOrderData order)
        {
            YcAssignmentBridge.InitTable_PlatingYcTableIn(m_pNativeImpl, order);
            GC.KeepAlive(this);
        }

        private unsafe void InitTable_YpiTable(Phx.Components.Data.PatternData.Pattern.IOrderData order)
        {
            YcAssignmentBridge.InitTable_YpiTable(m_pNativeImpl, order);
            GC.KeepAlive(this);
        }

        private unsafe void InitTable_copyOfMultiSystemColors(Phx.Components.Data.PatternData.Pattern.IOrderData order)
        {
            YcAssignmentBridge.InitTable_copyOfMultiSystemColors(m_pNativeImpl, order);
            GC.KeepAlive(this);
        }

        private unsafe void InitTable_copyOfPlatingColors(Phx.Components.Data.PatternData.Pattern.IOrderData order)
        {
            YcAssignmentBridge.InitTable_copyOfPlatingColors(m_pNativeImpl, order);
            GC.KeepAlive(this);
        }

        private unsafe void InitTable_copyOfAllColors(Phx.Components.Data.PatternData.Pattern.IOrderData order)
        {
            YcAssignmentBridge.InitTable_copyOfAllColors(m_pNativeImpl, order);
            GC.KeepAlive(this);
        }

        private unsafe void InitTable_colorTable(Phx.Components.Data.PatternData.Pattern.IOrderData order)
        {
            YcAssignmentBridge.InitTable_colorTable(m_pNativeImpl, order);
            GC.KeepAlive(this);
        }

        private unsafe void InitTable_ycTable(Phx.Components.Data.PatternData.Pattern.IOrderData order)
        {
            YcAssignmentBridge.InitTable_ycTable(m_pNativeImpl, order);
            GC.KeepAlive(this);
        }

        private unsafe void InitTable_cpTable(Phx.Components.Data.PatternData.Pattern.IOrderData order)
        {
            YcAssignmentBridge.InitTable_cpTable(m_pNativeImpl, order);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The knitting elements are the patterns of the bound order.
        /// </summary>
        private unsafe void Init_KnittingElements()
        {
            SendOrderDataToNative(m_order, m_pNativeImpl);
            GC.KeepAlive(this);
        }

        private static unsafe void SendPatternDataToNative(int[] rowIndexes, int nrOfNeedles, Phx.Components.Data.PatternData.State.IStateDataBase state, FindSpansInputRule findSpansInputRule, YcAssignmentNative* ycAssignment, int patternIndex)
        {
            YcAssignmentBridge.SendPatternData(ycAssignment, patternIndex, (int)findSpansInputRule, nrOfNeedles, rowIndexes, state);
        }

        /// <summary>
        /// The list is always created empty here and is never passed to the bridge, so callers
        /// receive no messages. The bool comes straight from native.
        /// </summary>
        public virtual unsafe bool CalculateYarnAreas(out List<Phx.Components.Infrastructure.EvidenceMessage> messages)
        {
            messages = new List<Phx.Components.Infrastructure.EvidenceMessage>();
            bool result = YcAssignmentBridge.CalculateYarnAreas(m_pNativeImpl);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The buffer takes GetSerializedSize() bytes; returns the number written.
        /// </summary>
        public virtual unsafe ulong Serialize(byte[] buf)
        {
            ulong result;
            // Pinning keeps the array from moving while native writes into it, and buf.Length is
            // passed as the capacity. A null buf throws when buf.Length is read.
            fixed (byte* pBuf = buf)
            {
                result = YcAssignmentBridge.Serialize(m_pNativeImpl, pBuf, (ulong)buf.Length);
            }
            GC.KeepAlive(this);
            return result;
        }

        public virtual unsafe bool Serialize(string sFileName)
        {
            bool result;
            // Pins the string's UTF-16 characters so native can read the file name in place for
            // the duration of the call.
            fixed (char* pFileName = sFileName)
            {
                result = YcAssignmentBridge.Serialize(m_pNativeImpl, pFileName);
            }
            GC.KeepAlive(this);
            return result;
        }
    }
}
