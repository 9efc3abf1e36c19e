using System.Windows.Input;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Whether a modifier key is held down right now, on either side of the keyboard.
    /// </summary>
    public static class KeysState
    {
        public static bool IsCtrlHold
        {
            get { return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl); }
        }

        public static bool IsShiftHold
        {
            get { return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift); }
        }
    }
}
