/*
 * Exports shapes in the AAMA DXF form. A list of shapes is written to a file, with optional
 * bind-off line and minimal step height points. A single shape instead returns an IDxfOutput.
 */
namespace Phx.Components.Business
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

    [Guid("F6DE90CA-4875-4AE0-8042-B6E1149F3761")]
    public interface IExportDxf
    {
        void ExportDxfAama(List<ISingleShapeDataViewModel> singleShapeList, string fileName, bool addBindOffLinePoint = false, bool addMinStepHeightAtEndPoint = false);
        IDxfOutput ExportDxfAama(ISingleShapeDataViewModel singleShape);
    }
}
