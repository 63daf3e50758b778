// Stand-in for SkiaSharp.Views.Forms: SKCanvasView draws through OnPaintSurface on a real SKSurface of
// the view's size in pixels, and keeps what it drew.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public SKCanvasView()
        {
            SizeChanged += (sender, args) => InvalidateSurface();
        }

        /// <summary>Stand-in only: the last drawing, as the screen shows it.</summary>
        public SKImage Drawing { get; private set; }

        public void InvalidateSurface()
        {
            var info = new SKImageInfo((int) (Width * Device.Info.ScalingFactor), (int) (Height * Device.Info.ScalingFactor));
            if (info.Width <= 0 || info.Height <= 0)
                return;

            using (var surface = SKSurface.Create(info))
            {
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                Drawing?.Dispose();
                Drawing = surface.Snapshot();
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color) =>
            new SKColor((byte) (color.R * 255), (byte) (color.G * 255), (byte) (color.B * 255), (byte) (color.A * 255));
    }
}
