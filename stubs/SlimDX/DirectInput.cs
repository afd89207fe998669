// Stand-in for SlimDX.DirectInput, a device: the keyboard and mouse read the program's own window messages.
using System.Collections.Generic;
using System.Windows.Forms;

namespace SlimDX.DirectInput
{
    /// <summary>
    /// Only six keys exist here, and IsPressed matches each one by name to a Windows Forms key.
    /// </summary>
    public enum Key
    {
        A,
        D,
        E,
        Q,
        S,
        W
    }

    public class DirectInput : ComObject
    {
    }

    internal class WindowMessages : IMessageFilter
    {
        public static WindowMessages Filter;
        public HashSet<Keys> Keys = new HashSet<Keys>();
        public bool LeftButton;

        public static void Install()
        {
            if (Filter == null)
            {
                Filter = new WindowMessages();
                Application.AddMessageFilter(Filter);
            }
        }

        public bool PreFilterMessage(ref Message m)
        {
            Keys key = (Keys)(int)m.WParam & System.Windows.Forms.Keys.KeyCode;
            switch (m.Msg)
            {
                case 0x100:
                    Keys.Add(key);
                    break;
                case 0x101:
                    Keys.Remove(key);
                    break;
                case 0x201:
                    LeftButton = true;
                    break;
                case 0x202:
                    LeftButton = false;
                    break;
            }
            return false;
        }
    }

    public class KeyboardState
    {
        public HashSet<Keys> PressedKeys = new HashSet<Keys>();

        public bool IsPressed(Key key)
        {
            return PressedKeys.Contains((Keys)System.Enum.Parse(typeof(Keys), key.ToString()));
        }
    }

    public class MouseState
    {
        public bool[] Buttons = new bool[8];

        public bool IsPressed(int button)
        {
            return Buttons[button];
        }
    }

    public class Keyboard : ComObject
    {
        public Keyboard(DirectInput directInput)
        {
        }

        public void Acquire()
        {
            WindowMessages.Install();
        }

        public void GetCurrentState(ref KeyboardState state)
        {
            state.PressedKeys = new HashSet<Keys>(WindowMessages.Filter.Keys);
        }
    }

    public class Mouse : ComObject
    {
        public Mouse(DirectInput directInput)
        {
        }

        public void Acquire()
        {
            WindowMessages.Install();
        }

        public void GetCurrentState(ref MouseState state)
        {
            // Only button 0 is filled, from the left button, whereas DirectInput's mouse state
            // also reports X, Y and Z movement and the other buttons.
            state.Buttons[0] = WindowMessages.Filter.LeftButton;
        }
    }
}
