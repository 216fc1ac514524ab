/*
 * Reads and writes machine settings (passwords, boot order, language, SATA, LAN, USB, panel and
 * key switches, owner string) through the device opened at \\.\lpcfilter. Each public method
 * builds a small byte request, sends it with DeviceIoControl under one FunctionCode, and reads the
 * reply. Every request shares the static handle, so CreateFileR must run before any Get or Set
 * call. Single values travel in byte 1 and longer data from byte 3 on. A reply counts as success
 * only when its byte 2 is 129. Separate helpers read the BIOS strings from the system firmware
 * table and ask Windows to reboot.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using SelsaTia.ReadXml;
using SelsaTia.MyMessageBox;
using System.Windows;
using System.Security.Principal;
using Dispatcher = System.Windows.Threading.Dispatcher;
using System.Windows.Threading;

namespace SelsaTia
{
    public  class Operate
    {
        /// <summary>
        /// Win32 device-namespace path opened by CreateFileR; every IOCTL in this class is sent to
        /// the handle opened on it.
        /// </summary>
        const string file = @"\\.\lpcfilter";
        #region 变量
        /// <summary>
        /// Shared by all SetDevice and GetDevice overloads. It stays null until CreateFileR runs,
        /// so calling any Get or Set method earlier throws NullReferenceException at the IsClosed
        /// check.
        /// </summary>
        static SafeFileHandle handle;
        #endregion

        #region 函数

        #region BIOS通讯过程函数
        /// <summary>
        /// 创建句柄
        /// </summary>
        public static void CreateFileR()
        {
            // Opens for read and write with no sharing and OPEN_EXISTING, so the call fails rather
            // than creating anything when the device is absent.
            IntPtr ptr = IoOperate.CreateFile(file, WinntConst.GENERIC_READ | WinntConst.GENERIC_WRITE,
                                               0, IntPtr.Zero, WinntConst.OPEN_EXISTING, WinntConst.FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);

            // -1 is the invalid handle value CreateFile returns on failure. The error is only
            // logged and the handle is still wrapped below; the IsInvalid check in SetDevice and
            // GetDevice then makes every later call return false.
            if (ptr == new IntPtr(-1))
            {
                Logger.log.Error("lmn:ptr =-1 + getlasterror:" + Marshal.GetLastWin32Error());
            }
            // ownsHandle is true, so the SafeFileHandle closes the OS handle when it is disposed
            // or finalized.
            handle = new SafeFileHandle(ptr, true);
        }

        /// <summary>
        /// 将结构体转换为非托管指针, 用于作为IO控制码输出申请的空间使用
        /// </summary>
        /// <param name="obj">结构体</param>
        /// <returns>非托管指针</returns>
        unsafe private static IntPtr StructToIntptr(object obj)
        {
            // The unmanaged block allocated here is freed by IntptrToStruct once the reply has
            // been read back, or by the caller when the call fails.
            int size = Marshal.SizeOf(obj);
            // Size comes from Marshal.SizeOf of the boxed struct, so it follows the struct's
            // marshaled layout rather than the managed array's length.
            IntPtr ptr = Marshal.AllocHGlobal(size);
            // fDeleteOld is false because the block is freshly allocated and holds no earlier
            // structure to release.
            Marshal.StructureToPtr(obj, ptr, false);
            return ptr;
        }

        /// <summary>
        /// 将非托管指针转换为结构体并释放申请的非托管空间
        /// </summary>
        /// <param name="ptr">非托管指针</param>
        /// <param name="Type">结构体类型</param>
        /// <returns></returns>
        private static Object IntptrToStruct(IntPtr ptr, Type Type)
        {
            // The reply is copied into a new managed object before the block is freed, so callers
            // keep only the returned object and never the pointer.
            object temp = Marshal.PtrToStructure(ptr, Type);
            Marshal.FreeHGlobal(ptr);
            return temp;

        }

        /// <summary>
        /// BIOS端口通讯过程,setdevice型输入输出结构都为15个字节
        /// </summary>
        /// <param name="inputBuffer">输入缓冲区</param>
        /// <param name="outputBuffer">输出缓冲区</param>
        /// <param name="code">控制码</param>
        /// <returns></returns>
        unsafe private static bool SetDevice(byte[] inputBuffer, OutBuffer outputBuffer, FunctionCode code)
        {
            //判断句柄是否被关闭或者是否无效
            if (handle.IsClosed || handle.IsInvalid)
            {
                Logger.log.Error("lmn:device file is not open or invalid!");
                return false;
            }

            int retVal;
            bool ret=false;

            // Marshal.SizeOf of a boxed byte is 1, so len equals the array length. An empty array
            // would throw here; every caller passes 3, 15 or a header-plus-text array.
            int len = Marshal.SizeOf(inputBuffer[0]) * inputBuffer.Length;

            // DeviceIoControl is given raw pointers here, so the request is first copied into its
            // own unmanaged block.
            IntPtr temp1 = Marshal.AllocHGlobal(len);
            Marshal.Copy(inputBuffer, 0, temp1, inputBuffer.Length);

            // The output struct gets a writable unmanaged block; the length of its byte array (15
            // for OutBuffer callers) is the output size the driver may fill.
            IntPtr temp2 = StructToIntptr(outputBuffer);

            // Input length is the request array's length and output length is the managed buffer's
            // length. retVal, the byte count written, is not checked.
            ret = IoOperate.DeviceIoControl(handle, (int)code, temp1, inputBuffer.Length, temp2, outputBuffer.buffer.Length, out retVal, IntPtr.Zero);
            if (!ret)
            {
                // Nothing was read back on failure, so both blocks are freed here instead of in
                // IntptrToStruct.
                Logger.log.Error("lmn: setdevice error! + error:" + Marshal.GetLastWin32Error());
                Marshal.FreeHGlobal(temp1);
                Marshal.FreeHGlobal(temp2);
                return false;
            }
            // IntptrToStruct frees temp2 as it reads it, so only temp1 is left to free.
            OutBuffer outputTemp = (OutBuffer)IntptrToStruct(temp2, typeof(OutBuffer));
            Marshal.FreeHGlobal(temp1);

            // Success needs both a true DeviceIoControl and a driver status of 129 in byte 2. Any
            // other status returns false without logging, and this overload discards the rest of
            // the reply.
            if (outputTemp.buffer[2] == 129)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// BIOS端口通讯结束(输出为532字节)
        /// </summary>
        /// <param name="inputBuffer">输入缓冲区</param>
        /// <param name="outputBuffer">输出缓冲区</param>
        /// <param name="code">控制码</param>
        /// <returns></returns>
        unsafe private static bool SetDevice(byte[] inputBuffer, Buffer outputBuffer, FunctionCode code)
        {
            //判断句柄是否被关闭或者是否无效
            if (handle.IsClosed || handle.IsInvalid)
            {
                Logger.log.Error("lmn:device file is not open or invalid!");
                return false;
            }

            // Same steps as the OutBuffer overload; only the reply struct type differs, so a
            // change to one of the four helpers usually belongs in all of them.
            int retVal;
            bool ret = false;

            int len = Marshal.SizeOf(inputBuffer[0]) * inputBuffer.Length;

            IntPtr temp1 = Marshal.AllocHGlobal(len);
            Marshal.Copy(inputBuffer, 0, temp1, inputBuffer.Length);

            IntPtr temp2 = StructToIntptr(outputBuffer);

            ret = IoOperate.DeviceIoControl(handle, (int)code, temp1, inputBuffer.Length, temp2, outputBuffer.buffer.Length, out retVal, IntPtr.Zero);
            if (!ret)
            {
                Logger.log.Error("lmn: setdevice error! + error:" + Marshal.GetLastWin32Error());
                Marshal.FreeHGlobal(temp1);
                Marshal.FreeHGlobal(temp2);
                return false;
            }
            Buffer outputTemp = (Buffer)IntptrToStruct(temp2, typeof(Buffer));
            Marshal.FreeHGlobal(temp1);

            if (outputTemp.buffer[2] == 129)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// GETDEVICE型输出为15个字节
        /// </summary>
        /// <param name="inputBuffer">输入缓冲区</param>
        /// <param name="outputBuffer">输出缓冲区</param>
        /// <param name="code">控制码</param>
        /// <returns></returns>
        unsafe private static bool GetDevice(byte[] inputBuffer, ref OutBuffer outputBuffer, FunctionCode code)
        {
            //判断句柄是否被关闭或者是否无效
            if (handle.IsClosed || handle.IsInvalid)
            {
                Logger.log.Error("lmn:device file is not open or invalid!");
                return false;
            }

            // Unlike SetDevice, the caller's struct receives the reply, so callers read reply
            // bytes such as byte 1 only after a true result.
            int retVal;
            bool ret=false;

            int len = Marshal.SizeOf(inputBuffer[0]) * inputBuffer.Length;

            IntPtr temp1 = Marshal.AllocHGlobal(len);
            Marshal.Copy(inputBuffer, 0, temp1, inputBuffer.Length);

            IntPtr temp2 = StructToIntptr(outputBuffer);

            ret = IoOperate.DeviceIoControl(handle, (int)code, temp1, inputBuffer.Length, temp2, outputBuffer.buffer.Length, out retVal, IntPtr.Zero);
            if (!ret)
            {
                Logger.log.Error("lmn: get device error !  error:" + Marshal.GetLastWin32Error());
                Marshal.FreeHGlobal(temp1);
                Marshal.FreeHGlobal(temp2);
                return false;
            }

            // Overwrites the ref argument with the reply even when byte 2 turns out not to be 129,
            // and frees temp2 in the same step.
            outputBuffer = (OutBuffer)IntptrToStruct(temp2, typeof(OutBuffer));
            Marshal.FreeHGlobal(temp1);

            if (outputBuffer.buffer[2] == 129)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// GETDEVICE型输出为532个字节
        /// </summary>
        /// <param name="inputBuffer">输入缓冲区</param>
        /// <param name="outputBuffer">输出缓冲区</param>
        /// <param name="code">控制码</param>
        /// <returns></returns>
        unsafe private static bool GetDevice(byte[] inputBuffer, ref Buffer outputBuffer, FunctionCode code)
        {
            //判断句柄是否被关闭或者是否无效
            if (handle.IsClosed || handle.IsInvalid)
            {
                Logger.log.Error("lmn:device file is not open or invalid!");
                return false;
            }

            // Used for replies longer than 15 bytes; the caller's array length, 515 in
            // GetOwnerString, is passed as the output size.
            int retVal;
            bool ret=false;

            int len = Marshal.SizeOf(inputBuffer[0]) * inputBuffer.Length;

            IntPtr temp1 = Marshal.AllocHGlobal(len);
            Marshal.Copy(inputBuffer, 0, temp1, inputBuffer.Length);

            IntPtr temp2 = StructToIntptr(outputBuffer);

            ret = IoOperate.DeviceIoControl(handle, (int)code, temp1, inputBuffer.Length, temp2, outputBuffer.buffer.Length, out retVal, IntPtr.Zero);
            if (!ret)
            {
                Logger.log.Error("lmn: get device error !  error:" + Marshal.GetLastWin32Error());
                Marshal.FreeHGlobal(temp1);
                Marshal.FreeHGlobal(temp2);
                return false;
            }

            outputBuffer = (Buffer)IntptrToStruct(temp2, typeof(Buffer));
            Marshal.FreeHGlobal(temp1);

            if (outputBuffer.buffer[2] == 129)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 系统文字语言
        /// <summary>
        /// 写入系统文字语言
        /// </summary>
        /// <param name="para">要设定的语言</param>
        /// <returns></returns>
        public static bool WriteLanguage(int para)
        {
            // Request layout for single-value settings: 3 bytes, value in byte 1, bytes 0 and 2
            // left zero.
            byte[] inputBuffer = new byte[3];
            // Only negatives are refused; values above 255 keep just their low byte in the cast
            // below, e.g. 300 becomes 44.
            if (para < 0)
            {
                Logger.log.Error("lmn:write language param error");
                return false;
            }
            inputBuffer[1] = (byte)para;

            OutBuffer output;
            // The array length set here becomes the output size passed to DeviceIoControl.
            output.buffer = new byte[15] ;

            return SetDevice(inputBuffer, output, FunctionCode.IOCTL_WRITE_LANGUAGE);
        }

        /// <summary>
        /// 读取系统文字语言
        /// </summary>
        /// <param name="num">当前语系代号</param>
        /// <returns></returns>
        public static bool ReadLanguage(ref int num)
        {
            byte[] inputBuffer = new byte[3];
            OutBuffer outputBuffer;
            outputBuffer.buffer = new byte[15];
            bool ret = false;

            ret = GetDevice(inputBuffer, ref outputBuffer, FunctionCode.IOCTL_READ_LANGUAGE);

            if (ret)
            {
                // The language code comes back in byte 1; num keeps its old value when the call
                // fails.
                num = outputBuffer.buffer[1];
                return true;
            }
            return false;
        }

        #endregion

        #region 密码处理
        /// <summary>
        /// 将字符串转化为字节数组,同时负责大小写转换
        /// </summary>
        /// <param name="pwd"></param>
        /// <param name="pwdCharArray">输出得到的15个字节的数组</param>
        /// <returns></returns>
        private static bool StringToByte(string pwd,byte[] pwdCharArray)
        {
            int key;
            // Thread id 0 takes the keyboard layout of the calling thread, which decides how each
            // character maps to a key.
            IntPtr layOut = IoOperate.GetKeyboardLayout(0);

            // Byte 0 holds the character count, bytes 1 and 2 stay zero, and characters start at
            // byte 3. For "ab": byte 0 is 2 and bytes 3 and 4 hold one code each; a 10-character
            // password fills bytes 3 to 12 of the 15-byte buffer.
            pwdCharArray[0] = (byte)pwd.Length;
            for (int i = 0; i < pwd.Length; i++)
            {
                key = IoOperate.VkKeyScanEx(pwd[i], layOut);
                // (0x1 << 8) - 1 is 255, keeping the low byte of the key value. For VkKeyScanEx
                // that is the virtual-key code with the shift-state byte dropped, so upper and
                // lower case of a letter give the same key.
                key = key & ((0x1 << 8) - 1);
                // MapVirtualKey with map type 0 turns the virtual-key code into a keyboard scan
                // code, so passwords are sent as scan codes rather than characters.
                pwdCharArray[(3 + i)] = (byte)(IoOperate.MapVirtualKey((uint)key, 0));
            }
            return true;
        }

        private static byte[] StringToByte(string pwd)
        {
            // Header of 3 bytes followed by ASCII text. Bytes 0 and 1 hold the 16-bit length, low
            // byte first, as GetOwnerString reads it. Characters outside ASCII are encoded as '?'.
            byte[] temp = new byte[pwd.Length + 3];
            temp[0] = (byte)pwd.Length;
            temp[1] = (byte)(pwd.Length >> 8);
            System.Text.Encoding.ASCII.GetBytes(pwd, 0, pwd.Length, temp, 3);
            return temp;
        }

        /// <summary>
        /// 写用户密码
        /// </summary>
        /// <param name="pwd">要写的密码</param>
        /// <returns></returns>
        public static bool WriteUserPwd(string pwd)
        {
            // Ten characters is the most that fits after the 3-byte header in the 15-byte request.
            // A null pwd throws at this length check.
            if (pwd.Length > 10)
            {
                Logger.log.Error("lmn:userpassword length error!");
                return false;
            }

            byte[] inputBuffer = new byte[15];
            if (!StringToByte(pwd, inputBuffer))
            {
                return false;
            }

            OutBuffer output;
            output.buffer = new byte[15];
            // Write and verify calls share the same request layout; only the IOCTL code tells the
            // driver which action to take.
            return SetDevice(inputBuffer, output, FunctionCode.IOCTL_WRITE_USERPWD);
        }

        /// <summary>
        /// 写管理员密码
        /// </summary>
        /// <param name="pwd">要写的密码</param>
        /// <returns></returns>
        public static bool WriteAdminPwd(string pwd)
        {
            // Same 10-character limit and scan-code layout as WriteUserPwd.
            if (pwd.Length > 10)
            {
                Logger.log.Error("lmn:admin password length error!");
                return false;
            }

            byte[] inputBuffer = new byte[15];
            if (!StringToByte(pwd, inputBuffer))
            {
                return false;
            }

            OutBuffer output;
            output.buffer = new byte[15];

            return SetDevice(inputBuffer, output, FunctionCode.IOCTL_WRITE_ADMINPWD);
        }

        /// <summary>
        /// 验证用户密码
        /// </summary>
        /// <param name="pwd">要验证的密码</param>
        /// <returns></returns>
        public static bool VerifyUserPwd(string pwd)
        {
            if (pwd.Length > 10)
            {
                Logger.log.Error("lmn:verify user password length error!");
                return false;
            }

            byte[] inputBuffer = new byte[15];
            if (!StringToByte(pwd, inputBuffer))
            {
                return false;
            }

            OutBuffer output;
            output.buffer = new byte[15];

            // The caller learns the outcome only through the reply status byte checked in
            // SetDevice.
            return SetDevice(inputBuffer, output, FunctionCode.IOCTL_VERIFY_USERPWD);
        }

        /// <summary>
        /// 验证管理员密码
        /// </summary>
        /// <param name="pwd">要验证的密码</param>
        /// <returns></returns>
        public static bool VerifyAdminPwd(string pwd)
        {
            if (pwd.Length > 10)
            {
                Logger.log.Error("lmn:verify admin password length error!");
                return false;
            }

            byte[] inputBuffer = new byte[15];
            if (!StringToByte(pwd, inputBuffer))
            {
                return false;
            }
            OutBuffer output;
            output.buffer = new byte[15];

            return SetDevice(inputBuffer, output, FunctionCode.IOCTL_VERIFY_ADMINPWD);
        }

        /// <summary>
        /// 清楚用户密码
        /// </summary>
        /// <returns></returns>
        public static bool ClearUserPwd()
        {
            // An all-zero 3-byte request; the IOCTL code alone selects what is cleared.
            byte[] inputBuffer = new byte[3];
            OutBuffer output;
            output.buffer = new byte[15];

            return SetDevice(inputBuffer, output, FunctionCode.IOCTL_CLEAR_USERPWD);
        }

        /// <summary>
        /// 清除管理员密码
        /// </summary>
        /// <returns></returns>
        public static bool ClearAdminPwd()
        {
            byte[] inputBuffer = new byte[3];
            OutBuffer output;
            output.buffer = new byte[15];

            return SetDevice(inputBuffer, output, FunctionCode.IOCTL_CLEAR_ADMINPWD);
        }

        /// <summary>
        /// 得到当前密码标识
        /// </summary>
        /// <param name="userPwdFlag">返回用户密码是否存在的标识</param>
        /// <param name="adminPwdFlag">返回管理员密码是否存在的标识</param>
        /// <returns>密码标识 00－没有密码01-user密码有效10-admin密码有效 11－both有效 </returns>
        public static bool GetPwdFlag(ref int userPwdFlag, ref int adminPwdFlag)
        {
            byte[] inputBuffer = new byte[3];
            OutBuffer temp;
            temp.buffer = new byte[15];
            bool ret = false;

            ret=GetDevice(inputBuffer, ref temp, FunctionCode.IOCTL_GET_PASSFLAG);
            if (ret)
            {
                // Reply byte 1 packs both flags, admin in bit 1 and user in bit 0: 0x03 gives both
                // 1, 0x02 gives admin 1 and user 0.
                adminPwdFlag = (temp.buffer[1] >> 1) & 0x01;
                userPwdFlag = temp.buffer[1] & 0x01;
                return true;
            }
            Logger.log.Error("lmn:get lan error!");
            return false;
        }

        /// <summary>
        /// 查询用户设置是否可用
        /// </summary>
        /// <param name="para">得到用户是不是可以修改设置</param>
        /// <returns></returns>
        public static bool GetUserAble(ref int para)
        {
            byte[] inputBuffer = new byte[3];
            OutBuffer temp;
            temp.buffer = new byte[15];
            bool ret = false;

            ret=GetDevice(inputBuffer, ref temp, FunctionCode.IOCTL_GET_USERABLE);
            if (ret)
            {
                // Byte 1 is returned unchanged; IsNeedPassword treats 0 as no prompt needed when
                // both passwords are set.
                para = temp.buffer[1];
                return true;
            }
            Logger.log.Error("lmn: get usb set result error!");
            return false;
        }
        #endregion
      
        /// <summary>
        /// 返回是否需要密码
        /// </summary>
        /// <returns>返回值定义为:0--不需要密码，1－－需要密码 -1--查询失败</returns>
        public static int IsNeedPassword()
        {
            // Each flag is a single bit, so the mask below can only be 0 to 3 after a successful
            // query.
            int adminFlag = 0;
            int userFlag = 0;
            int userAble = 0;
            if (GetPwdFlag(ref userFlag, ref adminFlag))
            {
                // Rebuilds the two-bit value, admin in bit 1 and user in bit 0. User-only (1)
                // needs no prompt, admin-only (2) always needs one, and both (3) defers to
                // GetUserAble.
                int mask = (adminFlag << 1) | userFlag;
                switch (mask)
                {
                    case 0: return 0;   //表示无密码
                    case 1: return 0;
                    
                    case 2:  return 1; //表示需要验证密码
                       
                    case 3:
                        if (GetUserAble(ref userAble))
                        {
                            // With both passwords set, zero from GetUserAble means no prompt and
                            // any other value means a prompt. Startup opens the main window on 0
                            // and the password box on 1.
                            if (userAble == 0)
                            {
                                return 0;
                            }
                            return 1;
                        }
                        return -1;   //调用失败

                    default: return 0;  
                }
            }
            return -1;   //调用失败
        }
        #region 启动顺序
        /// <summary>
        /// 设置启动顺序
        /// </summary>
        /// <param name="sequence">所要设置的顺序</param>
        public static bool SetBootSequence(List<BootSequence> sequence)
        {
            // At most 8 entries fit in bytes 3 to 10, the range GetBootSequence reads back; unused
            // slots stay 0, which the reader treats as end of list.
            if (sequence == null || sequence.Count > 8)
            {
                Logger.log.Error("lmn:bootsequence length error");
                return false;
            }

            byte[] inputBuffer = new byte[15];
            int i = 3;
            for (int j = 0; j < sequence.Count; j++)
            {
                // Entry j goes to byte j + 3, so three entries fill bytes 3, 4 and 5.
                inputBuffer[i] = (byte)sequence[j];
                i++;
            }

            OutBuffer output;
            output.buffer = new byte[15];

            return SetDevice(inputBuffer, output, FunctionCode.IOCTL_SET_BOOTSEQUENCE);
        }

        public static bool SetBootSequence(List<string> sequence)
        {
            // Names are parsed case-insensitively. An unknown name, or a null list in the foreach,
            // throws inside this try and returns false with nothing sent.
            try
            {
                List<BootSequence> temp = new List<BootSequence>();

                foreach (string s in sequence)
                {
                    BootSequence value = (BootSequence)(Enum.Parse(typeof(BootSequence), s, true));
                    temp.Add(value);
                }

                return Operate.SetBootSequence(temp);
            }
            catch (Exception e)
            {
                Logger.log.Error("lmn:convert to string error!" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 获取启动顺序
        /// </summary>
        /// <param name="seq">保存启动顺序的列表</param>
        /// <returns></returns>
        public static bool GetBootSequence(List<BootSequence> seq)
        {
            byte[] inputBuffer = new byte[15];
            OutBuffer output;
            output.buffer = new byte[15];
            bool ret = false;

            ret = GetDevice(inputBuffer, ref output, FunctionCode.IOCTL_GET_BOOTSEQUENCE);
            if (ret)
            {
                // Reads bytes 3 to 10, matching the 8-entry limit of SetBootSequence, and stops at
                // the first zero byte: reply bytes 2, 1, 0 at 3 to 5 yield two entries. Results
                // are appended to seq, which this overload does not clear.
                for (int i = 3; i <= 10; i++)
                {
                    if (output.buffer[i] == 0)
                        break;
                    seq.Add((BootSequence)output.buffer[i]);
                }
                return true;
            }
            return false;
        }

        public static bool GetBootSequence(List<string> seq)
        {
            // Cleared first, unlike the enum overload, so the list holds only this reply and is
            // left empty when the call fails.
            seq.Clear();

            List<BootSequence> temp = new List<BootSequence>();

            if (GetBootSequence(temp))
            {
                foreach (BootSequence value in temp)
                {
                    // Enum.GetName returns null for a byte that matches no BootSequence member,
                    // and that null is added as is.
                    string s = Enum.GetName(typeof(BootSequence), value);
                    seq.Add(s);
                }
                return true;
            }
            return false;
        }
         
        #endregion
        #region 开关机相关
        /// <summary>
        ///  设备设定
        /// </summary>
        /// <param name="para">参数 0 为ahci,1 为 ide</param>
        /// <returns></returns>
        public static bool SetSata(int para)
        {

            byte[] inputBuffer = new byte[3];
            // Only 0 and 1 are accepted; most setters below use the same two-value check.
            if (para > 1 || para < 0)
            {
                Logger.log.Error("lmn:set sata para error!");
                return false;
            }
            inputBuffer[1] = (byte)para;

            OutBuffer output;
            output.buffer = new byte[15];
            return SetDevice(inputBuffer, output, FunctionCode.IOCTL_SET_SATA_SET);
        }

        public static bool GetSata(ref int para)
        {
            byte[] inputBuffer = new byte[3];
            OutBuffer outputBuffer;
            outputBuffer.buffer = new byte[15];
            bool ret = false;

            ret = GetDevice(inputBuffer, ref outputBuffer, FunctionCode.IOCTL_GET_SATA_SET);
            if (ret)
            {
                // Byte 1 is returned unchanged, so the 0 or 1 written by SetSata reads back as the
                // same number.
                para = outputBuffer.buffer[1];
                return true;
            }
            Logger.log.Error("lmn:get sata error!");
            return false;
        }


        /// <summary>
        /// Lan口设置
        /// </summary>
        /// <param name="buildPara">建立启动项参数</param>
        /// <param name="enablePara">lan口启动使能参数</param>
        /// <returns></returns>
        public static bool SetLan(int buildPara, int enablePara)
        {
            byte[] inputBuffer = new byte[3];

            if (buildPara > 1 || buildPara < 0)
            {
                Logger.log.Error("lmn:setlan error");
                return false;
            }
            if (enablePara > 1 || enablePara < 0)
            {
                Logger.log.Error("lmn:setlan error");
                return false;
            }

            // Both switches share byte 1: build in bit 1, enable in bit 0, so build 1 and enable 0
            // give 2. GetLan unpacks the same bits.
            inputBuffer[1] =(byte)((buildPara << 1) | enablePara);

            OutBuffer temp;
            temp.buffer = new byte[15];

            return SetDevice(inputBuffer, temp, FunctionCode.IOCTL_SET_LAN_SET);

        }

        public static bool GetLan(ref int buildPara, ref int enablePara)
        {
            byte[] inputbuffer = new byte[3];
            OutBuffer temp;
            temp.buffer = new byte[15];
            bool ret = false;

            ret = GetDevice(inputbuffer, ref temp, FunctionCode.IOCTL_GET_LAN_SET);
            if (ret)
            {
                buildPara = (temp.buffer[1] >> 1) & 0x01;
                enablePara = temp.buffer[1] & 0x01;
                return true;
            }
            Logger.log.Error("lmn:get lan error!");
            return false;
        }

        /// <summary>
        /// USB设置
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static bool SetUsb(int para)
        {

            byte[] inputBuffer = new byte[3];
            if (para > 1 || para < 0)
            {
                Logger.log.Error("lmn: set usb para error!");
                return false;
            }

            inputBuffer[1] = (byte)para;

            OutBuffer temp;
            temp.buffer = new byte[15];

            return  SetDevice(inputBuffer, temp, FunctionCode.IOCTL_SET_USB_SET);
        }

        public static bool GetUsb(ref int para)
        {
            byte[] inputBuffer = new byte[3];

            OutBuffer temp;
            temp.buffer = new byte[15];
            bool ret = false;

            ret = GetDevice(inputBuffer, ref temp, FunctionCode.IOCTL_GET_USB_SET);
            if (ret)
            {
                para = temp.buffer[1];
                return true;
            }
            Logger.log.Error("lmn: get usb set result error!");
            return false;
        }

        /// <summary>
        /// USB30设置
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static bool SetUsb30(int para)
        {

            byte[] inputBuffer = new byte[3];
            if (para > 1 || para < 0)
            {
                Logger.log.Error("lmn: set usb para error!");
                return false;
            }
            inputBuffer[1] = (byte)para;

            OutBuffer temp;
            temp.buffer = new byte[15];

            return SetDevice(inputBuffer, temp, FunctionCode.IOCTL_SET_USB30);
        }

        public static bool GetUsb30(ref int para)
        {
            byte[] inputBuffer = new byte[3];

            OutBuffer temp;
            temp.buffer = new byte[15];
            bool ret = false;

            ret = GetDevice(inputBuffer, ref temp, FunctionCode.IOCTL_GET_USB30);
            if (ret)
            {
                para = temp.buffer[1];
                return true;
            }
            Logger.log.Error("lmn: get usb set result error!");
            return false;
        }
        /// <summary>
        /// 键盘开关机指示灯设定
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static bool SetKeyboard(int para)
        {
            // This request is 15 bytes rather than 3, and DeviceIoControl is given the whole array
            // length; only byte 1 carries the value.
            byte[] inputBuffer = new byte[15];

            if (para > 1 || para < 0)
            {
                Logger.log.Error("lmn:set keyboard para error!");
                return false;
            }
            inputBuffer[1] = (byte)para;

            OutBuffer temp;
            temp.buffer = new byte[15];

            return SetDevice(inputBuffer, temp, FunctionCode.IOCTL_SET_KEYBOARD_SET);
        }

        public static bool GetKeyboard(ref int para)
        {
            byte[] inputBuffer = new byte[3];

            OutBuffer temp;
            temp.buffer = new byte[15];
            bool ret = false;

            ret = GetDevice(inputBuffer, ref temp, FunctionCode.IOCTL_GET_KEYBOARD_SET);
            if (ret)
            {
                para = temp.buffer[1];
                return true;
            }
            Logger.log.Error("lmn: get keyboard set result error!");
            return false;
        }

        /// <summary>
        /// 显示屏指示灯设定
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static bool SetDisplay(int para)
        {
            byte[] inputBuffer = new byte[3];
            if (para > 1 || para < 0)
            {
                Logger.log.Error("lmn:set display para error!");
                return false;
            }

            inputBuffer[1] = (byte)para;

            OutBuffer temp;
            temp.buffer = new byte[15];

            return SetDevice(inputBuffer, temp, FunctionCode.IOCTL_SET_DISPLAY_SET);
        }

        public static bool GetDisplay(ref int para)
        {
            byte[] inputbuffer = new byte[3];

            OutBuffer temp;
            temp.buffer = new byte[15];
            bool ret = false;

            ret = GetDevice(inputbuffer, ref temp, FunctionCode.IOCTL_GET_DISPLAY_SET);
            if (ret)
            {
                para = temp.buffer[1];
                return true;
            }
            Logger.log.Error("lmn: get display result error!");
            return false;
        }

        /// <summary>
        /// 面板触碰提示是否开启
        /// </summary>
        /// <param name="beepPara"></param>
        /// <param name="para">0－关闭 1－开启</param>
        /// <returns></returns>
        public static bool SetButton(int beepPara, int para)
        {
            if (beepPara > 1 || beepPara < 0)
            {
                Logger.log.Error("lmn:set button beep error ");
                return false;
            }
            if (para > 1 || para < 0)
            {
                Logger.log.Error("lmn:set button error");
                return false;
            }

            byte[] inputBuffer = new byte[15];
            // Beep switch in bit 1, button switch in bit 0: beep 1 and para 1 give 3. GetButton
            // reads them back from reply byte 1.
            inputBuffer[1] = (byte)((beepPara << 1) | para);

            OutBuffer temp;
            temp.buffer = new byte[15];
            return SetDevice(inputBuffer, temp, FunctionCode.IOCTL_SET_BUTTON_SET);
        }

        public static bool GetButton(ref int beepPara, ref int para)
        {
            byte[] inputBuffer = new byte[3];

            OutBuffer temp;
            temp.buffer = new byte[15];
            bool ret = false;

            ret = GetDevice(inputBuffer, ref temp, FunctionCode.IOCTL_GET_BUTTON_SET);
            if (ret)
            {
                para = temp.buffer[1] & 0x01;
                beepPara = (temp.buffer[1] >> 1) & 0x01;
                return true;
            }
            Logger.log.Error("lmn:get button set result error! ");
            return false;
        }

        public static bool SetOwnerString(string ownerString)
        {
            try
            {
                // 509 characters plus the 3-byte header make a 512-byte request. A null string
                // throws here and is caught below, returning false.
                if (ownerString.Length > 509)
                {
                    Logger.log.Error("lmn:owner string length error!");
                    return false;
                }

                // Uses the ASCII overload, not the scan-code overload used for passwords.
                byte[] inputBuffer = StringToByte(ownerString);

                OutBuffer output;
                output.buffer = new byte[15];

                return SetDevice(inputBuffer, output, FunctionCode.IOCTL_SET_OWNSTR2);
            }
            catch (Exception e)
            {
                Logger.log.Error("lmn: set owner string error"+e.Message);
                return false;
            }
        }

        public static bool GetOwnerString(ref string str)
        {
            try
            {
                byte[] inputBuffer = new byte[3];
                Buffer temp;
                // 515 bytes is the output size handed to the driver: 3 header bytes and up to 512
                // bytes of text.
                temp.buffer = new byte[515];
                bool ret = false;

                ret = GetDevice(inputBuffer, ref temp, FunctionCode.IOCTL_GET_OWNSTR2);
                if (ret)
                {
                    // Length is read from bytes 0 and 1, low byte first: bytes 0x05 and 0x01 give
                    // 1 * 256 + 5 = 261.
                    int len = temp.buffer[1];
                    len <<= 8;
                    len += temp.buffer[0];

                    // Refuses a length whose text would run past the 515-byte array, anything over
                    // 512, before GetString would throw.
                    if (temp.buffer.Length < len + 3)
                    {
                        Logger.log.Error("lmn:get owner string error! errorcode:"+Marshal.GetLastWin32Error());
                        return false;
                    }
                    str = System.Text.Encoding.ASCII.GetString(temp.buffer, 3, len);
                    return true;
                }
                Logger.log.Error("lmn:get owner string result error! ");
                return false;
            }
            catch (Exception e)
            {
                Logger.log.Error("lmn:get owner string error!" + e.Message);
                return false;
            }
        }

        public static bool SetFastBoot(int para)
        {
            byte[] inputBuffer = new byte[3];
            if (para > 1 || para < 0)
            {
                Logger.log.Error("lmn:set fast boot para error!");
                return false;
            }
            inputBuffer[1] = (byte)para;

            OutBuffer temp;
            temp.buffer = new byte[15];
            return SetDevice(inputBuffer, temp, FunctionCode.IOCTL_SET_FASTBOOT);
        }

        public static bool GetFastBoot(ref int para)
        {
            byte[] inputBuffer = new byte[3];
            OutBuffer temp;
            temp.buffer = new byte[15];
            bool ret = false;

            ret = GetDevice(inputBuffer, ref temp, FunctionCode.IOCTL_GET_FASTBOOT);
            if (ret)
            {
                para = temp.buffer[1];
                return true;
            }
            Logger.log.Error("lmn: get fast boot result error!");
            return false;
        }

        public static bool SetPanelPowerOn(int para)
        {
            byte[] inputBuffer = new byte[3];
            if (para > 1 || para < 0)
            {
                Logger.log.Error("lmn:set panel power on para error!");
                return false;
            }
            inputBuffer[1] = (byte)para;

            OutBuffer temp;
            temp.buffer = new byte[15];

            return SetDevice(inputBuffer, temp, FunctionCode.IOCTL_SET_PANELPOWERON);
        }

        public static bool GetPanelPowerOn(ref int para)
        {
            byte[] inputBuffer = new byte[3];

            OutBuffer temp;
            temp.buffer = new byte[15];
            bool ret = false;

            ret = GetDevice(inputBuffer, ref temp, FunctionCode.IOCTL_GET_PANELPOWERON);
            if (ret)
            {
                para = temp.buffer[1];
                return true;
            }
            Logger.log.Error("lmn: get panel power on result error!");
            return false;
        }


        /// <summary>
        /// 获取ec版本号
        /// </summary>
        /// <param name="ecVersion"></param>
        /// <returns></returns>
        public static bool GetEcVersion(ref string ecVersion)
        {
            byte[] inputBuffer = new byte[3];

            OutBuffer temp;
            temp.buffer = new byte[15];
            
            bool ret = false;

            ret = GetDevice(inputBuffer, ref temp, FunctionCode.IOCTL_READ_ECVERSION);
            if (ret)
            {
                // Reply bytes from 3 on hold ASCII version characters, and byte 0x2E is inserted
                // after the first one by shifting the rest up. When byte 6 is 0xFF only three
                // characters exist: '1','2','3',0xFF become '1',0x2E,'2','3' and four bytes are
                // decoded.
                if (temp.buffer[6] == 0xFF)
                {
                    temp.buffer[6] = temp.buffer[5];
                    temp.buffer[5] = temp.buffer[4];
                    temp.buffer[4] = 0x2E;
                    ecVersion = System.Text.Encoding.ASCII.GetString(temp.buffer, 3, 4);
                }
                else
                {
                    // Otherwise four characters are shifted into bytes 4 to 7, overwriting byte 7,
                    // and five bytes are decoded: '1','2','3','4' become '1',0x2E,'2','3','4'.
                    temp.buffer[7] = temp.buffer[6];
                    temp.buffer[6] = temp.buffer[5];
                    temp.buffer[5] = temp.buffer[4];
                    temp.buffer[4] = 0x2E;
                    ecVersion = System.Text.Encoding.ASCII.GetString(temp.buffer, 3, 5);
                }
                return true;
            }
            Logger.log.Error("lmn:get ecversion error!");
            return false;
        }


        /// <summary>
        /// 获取Fnkey模式
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static bool GetFnKeyMode(ref int para)
        {
            byte[] inputBuffer = new byte[3];

            OutBuffer temp;
            temp.buffer = new byte[15];

            bool ret = false;

            ret = GetDevice(inputBuffer, ref temp, FunctionCode.IOCTL_READ_FnKeyMode);
            if (ret)
            {
                // Byte 1 is returned unchanged; SetFnKeyMode accepts only 0 or 1 for the same
                // setting.
                para = temp.buffer[1];
                return true;
            }
            Logger.log.Error("lmn: get GetFnKeyMode result error!");
            return false;
        }

               /// <summary>
        /// 设置Fnkey模式
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static bool SetFnKeyMode(int para)
        {
            byte[] inputBuffer = new byte[3];
            if (para > 1 || para < 0)
            {
                Logger.log.Error("lmn:SetFnKeyMode para error!");
                return false;
            }
            inputBuffer[1] = (byte)para;

            OutBuffer temp;
            temp.buffer = new byte[15];

            return SetDevice(inputBuffer, temp, FunctionCode.IOCTL_Write_FnKeyMode);
        }


        public static bool setSVPWErrorTimes(int para)
        {
            byte[] inputBuffer = new byte[3];
            // Only negatives are refused; the byte cast keeps the low 8 bits of larger counts.
            if (para < 0)
            {
                Logger.log.Error("lmn:write language param error");
                return false;
            }
            inputBuffer[1] = (byte)para;

            OutBuffer output;
            output.buffer = new byte[15];

            return SetDevice(inputBuffer, output, FunctionCode.IOCTL_Set_SVPW_Error_TIMES);
        }

        public static bool getSVPWErrorTimes(ref int para)
        {
            byte[] inputBuffer = new byte[3];
            OutBuffer outputBuffer;
            outputBuffer.buffer = new byte[15];
            bool ret = false;

            ret = GetDevice(inputBuffer, ref outputBuffer, FunctionCode.IOCTL_Get_SVPW_Error_TIMES);
            if (ret)
            {
                // The mask leaves a byte unchanged, so para ends up between 0 and 255.
                para = outputBuffer.buffer[1]&0xFF;
                return true;
            }
            return false;
        }

        public static bool SetToVarible(int para)
        {
            byte[] inputBuffer = new byte[3];
            // Same 0 or 1 request as the other switches, sent under its own IOCTL code.
            if (para > 1 || para < 0)
            {
                Logger.log.Error("lmn:SetFnKeyMode para error!");
                return false;
            }
            inputBuffer[1] = (byte)para;

            OutBuffer temp;
            temp.buffer = new byte[15];

            return SetDevice(inputBuffer, temp, FunctionCode.IOCTL_Setting_ToVariable);
        }

        #endregion

        public static void Reboot()
        {
            // Returns quietly when DoExitWin reports success; only a failure is logged, at Info
            // level, with the last Win32 error.
            if (IoOperate.DoExitWin((int)ExitWindows.Reboot))
                return;
            Logger.log.Info("lmn:reboot error! errorcode:"+Marshal.GetLastWin32Error());
        }


 /// <summary>
        /// 获取BIOS版本号
        /// </summary>
        /// <returns>BIOS版本、发布日期和版本字符串,获取失败返回null</returns>
        public static List<string> GetBiosVersion()
        {
            // A first call with a null buffer and size 0 returns the size the table needs; 0 means
            // it could not be read, and null is returned.
            int needSpace = IoOperate.GetSystemFirmwareTable(1381190978, 0, IntPtr.Zero, 0);
             
            if (needSpace == 0)
            {
                return null;
            }
            List<string> vector = new List<string>();
            IntPtr buf = Marshal.AllocHGlobal(needSpace);
            // The second call fills the block; its return value is not checked.
            IoOperate.GetSystemFirmwareTable(1381190978, 0, buf, needSpace);
             
            RawSMBIOSData rsmbdata;
            // IntptrToStruct copies the table into RawSMBIOSData and frees buf, so buf must not be
            // touched after this line.
            rsmbdata = (RawSMBIOSData)IntptrToStruct(buf, typeof(RawSMBIOSData));

            // flag counts the zero terminators seen: 0 while collecting the first string, 1 the
            // second, 2 the third, 3 when done.
            int flag = 0;
            List<byte> biosVersion = new List<byte>();
            List<byte> biosReleaseDate = new List<byte>();
            List<byte> versionString = new List<byte>();

            // Scanning starts at the index held in buffer byte 1 and stops before index 200. Each
            // zero byte ends the current string and continue skips it, so bytes A, 0, B, 0, C, 0
            // yield "A", "B" and "C". If index 200 comes first, the strings are returned as far as
            // they were read.
            for (int i = rsmbdata.buffer[1]; i < 200; i++)
            {
                if (flag == 0)
                {
                    if (rsmbdata.buffer[i] == 0)
                    {
                        flag = 1;
                        continue;
                    }
                    biosVersion.Add(rsmbdata.buffer[i]);
                }

                if (flag == 1)
                {
                    if (rsmbdata.buffer[i] == 0)
                    {
                        flag = 2;
                        continue;
                    }
                    biosReleaseDate.Add(rsmbdata.buffer[i]);
                }

                if (flag == 2)
                {
                    if (rsmbdata.buffer[i] == 0)
                    {
                        flag = 3;
                        break;
                    }
                    versionString.Add(rsmbdata.buffer[i]);
                }
            }

            // The list always holds three entries in this order, any of which may be empty.
            vector.Add(System.Text.Encoding.ASCII.GetString(biosVersion.ToArray()));
            vector.Add(System.Text.Encoding.ASCII.GetString(biosReleaseDate.ToArray()));
            vector.Add(System.Text.Encoding.ASCII.GetString(versionString.ToArray()));

            return vector;
        }

        #endregion
    }

    
}
