using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Honeywell.CPOpen.Tool.ICS.DAL.Interfaces
{
    /// <summary>
    /// Access to one table. The repository keeps a current query: NewQuery resets it, Where, Skip,
    /// Take and OrderBy narrow it and return the same repository, and enumerating the repository
    /// runs it.
    /// </summary>
    public interface IRepository<T> : IEnumerable<T> where T : class, new()
    {
        IRepository<T> NewQuery();

        IRepository<T> Where(Expression<Func<T, bool>> predicate);

        IRepository<T> Skip(int count);

        IRepository<T> Take(int count);

        IRepository<T> OrderBy<TKey>(Expression<Func<T, TKey>> orderExpression);

        /// <summary>
        /// Returns the row with this primary key, or null.
        /// </summary>
        T Get(int primaryKey);

        /// <summary>
        /// Returns the stored row with the primary key of the entity, or null.
        /// </summary>
        T GetOriginalEntity(T entity);

        /// <summary>
        /// Inserts the entity and writes its generated key back into it.
        /// </summary>
        InsertionOperationResult Insert(T entity, bool trackChanges = true);

        InsertionOperationResult InsertAll(IEnumerable<T> entities, bool trackChanges = true);

        /// <summary>
        /// Stores the entity. Changes are tracked against originalEntity; null or the entity
        /// itself means no tracking.
        /// </summary>
        DatabaseOperationResult Update(T entity, T originalEntity);

        DatabaseOperationResult Delete(int primaryKey);

        DatabaseOperationResult Delete(T entity, bool trackChanges);

        DatabaseOperationResult Delete(Expression<Func<T, bool>> predicate, bool trackChanges);
    }
}
