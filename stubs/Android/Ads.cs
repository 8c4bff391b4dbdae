// Stands in for Google Play Services Ads (Android.Gms.Ads): AdView, AdSize, AdRequest and its Builder; requests nothing, prints one line per ad request.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Ads
{
    public class AdSize : Java.Lang.Object
    {
        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        // Width and height in dp; -1 width is full width.
        public int Width { get; private set; }

        public int Height { get; private set; }

        public override string ToString()
        {
            return (Width < 0 ? "FULL_WIDTH" : Width.ToString()) + "x" + Height;
        }
    }

    public class AdRequest : Java.Lang.Object
    {
        public const string DeviceIdEmulator = "B3EEABB8EE11C2BE770B684D95219ECB";

        readonly List<string> testDevices;

        AdRequest(List<string> testDevices)
        {
            this.testDevices = testDevices;
        }

        public IList<string> TestDevices
        {
            get { return testDevices.AsReadOnly(); }
        }

        public class Builder : Java.Lang.Object
        {
            readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<string>(testDevices));
            }
        }
    }

    public class AdView : global::Android.Views.ViewGroup
    {
        public AdView(Context context) : base(context)
        {
        }

        public string AdUnitId { get; set; }

        public AdSize AdSize { get; set; }

        // The last request this view was asked to load, null before the first.
        public AdRequest LastRequest { get; private set; }

        /// <summary>
        /// Loads no ad, unlike the Ads SDK, which fetches one over the network; it only keeps the
        /// request and prints.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            LastRequest = request;
            Console.WriteLine("[ads] banner ad requested (unit " + AdUnitId + ", size " + AdSize + ", " + request.TestDevices.Count + " test devices)");
        }
    }
}
