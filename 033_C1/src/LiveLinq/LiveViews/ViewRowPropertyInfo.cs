/*
 * Exposes a view row property's name and its ImmediateUpdate flag publicly. The name is copied
 * once at construction, and setting ImmediateUpdate on a read-only property throws
 * InvalidOperationException.
 */
namespace C1.LiveLinq.LiveViews
{
    public class ViewRowPropertyInfo
    {
        private readonly ViewRowPropertyDescriptor _propDescr;

        internal ViewRowPropertyInfo(ViewRowPropertyDescriptor propDescr)
        {
            _propDescr = propDescr;
            PropertyName = propDescr.Name;
        }

        public string PropertyName { get; private set; }
        
        public bool ImmediateUpdate
        {
            get { return _propDescr.ImmediateUpdate; }
            set { _propDescr.ImmediateUpdate = value; }
        }
    }
}
