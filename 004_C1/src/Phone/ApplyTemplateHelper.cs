using System;
using System.Globalization;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Checks the parts and resources that a control looks up in its template.
    /// </summary>
    public static class ApplyTemplateHelper
    {
        /// <summary>
        /// Adds a line to <paramref name="errors"/> when a required part is missing or when a part
        /// that was found is not of the expected type.
        /// </summary>
        /// <param name="type">Type that the part must have.</param>
        /// <param name="kind">What the part is ("template part", "resource"), for the message.</param>
        /// <param name="name">Name of the part.</param>
        /// <param name="child">The part that was found, or null.</param>
        /// <param name="required">Whether a missing part is an error.</param>
        /// <param name="errors">The messages gathered so far.</param>
        public static void VerifyTemplateChild(Type type, string kind, string name, object child, bool required, ref string errors)
        {
            string error = null;
            if (child == null)
            {
                if (required)
                {
                    error = string.Format(CultureInfo.InvariantCulture, "Missing {0} '{1}'.", kind, name);
                }
            }
            else if (!type.IsInstanceOfType(child))
            {
                error = string.Format(CultureInfo.InvariantCulture, "The {0} '{1}' is a {2}, not a {3}.", kind, name, child.GetType().Name, type.Name);
            }
            if (error != null)
            {
                errors = string.IsNullOrEmpty(errors) ? error : errors + "\n" + error;
            }
        }
    }
}
