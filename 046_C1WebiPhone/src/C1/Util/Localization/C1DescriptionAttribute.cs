/*
 * Description attribute that resolves its text lazily: the first read of Description looks up the
 * key through C1Localizer and caches the result in DescriptionValue.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace C1.Util.Localization
{
  /// <summary>
  /// Localizable <see cref="DescriptionAttribute"/>.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.All)]
  internal class C1DescriptionAttribute : DescriptionAttribute
  {
    private string _key;

    public C1DescriptionAttribute(string key)
    {
      _key = key;
      DescriptionValue = key;
    }

    public C1DescriptionAttribute(string key, string description)
    {
      _key = key;
      DescriptionValue = description;
    }

    public override string Description
    {
      get
      {
        if (_key != null)
        {
          string d = C1Localizer.GetStringDescription(_key);
          if (d != null)
          {
            DescriptionValue = d;
          }
          // Clearing the key makes later reads skip the lookup; if the lookup found nothing, the
          // constructor's text (the key or the given description) stays.
          _key = null;
        }
        return base.Description;
      }
    }
  }
}
