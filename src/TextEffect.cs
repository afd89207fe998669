/*
 * Declares the TextEffect values that select how text appears: not at all animated, fading in,
 * fading out, or both, grouped in a region.
 */
using System;

using System.Drawing;

using SlimDX.DXGI;

using SlimDX.Windows;

using SlimDX.Direct2D;
using SlimDX.Direct3D11;

using Factory = SlimDX.Direct2D.Factory;
using Device1 = SlimDX.DXGI.Device1;
using Buffer = SlimDX.Direct3D11.Buffer;
using Device = SlimDX.Direct3D11.Device;
using Point = SlimDX.Direct2D.Point;
using PixelFormat = SlimDX.Direct2D.PixelFormat;
using Rectangle = SlimDX.Direct2D.Rectangle;
using PathGeometry = SlimDX.Direct2D.PathGeometry;
using Bitmap = SlimDX.Direct2D.Bitmap;
using Font = System.Drawing.Font;

using SlimDX.D3DCompiler;
using SlimDX.Direct3D9;

using FarseerPhysics;
using FarseerPhysics.Factories;

namespace LittleBigTable
{
    #region TEXT EFFECT FLAGS
    /// <summary>
    /// Values run 0 to 3 in declaration order, and the enum has no Flags attribute.
    /// </summary>
    public enum TextEffect
    {
        NONE,
        FADE_IN,
        FADE_OUT,
        FADE_IN_OUT
    }


    #endregion
}
