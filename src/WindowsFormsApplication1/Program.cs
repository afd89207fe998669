/*
 * Entry point: shows MainForm and, on each pass of SlimDX's message loop, calls SetMouse and then
 * Render.
 */
using System;
using LittleBigTable;
using SlimDX.Windows;

namespace WindowsFormsApplication1
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            MainForm form = new MainForm();
            MessagePump.Run(form, () =>
            {
                form.SetMouse();
                form.Render();
            });
        }
    }
}
