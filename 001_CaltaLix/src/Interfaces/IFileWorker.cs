/*
 * Declares file-system work as one contract. It covers sync and async text reads and writes, byte
 * and stream writes, and listing, copying and deleting files and directories. It also has a
 * permission check and lookups for report, picture, document and per-report photo folders.
 */
namespace CaltaLix.Interfaces;

public interface IFileWorker
{
    bool FileExists(string filename);
    Task SaveTextAsync(string filename, string text);
    Task<string> LoadTextAsync(string filename);
    string LoadText(string filename);

    IEnumerable<string> GetFiles(string path);
    IEnumerable<string> GetDirectories(string path);
    void FileDelete(string filename);
    Stream GetStream(string filepath);
    bool DirectoryExists(string path);
    void DirectoryCreate(string path);
    void DirectoryDelete(string path);
    string GetReportsPath();
    Task<bool> CheckPermissions();
    void FileCopy(string source, string dest);
    string GetMyPicturesPath();
    string GetDocsPath();
    /// <summary>
    /// Returns the path of the saved file, and takes a content type for the target store.
    /// </summary>
    Task<string> SaveToDownloads(string filename, string contentType, MemoryStream stream);
    string GetReportPhotosFolder(string uniqueId);
    Task WriteAllBytes(string path, byte[] bytes);
    /// <summary>
    /// Byte and stream transfers are async, while WriteAllText and AppendText below are
    /// synchronous.
    /// </summary>
    Task<byte[]> ReadAllBytes(string path);
    void WriteAllText(string path, string text);
    void AppendText(string path, string text);
    Task WriteStream(string path, Stream stream);
}
