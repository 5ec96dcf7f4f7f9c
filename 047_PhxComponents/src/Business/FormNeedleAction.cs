/*
 * Holds a fixed pairing of a front and rear needle action tied to a guid, and reports whether the
 * pairing carries usable data.
 */
using System;

using Phx.Components.Data.PatternData.State;


namespace Phx.Components.Business
{
    internal class FormNeedleAction
    {
        private readonly Guid guid;
        private readonly NeedleActionId front;
        private readonly NeedleActionId rear;

        public FormNeedleAction(Guid guid, NeedleActionId front, NeedleActionId rear)
        {
            this.guid = guid;
            this.front = front;
            this.rear = rear;
        }

        public NeedleActionId Front
        {
            get { return this.front; }
        }

        public NeedleActionId Rear
        {
            get { return this.rear; }
        }

        public bool IsValid
        {
            // Valid only with a non-empty guid and at least one action casting to a nonzero byte;
            // both zero means invalid even with a guid.
            get { return this.guid != Guid.Empty && ((byte)this.front != 0 || (byte)this.rear != 0); }
        }
    }
}
