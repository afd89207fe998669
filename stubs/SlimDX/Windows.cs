// Stand-in for SlimDX.Windows: the frame loop.
using System.Windows.Forms;

namespace SlimDX.Windows
{
    public delegate void MainLoop();

    public static class MessagePump
    {
        // Shows the form and calls loop once a frame until the form closes.
        public static void Run(Form form, MainLoop loop)
        {
            form.Show();
            while (!form.IsDisposed)
            {
                // Polls with DoEvents, unlike SlimDX's loop, which runs while the application is
                // idle.
                Application.DoEvents();
                if (!form.IsDisposed)
                {
                    loop();
                }
            }
        }
    }
}
