using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews.Union
{
    /// <summary>
    /// Реализация вью для конкатенации <br/> 
    /// </summary>
    internal abstract class ConcatView<T> : UnionBaseView<T>
    {
        protected ConcatView(BinaryViewArgs<T, T> args)
            : base(args)
        {
        }

        /// <summary>
        /// Тип операции
        /// </summary>
        public override OperatorType OpType { get { return OperatorType.Concat; } }

        /// <summary>
        /// Количество элементов
        /// </summary>
        /// <returns>Количество</returns>
        protected override int GetCount()
        {
            return Outer.View.Count + Inner.View.Count;
        }
    }
}
