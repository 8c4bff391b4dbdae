// Stands in for Mono.Android's Android.Runtime: JniHandleOwnership, AndroidEnvironment.UnhandledExceptionRaiser, ResourceIdManager.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Android.Runtime
{
    /// <summary>
    /// Empty in this stub, unlike Mono.Android's, which has members such as DoNotTransfer and
    /// TransferLocalRef.
    /// </summary>
    public enum JniHandleOwnership
    {
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public System.Exception Exception { get; private set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
    }

    public static class ResourceIdManager
    {
        static bool idsUpdated;

        // Once per process: calls the app's generated Resource.UpdateIdValues(), which copies library resource ids into the app's.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateIdValues()
        {
            if (idsUpdated)
                return;
            idsUpdated = true;
            foreach (Type type in Assembly.GetCallingAssembly().GetTypes())
            {
                if (type.Name != "Resource")
                    continue;
                MethodInfo update = type.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                if (update != null)
                {
                    update.Invoke(null, null);
                    return;
                }
            }
        }
    }
}
