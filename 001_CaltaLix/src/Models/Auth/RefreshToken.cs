using System;
using System.ComponentModel.DataAnnotations;

namespace CaltaLix.Models.Auth
{
    /// <summary>
    /// A stored refresh token. Revoked and expired are independent states, and IsActive needs
    /// neither to hold.
    /// </summary>
    public class RefreshToken
    {
        [Key]
        public int Id { get; set; }

        [Required]
        public int UserId { get; set; }

        /// <summary>
        /// The 500 limit matches ReplacedByToken, so a rotated token value fits in either column.
        /// </summary>
        [Required]
        [MaxLength(500)]
        public string Token { get; set; } = null!;

        [Required]
        public DateTimeOffset ExpiresAt { get; set; }

        [Required]
        public DateTimeOffset CreatedAt { get; set; }

        /// <summary>
        /// IP адрес с которого был создан токен
        /// </summary>
        [MaxLength(50)]
        public string? CreatedByIp { get; set; }

        /// <summary>
        /// Дата отзыва токена (если был отозван)
        /// </summary>
        public DateTimeOffset? RevokedAt { get; set; }

        /// <summary>
        /// IP адрес с которого был отозван токен
        /// </summary>
        [MaxLength(50)]
        public string? RevokedByIp { get; set; }

        /// <summary>
        /// Токен который заменил этот (при ротации)
        /// </summary>
        [MaxLength(500)]
        public string? ReplacedByToken { get; set; }

        /// <summary>
        /// Информация об устройстве (опционально)
        /// </summary>
        [MaxLength(200)]
        public string? DeviceInfo { get; set; }

        /// <summary>
        /// Истёк ли срок действия токена
        /// </summary>
        public bool IsExpired => DateTimeOffset.UtcNow >= ExpiresAt;
        /// <summary>
        /// Revocation is recorded only by RevokedAt; RevokedByIp and ReplacedByToken do not affect
        /// it.
        /// </summary>
        public bool IsRevoked => RevokedAt.HasValue;
        /// <summary>
        /// Computed on every read from the current UTC clock, so a token can turn inactive between
        /// two reads. It is already expired at the exact moment of ExpiresAt, because the
        /// comparison uses &gt;=.
        /// </summary>
        public bool IsActive => !IsRevoked && !IsExpired;
    }
}
