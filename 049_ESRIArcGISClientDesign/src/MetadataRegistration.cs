/*
 * Registers the attribute tables with the designer and sets the assembly name and XML resource
 * name, both taken from the Map type's assembly. The AttributeTable property builds a fresh table
 * on each read.
 */
using System.Reflection;
using ESRI.ArcGIS.Client.Design.Common;
using ESRI.ArcGIS.Client.Design.Types.Core;
using Microsoft.Windows.Design.Metadata;

namespace ESRI.ArcGIS.Client.Design
{
    public class MetadataRegistration : MetadataRegistrationBase, IProvideAttributeTable
    {
        public MetadataRegistration()
        {
            var type = PlatformTypes.MapType;
            var assemblyName = type.Assembly.GetName();
            // The leading comma and space match the separator in an assembly-qualified type name.
            AssemblyFullName = ", " + assemblyName.FullName;
            // For namespace N and assembly name A, this yields "N.Design.A.xml".
            XmlResourceName = type.Namespace + ".Design." + assemblyName.Name + ".xml";
        }

        #region IProvideAttributeTable Members

        public AttributeTable AttributeTable
        {
            get
            {
                return BuildAttributeTable();
            }
        }

        #endregion
    }
}
