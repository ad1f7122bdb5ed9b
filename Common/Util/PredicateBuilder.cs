/*
 * True and False give seed predicates that Or and And extend, each call returning a new lambda
 * whose body joins both bodies with a short-circuiting operator. Combine merges the bodies by
 * substituting parameters through ParameterReplacer instead of invoking the right lambda, so the
 * result stays a plain expression tree.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util
{
    /// <summary>
    /// Combines predicates into one expression that a query provider can translate.
    /// </summary>
    public static class PredicateBuilder
    {
        public static Expression<Func<T, bool>> True<T>()
        {
            // Seed for And chains: True().And(p) holds exactly where p holds.
            return item => true;
        }

        public static Expression<Func<T, bool>> False<T>()
        {
            // Seed for Or chains: False().Or(p) holds exactly where p holds.
            return item => false;
        }

        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Combine(left, right, Expression.OrElse);
        }

        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Combine(left, right, Expression.AndAlso);
        }

        // The right body is rewritten to use the left parameter, so the result has one parameter.
        private static Expression<Func<T, bool>> Combine<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right,
            Func<Expression, Expression, BinaryExpression> merge)
        {
            var parameter = left.Parameters.Single();
            var rightBody = new ParameterReplacer(right.Parameters.Single(), parameter).Visit(right.Body);
            return Expression.Lambda<Func<T, bool>>(merge(left.Body, rightBody), parameter);
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                // Parameters are matched by object identity, not by name, so another parameter
                // named like the left one stays unchanged.
                return node == _from ? _to : base.VisitParameter(node);
            }
        }
    }
}
