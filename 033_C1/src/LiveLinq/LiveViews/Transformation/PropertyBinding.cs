/*
 * Base for bindings that tie one property of a transform's result (the target) to a function of
 * its source arguments. TargetProperty is derived on first read from the target lambda's body
 * relative to its first parameter and then cached. When no path can be derived, it throws
 * MemberAccessException naming the first member expression found, or the whole lambda if no such
 * member has a declaring type. Subclasses supply the lambdas, the evaluation of the source
 * function and the dependent parameter ordinal.
 */
using System;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Listeners;

namespace C1.LiveLinq.LiveViews.Transformation
{
	internal abstract class PropertyBinding : ExpressionBinding
	{
		private PropertyPath _targetProperty;

		#region properties

		public abstract LambdaExpression TargetFunction { get; }
		public PropertyPath TargetProperty
		{
			get
			{
				if (_targetProperty == null)
				{
					_targetProperty = PropertyPath.From(TargetFunction.Body, TargetFunction.Parameters[0]);

					if (_targetProperty == null)
					{
						var member = TargetFunction.Expand().OfType<MemberExpression>().FirstOrDefault();
						string message;
						if (member != null && member.Member.DeclaringType != null)
						{
							message = EMLiveViews.Meta_MemberInTypeIsNotAccessble.InvariantFormat(member.Member.Name, member.Member.DeclaringType.FullName);
						}
						else
						{
							message = EMLiveViews.Meta_MemberIsNotAccessble.InvariantFormat(TargetFunction);
						}
						throw new MemberAccessException(message);
					}
				}
				return _targetProperty;
			}
		}

		#endregion

		protected override void BuildString(StringBuilder builder)
		{
			// Renders as the target name and " = " followed by the base text; reading
			// TargetProperty here throws when no path can be derived.
			builder.Append(TargetProperty.Name).Append(" = ");
			base.BuildString(builder);
		}

		#region abstract methods/properties
		public abstract bool DoesTargetReturnSourceItem(bool allowConversion);
		public bool DoesTargetPropertyReturnSourceItem()
		{
			// Allows conversions when checking whether the target returns the source item.
			return DoesTargetReturnSourceItem(true);
		}

		public abstract object InvokeSourceFunction(ViewRow arg);
		public abstract int DependParamOrdinal { get; }
		#endregion
	}
}
