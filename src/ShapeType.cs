/*
 * Declares ShapeType, which names three shape kinds, circle, rectangle and irregular, each with a
 * matching shadow variant.
 */
using System;

using SlimDX;
using SlimDX.DXGI;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D9;

using SlimDX.Direct2D;

using SlimDX.Direct3D11;

using Buffer = SlimDX.Direct3D11.Buffer;
using Bitmap = SlimDX.Direct2D.Bitmap;


using Factory = SlimDX.Direct2D.Factory;
using Device1 = SlimDX.DXGI.Device1;
using Buffer1 = SlimDX.Direct3D11.Buffer;
using Device = SlimDX.Direct3D11.Device;
using Point = SlimDX.Direct2D.Point;
using PixelFormat = SlimDX.Direct2D.PixelFormat;
using Rectangle = SlimDX.Direct2D.Rectangle;
using PathGeometry = SlimDX.Direct2D.PathGeometry;

using System.Drawing;

/// <summary>
/// Internal, so only this assembly sees it; values follow declaration order, with CIRCLE as 0 and
/// IRREGULARSHADOW as 5.
/// </summary>
internal enum ShapeType
{
    CIRCLE, RECTANGLE, IRREGULAR,CIRCLESHADOW,RECTANGLESHADOW,IRREGULARSHADOW
};
