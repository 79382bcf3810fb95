/*
 * Entity mapped to one certificate row: an integer key, one required text field, several optional
 * length-limited text fields and three date values.
 */
using System.ComponentModel.DataAnnotations;
using System;
namespace CertifGalvono.Model
{
    public class Certificate
    {
        [Key]
        public int Id { get; set; }
        [Required]
        [MaxLength(256)]
        public string F1 { get; set; }
        [MaxLength(128)]
        public string F2 { get; set; }
        [MaxLength(256)]
        public string F3 { get; set; }
        [MaxLength(128)]
        public string F4 { get; set; }
        [MaxLength(256)]
        public string F5 { get; set; }
        [MaxLength(128)]
        public string F6 { get; set; }
        [MaxLength(128)]
        public string F7 { get; set; }
        /// <summary>
        /// DateTime is a non-nullable value type, so these three columns always hold a value; one
        /// never assigned is stored as DateTime.MinValue.
        /// </summary>
        public DateTime F8 { get; set; }
        public DateTime F9 { get; set; }
        [MaxLength(64)]
        public string F10 { get; set; }
        public DateTime F11 { get; set; }
    }
}
