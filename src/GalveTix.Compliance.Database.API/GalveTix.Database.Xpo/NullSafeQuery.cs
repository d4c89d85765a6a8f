using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace GalveTix.Database.Xpo
{
    /// <summary>
    /// A query of the store that treats a text column holding NULL as the database does: a condition on it
    /// (<c>Contains</c>, <c>StartsWith</c>, ...) is false, and a text function of it is NULL, where LINQ to Objects
    /// would fail on the null.
    /// </summary>
    internal sealed class NullSafeQuery<T> : IOrderedQueryable<T>, ISessionQuery
    {
        private readonly IQueryable<T> m_Inner;

        public NullSafeQuery(IQueryable<T> inner, XpoSession session = null)
        {
            m_Inner = inner;
            Session = session;
        }

        /// <summary>
        /// The session whose rows the query reads.
        /// </summary>
        public XpoSession Session { get; private set; }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression
        {
            get { return m_Inner.Expression; }
        }

        public IQueryProvider Provider
        {
            get { return new NullSafeQueryProvider(m_Inner.Provider, Session); }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_Inner.Provider.CreateQuery<T>(NullSafeQueryProvider.MakeNullSafe(m_Inner.Expression)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A query that reads the rows of a session.
    /// </summary>
    internal interface ISessionQuery
    {
        XpoSession Session { get; }
    }

    /// <summary>
    /// The provider of <see cref="NullSafeQuery{T}"/>: it runs the queries of the store's own provider with their text
    /// calls made null-safe.
    /// </summary>
    internal sealed class NullSafeQueryProvider : IQueryProvider
    {
        private readonly IQueryProvider m_Inner;
        private readonly XpoSession m_Session;

        public NullSafeQueryProvider(IQueryProvider inner, XpoSession session = null)
        {
            m_Inner = inner;
            m_Session = session;
        }

        public IQueryable CreateQuery(Expression expression)
        {
            Type elementType = expression.Type.GetInterfaces().Concat(new[] { expression.Type })
                .First(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
            return (IQueryable)GetType().GetMethods().First(m => m.Name == "CreateQuery" && m.IsGenericMethod).MakeGenericMethod(elementType).Invoke(this, new object[] { expression });
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new NullSafeQuery<TElement>(m_Inner.CreateQuery<TElement>(expression), m_Session);
        }

        public object Execute(Expression expression)
        {
            return m_Inner.Execute(MakeNullSafe(expression));
        }

        public TResult Execute<TResult>(Expression expression)
        {
            return m_Inner.Execute<TResult>(MakeNullSafe(expression));
        }

        internal static Expression MakeNullSafe(Expression expression)
        {
            return new NullSafeVisitor().Visit(expression);
        }

        /// <summary>
        /// Rewrites each call of a text method on a property, <c>x.Name.M(...)</c>, to give false (for a condition)
        /// or the default (null for text) where the property is null.
        /// </summary>
        private sealed class NullSafeVisitor : ExpressionVisitor
        {
            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                MethodCallExpression call = (MethodCallExpression)base.VisitMethodCall(node);
                if (call.Object == null || call.Object.Type != typeof(string) || !(call.Object is MemberExpression))
                {
                    return call;
                }
                Expression isNull = Expression.Equal(call.Object, Expression.Constant(null, typeof(string)));
                return Expression.Condition(isNull, Expression.Default(call.Type), call);
            }
        }
    }
}
