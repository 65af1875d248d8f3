/*
 * Design-time category attribute that asks C1Localizer for the category text of its key.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace C1.Util.Localization
{
  [System.AttributeUsage(System.AttributeTargets.All)]
  internal class C1CategoryAttribute : CategoryAttribute
  {
    public C1CategoryAttribute(string name) : base(name) { }

    protected override string GetLocalizedString(string value)
    {
      string c = C1Localizer.GetStringCategory(value);
      // A null lookup means there is no localized entry, so the key itself is shown.
      if (c == null)
      {
        return value;
      }
      else
      {
        return c;
      }
    }
  }
}
