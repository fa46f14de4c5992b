using Nop.Core.Infrastructure;
using System.Data.Entity;
using Nop.Data;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Data
{
    /// <summary>
    /// Represents an object for the ef startup task
    /// </summary>
    public class EfStartUpTask : IStartupTask
    {
        public void Execute()
        {
            // A null initializer stops EF from creating or checking the database for this context,
            // so the table exists only after Install has run.
            Database.SetInitializer<BlogPostStatisticsObjectContext>(null);
        }

        /// <summary>
        /// Gets the order of this startup task implementation
        /// </summary>
        public int Order
        {
            get { return 0; }
        }
    }
}
