using System;
using System.ComponentModel.DataAnnotations;

namespace CaltaLix.Models.Statistics;

/// <summary>
/// Represents a download statistic record for tracking PDF and DKP downloads.
/// </summary>
public class ReportDownloadStatistic
{
    /// <summary>
    /// Gets or sets the unique identifier for this statistic record.
    /// </summary>
    [Key]
    public int Id { get; set; }
    
    /// <summary>
    /// Gets or sets the unique identifier of the report that was downloaded.
    /// </summary>
    [Required]
    [MaxLength(255)]
    public string ReportUniqueId { get; set; }
    
    /// <summary>
    /// Gets or sets the type of download (PDF or DKP).
    /// </summary>
    [Required]
    [MaxLength(50)]
    public string DownloadType { get; set; } // "PDF" or "DKP"
    
    /// <summary>
    /// Gets or sets the timestamp when the download occurred.
    /// </summary>
    public DateTimeOffset DownloadedAt { get; set; } = DateTimeOffset.UtcNow;
    
    /// <summary>
    /// Gets or sets the IP address of the client who downloaded the file.
    /// </summary>
    [MaxLength(50)]
    public string? IpAddress { get; set; }
    
    /// <summary>
    /// Gets or sets the user agent of the client's browser.
    /// </summary>
    [MaxLength(500)]
    public string? UserAgent { get; set; }
}
