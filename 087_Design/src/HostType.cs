using System.Windows;
using System.Windows.Controls.Design;
using System.Windows.Design.PropertyEditing;
using C1.Design;

#if !VSDESIGN
using FennoRa.Design;
#endif

enum HostType
{
    Expression,
    VisualStudio
}
