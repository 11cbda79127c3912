using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace RMCommon
{
    /// <summary>
    /// 串口收发：按行读取应答
    /// </summary>
    public class SerialPortHelper
    {
        public delegate void OnTraceLog(string log);
        public event OnTraceLog OnTraceLogEvent;

        private SerialPort port;
        private Thread readThread;
        private StringBuilder buffer = new StringBuilder();

        protected void DoTraceLog(string log)
        {
            if (OnTraceLogEvent != null)
                OnTraceLogEvent(log);
        }

        public bool IsOpen
        {
            get { return port != null && port.IsOpen; }
        }

        public bool Open(string portName, int baudRate)
        {
            try
            {
                port = new SerialPort(portName, baudRate);
                port.ReadTimeout = 500;
                port.Open();
                readThread = new Thread(ReadThreadCallback);
                readThread.IsBackground = true;
                readThread.Start();
                DoTraceLog(string.Format("SerialPort {0} opened.", portName));
                return true;
            }
            catch (Exception e)
            {
                DoTraceLog(string.Format("SerialPort {0} open failed: {1}", portName, e.Message));
                port = null;
                return false;
            }
        }

        public void Close()
        {
            SerialPort p = port;
            port = null;
            if (p != null)
            {
                p.Close();
                readThread.Join();
            }
        }

        protected bool WriteLine(string text)
        {
            DoTraceLog("SerialPort send: " + text);
            if (!IsOpen)
                return false;
            port.Write(text + "\r");
            return true;
        }

        private void ReadThreadCallback()
        {
            byte[] data = new byte[256];
            while (IsOpen)
            {
                try
                {
                    int count = port.Read(data, 0, data.Length);
                    Receive(Encoding.ASCII.GetString(data, 0, count));
                }
                catch (TimeoutException)
                {
                }
                catch (Exception e)
                {
                    DoTraceLog("SerialPort read failed: " + e.Message);
                    break;
                }
            }
        }

        // 收到的文本按行交给 OnReceiveLine
        protected internal void Receive(string text)
        {
            lock (buffer)
            {
                buffer.Append(text);
                string all = buffer.ToString();
                int end = all.LastIndexOf('\n');
                if (end < 0)
                    return;
                buffer.Remove(0, end + 1);
                foreach (string line in all.Substring(0, end).Split('\n'))
                {
                    if (line.Trim().Length > 0)
                        OnReceiveLine(line.Trim());
                }
            }
        }

        protected virtual void OnReceiveLine(string line)
        {
        }
    }
}
