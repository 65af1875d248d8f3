/*
 * Pairs an object with an XML element; setters are internal.
 */
using System;
using System.Xml.Linq;

namespace FennoRa.Docking
{
    public struct DockSettingsItem
    {
		public object Object { get; internal set; }

		public XElement Element { get; internal set; }
    }
}
