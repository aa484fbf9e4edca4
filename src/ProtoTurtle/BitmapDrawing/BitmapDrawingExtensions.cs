/*
 * Adds drawing extension methods to Texture2D that take y with the origin at the top and flip it
 * to Unity's bottom-origin rows before writing. Outline circles and lines write one pixel at a
 * time through DrawPixel. Filled circles draw horizontal runs through Line, the filled rectangle
 * writes one SetPixels block, and FloodFill edits a copy of the pixel array and writes it back. No
 * method calls Apply, so the caller must apply the texture before changes show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ProtoTurtle.BitmapDrawing
{
    public static class BitmapDrawingExtensions
    {
        /// <summary>
        /// Draw a single pixel
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="color"></param>
        public static void DrawPixel(this Texture2D texture, int x, int y, Color color)
        {
            // Points failing this check are dropped. y is flipped so that 0 is the top row: with
            // height 512, y 0 writes row 511.
            if (x < 0 || x > texture.width || y < 0 || y > texture.height)
                return;
            texture.SetPixel(x, TransformToLeftTop_y(y, texture.height), color);
        }

        /// <summary>
        /// Line passes the size it read once, so it doesn't read the texture's width and height for
        /// every pixel.
        /// </summary>
        public static void DrawPixel(this Texture2D texture, int x, int y, int width, int height, Color color)
        {
            if (x < 0 || x > width || y < 0 || y > height)
                return;
            texture.SetPixel(x, TransformToLeftTop_y(y, height), color);
        }

        /// <summary>
        /// Draw a circle
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="radius"></param>
        /// <param name="color"></param>
        public static void DrawCircle(this Texture2D texture, int x, int y, int radius, Color color)
        {
            Circle(texture, x, y, radius, color);
        }

        /// <summary>
        /// Draw a filled circle
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="radius"></param>
        /// <param name="color"></param>
        public static void DrawFilledCircle(this Texture2D texture, int x, int y, int radius, Color color)
        {
            Circle(texture, x, y, radius, color, true);
        }

        /// <summary>
        /// Implementation of midpoint circle algorithm
        /// </summary> 
        private static void Circle(Texture2D texture, int x, int y, int radius, Color color, bool filled = false)
        {
            int offsetY = radius; // offset from center point, starts at the radius
            int offsetX = 0; // offset from center point
            int error = 1 - offsetY; // decision error

            while (offsetY >= offsetX)
            {
                if (!filled) 	//midpoint circle algoritm
                    PlotCircle(texture, offsetY, x, offsetX, y, color);
                else 			//scan line circle algoritm
                    ScanLineCircle(texture, offsetY, x, offsetX, y, color);

                offsetX++;

                if (error < 0)
                {
                    error = error + 2 * offsetX + 1;

                }
                else
                {
                    offsetY--;
                    error = error + 2 * (offsetX - offsetY + 1);
                }
            }
        }

        /// <summary>
        /// Connects all points together for a non-filled circle
        /// </summary> 
        private static void PlotCircle(Texture2D texture, int cx, int x, int cy, int y, Color color)
        {
            DrawPixel(texture, cx + x, cy + y, color);
            DrawPixel(texture, cy + x, cx + y, color);
            DrawPixel(texture, -cx + x, cy + y, color);
            DrawPixel(texture, -cy + x, cx + y, color);
            DrawPixel(texture, -cx + x, -cy + y, color);
            DrawPixel(texture, -cy + x, -cx + y, color);
            DrawPixel(texture, cx + x, -cy + y, color);
            DrawPixel(texture, cy + x, -cx + y, color);
        }

        /// <summary>
        /// Scan lines two opposing points at a time in a circle to create a filled circle
        /// </summary>
        private static void ScanLineCircle(Texture2D texture, int cx, int x, int cy, int y, Color color)
        {
            DrawLine(texture, cx + x, cy + y, -cx + x, cy + y, color);
            DrawLine(texture, cy + x, cx + y, -cy + x, cx + y, color);
            DrawLine(texture, -cx + x, -cy + y, cx + x, -cy + y, color);
            DrawLine(texture, -cy + x, -cx + y, cy + x, -cx + y, color);
        }

        /// <summary>
        /// Classic FloodFill algorithm, spreads out from a single point out to neighboring points until reaches outline
        /// </summary>
        public static void FloodFill(this Texture2D texture, int startX, int startY, Color newColor)
        {
            var startPoint = new Point(startX, TransformToLeftTop_y(startY, texture.height));

            var pixelArray = new Flat2DArray(texture.height, texture.width, texture.GetPixels());
            var oldColor = texture.GetPixel(startPoint.X, startPoint.Y);

            var width = texture.width;
            var height = texture.height;

            // Without this return, neighbours already set to newColor would still match oldColor
            // and be queued again and again.
            if (oldColor == newColor)
                return;

            pixelArray[startPoint.X, startPoint.Y] = newColor;

            var pointQueue = new Queue<Point>();
            pointQueue.Enqueue(startPoint);

            // Each pixel is recolored before it is queued, so it can't match oldColor again, which
            // keeps dequeues within width * height. Returning through the cap skips SetPixels, so
            // nothing is written.
            int runaway = 0;
            int cap = width * height;

            while (pointQueue.Count > 0)
            {
                runaway++;
                if (runaway > cap)
                    return;
                var p = pointQueue.Dequeue();
                int x = p.X;
                int y = p.Y;
                if (x > 0)
                {
                    if (pixelArray[(x - 1), y] == oldColor)
                    {
                        pixelArray[(x - 1), y] = newColor;
                        pointQueue.Enqueue(new Point(x - 1, y));
                    }

                }
                if (x < width - 1)
                {
                    if (pixelArray[(x + 1), y] == oldColor)
                    {
                        pixelArray[(x + 1), y] = newColor;
                        pointQueue.Enqueue(new Point(x + 1, y));
                    }
                }
                if (y > 0)
                {
                    if (pixelArray[x, (y - 1)] == oldColor)
                    {
                        pixelArray[x, (y - 1)] = newColor;
                        pointQueue.Enqueue(new Point(x, y - 1));
                    }
                }
                if (y < height - 1)
                {
                    if (pixelArray[x, (y + 1)] == oldColor)
                    {
                        pixelArray[x, (y + 1)] = newColor;
                        pointQueue.Enqueue(new Point(x, y + 1));
                    }
                }
            }


            texture.SetPixels(pixelArray.data);
        }

        /// <summary>
        /// Draw non-filled rectangle
        /// </summary>
        public static void DrawRectangle(this Texture2D texture, Rect rectangle, Color color)
        {
            var leftX = (int)rectangle.x;
            var bottomY = (int)rectangle.y;
            var rectHeight = (int)rectangle.height;
            var rectWidth = (int)rectangle.width;

            DrawLine(texture, leftX, bottomY, leftX, bottomY + rectHeight, color);
            DrawLine(texture, leftX, bottomY + rectHeight, leftX + rectWidth, bottomY + rectHeight, color);
            DrawLine(texture, leftX + rectWidth, bottomY + rectHeight, leftX + rectWidth, bottomY, color);
            DrawLine(texture, leftX + rectWidth, bottomY, leftX, bottomY, color);
        }

        /// <summary>
        /// Draw a filled rectangle
        /// </summary>
        public static void DrawFilledRectangle(this Texture2D texture, Rect rectangle, Color color)
        {

            // One color entry per pixel of the block; fractional width and height are truncated.
            var pixels = new Color[(int)rectangle.width * (int)rectangle.height];

            for (var i = 0; i < pixels.Length; i++) { pixels[i] = color; }

            // leftX holds the bottom texture row of the block. With height 512, y 0 and rectangle
            // height 120, it is 512 - 0 - 120 = 392, so rows 392 to 511 (the top 120) are filled.
            var leftX = TransformToLeftTop_y(rectangle.y, texture.height) - (int)rectangle.height;

            texture.SetPixels((int)rectangle.x, leftX, (int)rectangle.width, (int)rectangle.height, pixels);
        }

        /// <summary>
        /// Draw a line
        /// </summary>
        /// 
        public static void DrawLine(this Texture2D texture, Vector3 start, Vector3 end, Color color)
        {
            Line(texture, (int)start.x, (int)start.y, (int)end.x, (int)end.y, color);
        }

        public static void DrawLine(this Texture2D texture, Vector2 start, Vector2 end, Color color)
        {
            Line(texture, (int)start.x, (int)start.y, (int)end.x, (int)end.y, color);
        }


        public static void DrawLine(this Texture2D texture, int x0, int y0, int x1, int y1, Color color)
        {
            Line(texture, x0, y0, x1, y1, color);
        }

        /// <summary>
        /// Implementation of Bresenham's line drawing algorithm
        /// </summary>
        private static void Line(Texture2D texture, int x0, int y0, int x1, int y1, Color color)
        {
            var width = texture.width;
            var height = texture.height;
            // Swapping axes for steep lines keeps one pixel per step with no gaps; x and y are
            // swapped back when each pixel is plotted.
            var steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);

            if (steep)
            {
                Swap(ref x0, ref y0);
                Swap(ref x1, ref y1);
            }
            if (x0 > x1)
            {
                Swap(ref x0, ref x1);
                Swap(ref y0, ref y1);
            }

            var dx = x1 - x0;
            var dy = Math.Abs(y1 - y0);
            // Starting error at half of dx centres the y steps along the run.
            var error = dx / 2;
            int ystep;
            var y = y0;

            if (y0 < y1)
                ystep = 1;
            else
                ystep = -1;

            for (var x = x0; x < x1; x++)
            {
                if (steep)
                    DrawPixel(texture, y, x, width, height, color);
                else
                    DrawPixel(texture, x, y, width, height, color);

                error -= dy;

                if (error < 0)
                {
                    y += ystep;
                    error += dx;
                }
            }
        }

        /// <summary>
        /// Swap two ints
        /// </summary>
        private static void Swap(ref int x, ref int y)
        {
            var temp = x;
            x = y;
            y = temp;
        }

        /// <summary>
        /// Transforms y coord from bottom left to top left - textures see bottom left as 0,0
        /// </summary>
        private static int TransformToLeftTop_y(int y, int height) { return height - 1 - y; }

        /// <summary>
        /// Transforms y coord from bottom left to top left - textures see bottom left as 0,0
        /// </summary>
        private static int TransformToLeftTop_y(float y, int height) { return height - (int)y; }

        /// <summary>
        /// Point, as in x and y coordinate
        /// </summary>
        private struct Point
        {
            public int X, Y;

            public Point(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// Helper data structure used in floodfill
        /// </summary>
        private class Flat2DArray
        {
            private readonly int width;
            private readonly int height;
            public Color[] data;

            public Flat2DArray(int height, int width, Color[] data)
            {
                this.height = height;
                this.width = width;
                this.data = data;
            }

            /// <summary>
            /// Row-major index x + y * width: with width 512, (3, 2) is index 1027.
            /// </summary>
            public Color this[int x, int y]
            {
                get
                {
                    return data[x + y * width];
                }
                set
                {
                    data[x + y * width] = value;
                }
            }
        }

    }
}
