// Stand-in for nopCommerce 3.x (the host program): its data layer. The plugins' own tables go
// through EF6 (see NpgsqlProviderServices.cs); the host's entities live in memory.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using System.Linq;
using Nop.Core;
using Nop.Core.Data;

namespace Nop.Core.Data
{
    public interface IRepository<T> where T : BaseEntity
    {
        IQueryable<T> Table { get; }
        void Insert(T entity);
        void Update(T entity);
    }

    public class DataSettings
    {
        public string DataConnectionString { get; set; }
    }

    /// <summary>
    /// The host's own entities (stores, languages, customers, news, blog posts, settings), kept in memory
    /// </summary>
    public class MemoryRepository<T> : IRepository<T> where T : BaseEntity
    {
        private readonly List<T> _entities = new List<T>();

        public IQueryable<T> Table
        {
            get
            {
                lock (_entities)
                    return _entities.ToList().AsQueryable();
            }
        }

        public void Insert(T entity)
        {
            lock (_entities)
            {
                if (entity.Id == 0)
                    entity.Id = _entities.Select(e => e.Id).DefaultIfEmpty().Max() + 1;
                _entities.Add(entity);
            }
        }

        public void Update(T entity)
        {
            // the stored entity is the instance that was changed
        }

        public void Delete(T entity)
        {
            lock (_entities)
                _entities.Remove(entity);
        }
    }
}

namespace Nop.Data
{
    public interface IDbContext
    {
        IDbSet<TEntity> Set<TEntity>() where TEntity : BaseEntity;
        int SaveChanges();
    }

    public class EfRepository<T> : IRepository<T> where T : BaseEntity
    {
        private readonly IDbContext _context;

        public EfRepository(IDbContext context)
        {
            _context = context;
        }

        public IQueryable<T> Table
        {
            get { return _context.Set<T>(); }
        }

        public void Insert(T entity)
        {
            _context.Set<T>().Add(entity);
            _context.SaveChanges();
        }

        public void Update(T entity)
        {
            _context.SaveChanges();
        }
    }

    public static class DbContextExtensions
    {
        /// <summary>
        /// Drops a plugin's table when it exists
        /// </summary>
        public static void DropPluginTable(this DbContext context, string tableName)
        {
            context.Database.ExecuteSqlCommand("DROP TABLE IF EXISTS \"" + tableName + "\"");
        }
    }
}

namespace Nop.Data.Mapping
{
    public abstract class NopEntityTypeConfiguration<T> : EntityTypeConfiguration<T> where T : class
    {
    }
}
