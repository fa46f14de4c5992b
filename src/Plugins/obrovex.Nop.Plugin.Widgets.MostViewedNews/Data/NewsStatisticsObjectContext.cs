using System;
using System.Collections.Generic;
using System.Data.Entity;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Domain;
using Nop.Core;
using Nop.Data;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews.Data
{
    /// <summary>
    /// Object context
    /// </summary>
    public class NewsStatisticsObjectContext : DbContext, IDbContext
    {
        public NewsStatisticsObjectContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }
    


    /// <summary>
    /// Hides DbContext.Set so the context satisfies IDbContext, limited to BaseEntity types.
    /// </summary>
    public new IDbSet<TEntity> Set<TEntity>() where TEntity : BaseEntity
    {
        return base.Set<TEntity>();
    }

    // methods that stored procedures and interface are using
    // with the default nopCommerce ObjectContext

        public IList<TEntity> ExecuteStoredProcedureList<TEntity>(string commandText, params object[] parameters)
            where TEntity : BaseEntity, new()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<TElement> SqlQuery<TElement>(string sql, params object[] parameters)
        {
            throw new NotImplementedException();
        }

        public int ExecuteSqlCommand(string sql, bool doNotEnsureTransaction = false, int? timeout = null, params object[] parameters)
        {
            throw new NotImplementedException();
        }

    public string CreateDatabaseScript()
    {
            // Builds the DDL script from the model, which holds only the NewsStatisticsRecord
            // mapping.
            return ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this).ObjectContext.CreateDatabaseScript();
        }

    public void Install()
    {
            //create the table
            //note: if you have navigation properties, you should customize the script
            //and ensure that the tables are created in the correct order
            var dbScript = CreateDatabaseScript();
        // The whole script runs as one command. One table with no navigation properties means
        // creation order cannot matter.
        Database.ExecuteSqlCommand(dbScript);

        this.SaveChanges();
    }
    
    public void Uninstall()
    {
        // Drops only this plugin's table, named the same way as in the mapping.
        this.DropPluginTable(Constants.PLUGIN_TABLE_NAME);
    }

    /// <summary>
    /// Modify
    /// </summary>
    /// <param name="modelBuilder"></param>
    protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The map must be added before the model is built, or the entity gets no table name or
            // key.
            modelBuilder.Configurations.Add(new NewsStatisticsRecordMap());
            base.OnModelCreating(modelBuilder);
        }
    }
}
