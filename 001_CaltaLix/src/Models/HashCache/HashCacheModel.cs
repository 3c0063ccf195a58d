/*
 * Stores a hash under a required key of up to 255 characters, with optional data and user id. Both
 * timestamps start at the UTC time of construction.
 */
using System.ComponentModel.DataAnnotations;

namespace CaltaLix.Models.HashCache
{
    public class HashCacheModel
    {
        [Key]
        public int Id { get; set; }
        [Required, MaxLength(255)]
        public string Key { get; set; }
        [Required, MaxLength(128)]
        public string Hash { get; set; }
        public string? Data { get; set; }
        public int? UserId { get; set; }
        public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.UtcNow;
        public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;
    }
}
