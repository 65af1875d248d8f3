/*
 * Wraps a two-argument result selector (outer, inner to result) used by binary views. The
 * constructor rewrites the selector through ViewItemEnhancement.ExtendTypes and resolves it into
 * property bindings, which the nested Resolver creates by reflection as
 * BinaryPropertyBinding<TValue> instances. Transform invokes the possibly rewritten function,
 * while error messages show the original selector. Inverse functions and the flags telling whether
 * the result keeps a reference to an argument are computed on first access and cached; those flags
 * steer UpdateRowAfterOuterEdit and UpdateRowAfterInnerEdit. CreateSourceProperties and
 * InitUpdaterProperties map updater properties back to the side chosen by UpdateSide.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Transformation
{
	internal class BinaryTransformation<TOuter, TInner, TResult> : Transformation<TResult>, IBinaryTransformation<TOuter, TInner, TResult>
	{
		/// <summary>
		/// The selector as passed in, kept for error messages; Function may hold a rewritten copy.
		/// </summary>
		private Function<TOuter, TInner, TResult> _originalFunction;
		private Func<TResult, TOuter> _inversedOuterFunc;
		/// <summary>
		/// A separate flag is needed because the inverse itself may be null when the function
		/// cannot be inverted, so null cannot mean "not computed".
		/// </summary>
		private bool _inversedOuterFuncInited;
		private Func<TResult, TInner> _inversedInnerFunc;
		private bool _inversedInnerFuncInited;
		internal readonly IViewResultInfo _outerInfo, _innerInfo;
		/// <summary>
		/// Null means not yet computed; filled on the first read of the PreservesRefTo properties
		/// or set directly through their setters.
		/// </summary>
		private bool? _preservesRefToOuterArg, _preservesRefToInnerArg;

		#region IBinaryTransformation members

		public UpdaterProperty[] CreateSourceProperties(UpdaterProperty[] targetProperties, UpdateSide updateSide)
		{
			// Outer maps to parameter 0, Inner to 1, any other side to -1, which matches neither
			// the outer (0) nor the inner (1) parameter.
			int updatableParam = updateSide == UpdateSide.Outer ? 0 : updateSide == UpdateSide.Inner ? 1 : -1;
			return CreateSourceProperties(targetProperties, (po => po == updatableParam));
		}

		public void InitUpdaterProperties(IUpdaterPropertyInitializer baseInitializer, UpdateSide updateSide, params UpdaterProperty[] properties)
		{
			// Source-side properties are created and initialized through the base initializer
			// before the target properties themselves are initialized.
			var sourceProperties = CreateSourceProperties(properties, updateSide);
			baseInitializer.Init(sourceProperties);

			InitUpdaterProperties(properties);
		}

		#endregion

		public Function<TOuter, TInner, TResult> Function { get; private set; }
		protected override LambdaExpression GetFunction()
		{
			return Function.Expression;
		}

		public Func<TOuter, TInner, TResult> AsDelegate()
		{
			return Function.AsDelegate();
		}

		protected TOuter GetOuterItem(ViewRow<TResult> resultRow)
		{
			// ArgItem1 holds the outer item and ArgItem2 the inner item that the row was produced
			// from.
			return (TOuter)(resultRow.ArgItem1);
		}

		protected TInner GetInnerItem(ViewRow<TResult> resultRow)
		{
			return (TInner)(resultRow.ArgItem2);
		}


		public BinaryTransformation(Function<TOuter, TInner, TResult> function, IViewResultInfo outerInfo, IViewResultInfo innerInfo)
		{
			_originalFunction = function;
			// Rewriting and binding resolution run inside a member-access check; if ExtendTypes
			// returns a different tree, a new Function is built from it and the bindings are
			// resolved against the rewritten tree.
			SecurityExtensions.WithMemberAccessCheck(delegate
			{
				var transformed = ViewItemEnhancement.ExtendTypes(function.Expression);
				if (transformed != function.Expression)
				{
					function = new Function<TOuter, TInner, TResult>(transformed);
				}
				_bindings = new Resolver().Resolve(function.Expression);
			});

			this.Function = function;
			System.Diagnostics.Debug.Assert(_bindings != null);

			_outerInfo = outerInfo; _innerInfo = innerInfo;
		}

		public TResult Transform(TOuter outer, TInner inner)
		{
			try
			{
				return Function.Invoke(outer, inner);
			}
			catch (Exception ex)
			{
				// Any exception from the selector is rethrown as InvalidOperationException whose
				// message embeds the original selector, with the caught exception as inner.
				throw new InvalidOperationException(EMCommon.Exception_InResultSelectorWithBody.InvariantFormat(_originalFunction), ex);
			}
		}

		public bool UpdateRowAfterOuterEdit(ViewRow<TResult> row, int ordinal, bool isModification)
		{
			// Whether the outer argument's reference survives in the result is passed on to the
			// base UpdateRow.
			return UpdateRow(row, PreservesRefToOuterArg, ordinal, isModification);
		}

		public bool UpdateRowAfterInnerEdit(ViewRow<TResult> row, int ordinal, bool isModification)
		{
			return UpdateRow(row, PreservesRefToInnerArg, ordinal, isModification);
		}

		/// <summary>
		/// Recomputes the result from the outer and inner items stored on the row.
		/// </summary>
		public override TResult Retransform(ViewRow<TResult> row)
		{
			return Transform(GetOuterItem(row), GetInnerItem(row));
		}

		public Func<TResult, TOuter> InversedOuterFunc { get {
			// Computed only once: when InvertParameter1 returns null, this property stays null on
			// every later read.
			if (!_inversedOuterFuncInited)
			{
				var reversed = Function.InvertParameter1();
				if (reversed != null)
					_inversedOuterFunc = reversed.AsDelegate();
				_inversedOuterFuncInited = true;
			}
			return _inversedOuterFunc;
		} }

		public Func<TResult, TInner> InversedInnerFunc { get {
			if (!_inversedInnerFuncInited)
			{
				var reversed = Function.InvertParameter2();
				if (reversed != null)
					_inversedInnerFunc = reversed.AsDelegate();
				_inversedInnerFuncInited = true;
			}
			return _inversedInnerFunc;
		} }

		public BinaryTransformation<TOuter, TInner, TResult> Clone()
		{
			// MemberwiseClone is shallow, so the function, bindings and cached values are shared
			// with the original; only Owner is reset so the copy starts without an owner.
			var res = MemberwiseClone() as BinaryTransformation<TOuter, TInner, TResult>;
			res.Owner = null;
			return res;
		}

		public BinaryTransformation<TOuter, TInner, TResult2> Clone<TResult2>(Function<TOuter, TInner, TResult2> function)
		{
			// Unlike Clone(), this builds a fresh transformation, so the new function is rewritten
			// and resolved again; only the source infos carry over.
			return new BinaryTransformation<TOuter, TInner, TResult2>(function, _outerInfo, _innerInfo);
		}

		protected bool DependsOnOnlyOuter(PropertyBinding pb)
		{
			// The cast throws for any binding that is not a BinaryPropertyBinding; Resolver
			// creates only such bindings.
			var pb2 = (BinaryPropertyBinding)pb;
			return pb2.DependsOnlyOnOuter;
		}

		protected bool DependsOnOnlyInner(PropertyBinding pb)
		{
			var pb2 = (BinaryPropertyBinding)pb;
			return pb2.DependsOnlyOnInner;
		}

		protected override IViewResultInfo GetSourceInfo(int paramOrdinal)
		{
			switch (paramOrdinal)
			{
				case 0: return _outerInfo;
				case 1: return _innerInfo;
				default: return null;
			}
		}

		public bool PreservesRefToOuterArg
		{
			get
			{
				// 0 is the outer parameter ordinal; the result is cached after the first read.
				if (_preservesRefToOuterArg == null) _preservesRefToOuterArg = DoesResultPreserveArgRef(0/*outer*/);
				return _preservesRefToOuterArg.Value;
			}
			set
			{
				_preservesRefToOuterArg = value;
			}
		}

		public bool PreservesRefToInnerArg
		{
			get
			{
				if (_preservesRefToInnerArg == null) _preservesRefToInnerArg = DoesResultPreserveArgRef(1/*inner*/);
				return _preservesRefToInnerArg.Value;
			}
			set
			{
				_preservesRefToInnerArg = value;
			}
		}

		public override bool IsResultPreservesArgRef
		{
			// Short-circuits: when the outer flag is true, the inner flag is not computed.
			get { return PreservesRefToOuterArg || PreservesRefToInnerArg; }
		}

		private class Resolver : PropertyBindingResolver<TOuter, TInner>
		{
			/// <summary>
			/// Closes the nested generic BinaryPropertyBinding&lt;TValue&gt; by reflection: its
			/// type arguments are the prepared source function's two parameter types, the target
			/// function's parameter type and the target body's type as TValue.
			/// </summary>
			protected override PropertyBinding CreateBinding(LambdaExpression targetFunction, LambdaExpression sourceFunction, PropertyPath sourceProperty)
			{
				sourceFunction = PrepareSourceFunc(targetFunction, sourceFunction);
				var bindingType = typeof(BinaryTransformation<,,>.BinaryPropertyBinding<>).MakeGenericType(
					sourceFunction.Parameters[0].Type, sourceFunction.Parameters[1].Type,
					targetFunction.Parameters[0].Type, targetFunction.Body.Type
				);
				return bindingType.CreateInstance<BinaryPropertyBinding>(targetFunction, sourceFunction, sourceProperty);
			}

			protected override LambdaExpression CreateIdentitySourceFunction(int paramOrdinal)
			{
				// Identity lambdas returning the outer (0) or inner (1) argument; other ordinals
				// get none.
				if (paramOrdinal == 0) return IdentityFunction<TOuter, TInner>.Lambda1;
				if (paramOrdinal == 1) return IdentityFunction<TOuter, TInner>.Lambda2;
				return null;
			}
		}

		internal class BinaryPropertyBinding<TValue> : BinaryPropertyBinding
		{
			private readonly Function<TResult, TValue> _targetFunc;
			private readonly Function<TOuter, TInner, TValue> _sourceFunction;

			#region PropertyBinding members
			public override LambdaExpression TargetFunction { get { return _targetFunc.Expression; } }
			public override LambdaExpression SourceFunction { get { return _sourceFunction.Expression; } }

			#endregion

			/// <summary>
			/// Converts the untyped lambdas to typed functions; this is the constructor Resolver
			/// reaches through CreateInstance.
			/// </summary>
			public BinaryPropertyBinding(LambdaExpression targetFunc, LambdaExpression sourceFunction, PropertyPath sourceProperty)
				: this(Lambda.ToFunc<TResult, TValue>(targetFunc as Expression<Func<TResult, TValue>>), Lambda.ToFunc<TOuter, TInner, TValue>(sourceFunction as Expression<Func<TOuter, TInner, TValue>>), sourceProperty)
			{ }

			public BinaryPropertyBinding(Function<TResult, TValue> targetFunc, Function<TOuter, TInner, TValue> sourceFunction, PropertyPath sourceProperty)
			{
				_sourceFunction = sourceFunction;
				// Dependence is decided by whether each parameter occurs in the source body; a
				// source property is derived only when exactly one side is used, so with both or
				// neither and no explicit path, SourceProperty stays unset.
				DependsOnOuter = _sourceFunction.Body.Contains(_sourceFunction.Parameter1);
				DependsOnInner = _sourceFunction.Body.Contains(_sourceFunction.Parameter2);
				if (sourceProperty != null)
					SourceProperty = sourceProperty;
				else if (DependsOnOuter && !DependsOnInner)
					SourceProperty = PropertyPath.From(_sourceFunction.Body, _sourceFunction.Parameter1);
				else if (DependsOnInner && !DependsOnOuter)
					SourceProperty = PropertyPath.From(_sourceFunction.Body, _sourceFunction.Parameter2);

				_targetFunc = targetFunc;
			}

			public override bool DoesTargetReturnSourceItem(bool allowConversion)
			{
				// Outer is checked first, so a source that uses both sides is tested only for
				// returning the outer argument.
				if (this.DependsOnOuter)
					return _sourceFunction.ReturnsParameter1(allowConversion);
				else if (this.DependsOnInner)
					return _sourceFunction.ReturnsParameter2(allowConversion);

				// this case is not predictable since we have no inverse functions 
				return false;
			}

			public override object InvokeSourceFunction(ViewRow arg)
			{
				// Evaluates the source function on the outer and inner items held in the row's
				// argument slots.
				TOuter item1 = (TOuter)arg.ArgItem1;
				TInner item2 = (TInner)arg.ArgItem2;
				return _sourceFunction.Invoke(item1, item2);
			}
		}
	}
}
