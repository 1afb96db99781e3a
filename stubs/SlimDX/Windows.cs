// A stand-in for SlimDX written for this project: the math is real, Direct3D a plain stand-in.
// The window is a real Windows Forms form and the loop a real message loop.
using System.Windows.Forms;

namespace SlimDX.Windows
{
    public delegate void MainLoop();

    public class RenderForm : Form
    {
        public RenderForm(string text)
        {
            Text = text;
        }
    }

    public static class MessagePump
    {
        /// <summary>
        /// Shows the form and runs the loop again and again while the form is open, handling its
        /// messages in between. Returns once the form is closed, also when the loop closes it.
        /// </summary>
        public static void Run(Form form, MainLoop loop)
        {
            var closed = false;
            FormClosedEventHandler onClosed = (sender, args) => closed = true;
            form.FormClosed += onClosed;
            try
            {
                form.Show();
                while (true)
                {
                    Application.DoEvents();
                    if (closed || form.IsDisposed)
                        break;
                    loop();
                }
            }
            finally
            {
                form.FormClosed -= onClosed;
            }
        }
    }
}
