using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Linq;
using Nop.Core;
using System.Data.Entity.Infrastructure;
using Nop.Data;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Domain;
using static obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Constants;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Data
{
    /// <summary>
    /// Object context
    /// </summary>
    public class BlogPostStatisticsObjectContext : DbContext, IDbContext
    {
        #region Ctor

        /// <summary>
        /// Accepts either a full connection string or the name of a configured connection, as
        /// DbContext does.
        /// </summary>
        public BlogPostStatisticsObjectContext(string nameOrConnectionString) : base(nameOrConnectionString) { }

        #endregion

        /// <summary>
        /// Hides DbContext.Set so the result is an IDbSet, as IDbContext requires, and only for
        /// BaseEntity types.
        /// </summary>
        public new IDbSet<TEntity> Set<TEntity>() where TEntity : BaseEntity
        {
            return base.Set<TEntity>();
        }

        #region Utilities

        public IList<TEntity> ExecuteStoredProcedureList<TEntity>(string commandText, params object[] parameters) where TEntity : BaseEntity, new()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a raw SQL query that will return elements as the given type.  The type can be any type that has properties that match the names of the columns returned
        /// from the query, or can be a simple primitive type. The type does not have to be an entity type. The results of this query are never tracked by the context even
        /// if the type of object returned is an entity type.
        /// </summary>
        /// <typeparam name="TElement">The type of object returned by the query.</typeparam>
        /// <param name="sql">The SQL query string.</param>
        /// <param name="parameters">The parameters to apply to the SQL query string.</param>
        /// <returns>Result</returns>
        public IEnumerable<TElement> SqlQuery<TElement>(string sql, params object[] parameters)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Executes the given DDL/DML command against the database.
        /// </summary>
        /// <param name="sql">The command string</param>
        /// <param name="doNotEnsureTransaction">false - the transaction creation is not ensured; true - the transaction creation is ensured.</param>
        /// <param name="timeout">Timeout value, in seconds. A null value indicates that the default value of the underlying provider will be used</param>
        /// <param name="parameters">The parameters to apply to the command string.</param>
        /// <returns>The result returned by the database after executing the command.</returns>
        public int ExecuteSqlCommand(string sql, bool doNotEnsureTransaction = false, int? timeout = null, params object[] parameters)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Generate a script to create all tables for the current model
        /// </summary>
        /// <returns>A SQL script</returns>
        public string CreateDatabaseScript()
        {
            // The script covers only the entities in this context's model, which is the single
            // statistics table mapped in OnModelCreating.
            return ((IObjectContextAdapter)this).ObjectContext.CreateDatabaseScript();
        }

        /// <summary>
        /// Install
        /// </summary>
        public void Install()
        {
            //create the table
            var dbScript = CreateDatabaseScript();
            // No check is made for an existing table, so this is meant to run once per install; a
            // second run fails on the CREATE.
            Database.ExecuteSqlCommand(dbScript);
            SaveChanges();
        }

        /// <summary>
        /// Uninstall
        /// </summary>
        public void Uninstall()
        {
            // Uses the same table name as the mapping, so the table dropped is the one Install
            // created.
            this.DropPluginTable(PLUGIN_TABLE_NAME);
        }

        #endregion

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this map the record type is not in the model, and the script run by Install
            // would create no table.
            modelBuilder.Configurations.Add(new BlogPostStatisticsRecordMap());

            base.OnModelCreating(modelBuilder);
        }
    }
}
