using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Windows.Design.Metadata;

namespace ESRI.ArcGIS.Client.Design.Common
{
    /// <summary>
    /// Builds the design assembly's attribute table from every attribute table builder it holds,
    /// adding the member descriptions of the runtime's XML documentation when the assembly embeds
    /// it under <see cref="XmlResourceName"/>.
    /// </summary>
    public abstract class MetadataRegistrationBase
    {
        /// <summary>Gets or sets ", " and the runtime assembly's full name, to complete its type names.</summary>
        protected string AssemblyFullName { get; set; }

        /// <summary>Gets or sets the name of the embedded XML documentation of the runtime.</summary>
        protected string XmlResourceName { get; set; }

        protected AttributeTable BuildAttributeTable()
        {
            var builder = new AttributeTableBuilder();
            foreach (var type in GetType().Assembly.GetTypes().Where(t => typeof(AttributeTableBuilder).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                builder.AddTable(((AttributeTableBuilder)Activator.CreateInstance(type)).CreateTable());
            AddDescriptions(builder);
            return builder.CreateTable();
        }

        private void AddDescriptions(AttributeTableBuilder builder)
        {
            Stream stream = XmlResourceName == null ? null : GetType().Assembly.GetManifestResourceStream(XmlResourceName);
            if (stream == null)
                return;
            using (stream)
            {
                foreach (var member in XDocument.Load(stream).Descendants("member"))
                {
                    // "P:Namespace.Type.Property" names a property; its summary is its description
                    string name = (string)member.Attribute("name") ?? string.Empty;
                    var summary = member.Element("summary");
                    int dot = name.LastIndexOf('.');
                    if (!name.StartsWith("P:") || summary == null || dot < 0)
                        continue;
                    var type = Type.GetType(name.Substring(2, dot - 2) + AssemblyFullName);
                    if (type != null)
                        builder.AddCustomAttributes(type, name.Substring(dot + 1), new DescriptionAttribute(summary.Value.Trim()));
                }
            }
        }
    }
}
