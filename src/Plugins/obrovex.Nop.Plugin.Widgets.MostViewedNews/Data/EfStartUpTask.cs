using System.Data.Entity;
using Nop.Core.Infrastructure;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews.Data
{
    /// <summary>
    /// Represents object for the configuring database context on application startup
    /// </summary>
    public class EfStartUpTask : IStartupTask
    {
        /// <summary>
        /// Execute task
        /// </summary>
        public void Execute()
        {
            // A null initializer stops Entity Framework from creating or checking the database for
            // this context, so the table exists only after Install runs.
            System.Data.Entity.Database.SetInitializer<NewsStatisticsObjectContext>(null);
        }
    

    /// <summary>
    /// Order of this task
    /// </summary>
    public int Order
        {
            get { return 0; }
        }
    }
}
