namespace DordeVik.Services;

/// <summary>
/// Ход выгрузки фотографий
/// </summary>
public class SyncProgressEventArgs : EventArgs
{
    public int PhotosUploaded { get; set; }
    public int TotalPhotos { get; set; }
}
