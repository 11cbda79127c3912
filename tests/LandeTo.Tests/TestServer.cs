using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using LandeTo.Business;
using RMCommon;

namespace LandeTo.Tests
{
    /// <summary>
    /// The tests' end of the client's packet protocol on loopback: records each packet that
    /// arrives and confirms record uploads by sending the command back with the record's nParam.
    /// </summary>
    public class TestServer
    {
        public class Packet
        {
            public int Cmd;
            public int UserID;
            public byte[] Data;

            public T As<T>()
            {
                return (T)CommonFunc.BytesToStruct(Data, typeof(T));
            }
        }

        private static readonly HashSet<BusinCommand> records = new HashSet<BusinCommand> {
            BusinCommand.cmdInstallInfo, BusinCommand.cmdAlarmInfo, BusinCommand.cmdLogInfo, BusinCommand.cmdReagentConsumeInfo,
            BusinCommand.cmdChargeInfo, BusinCommand.cmdBarcodeConsumeInfo, BusinCommand.cmdSampleInfo, BusinCommand.cmdWiFiInfo,
            BusinCommand.cmdDeviceVersion, BusinCommand.cmdDeviceLifeSpan, BusinCommand.cmdEasyAlarmInfo, BusinCommand.cmdTestInfo,
            BusinCommand.cmdChemUploadReagentMask, BusinCommand.cmdUploadRunOptions };

        private TcpListener listener;
        private TcpClient client;
        private object sendLock = new object();
        public BlockingCollection<Packet> Received = new BlockingCollection<Packet>();
        public int Port;

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            if (client != null)
                client.Close();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient c = listener.AcceptTcpClient();
                    client = c;
                    new Thread(() => Read(c.GetStream())) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        private static byte[] ReadBytes(NetworkStream s, int count)
        {
            byte[] data = new byte[count];
            for (int n = 0; n < count; )
            {
                int r = s.Read(data, n, count - n);
                if (r <= 0)
                    throw new System.IO.IOException("closed");
                n += r;
            }
            return data;
        }

        private void Read(NetworkStream s)
        {
            try
            {
                while (true)
                {
                    byte[] header = ReadBytes(s, 12);
                    Packet p = new Packet { Cmd = BitConverter.ToInt32(header, 0), UserID = BitConverter.ToInt32(header, 4) };
                    p.Data = ReadBytes(s, BitConverter.ToInt32(header, 8));
                    if (records.Contains((BusinCommand)p.Cmd))
                        Send(p.Cmd, new byte[] { p.Data[0], p.Data[1], p.Data[2], p.Data[3] }, 0);
                    Received.Add(p);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Send(int cmd, byte[] data, int userID)
        {
            data = data ?? new byte[0];
            byte[] packet = new byte[12 + data.Length];
            BitConverter.GetBytes(cmd).CopyTo(packet, 0);
            BitConverter.GetBytes(userID).CopyTo(packet, 4);
            BitConverter.GetBytes(data.Length).CopyTo(packet, 8);
            data.CopyTo(packet, 12);
            lock (sendLock)
                client.GetStream().Write(packet, 0, packet.Length);
        }

        internal void Send(BusinCommand cmd, object data, int userID = 0)
        {
            Send((int)cmd, data == null ? null : CommonFunc.StructToBytes(data), userID);
        }

        // The next packet of that command, while the calling thread's windows keep working
        public Packet Next(int cmd, int timeout = 15000)
        {
            Packet p = null;
            ClientFixture.WaitFor(() => Received.TryTake(out p) && p.Cmd == cmd, timeout, "packet " + (BusinCommand)cmd);
            return p;
        }

        internal Packet Next(BusinCommand cmd)
        {
            return Next((int)cmd);
        }

        public List<Packet> Drain()
        {
            List<Packet> list = new List<Packet>();
            Packet p;
            while (Received.TryTake(out p, 300))
                list.Add(p);
            return list;
        }
    }
}
