/*
 * Adds a raw TRUNCATE of the availability table; in PostgreSQL it joins an open transaction and is
 * undone by rollback.
 */
using Database.Entities;
using Microsoft.EntityFrameworkCore;

namespace Database.Repositories
{
    public class TrcItemAvailabilityRepository : BaseRepository<TRC_ITEM_AVAILABILITY>
    {
        public void TruncateTable()
        {
            Context.Database.ExecuteSqlRaw("TRUNCATE TABLE \"TRC_ITEM_AVAILABILITY\"");
        }
    }
}
