/*
 * Declares a singleton service that registers, unregisters and updates single shapes against
 * pending forms, with each call taking a 1x1-technic flag. LockUpdate and UnlockUpdate form a
 * separate pair.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business
{
    [Singleton]
    [System.Runtime.InteropServices.Guid("6B50B75D-6C12-4E31-86AD-83C6181BDE4E")]
    public interface IUpdatePendingFormService
    {
        void LockUpdate();
        void UnlockUpdate();
        void RegisterSingleShape(ISingleShapeData singleShape, IPendingFormData pendingForm, bool is1x1Technic);
        void UnregisterSingleShape(ISingleShapeData singleShape, IPendingFormData pendingForm, bool is1x1Technic);
        void UpdateForm(ISingleShapeData singleShape, IPendingFormData pendingForm, bool is1x1Technic);
        /// <summary>
        /// Registration is queried by shape and 1x1 flag only; no pending form is passed.
        /// </summary>
        bool IsSingleShapeRegistered(ISingleShapeData singleShape, bool is1x1Technic);
    }
}
