/*
 * Repository for parts that adds nothing to the base operations.
 */
using Database.Entities;

namespace Database.Repositories
{
    public class MstJdePartRepository : BaseRepository<MST_JDE_PART>
    {
    }
}
