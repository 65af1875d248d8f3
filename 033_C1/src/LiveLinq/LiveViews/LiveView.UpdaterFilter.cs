/*
 * Records, for one property path, whether a view may update it and whether its value is stored by
 * the view itself. Both flags start out permissive and can only be cleared, never restored.
 */
using System.ComponentModel;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.Metadata;

namespace C1.LiveLinq.LiveViews
{
    internal class UpdaterProperty
    {
        private UpdaterProperty _sourceProperty;
        private bool _notViewStored;

        public PropertyBinding Binding { get; set; }

        public UpdaterProperty SourceProperty
        {
            get { return _sourceProperty; }
            set { _sourceProperty = value; }
        }

        public bool IsViewStored
        {
            // True only while MakeNotViewStored has never been called and the property has neither
            // a Binding nor a SourceProperty. Setting either one makes it false.
            get { return !_notViewStored && Binding == null && SourceProperty == null; }
        }

        public void MakeNotViewStored()
        {
            _notViewStored = true;
        }

        public PropertyDescriptor Descriptor
        {
            get { return Path.AsProperty(); }
        }

        public PropertyPath Path { get; private set; }

        public bool CanBeUpdated { get; private set; }

        public void MakeNotUpdatable()
        {
            CanBeUpdated = false;
        }

        public UpdaterProperty(PropertyPath path)
        {
            Path = path;
            // Every property starts out updatable. MakeNotUpdatable is the only way to clear this,
            // and nothing sets it back.
            CanBeUpdated = true;
        }

        public override string ToString()
        {
            var value = Descriptor.ToString();
            if (!CanBeUpdated)
                value += " not updatable";
            return value;
        }
    }
}
