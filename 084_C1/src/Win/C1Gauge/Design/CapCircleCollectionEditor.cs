using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Windows.Forms;

namespace C1.Win.C1Gauge.Design
{
    /// <summary>
    /// Cap-circle-collection-editor.
    /// </summary>
    public class CapCircleCollectionEditor : BaseCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="CapCircleCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="C1GaugeCap"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public CapCircleCollectionEditor(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// Only cap circles can be added to this collection.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(C1GaugeCapCircle) };
        }

        /// <summary>
        /// Overridden because the Cap.Circles property is a virtual property - cannot get notified when the new items are added...
        /// </summary>
        protected override object SetItems(object editValue, object[] value)
        {
            object ret = null;
            if (this.Context != null)
            {
                C1GaugeCap cap = this.Context.Instance as C1GaugeCap;
                if (cap != null)
                {
                    C1GaugeBase gauge = cap.Gauge();
                    PropertyDescriptor pd = TypeDescriptor.GetProperties(gauge)["Cap"];
                    IComponentChangeService svc = null;
                    // The change service is used only when the gauge is sited in design mode.
                    if (gauge.Site != null && gauge.Site.DesignMode)
                    {
                        svc = (IComponentChangeService)gauge.Site.GetService(typeof(IComponentChangeService));
                    }
                    if (pd != null && svc != null)
                    {
                        bool started = false;
                        try
                        {
                            svc.OnComponentChanging(gauge, pd);
                        }
                        catch (Exception ex)
                        {
                            // Here "started" means the changing notification failed. The items are
                            // then not set inside the notification; they are set by the fallback
                            // below, and no Changed event is sent.
                            started = true;
                            Debug.Write("Exception while sending changing event: " /*NOXLATE*/ + ex.ToString());
                            System.Windows.Forms.Design.IUIService ui = (System.Windows.Forms.Design.IUIService)gauge.Site.GetService(typeof(System.Windows.Forms.Design.IUIService));
                            if (ui != null)
                            {
                                ui.ShowError(ex);
                            }
                        }
                        if (!started)
                        {
                            ret = base.SetItems(editValue, value);
                            svc.OnComponentChanged(gauge, pd, null, null);
                        }
                    }
                }
            }
            // Applies the items when no notification was made or it failed. A base SetItems that
            // itself returns null would run twice.
            if (ret == null)
            {
                ret = base.SetItems(editValue, value);
            }
            return ret;
        }
    }
}
