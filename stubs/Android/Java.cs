// Stands in for Mono.Android's Java.Lang.Object/Throwable/Exception and Java.IO.File/FileDescriptor/IOException/FileNotFoundException.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        bool disposed;

        public void Dispose()
        {
            if (disposed)
                return;
            Dispose(true);
            disposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : Exception
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }

    // An open file as Android hands it to native players: here the host path of the file.
    public class FileDescriptor : Java.Lang.Object
    {
        public FileDescriptor(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public class File : Java.Lang.Object
    {
        readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        public string AbsolutePath
        {
            // GetFullPath also resolves "." and ".." segments, which Java's getAbsolutePath keeps;
            // there only getCanonicalPath resolves them.
            get { return System.IO.Path.GetFullPath(path); }
        }
    }
}
