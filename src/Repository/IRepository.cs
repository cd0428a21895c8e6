/*
 * Generic access to one stored collection; the element type is chosen per call, so the same
 * collection can be read and written as different types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SmartReports.Repository
{
    /// <summary>
    /// One collection of a machine's data.
    /// </summary>
    public interface IRepository
    {
        IQueryable<T> All<T>();

        Task AddAsync<T>(T item);

        Task AddAsync<T>(List<T> items);

        Task<T> FindOneAndReplaceAsync<T>(Expression<Func<T, bool>> filter, T item);
    }
}
