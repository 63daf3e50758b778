// Stand-in: not part of Android. The phone that the Android stand-in runs on: its main thread, its
// display and the lines it prints of what the app asks of it. stubs/Device drives it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Android.Content.PM;

namespace Android
{
    public static class Phone
    {
        internal static readonly BlockingCollection<Action> MainQueue = new BlockingCollection<Action>();
        private static Thread _mainThread;

        public static TextWriter Out { get; set; } = Console.Out;

        public static bool IsMainThread => Thread.CurrentThread == _mainThread;

        /// <summary>Display size in pixels as held now, and pixels per density-independent pixel.</summary>
        public static int Width { get; private set; } = 1080;
        public static int Height { get; private set; } = 1920;
        public const double Density = 3;

        public static bool KeepScreenOn { get; set; }

        public static event EventHandler DisplayChanged;

        public static void Say(string line)
        {
            lock (MainQueue)
            {
                Out.WriteLine(line);
            }
        }

        public static void Post(Action action)
        {
            MainQueue.Add(action);
        }

        /// <summary>
        /// Makes the calling thread the phone's main thread: what the app posts to the main thread,
        /// and what its awaits come back to, runs there when stubs/Device pumps the queue.
        /// </summary>
        internal static void TakeMainThread()
        {
            _mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
        }

        /// <summary>The phone turns its display as the activity asks.</summary>
        internal static void Turn(ScreenOrientation orientation)
        {
            var landscape = orientation == ScreenOrientation.Landscape;
            if (landscape == Width > Height)
                return;

            var width = Width;
            Width = Height;
            Height = width;
            DisplayChanged?.Invoke(null, EventArgs.Empty);
        }

        private class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
