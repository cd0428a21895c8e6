/*
 * Implements IRepository over one MongoDB collection. The database handle is fetched once in the
 * constructor, and each call looks up the collection by its stored name, typed to that call's
 * element type.
 */
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SmartReports.Repository
{
    /// <summary>
    /// A collection in the machine's own database, named by its serial number.
    /// </summary>
    public class MongoRepository : IRepository
    {
        private readonly string _collection;

        public MongoRepository(IMongoClient client, string database, string collection)
        {
            DataBase = client.GetDatabase(database);
            _collection = collection;
        }

        public IMongoDatabase DataBase { get; }

        private IMongoCollection<T> Collection<T>() => DataBase.GetCollection<T>(_collection);

        public IQueryable<T> All<T>() => Collection<T>().AsQueryable();

        public Task AddAsync<T>(T item) => Collection<T>().InsertOneAsync(item);

        /// <summary>
        /// An empty list gives a completed task without calling the driver, so an empty batch sends
        /// nothing.
        /// </summary>
        public Task AddAsync<T>(List<T> items) => items.Count == 0 ? Task.CompletedTask : Collection<T>().InsertManyAsync(items);

        /// <summary>
        /// With the driver's default options this returns the document as it was before the
        /// replacement, or null when nothing matches.
        /// </summary>
        public Task<T> FindOneAndReplaceAsync<T>(Expression<Func<T, bool>> filter, T item) => Collection<T>().FindOneAndReplaceAsync(filter, item);
    }
}
