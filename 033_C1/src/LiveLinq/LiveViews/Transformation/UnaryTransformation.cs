using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews.SelectMany;

namespace C1.LiveLinq.LiveViews.Transformation
{
	/// <summary>
	/// Represents a function convertible to a unary transformation.
	/// </summary>
	internal sealed class UnaryTransformation<TSource, TResult>
		: Transformation<TResult>, IUnaryTransformation
	{
		/// <summary>
		/// Stores the Function value as it was passed by users, which would include cases with unenhanced C# anonymous functions.
		/// </summary>
		Function<TSource, TResult> _originalFunction;

		private readonly IViewResultInfo _sourceInfo;
		private bool _invertedFuncComputed;
		private Func<TResult, TSource> _invertedFunc;
		private bool? _isResultPreservesArgRef;

		public Function<TSource, TResult> Function { get; private set; }

		protected override LambdaExpression GetFunction()
		{
			return Function.Expression;
		}

		public Func<TSource, TResult> AsDelegate()
		{
			return Function.AsDelegate();
		}

		Type IUnaryTransformation.ResultType
		{
			get { return typeof (TResult); }
		}

		protected override IViewResultInfo GetSourceInfo(int paramOrdinal)
		{
			return _sourceInfo;
		}

		public UnaryTransformation(Function<TSource, TResult> function, IViewResultInfo sourceInfo, bool enhanceTypes = true)
		{
			// Kept unenhanced so error messages show the function as the caller wrote it.
			_originalFunction = function;
			SecurityExtensions.WithMemberAccessCheck(() =>
			{
				if (enhanceTypes)
				{
					// "enhance" the function by replacing C# anonymous type parameter use with unnamed interface type use
					var unenhancedExtendedExpression = ViewItemEnhancement.ExtendTypes(function.Expression);
					// A new Function is built only when type extension actually rewrote the
					// expression.
					if (!ReferenceEquals(unenhancedExtendedExpression, function.Expression))
						function = new Function<TSource, TResult>(unenhancedExtendedExpression);
				}
				// Bindings are resolved from the enhanced expression, the same one stored in
				// Function.
				_bindings = new Resolver().Resolve(function.Expression);
			});
			Function = function;
			_sourceInfo = sourceInfo;
		}

		public TResult Transform(TSource source)
		{
			try
			{
				return Function.Invoke(source);
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(
					EMCommon.Exception_InResultSelectorWithBody.InvariantFormat(_originalFunction), ex);
			}
		}

		public Func<TResult, TSource> InvertedFunc
		{
			get
			{
				// A separate flag is used because Invert may return null, which must still be
				// cached.
				if (!_invertedFuncComputed)
				{
					_invertedFunc = (Func<TResult, TSource>)Function.Invert();
					_invertedFuncComputed = true;
				}
				return _invertedFunc;
			}
		}

		public bool UpdateRow(ViewRow<TResult> row, int ordinal, bool isModification)
		{
			return UpdateRow(row, IsResultPreservesArgRef, ordinal, isModification);
		}

		/// <summary>
		/// Assumes the row is a UnaryRow; any other row type fails with NullReferenceException.
		/// </summary>
		public override TResult Retransform(ViewRow<TResult> row)
		{
			var u = row as UnaryRow<TSource, TResult>;
			// returns the value the given row is storing, but computes it fresh from storage rather than storing the original.
			return Transform(u.SourceItem);
		}

		public UnaryTransformation<TSource, TResult> Clone()
		{
			// Shallow copy shares bindings and cached inverse; only Owner is reset so the clone
			// can be attached elsewhere.
			var clone = (UnaryTransformation<TSource, TResult>)MemberwiseClone();
			clone.Owner = null;
			return clone;
		}

		public UnaryTransformation<TSource, TResult2> Clone<TResult2>(Function<TSource, TResult2> func, bool enhanceTypes = true)
		{
			// Builds a fresh transformation against the same source info, so the new function's
			// bindings are resolved anew.
			return new UnaryTransformation<TSource, TResult2>(func, _sourceInfo, enhanceTypes);
		}

		public bool IsIdentityTransformation
		{
			get { return Function.IsIdentityFunction(); }
		}

		public override string ToString()
		{
			return Function.ToString();
		}

		public override bool IsResultPreservesArgRef
		{
			get
			{
				// Computed once and cached for parameter 0, the only parameter.
				if (_isResultPreservesArgRef == null)
					_isResultPreservesArgRef = DoesResultPreserveArgRef(argOrdinal: 0);
				return _isResultPreservesArgRef.Value;
			}
		}

		/// <summary>
		/// Creates the source properties that correspond to the given target properties.
		/// </summary>
		public UpdaterProperty[] CreateSourceProperties(UpdaterProperty[] targetProperties)
		{
			return CreateSourceProperties(targetProperties, i => true);
		}

		/// <summary>
		/// Initializes the source properties through the given initializer, then the given target properties.
		/// </summary>
		public void InitUpdaterProperties(IUpdaterPropertyInitializer baseUpdaterFactory, UpdaterProperty[] properties)
		{
			// Source properties must be initialised through the base factory before the target
			// properties refer to them.
			var sourceProperties = CreateSourceProperties(properties);
			baseUpdaterFactory.Init(sourceProperties);
			InitUpdaterProperties(properties);
		}

		/// <summary>
		/// The binding resolver used to validate and resolve the PropertyBindings for a function with the current parameter type.
		/// </summary>
		internal sealed class Resolver : PropertyBindingResolver<TSource, TSource>
		{
			protected override PropertyBinding CreateBinding(LambdaExpression targetFunction, LambdaExpression sourceFunction, PropertyPath sourceProperty)
			{
				sourceFunction = PrepareSourceFunc(targetFunction, sourceFunction);

				// The binding type is closed over the lambdas' actual parameter and body types,
				// which may differ from TSource and TResult after enhancement.
				var type = typeof(UnaryTransformation<,>.UnaryPropertyBinding<>).MakeGenericType(
					sourceFunction.Parameters[0].Type, targetFunction.Parameters[0].Type, targetFunction.Body.Type);
				return type.CreateInstance<PropertyBinding>(targetFunction, sourceFunction, sourceProperty);
			}

			protected override LambdaExpression CreateIdentitySourceFunction(int paramOrdinal)
			{
				return IdentityFunction<TSource>.Lambda;
			}
		}

		/// <summary>
		/// Associates a source function to a target function with specific properties to be updated.
		/// </summary>
		/// <typeparam name="TValue"></typeparam>
		internal sealed class UnaryPropertyBinding<TValue> : PropertyBinding
		{
			private readonly Function<TSource, TValue> _sourceFunction;
			private readonly Function<TResult, TValue> _targetFunction;

			public override LambdaExpression SourceFunction { get { return _sourceFunction.Expression; } }

			public override int DependParamOrdinal { get { return 0; } }

			public override LambdaExpression TargetFunction { get { return _targetFunction.Expression; } }

			/// <summary>
			/// Initializes a new instance from the given functions and source property.
			/// </summary>
			/// <param name="targetFunc">
			/// Maps the unary transformation's result to the value of the updated property.
			/// </param>
			/// <param name="sourceFunction">
			/// Maps the source item to the value of the updated property.
			/// </param>
			/// <param name="sourceProperty">The property of the source that will be modified.</param>
			public UnaryPropertyBinding(Function<TResult, TValue> targetFunc, Function<TSource, TValue> sourceFunction, PropertyPath sourceProperty)
			{
				_sourceFunction = sourceFunction;
				// Without an explicit property, the path is derived from the source function body,
				// such as x => x.A.B giving A.B.
				SourceProperty = sourceProperty ?? PropertyPath.From(sourceFunction.Body, sourceFunction.Parameter);
				_targetFunction = targetFunc;
			}

			public UnaryPropertyBinding(LambdaExpression targetFunc, LambdaExpression sourceFunction, PropertyPath sourceProperty)
				: this(Lambda.ToFunc(targetFunc as Expression<Func<TResult, TValue>>),
					Lambda.ToFunc(sourceFunction as Expression<Func<TSource, TValue>>), sourceProperty)
			{ }

			public override bool DoesTargetReturnSourceItem(bool allowConversion)
			{
				return _sourceFunction.IsIdentityFunction(allowConversion);
			}

			public override object InvokeSourceFunction(ViewRow arg)
			{
				// Unary rows carry the source item directly, so the conversion below is skipped.
				var u = arg as UnaryRow<TSource, TResult>;
				if (u != null)
					return _sourceFunction.Invoke(u.SourceItem);
				var expRow = arg as IExpansionResultRow;
				// the normal ArgItem of an expand result row is the element itself - we want the source item in its place
				object source = expRow == null ? arg.ArgItem1 : expRow.Source.ValueInternal;
				try
				{
					return _sourceFunction.Invoke((TSource)source);
				}
				catch (Exception ex)
				{
					throw new TargetInvocationException(
						EMCommon.Exception_InResultSelectorWithBody.InvariantFormat(_sourceFunction.Expression), ex);
				}
			}
		}
	}
}
