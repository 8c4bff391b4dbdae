// Stands in for Mono.Android's Android.Content.Res: AssetManager over the Assets/ folder beside the game assembly, AssetFileDescriptor, Resources.
using System;
using System.IO;
using System.Reflection;
using Android.Util;

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        static string rootPath;

        // The app's assets: the Assets/ folder beside the game assembly (RetroRatRace.dll), unless the device stand-in sets another.
        public static string RootPath
        {
            get
            {
                if (rootPath == null)
                    rootPath = System.IO.Path.Combine(GameAssemblyFolder(), "Assets");
                return rootPath;
            }
            set { rootPath = value; }
        }

        static string GameAssemblyFolder()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == "RetroRatRace" && !string.IsNullOrEmpty(assembly.Location))
                    return System.IO.Path.GetDirectoryName(assembly.Location);
            }
            return AppContext.BaseDirectory;
        }

        string FullPath(string fileName)
        {
            // Reads loose files under RootPath on disk, where Android's AssetManager reads the
            // assets packed into the app's APK.
            string path = System.IO.Path.Combine(RootPath, fileName.Replace('/', System.IO.Path.DirectorySeparatorChar));
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(fileName);
            return path;
        }

        // Names of the files and folders directly in an assets folder ("" is the root); empty when there is no such folder.
        public string[] List(string path)
        {
            string folder = System.IO.Path.Combine(RootPath, path.Replace('/', System.IO.Path.DirectorySeparatorChar));
            if (!Directory.Exists(folder))
                return new string[0];
            string[] names = Directory.GetFileSystemEntries(folder);
            for (int i = 0; i < names.Length; i++)
                names[i] = System.IO.Path.GetFileName(names[i]);
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        public Stream Open(string fileName)
        {
            return File.OpenRead(FullPath(fileName));
        }

        public AssetFileDescriptor OpenFd(string fileName)
        {
            string path = FullPath(fileName);
            // Offset 0 and the whole file's length describe the file itself; on Android they
            // locate the asset inside the APK.
            return new AssetFileDescriptor(new Java.IO.FileDescriptor(path), 0, new FileInfo(path).Length);
        }
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        public AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor, long startOffset, long length)
        {
            FileDescriptor = fileDescriptor;
            StartOffset = startOffset;
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; private set; }

        public long StartOffset { get; private set; }

        public long Length { get; private set; }
    }

    public class Resources : Java.Lang.Object
    {
        readonly DisplayMetrics displayMetrics = new DisplayMetrics();

        public DisplayMetrics DisplayMetrics
        {
            get { return displayMetrics; }
        }
    }
}
