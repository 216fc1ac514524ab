/*
 * Declares the Win32 calls used to open a device, send it control requests, read firmware tables,
 * turn characters into keyboard scan codes and shut down. DoExitWin is the only logic: it turns on
 * the shutdown privilege in the process token and then asks Windows to exit. The && chain stops at
 * the first call that returns false, so ExitWindowsEx runs only after the token is open, the
 * privilege is found and the adjustment is accepted.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace SelsaTia
{
    /// <summary>
    /// CreateFile的访问与打开方式常量
    /// </summary>
    public static class WinntConst
    {
        /// <summary>
        /// Access rights for desiredAccess, combined with |; for example, GENERIC_READ |
        /// GENERIC_WRITE is 0xC0000000 for a read/write handle.
        /// </summary>
        public const uint GENERIC_READ = 0x80000000;
        public const uint GENERIC_WRITE = 0x40000000;
        /// <summary>
        /// creationDisposition value under which CreateFile fails instead of creating anything when
        /// the name does not exist.
        /// </summary>
        public const uint OPEN_EXISTING = 3;
        public const uint FILE_ATTRIBUTE_NORMAL = 0x80;
    }

    /// <summary>
    /// The Windows calls that Operate makes: the driver handle and its requests, the firmware
    /// table, the keyboard layout used for password scan codes, and the restart.
    /// </summary>
    public static class IoOperate
    {
        /// <summary>
        /// SE_PRIVILEGE_ENABLED and TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, for the shutdown privilege.
        /// </summary>
        const int SE_PRIVILEGE_ENABLED = 0x00000002;
        /// <summary>
        /// OR'd into 0x28 for OpenProcessToken: the token must be both queried and changed to
        /// enable a privilege.
        /// </summary>
        const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        const int TOKEN_QUERY = 0x00000008;
        /// <summary>
        /// Passed to LookupPrivilegeValue to get the LUID that goes into TokenPrivilege.Luid.
        /// </summary>
        const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

        /// <summary>
        /// TOKEN_PRIVILEGES with a single LUID_AND_ATTRIBUTES entry.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        struct TokenPrivilege
        {
            /// <summary>
            /// Number of entries that follow; the struct has room for one, so DoExitWin sets 1.
            /// </summary>
            public int Count;
            /// <summary>
            /// Pack = 4 puts this 8-byte LUID at offset 4, right after Count, giving the 16-byte
            /// native layout; default packing would move it to offset 8.
            /// </summary>
            public long Luid;
            public int Attributes;
        }

        /// <summary>
        /// Returns a raw handle, while DeviceIoControl takes a SafeFileHandle, so the result must
        /// be wrapped before requests are sent.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes,
                                               uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        /// <summary>
        /// returned receives the number of bytes written to outBuffer; a zero overlapped pointer
        /// makes the call synchronous.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(SafeFileHandle device, int code, IntPtr inBuffer, int inSize,
                                                  IntPtr outBuffer, int outSize, out int returned, IntPtr overlapped);

        /// <summary>
        /// Returns the bytes copied, or the size needed when size is too small, so a call with size
        /// 0 tells how large a buffer to allocate.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int GetSystemFirmwareTable(uint provider, uint tableId, IntPtr buffer, int size);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr GetCurrentProcess();

        /// <summary>
        /// A threadId of 0 gives the layout of the calling thread.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetKeyboardLayout(int threadId);

        /// <summary>
        /// Low byte is the virtual-key code and high byte the shift state; -1 means no key on this
        /// layout types the character.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern short VkKeyScanEx(char ch, IntPtr layout);

        /// <summary>
        /// With mapType 0, turns a virtual-key code into a scan code.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern uint MapVirtualKey(uint code, uint mapType);

        /// <summary>
        /// Fails unless the shutdown privilege is enabled on the token, which is why DoExitWin
        /// adjusts it first.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool ExitWindowsEx(int flags, int reason);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool OpenProcessToken(IntPtr process, int access, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool LookupPrivilegeValue(string systemName, string name, out long luid);

        /// <summary>
        /// DoExitWin passes 0 and null pointers for the previous state, so the old privilege state
        /// is not kept.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool AdjustTokenPrivileges(IntPtr token, bool disableAll, ref TokenPrivilege newState,
                                                 int length, IntPtr previousState, IntPtr returnLength);

        /// <summary>
        /// 取得关机权限后退出windows
        /// </summary>
        /// <param name="flags">ExitWindows的操作方式</param>
        /// <returns>系统接受请求返回true</returns>
        public static bool DoExitWin(int flags)
        {
            IntPtr token;
            TokenPrivilege privilege;
            // A single enabled entry; Luid is filled by LookupPrivilegeValue before the struct is
            // passed on.
            privilege.Count = 1;
            privilege.Attributes = SE_PRIVILEGE_ENABLED;

            // A null system name looks the privilege up on the local machine, and reason 0 is
            // handed to ExitWindowsEx.
            return OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token)
                && LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, out privilege.Luid)
                && AdjustTokenPrivileges(token, false, ref privilege, 0, IntPtr.Zero, IntPtr.Zero)
                && ExitWindowsEx(flags, 0);
        }
    }
}
