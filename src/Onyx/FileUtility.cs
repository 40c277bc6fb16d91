/*
 * File system helpers: joins path parts with forward slashes (an absolute part starts the path
 * again), makes a path relative to a folder, and creates, clears and deletes folders and files,
 * clearing the read-only flag first so that copied or extracted files can be removed.
 */
using System.IO;

public static class FileUtility {
    public static string CombinePath(params string[] parts) {
        string path = string.Empty;
        foreach (string part in parts) {
            if (string.IsNullOrEmpty(part))
                continue;
            path = path.Length == 0 || Path.IsPathRooted(part) ? part : path.TrimEnd('/', '\\') + "/" + part.TrimStart('/', '\\');
        }
        return path.Replace('\\', '/');
    }

    public static string MakePathRelative(string path, string folder) {
        return Path.GetRelativePath(folder, path).Replace('\\', '/');
    }

    public static void CreateDirectory(string path) {
        if (!string.IsNullOrEmpty(path))
            Directory.CreateDirectory(path);
    }

    public static void RemoveReadOnly(string path) {
        if (File.Exists(path))
            File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
    }

    public static void DeleteFile(string path) {
        if (!File.Exists(path))
            return;
        RemoveReadOnly(path);
        File.Delete(path);
    }

    /// <summary>Deletes everything inside the folder and leaves the folder itself, creating it if missing.</summary>
    public static void ClearDirectory(string path) {
        if (!Directory.Exists(path)) {
            Directory.CreateDirectory(path);
            return;
        }
        foreach (string file in Directory.GetFiles(path))
            DeleteFile(file);
        foreach (string folder in Directory.GetDirectories(path))
            DeleteDirectory(folder, true);
    }

    public static void DeleteDirectory(string path, bool recursive) {
        if (!Directory.Exists(path))
            return;
        if (recursive)
            foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                RemoveReadOnly(file);
        Directory.Delete(path, recursive);
    }
}
