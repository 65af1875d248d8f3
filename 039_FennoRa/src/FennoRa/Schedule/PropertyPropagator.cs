/*
 * Copies a dependency property's value from one object to a property on another whenever it
 * changes. It does this by binding a private SourceSink property of its own to the source and
 * reacting in that property's change callback. A null value, or one equal to the source's metadata
 * default, clears the target so it returns to its own default. Dispose removes that binding and
 * ends the propagation.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace FennoRa.Schedule
{
	internal class PropertyPropagator : DependencyObject
	{
		private readonly DependencyObject		_sourceObject;
		private readonly DependencyProperty		_sourceProperty;
		private readonly DependencyObject		_targetObject;
		private readonly DependencyProperty		_targetProperty;
		private readonly string _sourcePropertyName;

		// this property is for private use only in this class.
		private static readonly DependencyProperty SourceSinkProperty = DependencyProperty.Register("SourceSink",
			typeof(object), typeof(PropertyPropagator), 
			new PropertyMetadata(null, OnSourceSinkChanged));

		#region ctors
		internal PropertyPropagator(DependencyObject sourceObject, DependencyProperty sourceProperty, string sourcePropertyName,
			DependencyObject targetObject, DependencyProperty targetProperty)
		{
			if (sourceObject == null)
				throw new ArgumentNullException("sourceObject");
			if (sourceProperty == null)
				throw new ArgumentNullException("sourceProperty");
			if (targetObject == null)
				throw new ArgumentNullException("targetObject");
			if (targetProperty == null)
				throw new ArgumentNullException("targetProperty");

			// All fields are assigned before Init, because setting the binding can raise the
			// change callback at once, and that callback reads the source and target fields.
			_sourceObject = sourceObject;
			_sourcePropertyName = sourcePropertyName;
			_sourceProperty = sourceProperty;
			_targetObject = targetObject;
			_targetProperty = targetProperty;

			Init();
		}
        /// <summary>
        /// Clears this object.
        /// </summary>
        public void Dispose()
        {
            ClearValue(SourceSinkProperty);
        }
		#endregion
        #region initialization
        private void Init()
        {
            // The binding follows the path string, while ProcessSourceValueChanged reads
            // SourceProperty directly; the sink's own value only serves as the change trigger.
            Binding sourceBinding = new Binding(_sourcePropertyName);
            sourceBinding.Mode = BindingMode.TwoWay;
            sourceBinding.Source = SourceObject;
            BindingOperations.SetBinding(this, SourceSinkProperty, sourceBinding);
        }
        #endregion

        #region object model
        public DependencyObject SourceObject
		{
			get { return _sourceObject; }
		}
        public DependencyProperty SourceProperty
		{
			get { return _sourceProperty; }
		}
        public DependencyObject TargetObject
		{
			get { return _targetObject; }
		}
        public DependencyProperty TargetProperty
		{
			get { return _targetProperty; }
		}
		#endregion

		#region private event handlers
		private static void OnSourceSinkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PropertyPropagator pp = (PropertyPropagator)d;
			pp.ProcessSourceValueChanged();
		}
		#endregion

		#region utility methods
		private void ProcessSourceValueChanged()
		{
			object val = SourceObject.GetValue(SourceProperty);
            // The default check compares references between the current value and the metadata
            // default for the source object's type.
            bool isDefault = val == null || SourceProperty.GetMetadata(SourceObject.GetType()).DefaultValue == SourceObject.GetValue(SourceProperty);
			if (isDefault)
			{
                TargetObject.ClearValue(TargetProperty);
			}
			else
			{
				// because we do not have an identical WPF property, we set the value explicitly.
                TargetObject.SetValue(TargetProperty, val);
			}
		}
		#endregion
	}
}
