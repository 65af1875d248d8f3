using System;
using System.Linq.Expressions;
using System.Reflection;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// Indicates that the properties of an item could not be enhanced because a property in the 
	/// view item type is not virtual.
	/// </summary>
	/// <seealso cref="liveviews-properties">Views, Types and Properties</seealso>
	/// <seealso cref="liveviews-enhancement">Item Enhancement</seealso>
	/// <seealso cref="enhancementmode">HelperClass.EnhancementMode Method</seealso>
	public class PropertyIsNotVirtualException:Exception {
		/// <summary>
		/// Gets the non-virtual property.
		/// </summary>
		/// <value>The non-virtual property.</value>
		public PropertyInfo Property { get; private set; }
		/// <summary>
		/// Gets the context where the property was used.
		/// </summary>
		/// <value>The context where the property was used.</value>
		public LambdaExpression Context { get; private set; }
		/// <summary>
		/// Gets the type of the result if the non-virtual property has been used in the result projection.
		/// </summary>
		/// <value>The type of the result.</value>
		public Type ResultType { get; private set; }

		internal PropertyIsNotVirtualException(PropertyInfo property, LambdaExpression context, Type resultType) {
			this.Property = property;
			this.Context = context;
			this.ResultType = resultType;
		}

		/// <summary>
		/// Gets the defailed error message.
		/// </summary>
		/// <value>The message.</value>
		public override string Message {
			// A null Context is shown as "Unknown" in the message.
			get { return EMLiveViews.ViewItemEnhancement_PropertyNotVirtual.InvariantFormat(Property, Context ?? (object)"Unknown", ResultType); }
		}
	}
}
