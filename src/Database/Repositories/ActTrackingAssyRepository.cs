/*
 * Adds a check of whether a lot number is tracked, run in the database as an existence query.
 */
using System.Linq;
using Database.Entities;

namespace Database.Repositories
{
    public class ActTrackingAssyRepository : BaseRepository<ACT_TRACKING_ASSY>
    {
        public bool LotNumberExists(string LotNumber)
        {
            return Context.ACT_TRACKING_ASSY.Any(Assy => Assy.LOT_NUMBER == LotNumber);
        }
    }
}
