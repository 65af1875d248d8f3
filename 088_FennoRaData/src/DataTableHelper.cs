/*
 * Builds, at run time, a public class derived from DataRowView for a DataTable, with one typed
 * property per chosen column. Each property reads and writes the wrapped row through GetData(int)
 * and SetData(int, object), using the column's ordinal. The generated type also gets a static weak
 * reference to the table, which the inherited parameterless constructor reads to create a new row.
 * AnonymousType keeps the generated type and its DataRow constructor, and uses them to wrap rows
 * in instances.
 */
namespace FennoRa.Data
{
    using System;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.ComponentModel.DataAnnotations;

    internal static class ClassFactory
    {
        /// <summary>
        /// Copies every column of the table, in table order, and hands the array to the array
        /// overload.
        /// </summary>
        internal static AnonymousType CreateAnonymousType(DataTable dt)
        {
            DataColumn[] columns = new DataColumn[dt.Columns.Count];
            for (int i = 0; i < columns.Length; i++)
            {
                columns[i] = dt.Columns[i];
            }
            return CreateAnonymousType(dt, columns);
        }

        /// <summary>
        /// Looks up each name with dt.Columns[name], and throws ArgumentException naming the first
        /// name that yields null. A null names array is passed on as null, which the array overload
        /// treats as all columns; an empty array gives a type with no column properties.
        /// </summary>
        internal static AnonymousType CreateAnonymousType(DataTable dt, params string[] columnNames)
        {
            DataColumn[] columns = null;
            if (columnNames != null)
            {
                columns = new DataColumn[columnNames.Length];
                for (int i = 0; i < columns.Length; i++)
                {
                    string name = columnNames[i];
                    columns[i] = dt.Columns[name];
                    if (columns[i] == null)
                    {
                        throw new ArgumentException(string.Format("Column '{0}' not found on the table.", name));
                    }
                }
            }
            return CreateAnonymousType(dt, columns);
        }

