/*
 * Abstract base for control data that is in one of three modes: auto, transparent, or explicit
 * when neither flag is set, in which case the subclass payload applies. Subclasses supply the
 * kind, payload reset, parsing, loading, saving and a detailed comparison. The base supplies
 * copy-on-write cloning, mode switching, the shared version and mode attributes, and the
 * mode-level part of equality. Changing mode through the IsAuto or IsTransparent setters calls
 * Reset first, so a payload does not survive such a change, and each setter clears the other flag.
 */
using Phx.Components.Data.PatternData;
using System.Numerics;

namespace Phx.Components.Data.PatternData.State
{
    internal abstract class ControlDataBase :
        IControlDataBase,
        IControlDataBaseRw
    {
        #region Members
        /// <summary>
        /// Both constructors set this to true, so by default GetWriteable hands out a copy instead
        /// of the instance itself.
        /// </summary>
        public bool isUndoAbility;
        /// <summary>
        /// Marks the instance held as the default buffer; PhxClone clears it on every clone so only
        /// the original keeps the mark.
        /// </summary>
        public bool IsDefaultBuffer;
        protected bool isAuto;
        protected bool isTransparent;
        #endregion

        #region Abstract members
        public abstract ControlDataKind Kind { get; }
        public abstract void Reset();
        public abstract bool Parse(string text);
        internal abstract bool IsEqual(ControlDataBase other);
        public abstract bool Load(YElement node);
        public abstract YElement Save(IStorageSchema schema, YElement targetNode);
        #endregion

        #region Constructors

        protected ControlDataBase()
        {
            isAuto = true;
            isTransparent = false;
            isUndoAbility = true;
        }

        /// <summary>
        /// isTransparent is left at its default false here, so passing false yields explicit mode
        /// with the subclass payload in force.
        /// </summary>
        protected ControlDataBase(bool auto)
        {
            isAuto = auto;
            isUndoAbility = true;
        }

        #endregion
        public virtual IControlDataBaseRw PhxClone()
        {
            // MemberwiseClone is a shallow copy: value fields are duplicated, but any
            // reference-type field a subclass adds is shared between original and clone.
            var newObject = (ControlDataBase)this.MemberwiseClone();
            newObject.IsDefaultBuffer = false;  // otherwise, if the current instance is the one of the default buffer, the clone would be set to default buffer as well
            return newObject;
        }
        IControlDataBase IPhxCloneable<IControlDataBase>.PhxClone() { return (IControlDataBase)PhxClone(); }

        public IControlDataBase AsControlDataBase()
        {
            return this;
        }
        /// <summary>
        /// The cast throws InvalidCastException if other does not derive from this class; a null
        /// reference passes through as null.
        /// </summary>
        public bool IsEqual(IControlDataBase other)
        {
            return IsEqual((ControlDataBase)other);
        }
        public bool IsEqual(IControlDataBaseRw other)
        {
            return IsEqual((ControlDataBase)other);
        }
        // IControlDataBaseRw
        #region
        public virtual bool IsUndoAbility
        {
            get { return isUndoAbility; }
            set { isUndoAbility = value; }
        }
        /// <summary>
        /// Copy-on-write: an undoable or default-buffer instance is not handed out for writing, so
        /// callers must continue with the returned object, which may differ from this.
        /// </summary>
        public IControlDataBaseRw GetWriteable()
        {
            if (IsUndoAbility)
            {
                return PhxClone();
            }
            if (IsDefaultBuffer)
            {
                return PhxClone();
            }
            return this;
        }
        public virtual bool IsAuto
        {
            get { return isAuto; }
            set
            {
                // Assigning the current value is a no-op, so the payload is reset only on a real
                // change; switching auto off lands in explicit mode, not transparent.
                if (isAuto != value)
                {
                    Reset();
                    isAuto = value;
                    isTransparent = false;
                }
            }
        }
        public virtual bool IsTransparent
        {
            get { return isTransparent; }
            set
            {
                // Setting true moves to transparent; setting false moves to explicit rather than
                // back to auto, because isAuto is cleared either way.
                if (isTransparent != value)
                {
                    Reset();
                    isTransparent = value;
                    isAuto = false;
                }
            }
        }
        #endregion

        // IDataContract
        #region

        public void Save(int version, YElement targetElement)
        {
            // Writes v, then only flags that differ from auto mode: auto writes neither b0 nor b1,
            // explicit writes b0=false, transparent writes b0=false and b1=true. A version of zero
            // or less writes nothing.
            if (version > 0)
            {
                targetElement.SetAttributeValue("v", version);
                if (!isAuto)
                {
                    targetElement.SetAttributeValue("b0", isAuto);
                }
                if (isTransparent)
                {
                    targetElement.SetAttributeValue("b1", isTransparent);
                }
            }
        }
        #endregion

        public override string ToString()
        {
            return $"ControlDataBase: {Kind}";
        }

        YElement IDataContract.Save(IStorageSchema schema, YElement targetNode)
        {
            return Save(schema, targetNode);
        }

        public override bool Equals(object obj)
        {
            return IsEqual(obj as IControlDataBase);
        }

        /// <summary>
        /// Returns a three-way result so subclasses compare payloads only when needed. Two auto or
        /// two transparent objects of the same Kind are Equal whatever their payloads, mixed modes
        /// are Unequal, and only two explicit objects yield CheckForDetails. The reference test
        /// covers the same instance and two nulls.
        /// </summary>
        protected static CompareResult BaseIsEqual(ControlDataBase a, ControlDataBase b)
        {
            if(a == b)
            {
                return CompareResult.Equal;
            }

            if(a == null || b == null)
            {
                return CompareResult.Unequal;
            }

            if(a.Kind != b.Kind)
            {
                return CompareResult.Unequal;
            }

            if((a.isAuto && b.isAuto) ||
                (a.isTransparent && b.isTransparent))
            {
                return CompareResult.Equal;
            }

            if(a.isAuto != b.isAuto ||
                a.isTransparent != b.isTransparent)
            {
                return CompareResult.Unequal;
            }

            return CompareResult.CheckForDetails;
        }
    }
}
