/*
 * Checks that QueryNameTypeConverter lists the query names of the DomainContextType set on the
 * data source that holds the view source. The view source is still being initialised, with no
 * query loaded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using C1.Data.Design;
using FennoRa.Data.RiaServices;
using Xunit;

namespace LiveLinq.Tests
{
    public class DesignTests
    {
        [Fact]
        public void TheQueryNameListHoldsTheQueriesOfTheDataSourcesDomainContext()
        {
            var dataSource = new C1DataSource { DomainContextType = typeof(ShopContext) };
            var viewSource = new RiaViewSource();
            // as while the XAML loader builds it: no query is loaded yet
            viewSource.BeginInit();
            dataSource.ViewSources.Add(viewSource);

            // The converter reaches the view source only through the context's Instance.
            var names = new QueryNameTypeConverter().GetStandardValues(new PropertyContext(viewSource));

            // Cast<string> makes the comparison check both the names and their order.
            Assert.Equal(new[] { "GetCustomers" }, names.Cast<string>());
        }

        // what the property grid hands a converter: the edited object
        private class PropertyContext : ITypeDescriptorContext
        {
            public PropertyContext(object instance) { Instance = instance; }
            public object Instance { get; }
            /// <summary>
            /// Only Instance carries data; the other members return null or true, or do nothing.
            /// </summary>
            public IContainer Container => null;
            public PropertyDescriptor PropertyDescriptor => null;
            public bool OnComponentChanging() => true;
            public void OnComponentChanged() { }
            public object GetService(Type serviceType) => null;
        }
    }
}
