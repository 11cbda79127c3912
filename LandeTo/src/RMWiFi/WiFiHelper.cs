using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using RMCommon;

namespace RMWiFi
{
    /// <summary>
    /// 无线数传模块信息
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WiFiDeviceInfo
    {
        public uint nMode;      // 网络制式（+COPS 的接入技术）
        public uint nStat;      // 注册状态
        public uint nLac;       // 位置区码
        public uint nCi;        // 小区ID
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strIMSINO;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string strZICCID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strIMEINO;
    }

    public delegate void OnGetWiFiDeviceInfo(WiFiDeviceInfo info);

    /// <summary>
    /// 通过AT指令查询无线数传模块
    /// </summary>
    public class WiFiHelper : SerialPortHelper
    {
        private static readonly string[] commands = { "AT+COPS?", "AT+CREG=2", "AT+CREG?", "AT+CIMI", "AT+CCID", "AT+CGSN" };
        private const int queryInterval = 10 * 60 * 1000;

        private Queue<string> pending = new Queue<string>();
        private string current;
        private WiFiDeviceInfo info;
        private Timer timer;

        public event OnGetWiFiDeviceInfo OnGetWiFiDeviceInfoEvent;

        // 打开配置的串口并定时查询；没有配置串口时不启动
        public bool Start(string portName)
        {
            if (string.IsNullOrEmpty(portName) || !Open(portName, 115200))
                return false;
            timer = new Timer(o => Query(), null, 0, queryInterval);
            return true;
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
            Close();
        }

        // 依次发送查询指令，每条指令等到 OK 或 ERROR 再发下一条
        internal void Query()
        {
            lock (pending)
            {
                info = new WiFiDeviceInfo();
                pending = new Queue<string>(commands);
                Next();
            }
        }

        private void Next()
        {
            current = pending.Count > 0 ? pending.Dequeue() : null;
            if (current != null)
            {
                WriteLine(current);
            }
            else if (OnGetWiFiDeviceInfoEvent != null)
            {
                OnGetWiFiDeviceInfoEvent(info);
            }
        }

        private static string[] Fields(string line)
        {
            return line.Substring(line.IndexOf(':') + 1).Replace("\"", "").Split(',');
        }

        protected override void OnReceiveLine(string line)
        {
            DoTraceLog("SerialPort recv: " + line);
            lock (pending)
            {
                if (current == null || line == current)
                    return;
                if (line == "OK" || line.Contains("ERROR"))
                {
                    Next();
                    return;
                }
                string[] f = Fields(line);
                if (line.StartsWith("+COPS:") && f.Length >= 4)
                {
                    info.nMode = Convert.ToUInt32(f[3].Trim());
                }
                else if (line.StartsWith("+CREG:") && f.Length >= 2)
                {
                    info.nStat = Convert.ToUInt32(f[1].Trim());
                    if (f.Length >= 4)
                    {
                        info.nLac = Convert.ToUInt32(f[2].Trim(), 16);
                        info.nCi = Convert.ToUInt32(f[3].Trim(), 16);
                    }
                }
                else if (line.Contains("CCID:") || (current == "AT+CCID" && !line.StartsWith("+")))
                {
                    info.strZICCID = f[f.Length - 1].Trim();
                }
                else if (current == "AT+CIMI")
                {
                    info.strIMSINO = line;
                }
                else if (current == "AT+CGSN")
                {
                    info.strIMEINO = line;
                }
            }
        }
    }
}
