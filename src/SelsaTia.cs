/*
 * Declares the shared types for talking to a filter driver through I/O control codes, with no
 * logic of its own. It holds a process-wide log4net logger, the control-code table, byte codes for
 * boot devices and Windows exit modes. It also holds fixed-size structs that marshal data to and
 * from unmanaged memory. Data goes to the driver in 515-byte Buffer blocks and comes back in
 * 15-byte OutBuffer blocks. RawSMBIOSData mirrors the header of a raw SMBIOS table with a bounded
 * copy of its data.
 */
using System;
using System.Runtime.InteropServices;
using System.Management;


namespace SelsaTia
{
    /// <summary>
    /// Logger Class
    /// </summary>
    class Logger
    {
        /// <summary>
        /// Created once, when Logger is first touched, and shared by the whole process. Use
        /// Logger.log directly, since the constructor adds nothing. What it writes depends on how
        /// log4net configures the "File" logger.
        /// </summary>
        public static log4net.ILog log = log4net.LogManager.GetLogger("File");
        public Logger()
        {

        }
    }

    /// <summary>
    /// nonuser.dll使用的type类型
    /// </summary>
    public enum FunctionCode
    {
        /// <summary>
        /// METHOD_BUFFERED and FILE_ANY_ACCESS are both 0, so they are aliases of one value; they
        /// serve only as terms in the codes below.
        /// </summary>
        METHOD_BUFFERED = 0,
        FILE_ANY_ACCESS = 0,
        /// <summary>
        /// Device type 0x8000 lies in the upper half of the 16-bit device-type range, which Windows
        /// leaves to vendor drivers.
        /// </summary>
        FILE_DEVICE_FILTER = 0x00008000,
        /// <summary>
        /// Each code follows the Windows CTL_CODE layout: device type in bits 16–31, access in
        /// 14–15, function number in 2–13, method in 0–1. Here 0x8000&lt;&lt;16 = 0x80000000 and
        /// 0x0800&lt;&lt;2 = 0x2000, giving 0x80002000. Since bit 31 is set the int value is
        /// negative, but only the bit pattern matters to the driver.
        /// </summary>
        IOCTL_TEST = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0800 << 2) | METHOD_BUFFERED),
        IOCTL_WRITE_LANGUAGE = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0802 << 2) | METHOD_BUFFERED),
        IOCTL_READ_LANGUAGE = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0803 << 2) | METHOD_BUFFERED),
        IOCTL_WRITE_USERPWD = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0804 << 2) | METHOD_BUFFERED),
        IOCTL_WRITE_ADMINPWD = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0805 << 2) | METHOD_BUFFERED),

        /// <summary>
        /// Members differ only in function number, and each value depends on that number alone, so
        /// declaration order does not matter; reusing a number would make two names one code.
        /// </summary>
        IOCTL_VERIFY_USERPWD = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0806 << 2) | METHOD_BUFFERED),
        IOCTL_VERIFY_ADMINPWD = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0807 << 2) | METHOD_BUFFERED),
        IOCTL_CLEAR_USERPWD = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0808 << 2) | METHOD_BUFFERED),
        IOCTL_CLEAR_ADMINPWD = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0809 << 2) | METHOD_BUFFERED),
        IOCTL_SET_BOOTSEQUENCE = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x080A << 2) | METHOD_BUFFERED),
        IOCTL_GET_BOOTSEQUENCE = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x080B << 2) | METHOD_BUFFERED),
        IOCTL_SET_SATA_SET = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x080C << 2) | METHOD_BUFFERED),
        IOCTL_GET_SATA_SET = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x080D << 2) | METHOD_BUFFERED),
        IOCTL_SET_LAN_SET = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x080E << 2) | METHOD_BUFFERED),
        IOCTL_GET_LAN_SET = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x080F << 2) | METHOD_BUFFERED),
        IOCTL_SET_USB_SET = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0810 << 2) | METHOD_BUFFERED),
        IOCTL_GET_USB_SET = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0811 << 2) | METHOD_BUFFERED),

        IOCTL_SET_KEYBOARD_SET = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0812 << 2) | METHOD_BUFFERED),
        IOCTL_GET_KEYBOARD_SET = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0813 << 2) | METHOD_BUFFERED),
        IOCTL_SET_DISPLAY_SET = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0814 << 2) | METHOD_BUFFERED),
        IOCTL_GET_DISPLAY_SET = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0815 << 2) | METHOD_BUFFERED),
        IOCTL_SET_BUTTON_SET = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0816 << 2) | METHOD_BUFFERED),
        IOCTL_GET_BUTTON_SET = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0817 << 2) | METHOD_BUFFERED),
        IOCTL_SET_OWNSTR = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0818 << 2) | METHOD_BUFFERED),
        IOCTL_GET_OWNSTR = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0819 << 2) | METHOD_BUFFERED),
        IOCTL_SET_FASTBOOT = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x081C << 2) | METHOD_BUFFERED),
        IOCTL_GET_FASTBOOT = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x081D << 2) | METHOD_BUFFERED),
        IOCTL_SET_PANELPOWERON = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x081E << 2) | METHOD_BUFFERED),
        IOCTL_GET_PANELPOWERON = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x081F << 2) | METHOD_BUFFERED),
        IOCTL_GET_PASSFLAG = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0820 << 2) | METHOD_BUFFERED),
        /// <summary>
        /// Function number 0x081B sits numerically between OWNSTR and FASTBOOT although it is
        /// declared here; its value is the same wherever it appears.
        /// </summary>
        IOCTL_GET_USERABLE = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x081B << 2) | METHOD_BUFFERED),
        IOCTL_READ_ECVERSION = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0829 << 2) | METHOD_BUFFERED),
        IOCTL_READ_FnKeyMode = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x082B << 2) | METHOD_BUFFERED),
        IOCTL_Write_FnKeyMode = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x082C << 2) | METHOD_BUFFERED),
        IOCTL_Setting_ToVariable = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x082D << 2) | METHOD_BUFFERED),

        IOCTL_SET_OWNSTR2 = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0830 << 2) | METHOD_BUFFERED),
        IOCTL_GET_OWNSTR2 = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0831 << 2) | METHOD_BUFFERED),

        /// <summary>
        /// The SVPW pair uses 0x082E and 0x082F, below the OWNSTR2 numbers declared above it.
        /// </summary>
        IOCTL_Get_SVPW_Error_TIMES = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x082E << 2) | METHOD_BUFFERED),
        IOCTL_Set_SVPW_Error_TIMES = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x082F << 2) | METHOD_BUFFERED),

        IOCTL_SET_USB30 = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0832 << 2) | METHOD_BUFFERED),
 	 IOCTL_GET_USB30 = ((FILE_DEVICE_FILTER << 16) | (FILE_ANY_ACCESS << 14) | (0x0833 << 2) | METHOD_BUFFERED)

    }
    /// <summary>
    /// 启动装置
    /// </summary>
    public enum BootSequence : byte
    {
        /// <summary>
        /// 内蔵硬盘0
        /// </summary>
        HDD0 = 0x01,
        /// <summary>
        /// 光驱
        /// </summary>
        ODD = 0x02,
        /// <summary>
        /// 网络端
        /// </summary>
        LAN = 0x03,
        /// <summary>
        /// USB软盘
        /// </summary>
        USBFloppy = 0x04,
        /// <summary>
        /// eSATA
        /// </summary>
        ESATA = 0x1e,
        /// <summary>
        /// USB设备
        /// </summary>
        USB = 0x08,
        /// <summary>
        /// 硬盘盒
        /// </summary>
        HDD1 = 0x1d,
        /// <summary>
        /// 当普通硬件设备使用时
        /// </summary>
        NULLdevice = 0x3f
    }
    /// <summary>
    /// 退出windows的操作方式
    /// </summary>
    public enum ExitWindows : uint
    {
        /// <summary>
        /// 登出
        /// </summary>
        LogOff = 0x00000000,
        /// <summary>
        /// 关机
        /// </summary>
        ShutDown = 0x00000001,
        /// <summary>
        /// 重启
        /// </summary>
        Reboot = 0x00000002,
        /// <summary>
        /// 强制终止进程(不给程序保存的机会，可能会造成数据丢失)
        /// </summary>
        Force = 0x00000004,
        /// <summary>
        /// 关机并[断电]
        /// </summary>
        ForceOff = 0x00000008
    };
    /// <summary>
    /// 向nonuser写数据的专用byte变量类型
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public struct Buffer
    {
        /// <summary>
        /// ByValArray with SizeConst 515 makes this field 515 bytes inline in unmanaged memory.
        /// Allocate the array with exactly 515 elements before marshalling, because the marshaller
        /// expects that length.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 515)]
        public byte[] buffer;
    }
    /// <summary>
    /// 从nonuser读数据的专用byte变量类型
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public struct OutBuffer
    {
        /// <summary>
        /// When this struct is marshalled from unmanaged memory, only the first 15 bytes of the
        /// reply are copied into buffer.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 15)]
        public byte[] buffer;
    }
    /// <summary>
    /// The layout matches the raw SMBIOS header Windows returns from GetSystemFirmwareTable with
    /// the 'RSMB' provider: four version bytes, a data length, then the table bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RawSMBIOSData
    {
        public byte Used20CallingMethod;
        public byte SMBIOSMajorVersion;
        public byte SMBIOSMinorVersion;
        public byte DmiRevision;
        /// <summary>
        /// Sequential layout puts the four bytes at offsets 0–3, so Length lands at offset 4
        /// without padding and buffer starts at 8, for 208 bytes in all. Length gives the size of
        /// the table data that follows.
        /// </summary>
        public int Length;
        /// <summary>
        /// Only 200 bytes of table data are copied. When Length exceeds 200 the rest of the table
        /// is not in buffer, so parsing must stop at the smaller of Length and 200.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
        public byte[] buffer;
    }
}
