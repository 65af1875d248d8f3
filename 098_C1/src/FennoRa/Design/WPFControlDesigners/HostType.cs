/*
 * Defines an internal enum with two host kinds, Expression and VisualStudio.
 */
#region Usings


#endregion

namespace FennoRa.Design.WPFControlDesigners
{
    internal enum HostType
    {
        Expression,
        VisualStudio
    }
}