        /// <summary>
        /// A null array means all columns of the table; otherwise each column must belong to dt, or
        /// ArgumentException is thrown.
        /// </summary>
        internal static AnonymousType CreateAnonymousType(DataTable dt, DataColumn[] columns)
        {
            if (columns == null)
            {
                columns = new DataColumn[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    columns[i] = dt.Columns[i];
                }
            }
            else
            {
                foreach (DataColumn col in columns)
                {
                    if (col.Table != dt)
                    {
                        throw new ArgumentException(string.Format("Column '{0}' does not belong to the table.", col.Name));
                    }
                }
            }

            #region create type

            string tableName = dt.Name;
            if (string.IsNullOrEmpty(tableName))
            {
                tableName = "object";
            }
            // Turns a plural table name into the singular used as the type name: "Categories"
            // becomes "Category", "Orders" becomes "Order". A single-letter name "s" is left
            // unchanged.
            if (tableName.Length > 1 && tableName.EndsWith("s"))
            {
                tableName = tableName.EndsWith("ies")
                    ? tableName.Substring(0, tableName.Length - 3) + "y"
                    : tableName.Substring(0, tableName.Length - 1);
            }

            // create dynamic assembly and type
            AssemblyName domainAssemblyName;
            // If the AssemblyName constructor rejects the text with FileLoadException, only the
            // part before the first comma, trimmed, is kept and tried again; a second failure
            // propagates.
            try
            {
                domainAssemblyName = new AssemblyName(tableName);
            }
            catch (System.IO.FileLoadException)
            {
                tableName = tableName.Split(',')[0].Trim();
                domainAssemblyName = new AssemblyName(tableName);
            }

            if (domainAssemblyName == null)
            {
                throw new ArgumentException("Can't create dynamic assembly with specified DataTable name");
            }

            // Each call defines a new run-only dynamic assembly in the current AppDomain, so
            // calling this twice for the same table produces two distinct types.
            AssemblyBuilder asmBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(
                domainAssemblyName, AssemblyBuilderAccess.Run);

            ModuleBuilder modBuilder = asmBuilder.DefineDynamicModule(tableName, true);

            TypeBuilder tB = modBuilder.DefineType(tableName, TypeAttributes.Public, typeof(DataRowView));

            // define .ctor
            ConstructorBuilder cB = tB.DefineConstructor(
                MethodAttributes.Public,
                CallingConventions.Standard, new Type[] { typeof(DataRow) });
            // The DataRow constructor only forwards its argument to DataRowView(DataRow), which
            // subscribes to the row's change and error events.
            cB.DefineParameter(1, ParameterAttributes.In, "dataRow");
            ILGenerator ctorilGen = cB.GetILGenerator();
            ConstructorInfo drvCtor = typeof(DataRowView).GetConstructor(new Type[] { typeof(DataRow) });
            ctorilGen.Emit(OpCodes.Ldarg_0);
            ctorilGen.Emit(OpCodes.Ldarg_1);
            ctorilGen.Emit(OpCodes.Call, drvCtor);
            ctorilGen.Emit(OpCodes.Ret);

            // define parameterless .ctor
            cB = tB.DefineConstructor(
                MethodAttributes.Public,
                CallingConventions.Standard, new Type[] { });
            // The parameterless constructor calls the base parameterless constructor. That
            // constructor finds the table through the _weakDT field by reflection, so it only
            // works after the field is set further down.
            ctorilGen = cB.GetILGenerator();
            drvCtor = typeof(DataRowView).GetConstructor(new Type[] { });
            ctorilGen.Emit(OpCodes.Ldarg_0);
            ctorilGen.Emit(OpCodes.Call, drvCtor);
            ctorilGen.Emit(OpCodes.Ret);

            // get the base class accessors used by the generated properties
            MethodInfo mGetter = typeof(DataRowView).GetMethod("GetData", new Type[] { typeof(int) });
            MethodInfo mSetter = typeof(DataRowView).GetMethod("SetData", new Type[] { typeof(int), typeof(object) });

            // for each column
            foreach (DataColumn column in columns)
            {
                // A column without a DataType becomes an object property. A value-type column that
                // allows DBNull becomes nullable; for example, an int column becomes int?.
                string key = column.ColumnEscapedName;
                Type type = column.DataType ?? typeof(object);
                if (column.AllowDBNull && type.IsValueType)
                {
                    type = typeof(Nullable<>).MakeGenericType(type);
                }

                // create property
                PropertyBuilder pB = tB.DefineProperty(key, PropertyAttributes.HasDefault, type, null);

                // attach display attribute to the property
                ConstructorInfo attCtor = typeof(DisplayAttribute).GetConstructor(Type.EmptyTypes);
                PropertyInfo attName = typeof(DisplayAttribute).GetProperty("Name");
                // The column caption becomes DisplayAttribute.Name on the property.
                CustomAttributeBuilder attBld = new CustomAttributeBuilder(attCtor, new object[0],
                    new PropertyInfo[] { attName }, new object[] { column.Caption });
                pB.SetCustomAttribute(attBld);

                // create getter, which reads the column value by its ordinal
                MethodAttributes getSetAttr = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;
                MethodBuilder mbGetProp = tB.DefineMethod("get_" + key, getSetAttr, type, Type.EmptyTypes);
                ILGenerator gilGen = mbGetProp.GetILGenerator();
                gilGen.Emit(OpCodes.Ldarg_0);
                // The ordinal is baked into the IL as a constant, so the type stays tied to each
                // column's position at the time it was created.
                gilGen.Emit(OpCodes.Ldc_I4, column.Ordinal);
                gilGen.Emit(OpCodes.Callvirt, mGetter);
                if (type.IsValueType)
                {
                    // Value types, including Nullable<T>, are unboxed, and reference types are
                    // cast. A stored value of another runtime type makes the property getter fail.
                    gilGen.Emit(OpCodes.Unbox_Any, type);
                }
                else
                {
                    gilGen.Emit(OpCodes.Castclass, type);
                }
                gilGen.Emit(OpCodes.Ret);
                pB.SetGetMethod(mbGetProp);

                // create setter, which writes the value to the column by its ordinal
                if (!column.ReadOnly)
                {
                    MethodBuilder mbSetProp = tB.DefineMethod("set_" + key, getSetAttr, null, new Type[] { type });
                    gilGen = mbSetProp.GetILGenerator();
                    gilGen.Emit(OpCodes.Ldarg_0);
                    gilGen.Emit(OpCodes.Ldc_I4, column.Ordinal);
                    gilGen.Emit(OpCodes.Ldarg_1);
                    if (type.IsValueType)
                    {
                        // Boxing matches SetData's object parameter. A Nullable<T> without a value
                        // boxes to null.
                        gilGen.Emit(OpCodes.Box, type);
                    }
                    gilGen.Emit(OpCodes.Callvirt, mSetter);
                    gilGen.Emit(OpCodes.Ret);
                    pB.SetSetMethod(mbSetProp);
                }
            }

            // append public static field: WeakReference _weakDT
            tB.DefineField("_weakDT", typeof(WeakReference), FieldAttributes.Static | FieldAttributes.Public);

            // creating type
            Type rowType = tB.CreateType();

            // set the static field (WeakReference _weakDT)
            // to a reference to the source DataTable
            FieldInfo fi = rowType.GetField("_weakDT", BindingFlags.Public | BindingFlags.Static);
            // A weak reference lets the table be collected even while the generated type stays
            // loaded. Once the table is collected, the parameterless constructor throws.
            fi.SetValue(rowType, new WeakReference(dt));

            // get ConstructorInfo of just created dynamic class
            drvCtor = rowType.GetConstructor(new Type[] { typeof(DataRow) });

            // The DataRow constructor is looked up here, once, and reused for every row
            // CreateRowView wraps.
            return new AnonymousType(rowType, drvCtor);

            #endregion
        }
    }

    /// <summary>
    /// Pairs a generated row type with its DataRow constructor.
    /// </summary>
    internal class AnonymousType
    {
        private Type _type;
        private System.Reflection.ConstructorInfo _ctor;

        public AnonymousType(Type type, System.Reflection.ConstructorInfo ci)
        {
            _type = type;
            _ctor = ci;
        }

        public DataRowView CreateRowView(DataRow dr)
        {
            // Calls the generated constructor through reflection. The cast always succeeds,
            // because the generated type derives from DataRowView.
            return (DataRowView)_ctor.Invoke(new object[] { dr });
        }

        /// <summary>
        /// Returns the generated type itself, whose properties mirror the chosen columns.
        /// </summary>
        public Type GetItemType()
        {
            return _type;
        }
    }
}
