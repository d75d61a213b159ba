using System;
using System.Threading;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using TalreLia.Code;
using TalreLia.uiutils;
using TalreLia.uiutils.GameStartDialog;
using TalreLia.uiutils.tilelayout;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// Board squares painted by the program's own tile drawing on an SKCanvasView's surface.
    /// </summary>
    public class UiTests
    {
        /// <summary>
        /// A board square that keeps the pixels of its last painting.
        /// </summary>
        private class PaintedBoardTile : BoardTileLayout
        {
            public PaintedBoardTile(int lineIndex, int colIndex) : base(lineIndex, colIndex)
            {
                Layout(new Rect(0, 0, 40, 40));
                UpdateTileLayout(40);
            }

            public byte[] Pixels { get; private set; }

            protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
            {
                base.OnPaintSurface(args);
                using var image = args.Surface.Snapshot();
                using var bitmap = SKBitmap.FromImage(image);
                Pixels = bitmap.Bytes;
            }
        }

        static UiTests()
        {
            // The host's platform services (device, preferences, main thread), as UIApplication.Main installs them.
            UIKit.MacHost.StartInBackground();
            // The Mac platform tools, as AppDelegate.CreateMauiApp registers them.
            DependencyService.Register<MacOsDependant>();
            DependencyService.Register<MacOsScreenTool>();
        }

        [Fact]
        public void PlacedLetterTilePaintsOtherPixelsThanTheEmptySquare()
        {
            var empty = new PaintedBoardTile(7, 8);
            var placed = new PaintedBoardTile(7, 8);

            empty.SetIsEmpty();
            placed.SetIsFilled('A');

            Assert.Equal(40 * 40 * 4, empty.Pixels?.Length);
            Assert.Equal(40 * 40 * 4, placed.Pixels?.Length);
            Assert.NotEqual(empty.Pixels, placed.Pixels);
        }

        [Fact]
        public void TheDarkenedBackgroundLeavesTheWordUncovered()
        {
            using var bitmap = new SKBitmap(100, 100);
            using (var canvas = new SKCanvas(bitmap))
                new CustomSkCanvas(canvas).DrawHoledRectangle(20, 20, 60, 30, 100, 100, 4, 4);

            Assert.NotEqual(0, bitmap.GetPixel(5, 5).Alpha);
            Assert.Equal(0, bitmap.GetPixel(50, 35).Alpha);
        }

        [Fact]
        public void APickerButtonNarrowerThanItsPaddingStillSizesItsTitle()
        {
            var button = new CustomPickerButton(null, "Joker");

            // A width below the button's padding on both sides leaves no room for any text.
            var sizing = System.Threading.Tasks.Task.Run(() => button.UpdateSize(10));

            Assert.True(sizing.Wait(10000));
        }
    }
}
