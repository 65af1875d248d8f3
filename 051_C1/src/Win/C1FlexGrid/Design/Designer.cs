using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using C1.Util.Licensing;
namespace C1.Win.C1FlexGrid.Design
{
    /// <summary>
    /// ControlDesigner implementation for the <see cref="C1FlexGrid"/> control. 
    /// </summary>
    class Designer : C1.Util.Design.ControlDesigner
    {
    }
}
