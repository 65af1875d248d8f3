/*
 * NamedStyle turns a style into flat strings, so it can be written as XML attributes, and turns
 * those strings back into a style. NamedStyleCollection holds one NamedStyle per style in a style
 * context. On save, each NamedStyle wraps a live style, and Name, ParentName and StyleData are
 * computed from it. On load, the setters only store strings, and GetStyles rebuilds the styles in
 * two passes: first it creates and fills every style, then it links parents, so a parent listed
 * after its child is already present. StyleData is a run of "Key=Value;" pairs, and values are
 * converted through CFTools' invariant-string helpers.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;
using C1.Util.Styles;
using C1.Util.Styles.Borders;
using C1.Win.C1ChartBase;
using BorderStyleEnum = C1.Win.C1ChartBase.BorderStyleEnum;

namespace C1.Win.C1Chart
{
	[Serializable]
	internal class NamedStyle
	{
		/// <summary>
		/// Null in deserialized instances. The getters then return the stored strings.
		/// </summary>
		private C1.Util.Styles.Style m_style;
		private string m_name = String.Empty;
		private string m_parentName = String.Empty;
		private string m_styleData = String.Empty;
		private string m_borderData = String.Empty;

		public NamedStyle()
		{}
		public NamedStyle(string name, C1.Util.Styles.Style style)
		{
			this.m_name = name;
			this.m_style = style;
		}

		[XmlAttribute]
		public string Name
		{
			get
			{
				if (m_style != null)
					return m_style.GetName();
				else
					return this.m_name;
			}
			set
			{
				this.m_name = value;
			}
		}

		[XmlAttribute]
		[ DefaultValue("")]
		public string ParentName
		{
			get
			{
				if (m_style != null && m_style.GetParent() != null)
					return m_style.GetParent().GetName();
				else
					return this.m_parentName;
			}
			set
			{
				this.m_parentName = value;
			}
		}
		[XmlAttribute]
		[ DefaultValue("")]
		public string StyleData
		{
			get
			{
				if (m_style != null)
					return buildString(m_style);
				else
					return this.m_styleData;
			}
			set{this.m_styleData = value;}
		}

		/// <summary>
		/// Returns an empty string unless val is a Border. Otherwise it joins border style, color
		/// and thickness with commas, which createBorder splits back apart.
		/// </summary>
		internal  string buildBorder(object val )
		{
			C1.Util.Styles.Borders.Border b=null;
			if (val is C1.Util.Styles.Borders.Border)
				b = (C1.Util.Styles.Borders.Border)val;

			string s = String.Empty;
			if(b!=null)
			{
				s = toString(b.BorderStyle);
				s = s+","+toString(b.Color);
				s = s+","+toString (b.Thickness);
			}
			return(s);
		}
		/// <summary>
		/// Names must match exactly, case included. An unknown name throws ArgumentException, which
		/// ends buildString or populateStyle.
		/// </summary>
		internal StyleAttributesEnum stringToStyleAttributes(string s)
		{
			switch(s)
			{
				case "AlignHorz":
					return(StyleAttributesEnum.AlignHorz);
				case "AlignImage":
					return(StyleAttributesEnum.AlignImage);
				case "AlignVert":
					return(StyleAttributesEnum.AlignVert);
				case "BackColor":
					return(StyleAttributesEnum.BackColor);
				case "BackColor2":
					return(StyleAttributesEnum.BackColor2);
				case "Border":
					return(StyleAttributesEnum.Border);
				case "Font":
					return(StyleAttributesEnum.Font);
				case "ForeColor":
					return(StyleAttributesEnum.ForeColor);
				case "GradientStyle":
					return(StyleAttributesEnum.GradientStyle);
				case "HatchStyle":
					return(StyleAttributesEnum.HatchStyle);
				case "Margins":
					return(StyleAttributesEnum.Margins);
				case "Opaque":
					return(StyleAttributesEnum.Opaque);
				case "Padding":
					return(StyleAttributesEnum.Padding);
				case "Rotation":
					return(StyleAttributesEnum.Rotation);
				case "Spacing":
					return(StyleAttributesEnum.Spacing);
				case "Trimming":
					return(StyleAttributesEnum.Trimming);
				case "Wrap":
					return(StyleAttributesEnum.Wrap);

				default: throw new ArgumentException();
			}
		}
		/// <summary>
		/// Each attribute is written as "Key=Value;" in the dictionary's enumeration order. A
		/// border becomes buildBorder's comma text, and a SolidBrush is replaced by its Color. For
		/// the style named "Control.default", a BackColor equal to SystemColors.Control and a
		/// ForeColor equal to SystemColors.ControlText are skipped, so they are not written.
		/// </summary>
		internal string buildString(C1.Util.Styles.Style style)

		{
		
			string buff = "";

			IDictionaryEnumerator en = style.m_Atts.GetEnumerator();
			while(en.MoveNext())
			{
				string sKey = toString(en.Key);
				object valO = en.Value;
				StyleAttributesEnum att = stringToStyleAttributes(sKey);
				if (att == StyleAttributesEnum.Border) 
					valO = buildBorder(valO);
				else if( valO.GetType().Equals(typeof(SolidBrush)))
				{
					SolidBrush br = (SolidBrush)valO;
					valO = br.Color;
					// filter controls solid brush
					if (m_name == "Control.default")
					{
						if(att==C1.Util.Styles.StyleAttributesEnum.BackColor && br.Color == SystemColors.Control
							|| att == C1.Util.Styles.StyleAttributesEnum.ForeColor && br.Color == SystemColors.ControlText)
							continue;
					}
				}
				

				string sVal = toString(valO);
				buff = buff+sKey+"="+sVal+";";
			}
			return(buff);
		}
		
		/// <summary>
		/// The color text may itself contain commas, so the first field is taken as the border
		/// style, the last as the thickness, and everything between is rejoined as the color. For
		/// example, "A,B,C,D,E" gives style A, color "B,C,D" and thickness E. With exactly three
		/// fields, the color is just the middle one.
		/// </summary>
		internal object createBorder(string str)
		{
			string [] cs = str.Split(new char[]{','});

			BorderStyleEnum bs = (BorderStyleEnum)fromString(cs[0], typeof(BorderStyleEnum));
			string strR = cs[1];
			if (cs.Length>3)
				for(int cc = 2; cc < cs.Length-1;cc++)
					strR=strR+","+cs[cc];
			Color cr = (Color)fromString(strR, typeof(Color));
			int bt = (int)fromString(cs[cs.Length-1], typeof(int));
			C1.Util.Styles.Borders.Border b = AnyBorder.Create((C1.Util.Styles.Borders.BorderStyleEnum)bs, cr, bt );
			return(b);
		}
		/// <summary>
		/// Consumes one "name=value;" pair per loop, so every pair needs an '=' and a closing ';',
		/// and values cannot contain ';'. For example, "Wrap=True;Spacing=2;" first gives n "Wrap"
		/// and v "True", and leaves "Spacing=2;". Attributes whose value comes back null, such as
		/// Trimming, which has no case, are not set.
		/// </summary>
		internal void populateStyle( string body, C1.Util.Styles.Style style)
		{
			while(body.Length>0)
			{
				int ec = body.IndexOf('=');
				string n = body.Substring(0,ec);
				int sc = body.IndexOf(';');
				string v = body.Substring(ec+1, sc-ec-1);
				body = body.Substring(sc+1);
				StyleAttributesEnum att = stringToStyleAttributes(n);
				object o = null;

				switch(att)
				{
					// Colors are wrapped back in SolidBrush, mirroring buildString, which
					// unwrapped them. BackColor2 stays a plain Color.
					case StyleAttributesEnum.BackColor:
						o = new SolidBrush((Color)fromString(v, typeof(Color)));
						break;
					case StyleAttributesEnum.ForeColor:
						o = new SolidBrush((Color)fromString(v, typeof(Color)));
						break;
					case StyleAttributesEnum.Opaque:
						o = fromString(v,  typeof(bool));
						break;
					case StyleAttributesEnum.Font:
						o = fromString(v,  typeof(Font));
						break;
					case StyleAttributesEnum.Wrap:
						o = fromString(v,  typeof(bool));
						break;
					case StyleAttributesEnum.Margins:
						o = fromString(v,  typeof(C1.Win.C1ChartBase.Margins));
						break;
					case StyleAttributesEnum.Padding:
						o = fromString(v,  typeof(C1.Win.C1ChartBase.Margins));
						break;
					case StyleAttributesEnum.Border:
						o = createBorder(v);
						break;
					case StyleAttributesEnum.AlignHorz:
						o =fromString(v, typeof(C1.Util.Styles.AlignHorzEnum));
						break;
					case StyleAttributesEnum.AlignVert:
						o = fromString(v,typeof(C1.Util.Styles.AlignVertEnum));
						break;
					case StyleAttributesEnum.AlignImage:
						o = fromString(v,typeof(C1.Util.Styles.AlignImageEnum));
						break;
					case StyleAttributesEnum.Spacing:
						o = fromString(v, typeof(int));
						break;
					case StyleAttributesEnum.Rotation:
						o = fromString(v,typeof(C1.Util.Styles.RotationEnum));
						break;
					case StyleAttributesEnum.BackColor2:
						o = fromString(v, typeof(Color));
						break;
					case StyleAttributesEnum.GradientStyle:
						o = fromString(v, typeof(C1.Util.Styles.GradientStyleEnum));
						break;
					case StyleAttributesEnum.HatchStyle:
						o = fromString(v,typeof(C1.Util.Styles.HatchStyleEnum));
						break;
				}
				if (o != null)
				{
					style.SetAttribute(att, o);
				}
			}
		}

		/// <summary>
		/// Simple types use invariant-culture text, so saved data does not depend on the machine's
		/// culture. Other types use ToString().
		/// </summary>
		internal string toString(object o)
		{
			if(CFTools.IsSimpleType(o))
				return(CFTools.ConvertToInvariantString(o));
			else
				return(o.ToString());
		}
		/// <summary>
		/// Returns null for types that CFTools does not treat as simple.
		/// </summary>
		internal object fromString(string s, Type type)
		{
			if(CFTools.IsSimpleType(type))
				return(CFTools.ConvertFromInvariantString(type, s));
			return(null);
		}

	} // end class NamedStyle

	/// <summary>
	/// Uses the owner chart's style context when there is an owner. Otherwise it uses its own
	/// context, created by the parameterless constructor or by detachFromChart.
	/// </summary>
	[Serializable]
	internal class NamedStyleCollection : System.Collections.CollectionBase
	{
		private C1Chart m_owner;
		private baseStyleContext m_styleContext;


		/// <summary>
		/// Drops the owner, so StyleContext returns a fresh, private context from then on.
		/// </summary>
		internal void detachFromChart()
		{
			this.m_owner = null;
			this.m_styleContext = new baseStyleContext();
		}

		public baseStyleContext StyleContext
		{
			get
			{
				if (m_owner ==null)
					return m_styleContext;
				return this.m_owner.StyleContext;
			}
		}

		private string baseStyleName = string.Empty;

		public NamedStyleCollection()
		{
			m_styleContext = new baseStyleContext(); 
		}
		
		public NamedStyleCollection(C1Chart owner)
		{
			this.m_owner = owner;
		}
		
		/// <summary>
		/// Each NamedStyle created here wraps a live style, so its getters read straight from that
		/// style.
		/// </summary>
		public void SetStyles()
		{
			this.Clear();
			foreach( C1.Util.Styles.Style  style in StyleContext.GetStyles())
			{
				this.List.Add( new NamedStyle( style.GetName(), style));
			}
		}

		/// <summary>
		/// Linear search that returns the first entry with a matching name, or null if there is
		/// none.
		/// </summary>
		public NamedStyle this[string name]
		{
			get
			{
				foreach( NamedStyle namedStyle in List)
				{
					if (namedStyle.Name == name)
						return namedStyle;
				}
				return null;
			}
		}

		/// <summary>
		/// Entries that are null or have an empty name are skipped. The private context field is
		/// returned, not StyleContext, so this result matches the context that was filled only when
		/// the collection has no owner, as in a deserialized bag.
		/// </summary>
		public baseStyleContext GetStyles()
		{
			// first pass - build  styles

			foreach( NamedStyle namedStyle in  this)
			{
				if (namedStyle!=null)
				{
					if (namedStyle.Name != null)
					{
						if (namedStyle.Name.Length >0)
						{
							C1.Util.Styles.Style s = this.StyleContext.AddStyle(namedStyle.Name);
							namedStyle.populateStyle(namedStyle.StyleData, s);
						}
					}
				}
			}
			// second pass - set parent
			foreach( NamedStyle namedStyle in  this)
			{
				if (namedStyle!=null)
				{
					if (namedStyle.ParentName != null)
					{
						if (namedStyle.ParentName.Length >0)
						{
							// Both the style and its parent are looked up in the same context, so
							// both must have been created in the first pass.
							C1.Util.Styles.Style style = this.StyleContext.GetStyle(namedStyle.Name);
							C1.Util.Styles.Style parentStyle = this.StyleContext.GetStyle(namedStyle.ParentName);
							style.SetParent(parentStyle, false);
						}
					}
				}
			}
			return(m_styleContext);
		}




	}

}
