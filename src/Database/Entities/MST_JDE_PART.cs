/*
 * Maps a part keyed by short part number, with customer and full part numbers.
 */
using System.ComponentModel.DataAnnotations;

namespace Database.Entities
{
    public class MST_JDE_PART
    {
        [Key]
        public string SHORT_PART_NUMBER { get; set; }
        public string CUST_PART_NUMBER { get; set; }
        public string PART_NUMBER { get; set; }
    }
}
