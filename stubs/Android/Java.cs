// Stand-in for the Java.IO members of Mono.Android that the app calls, on this machine's files.
namespace Java.IO;

public class File
{
    public File(string path)
    {
        AbsolutePath = System.IO.Path.GetFullPath(path);
    }

    public File(File dir, string name) : this(System.IO.Path.Combine(dir.AbsolutePath, name))
    {
    }

    public string AbsolutePath { get; }

    public bool Mkdirs()
    {
        if (Directory.Exists(AbsolutePath)) return false;
        Directory.CreateDirectory(AbsolutePath);
        return true;
    }

    public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

    public bool Delete()
    {
        // Only files are deleted; Java's File.delete also removes an empty directory.
        if (!System.IO.File.Exists(AbsolutePath)) return false;
        System.IO.File.Delete(AbsolutePath);
        return true;
    }
}

public class FileOutputStream : FileStream
{
    public FileOutputStream(File file) : base(file.AbsolutePath, FileMode.Create, FileAccess.Write)
    {
    }
}
