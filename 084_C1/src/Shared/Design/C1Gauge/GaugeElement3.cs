/*
 * Abstract base for gauge elements that read and write XML, clone themselves and report changes to
 * an owner element. Cloning asks the subclass for a blank instance and then copies this one into
 * it, and disposing only calls the overridable resource release.
 */
using System;
using System.Xml;

namespace C1.Shared.Design.C1Gauge
{
	public abstract class GaugeElement3 : ICloneable, IDisposable
	{
		protected GaugeElement3()
		{
		}

		internal abstract void ReadXml(XmlNode node);

		internal abstract void WriteXml(XmlWriter writer);

		internal abstract GaugeElement3 CreateInstance();

		internal abstract void CopyFrom(GaugeElement3 source);

		internal virtual void ReleaseResources()
		{
		}

		object ICloneable.Clone()
		{
			GaugeElement3 copy = this.CreateInstance();
			copy.CopyFrom(this);
			return copy;
		}

		void IDisposable.Dispose()
		{
			this.ReleaseResources();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public object OwnerObject()
		{
			return this.owner;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Name()
		{
			return this.name;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Name(string value)
		{
			// Null is stored as an empty string, and NotifyChanged runs only when the name
			// actually changes.
			if (value == null)
			{
				value = string.Empty;
			}
			if (this.name != value)
			{
				this.name = value;
				this.NotifyChanged();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal IGaugeElement Owner()
		{
			return this.owner;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void Owner(IGaugeElement value)
		{
			this.owner = value;
		}

		internal void NotifyChanged()
		{
			// Without an owner the change is dropped; with one it is always reported with true.
			if (this.owner != null)
			{
				this.owner.NotifyChanged(true);
			}
		}

		private IGaugeElement owner;
		private string name = string.Empty;
	}
}
