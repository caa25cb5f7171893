/*
 * Combines two predicate expressions into one lambda, and the result stays an expression tree.
 * Compose pairs the second lambda's parameters with the first's by position, and ParameterRebinder
 * rewrites the second body to use the first's parameters. The two bodies are then merged under the
 * first lambda's parameter list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SYRATO.CommonExtensions
{
    public static class PredicateExpressionExtensions
    {
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> first, Expression<Func<T, bool>> second)
        {
            // Expression.And and Expression.Or do not short-circuit, so both sides are evaluated.
            return first.Compose(second, Expression.And);
        }

        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> first, Expression<Func<T, bool>> second)
        {
            return first.Compose(second, Expression.Or);
        }

        static Expression<T> Compose<T>(this Expression<T> first, Expression<T> second, Func<Expression, Expression, Expression> mergeFunc)
        {
            // Keyed by the second lambda's parameters so the rebinder can look each one up.
            // Without the rebinding, the merged body would refer to a parameter that the new
            // lambda does not declare.
            var map = first.Parameters.Select((parameterExpression, index) => new {first = parameterExpression, second = second.Parameters[index]}).ToDictionary(p => p.second, p => p.first);

            var unitedBody = ParameterRebinder.ReplaceParameters(map, second.Body);

            return Expression.Lambda<T>(mergeFunc(first.Body, unitedBody), first.Parameters);
        }

        class ParameterRebinder : ExpressionVisitor
        {
            readonly Dictionary<ParameterExpression, ParameterExpression> _parameterExpressionMapping;

            public static Expression ReplaceParameters(Dictionary<ParameterExpression, ParameterExpression> map, Expression exp)
            {
                return new ParameterRebinder(map).Visit(exp);
            }

            ParameterRebinder(Dictionary<ParameterExpression, ParameterExpression> parameterExpressionMapping)
            {
                _parameterExpressionMapping = parameterExpressionMapping ?? new Dictionary<ParameterExpression, ParameterExpression>();
            }

            protected override Expression VisitParameter(ParameterExpression parameter)
            {
                ParameterExpression replacement;
                // Parameters that are not in the map are left unchanged.
                if (_parameterExpressionMapping.TryGetValue(parameter, out replacement))
                    parameter = replacement;

                return base.VisitParameter(parameter);
            }
        }
    }
}
