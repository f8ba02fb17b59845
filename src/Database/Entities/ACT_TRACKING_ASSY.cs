/*
 * Maps a tracked lot, keyed by its lot number alone.
 */
using System.ComponentModel.DataAnnotations;

namespace Database.Entities
{
    public class ACT_TRACKING_ASSY
    {
        [Key]
        public string LOT_NUMBER { get; set; }
    }
}
