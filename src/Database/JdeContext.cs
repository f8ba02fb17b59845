/*
 * Entity Framework Core context over PostgreSQL for the three tables; each new instance takes its
 * connection string from ConfigurationManager, so callers construct it with no options.
 */
using Common;
using Database.Entities;
using Microsoft.EntityFrameworkCore;

namespace Database
{
    public class JdeContext : DbContext
    {
        public DbSet<MST_JDE_PART> MST_JDE_PART { get; set; }
        public DbSet<TRC_ITEM_AVAILABILITY> TRC_ITEM_AVAILABILITY { get; set; }
        public DbSet<ACT_TRACKING_ASSY> ACT_TRACKING_ASSY { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseNpgsql(ConfigurationManager.GetConnectionString());
        }
    }
}
