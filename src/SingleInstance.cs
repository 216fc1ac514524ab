/*
 * Finds another running copy of this same executable and brings its window to the front, so a
 * second launch can hand control to the first. GetRunningInstance matches by process name, then by
 * full module path, skipping the current process; HandleRunningInstance restores and activates the
 * found process's main window.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;
using System;

namespace SelsaTia
{
    public static class SingleInstance
    {
        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private const int WS_SHOWNORMAL = 1;

        /// <summary>
        /// 获取同名进程，不为空则说明进程已经存在
        /// </summary>
        /// <returns></returns>
        public static Process GetRunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            string fileName = current.MainModule.FileName;
            // A name match alone could hit an unrelated program of the same name, so the full path
            // is compared below.
            Process[] processesByName = Process.GetProcessesByName(current.ProcessName);
            foreach (Process process in processesByName)
            {
                // A process of another session, or one that is exiting, can't give its module and
                // is skipped.
                try
                {
                    if ((process.MainModule.FileName == fileName) && (process.Id != current.Id))
                    {
                        return process;
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// 处理已经存在的进程对象
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static bool HandleRunningInstance(Process instance)
        {

            // 1 shows the window at its normal size and position, restoring it if minimized.
            // MainWindowHandle is zero when the process has no main window.
            ShowWindowAsync(instance.MainWindowHandle, WS_SHOWNORMAL);
            return  SetForegroundWindow(instance.MainWindowHandle); 			//调用api函数，把窗口显示到最前端。
        }

        /// <summary>
        /// 如果进程已经存在则激活
        /// </summary>
        /// <returns>存在返回true,不存在返回false</returns>
        public static bool HandleRunningInstance()
        {
            Process process = GetRunningInstance();
            if (process != null)
            {
                HandleRunningInstance(process);
                return true;
            }
            return false;
        }
    }
}
