/*
 * Composes two functions so the output of the second feeds the first. The base class receives both
 * expression trees merged by Lambda.Substitute. Compile does not use that merged tree: it chains
 * the two delegates each function already provides.
 */
using System;
using System.Linq.Expressions;
using C1.LiveLinq.Listeners.Weak;


namespace C1.LiveLinq.Expressions
{
  internal class SubstitutedFunction<T1, TResult1, T2, TResult2> : Function<T2, TResult1>
    where TResult2 : T1
  {
    readonly Function<T1, TResult1> _func1;
    readonly Function<T2, TResult2> _func2;

    public SubstitutedFunction(Function<T1, TResult1> func1, Function<T2, TResult2> func2) :
      base(Lambda.Substitute<T1, TResult1, T2, TResult2>(func1.Expression, func2.Expression))
    {
      _func1 = func1;
      _func2 = func2;
    }


    protected override Func<T2, TResult1> Compile()
    {
      Func<T1, TResult1> compiled1 = _func1.AsDelegate();
      Func<T2, TResult2> compiled2 = _func2.AsDelegate();

      return x => compiled1((T1)compiled2(x));
    }
  }
}
