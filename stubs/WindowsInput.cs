// Plain stand-in for InputSimulator (WindowsInput), the keyboard device, which can't be had on
// this platform: each keystroke is written to standard output, starting with "[keyboard]".
using System;

namespace WindowsInput.Native
{
    public enum VirtualKeyCode
    {
        TAB = 0x09,
        RETURN = 0x0D,
        CONTROL = 0x11,
        DELETE = 0x2E,
        VK_A = 0x41
    }
}

namespace WindowsInput
{
    using WindowsInput.Native;

    public class InputSimulator
    {
        public InputSimulator()
        {
            Keyboard = new KeyboardSimulator();
        }

        public KeyboardSimulator Keyboard { get; private set; }
    }

    public class KeyboardSimulator
    {
        public KeyboardSimulator TextEntry(string text)
        {
            Console.WriteLine("[keyboard] text " + text);
            return this;
        }

        public KeyboardSimulator KeyPress(VirtualKeyCode keyCode)
        {
            Console.WriteLine("[keyboard] key " + keyCode);
            return this;
        }

        public KeyboardSimulator ModifiedKeyStroke(VirtualKeyCode modifierKeyCode, VirtualKeyCode keyCode)
        {
            Console.WriteLine("[keyboard] key " + modifierKeyCode + "+" + keyCode);
            return this;
        }
    }
}
