/*
 * Builds the designer metadata table. The TaskProvider feature is attached to both C1DataSource
 * and RiaViewSource, and C1DataSource also gets the NagProvider and AboutContextMenuProvider
 * features. String-based type converters are placed on DomainContextTypeName and QueryName, so
 * their dropdowns show the context and query names gathered by TaskProvider.
 */
using System;
using FennoRa.Data.RiaServices;

namespace C1.Data.Design
{
    class RegisterDesigners : Microsoft.Windows.Design.Metadata.IProvideAttributeTable
    {
        private  static readonly Type DSControlType = typeof (C1DataSource);
        /// <summary>
        /// Must match the property name exactly, or the converter attaches to nothing.
        /// </summary>
        private  static readonly string ContextTypeMemberName = "DomainContextTypeName";
        private static readonly Type ContextTypeConverterType = typeof(StrDomainContextTypeConverter);

        private static readonly Type ViewSourceType = typeof(RiaViewSource);
        private static readonly Type QueryNameConverterType = typeof(QueryNameTypeConverter);
        private static readonly string QueryNameMemberName = "QueryName";

        public Microsoft.Windows.Design.Metadata.AttributeTable AttributeTable
        {
            get
            {
                // A fresh builder is created on each get, so every read returns a newly built
                // table.
                Microsoft.Windows.Design.Metadata.AttributeTableBuilder builder = new Microsoft.Windows.Design.Metadata.AttributeTableBuilder();

                builder.AddCustomAttributes(DSControlType, new Microsoft.Windows.Design.Features.FeatureAttribute(typeof(TaskProvider)));
                builder.AddCustomAttributes(ViewSourceType, new Microsoft.Windows.Design.Features.FeatureAttribute(typeof(TaskProvider)));

                builder.AddCustomAttributes(DSControlType, ContextTypeMemberName, new System.ComponentModel.TypeConverterAttribute(ContextTypeConverterType));
                // QueryNameTypeConverter relies on QueryNameTypeConverterBase.ContextType, which
                // TaskProvider sets.
                builder.AddCustomAttributes(ViewSourceType, QueryNameMemberName, new System.ComponentModel.TypeConverterAttribute(QueryNameConverterType));

                builder.AddCustomAttributes(DSControlType, new Microsoft.Windows.Design.Features.FeatureAttribute(typeof(NagProvider)));
                builder.AddCustomAttributes(DSControlType, new Microsoft.Windows.Design.Features.FeatureAttribute(typeof(AboutContextMenuProvider)));

                return builder.CreateTable();
            }
        }
    }

}
