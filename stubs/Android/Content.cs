// Stands in for Mono.Android's Android.Content: Context (files folder, assets, resources, system services, StartActivity) and Intent.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content.Res;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        static string filesPath;

        // The app's private files folder on this device. The device stand-in (or a test) sets it;
        // by default it is a fresh temp folder per process, so runs don't share state.
        public static string FilesPath
        {
            get
            {
                if (filesPath == null)
                    filesPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "RetroRatRace-" + Environment.ProcessId + "-files");
                return filesPath;
            }
            set { filesPath = value; }
        }

        AssetManager assets;
        Resources resources;
        InputMethodManager inputMethodManager;
        readonly List<Intent> startedIntents = new List<Intent>();

        // The app's package id.
        public string PackageName
        {
            get { return "com.samplegames.retroratrace"; }
        }

        public Java.IO.File FilesDir
        {
            get
            {
                Directory.CreateDirectory(FilesPath);
                return new Java.IO.File(FilesPath);
            }
        }

        public AssetManager Assets
        {
            get
            {
                if (assets == null)
                    assets = new AssetManager();
                return assets;
            }
        }

        public Resources Resources
        {
            get
            {
                if (resources == null)
                    resources = new Resources();
                return resources;
            }
        }

        // Intents this context was asked to start, oldest first.
        public IList<Intent> StartedIntents
        {
            get { return startedIntents; }
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            if (name == InputMethodService)
            {
                if (inputMethodManager == null)
                    inputMethodManager = new InputMethodManager();
                return inputMethodManager;
            }
            return null;
        }

        public void StartActivity(Intent intent)
        {
            startedIntents.Add(intent);
            if (intent.Action == Intent.ActionView && intent.Data != null)
                Console.WriteLine("[device] open URL: " + intent.Data);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; private set; }

        public Android.Net.Uri Data { get; private set; }
    }
}
