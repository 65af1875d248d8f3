/*
 * Read-only view state each element gets in Render: data-to-screen matrix, eye vector, options,
 * far-corner indices and data bounds.
 */
using System.Windows.Media.Media3D;
using System.Collections.Generic;

namespace FennoRa.Chart3D
{
    internal interface IView3D
    {
        Matrix3D Matrix { get; }
        Vector3D Eye { get; }
        IDictionary<string, object> RenderOptions { get; }
        int FarIndex { get; }
        int FarIndex2 { get; }
        Point4D Min { get; }
        Point4D Max { get; }
    }
}
