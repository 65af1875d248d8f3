/*
 * Groups VisualInterval items by the value found at the end of a dotted property path. Setting
 * PropertyName splits the path on dots and resolves each segment by reflection. Resolution starts
 * at VisualInterval and moves to each property's type in turn. GroupNameFromItem walks the
 * resolved chain for an item and returns the values in an array. NamesMatch compares two such
 * arrays element by element.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace FennoRa.Schedule
{
	public class VisualIntervalGroupDescription : GroupDescription
	{
		static Type VisualIntervalType = typeof(VisualInterval);

		public VisualIntervalGroupDescription()
			: base()
		{
		}


		public override object GroupNameFromItem(object item, int level, CultureInfo culture)
		{
			// With an empty PropertyName, _count is 0 and each item gets an empty array, which
			// NamesMatch treats as equal, so all items share one group.
			object[] result = new object[_count];

			for (int i = 0; i < _count; i++)
			{
				object o = item;
				var piList = _piLists[i];
				for (int j = 0; j < piList.Count; j++)
				{
					o = piList[j].GetValue(o, null);
				}
				result[i] = o;
			}
			return result;
		}

		public override bool NamesMatch(object groupName, object itemName)
		{
			var groupNames = groupName as object[];
			var itemNames = itemName as object[];
			// When neither name is an array, plain equality decides. An array never matches a
			// non-array.
			if (groupNames == null && itemNames == null)
			{
				return object.Equals(groupName, itemName);
			}
			if (groupNames == null || itemNames == null || groupNames.Length != itemNames.Length)
			{
				return false;
			}

			for (int i = 0; i < groupNames.Length; i++)
			{
				if (!object.Equals(groupNames[i], itemNames[i]))
				{
					return false;
				}
			}
			return true;
		}


		#region PropertyName

		int _count;
		string _propertyName = string.Empty;
		List<List<PropertyInfo>> _piLists = new List<List<PropertyInfo>>();

		/// <summary>
		/// Gets or sets the property name that is used to form groups.
		/// </summary>
		/// <value>The name of the property.</value>
		[C1.Util.Localization.C1Category("Layout")]
		public string PropertyName
		{
			get { return _propertyName; }
			set
			{
				// The chain is rebuilt only when the name actually changes.
				if (_propertyName != value)
				{
					_propertyName = value;

					var collection = new List<string[]>();
					if (!String.IsNullOrEmpty(_propertyName))
					{
						collection.Add(GetPropList(_propertyName));
					}
					// An empty or null name passes an empty list, leaving no chains and _count 0.
					UpdateProperties(collection);
				}//if (_propertyName != value)
			}
		}
		void UpdateProperties(List<string[]> propNamesLists)
		{
			_piLists.Clear();
			_count = propNamesLists.Count;
			for (int i = 0; i < _count; i++)
			{
				Type aType = VisualIntervalType;

				var propNames = propNamesLists[i];

				List<PropertyInfo> piList = new List<PropertyInfo>();
				for (int j = 0; j < propNames.Length; j++)
				{
					// Example: "StartTime.Date" resolves StartTime on VisualInterval, then Date on
					// DateTime.
					PropertyInfo pi = aType.GetProperty(propNames[j]);
					if (pi == null)
					{
						// By this point _propertyName is already assigned and _piLists is partly
						// rebuilt.
						throw new InvalidOperationException("Invalid property name: " + propNames[j]);
					}
					piList.Add(pi);
					aType = pi.PropertyType;
				}
				_piLists.Add(piList);
			}
		}

		static string[] GetPropList(string source)
		{
			// Segments are not trimmed, so spaces around dots become part of the names.
			return source.Split(new char[] { '.' });
		}

		#endregion
	}//VisualIntervalGroupDescription
}
