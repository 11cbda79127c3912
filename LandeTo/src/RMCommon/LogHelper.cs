using System;
using System.IO;
using System.Runtime.InteropServices;

namespace RMCommon
{
    /// <summary>
    /// 日志：每行前加时间追加到日志文件
    /// </summary>
    public class LogHelper
    {
        private static object fileLock = new object();

        // 写入模块目录下当天的日志
        public void Write(string text)
        {
            WriteLine(string.Format("{0}\\RMLog\\RMC_{1:yyyy-MM-dd}.log", CommonFunc.GetModulePath(), DateTime.Now), text);
        }

        public void WriteLine(string fileName, string text)
        {
            lock (fileLock)
            {
                CommonFunc.CheckFilePath(fileName);
                File.AppendAllText(fileName, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, text, Environment.NewLine));
            }
        }
    }

    /// <summary>
    /// 把结构放进非托管内存，供回调取指针
    /// </summary>
    public class StructConverter
    {
        private IntPtr ptr;

        public StructConverter(object data)
        {
            ptr = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, ptr, false);
        }

        ~StructConverter()
        {
            Marshal.FreeHGlobal(ptr);
        }

        public IntPtr GetPtr()
        {
            return ptr;
        }
    }
}
