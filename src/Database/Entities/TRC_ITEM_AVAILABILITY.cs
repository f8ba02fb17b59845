/*
 * Maps an availability row whose four-column composite key lets rows share part, lot and location
 * when their quantities differ.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace Database.Entities
{
    [PrimaryKey(nameof(SHORT_PART_NUMBER), nameof(LOT_NUMBER), nameof(LOCATION), nameof(QUANTITY))]
    public class TRC_ITEM_AVAILABILITY
    {
        public string PART_NUMBER { get; set; }
        public string SHORT_PART_NUMBER { get; set; }
        public string LOCATION { get; set; }
        public string LOT_NUMBER { get; set; }
        public short QUANTITY { get; set; }
        /// <summary>
        /// Stored as PostgreSQL's timestamp without time zone, which keeps the clock value and no
        /// offset.
        /// </summary>
        [Column(TypeName = "timestamp without time zone")]
        public DateTime LAST_RECEIPT_DT { get; set; }
    }
}
