using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace C1.Win.C1Gauge.Design
{
    /// <summary>
    /// Gauge-collection-editor.
    /// </summary>
    public class GaugeCollectionEditor : BaseCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="GaugeCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="C1GaugeBase"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public GaugeCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(C1GaugeBase) };
        }

        /// <summary>
        /// Without a clone pending, the user picks a new gauge from the gallery form, which may
        /// return null.
        /// </summary>
        protected override object CreateInstance(Type itemType)
        {
            if (cloneSource != null)
            {
                return cloneSource.Clone();
            }


            IDesignerHost host = (IDesignerHost)this.GetService(typeof(IDesignerHost));
            return C1.Shared.Design.C1Gauge.GaugeGalleryForm.SelectGauge(host);
        }

        /// <summary>
        /// A null instance gives a null list; otherwise the one instance is wrapped in a
        /// single-item list.
        /// </summary>
        protected override IList GetObjectsFromInstance(object instance)
        {
            ArrayList ret = null;
            if (instance != null)
            {
                ret = new ArrayList();
                ret.Add(instance);
            }
            return ret;
        }

        protected override string GetDisplayText(object value)
        {
            if (value != null)
            {
                // first try to get the name property of the object (if one is available)
                PropertyDescriptor pd = TypeDescriptor.GetProperties(value).Find("Name", false);
                if (pd != null)
                {
                    string name = (string)pd.GetValue(value);
                    if (!string.IsNullOrEmpty(name))
                    {
                        // A named gauge shows only its name in brackets; an unnamed one shows its
                        // short type name.
                        return String.Format("[{0}]", name);
                    }
                }

                // now use the default name
                string str = value.GetType().ToString();
                return str.Substring(str.LastIndexOf('.') + 1);
            }
            return base.GetDisplayText(value);
        }
    }
}
