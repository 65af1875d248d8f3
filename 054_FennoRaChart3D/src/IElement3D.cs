/*
 * Chart parts implement Render to produce screen projections for a view.
 */
using System.Collections.Generic;

namespace FennoRa.Chart3D
{
    internal interface IElement3D
    {            
        IList<Element3DProjection> Render(IView3D view);  
    }
}
