/*
 * While a C1DataSource or RiaViewSource is selected, scans the project's assembly references for
 * DomainContext subclasses. The results go to
 * DerivedTypeTypeConverter<DomainContext>.DerivedTypes. The chosen DomainContextTypeName is
 * resolved to a Type in QueryNameTypeConverterBase.ContextType, and that step is redone on every
 * property change of the selected item. _item must be set before either save runs, because the
 * type scan reads _item.Context.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.ServiceModel.DomainServices.Client;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design;

namespace C1.Data.Design
{
    class TaskProvider : PrimarySelectionTaskProvider
    {
        readonly static System.Type BaseCtxtType = typeof(DomainContext);
        ModelItem _item = null;

        public TaskProvider()
        { }

        protected override void Activate(Microsoft.Windows.Design.Model.ModelItem item)
        {
            _item = item;
            // Subscribing lets a change to DomainContextTypeName refresh the query-name list right
            // away.
            item.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);
			
            // Save type information here to make its convertor get updated type information
            // Calling AssemblyReferences.GetTypes() frequently may cause performance problems
            SaveDerivedTypes(BaseCtxtType);
            SaveObjectContextType();
            base.Activate(item);
        }

        protected override void Deactivate()
        {
            if (_item != null)
            {
                // A new delegate still unsubscribes, because delegate equality compares the target
                // and the method.
                _item.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);
            }
        }

        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Update selected context type.
            SaveObjectContextType();
        }

        private IEnumerable<System.Type> GetDerivedTypes(System.Type baseType)
        {
            List<System.Type> types = new List<System.Type>();
            // Query all assembly referenced by the project
            foreach (ContextItem ci in _item.Context.Items)
            {
                AssemblyReferences ar = ci as AssemblyReferences;
                if (ar != null)
                {
                    // Try to load ServiceReference dll and find derived types
                    try
                    {
                        // Failures are swallowed, so one unloadable reference does not stop the
                        // scan of the others.
                        types.AddRange(ar.GetTypes(baseType));
                    }
                    catch
                    { }

                    // Load .NET assembly and find derived types
                    try
                    {
                        Assembly asm = Assembly.Load(ar.LocalAssemblyName);
                        if (asm != null)
                        {
                            // IsAssignableFrom also matches baseType itself. The same type may
                            // come from both sources; both cases are filtered out in
                            // SaveDerivedTypes.
                            types.AddRange(asm.GetTypes().Where(t => baseType.IsAssignableFrom(t)).Distinct());
                        }
                    }
                    catch
                    { }
                }
            }
            return types;
        }

        private void SaveDerivedTypes(System.Type baseType)
        {
            // Remove baseType from result list
            var derivedTypes = (from t in GetDerivedTypes(baseType) where !t.Equals(baseType) select t);
            // Abstract types and duplicates are removed here; non-public types are not filtered
            // out.
            DerivedTypeTypeConverter<DomainContext>.DerivedTypes = 
                (from t in derivedTypes where (!t.IsAbstract) select t).Distinct().ToArray<System.Type>();

        }

        private void SaveObjectContextType()
        {
            System.Type contextType = null;
            // Looks on the item first, then on its direct parent.
            var ctxtTypeNameProp = GetPropFromSelfOrParent("DomainContextTypeName");
            if (ctxtTypeNameProp != null)
            {
                string ctxtTypeName = (ctxtTypeNameProp.ComputedValue as string);
                if (!string.IsNullOrEmpty(ctxtTypeName))
                {
                    // Matches on FullName; duplicates from the scan are harmless because
                    // FirstOrDefault takes the first match.
                    contextType = (from t in GetDerivedTypes(BaseCtxtType)
                                   where (t.FullName == ctxtTypeName)
                                   select t).FirstOrDefault();
                }
            }

            // Assigned even when null, so a cleared or unresolvable name does not leave a stale
            // context type behind.
            QueryNameTypeConverterBase.ContextType = contextType;
        }

        private ModelProperty GetPropFromSelfOrParent(string propName)
        {
            // Only one level up is searched; grandparents are not consulted.
            ModelProperty prop = _item.Properties.Find(propName);
            if (prop == null && _item.Parent != null)
            {
                prop = _item.Parent.Properties.Find(propName);
            }
            return prop;
        }
    }
}
