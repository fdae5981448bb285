// Stand-in for Mono.Android's Java binding layer (Java.Lang, Java.IO, Java.Util, Android.Runtime):
// here a "Java object" is a plain managed object, so JavaCast is a cast.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    // Linker hint on Xamarin.Android; nothing to do here.
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        // Ids are fixed at compile time here: nothing to update.
        public static void UpdateIdValues() { }
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
            => instance == null ? null : (TResult)instance;
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) => Handle = handle;

        public IntPtr Handle { get; }
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public interface IIterable : Android.Runtime.IJavaObject { }

    public class Exception : System.Exception
    {
        public Exception(string message = null) : base(message) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => Path = System.IO.Path.GetFullPath(path);

        public string Path { get; }
        public string AbsolutePath => Path;
        public string Name => System.IO.Path.GetFileName(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
    }
}

namespace Java.Util
{
    public class ArrayList : Java.Lang.Object, Java.Lang.IIterable
    {
        public List<Java.Lang.Object> Items { get; } = new List<Java.Lang.Object>();

        public bool Add(Java.Lang.Object item)
        {
            Items.Add(item);
            return true;
        }
    }

    public class Locale : Java.Lang.Object
    {
        private readonly string _name;

        private Locale(string name) => _name = name;

        // Java's form of the host's culture, e.g. "de_CH"; a phone without one reports "en_US".
        public static Locale Default => new Locale(CultureInfo.CurrentCulture.Name is { Length: > 0 } name ? name.Replace('-', '_') : "en_US");

        public override string ToString() => _name;
    }
}

// Namespaces 001 imports without using a member of them.
namespace Java.Nio { internal static class NamespaceMarker { } }
namespace Java.Security { internal static class NamespaceMarker { } }
namespace Javax.Net.Ssl { internal static class NamespaceMarker { } }
