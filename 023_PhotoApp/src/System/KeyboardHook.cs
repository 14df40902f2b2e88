using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace System
{
    /// <summary>
    /// A global low-level keyboard hook (WH_KEYBOARD_LL): every key pressed or released anywhere
    /// is raised as OnKeyDownEvent / OnKeyUpEvent, so the kiosk's hotkeys work whatever window has
    /// the focus. Start installs it, Stop removes it.
    /// </summary>
    public class KeyboardHook
    {
        public event KeyEventHandler OnKeyDownEvent;
        public event KeyEventHandler OnKeyUpEvent;

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);
        private HookProc hook_proc;
        private IntPtr hook_handle = IntPtr.Zero;

        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100, WM_KEYUP = 0x0101, WM_SYSKEYDOWN = 0x0104, WM_SYSKEYUP = 0x0105;

        [StructLayout(LayoutKind.Sequential)]
        private struct KBDLLHOOKSTRUCT
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);
        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        public void Start()
        {
            if (hook_handle != IntPtr.Zero) return;
            hook_proc = HookCallback;
            using (var module = Process.GetCurrentProcess().MainModule)
                hook_handle = SetWindowsHookEx(WH_KEYBOARD_LL, hook_proc, GetModuleHandle(module.ModuleName), 0);
        }

        public void Stop()
        {
            if (hook_handle == IntPtr.Zero) return;
            UnhookWindowsHookEx(hook_handle);
            hook_handle = IntPtr.Zero;
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                var data = Marshal.PtrToStructure<KBDLLHOOKSTRUCT>(lParam);
                var keys = (Keys)data.vkCode | Control.ModifierKeys;
                int msg = wParam.ToInt32();
                if (msg == WM_KEYDOWN || msg == WM_SYSKEYDOWN)
                    OnKeyDownEvent?.Invoke(this, new KeyEventArgs(keys));
                else if (msg == WM_KEYUP || msg == WM_SYSKEYUP)
                    OnKeyUpEvent?.Invoke(this, new KeyEventArgs(keys));
            }
            return CallNextHookEx(hook_handle, nCode, wParam, lParam);
        }

        ~KeyboardHook()
        {
            Stop();
        }
    }
}
