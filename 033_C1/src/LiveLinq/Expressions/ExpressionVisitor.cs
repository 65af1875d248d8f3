using System.Linq.Expressions;

namespace C1.LiveLinq.Expressions
{
    /// <summary>
    /// A visitor that computes a value for an expression: the node kinds a subclass overrides get
    /// their own method, every other node goes to DefaultVisit.
    /// </summary>
    internal abstract class ExpressionVisitor<TResult>
    {
        protected abstract TResult DefaultVisit(Expression exp);

        public TResult Visit(Expression exp)
        {
            switch (exp.NodeType)
            {
                case ExpressionType.Parameter:
                    return VisitParameter((ParameterExpression)exp);
                case ExpressionType.New:
                    return VisitNew((NewExpression)exp);
                case ExpressionType.MemberInit:
                    return VisitMemberInit((MemberInitExpression)exp);
                default:
                    var binary = exp as BinaryExpression;
                    return binary != null ? VisitBinary(binary) : DefaultVisit(exp);
            }
        }

        protected virtual TResult VisitParameter(ParameterExpression exp)
        {
            return DefaultVisit(exp);
        }

        protected virtual TResult VisitNew(NewExpression exp)
        {
            return DefaultVisit(exp);
        }

        protected virtual TResult VisitMemberInit(MemberInitExpression exp)
        {
            return DefaultVisit(exp);
        }

        protected virtual TResult VisitBinary(BinaryExpression exp)
        {
            return DefaultVisit(exp);
        }
    }

    /// <summary>
    /// A stack of expressions still to be looked at; PushContent replaces a node by its children.
    /// </summary>
    internal class ExpressionStack
    {
        private readonly System.Collections.Generic.Stack<Expression> _stack = new System.Collections.Generic.Stack<Expression>();

        public int Count
        {
            get { return _stack.Count; }
        }

        public void Push(Expression expression)
        {
            _stack.Push(expression);
        }

        public Expression Pop()
        {
            return _stack.Pop();
        }

        public void PushContent(Expression expression)
        {
            foreach (var child in ExpressionExtensions.GetChildren(expression))
                _stack.Push(child);
        }
    }
}
