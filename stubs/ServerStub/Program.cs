// A plain stand-in for the management server (the real server lies outside this project): it accepts
// one LandeTo client at a time over TCP on 127.0.0.1, prints every packet it gets, confirms uploaded
// records, answers the client's downloads, and sends what is typed on its standard input (notices,
// chats, run options, reagent masks, startup parameters, upgrade offers). Nothing is canned.
// Usage: mono ServerStub.exe [port]   (default 5600, as in LandeTo.config); type "help" for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using LandeTo.Business;
using LandeTo.Business.Collect;
using RMCommon;
using Link = LandeTo.Business.ClientCommunicate.LinkCommand;

namespace ServerStub
{
    class Conn { public TcpClient Client; public NetworkStream Stream; public ProductInfo Device; }
    class Notice { public NotifyInfo Info; public ProductInfo Filter; }

    static class Program
    {
        // record uploads: decoded, printed and confirmed with their nParam
        static readonly Dictionary<BusinCommand, Type> uploads = new Dictionary<BusinCommand, Type>
        {
            { BusinCommand.cmdAlarmInfo, typeof(DeviceAlarmInfo) },
            { BusinCommand.cmdEasyAlarmInfo, typeof(DeviceEasyAlarmInfo) },
            { BusinCommand.cmdLogInfo, typeof(DeviceLogInfo) },
            { BusinCommand.cmdDeviceVersion, typeof(DeviceVersionInfo) },
            { BusinCommand.cmdDeviceLifeSpan, typeof(DeviceLifeSpanInfo) },
            { BusinCommand.cmdReagentConsumeInfo, typeof(DeviceReagentConsumeInfo) },
            { BusinCommand.cmdChemUploadReagentMask, typeof(DeviceChemReagentMaskInfo) },
            { BusinCommand.cmdChargeInfo, typeof(DeviceChargeInfo) },
            { BusinCommand.cmdBarcodeConsumeInfo, typeof(DeviceBarcodeInfo) },
            { BusinCommand.cmdSampleInfo, typeof(DeviceSampleInfo) },
            { BusinCommand.cmdTestInfo, typeof(DeviceTestInfo) },
            { BusinCommand.cmdWiFiInfo, typeof(DeviceWiFiInfo) },
            { BusinCommand.cmdInstallInfo, typeof(DeviceInstallInfo) },
            { BusinCommand.cmdUploadRunOptions, typeof(DeviceRunOptions) },
        };

        static readonly object gate = new object();     // guards everything below
        static Conn current;
        static readonly List<Notice> notices = new List<Notice>();
        static readonly List<MonitorUserInfo> users = new List<MonitorUserInfo>();
        static readonly List<ChatInfo> keptChats = new List<ChatInfo>();
        static long chatSerial;
        static DeviceUpgradeInfo? upgrade;

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5600;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            try { listener.Start(); }
            catch (SocketException e) { Log("cannot listen on 127.0.0.1:" + port + ": " + e.Message); Environment.Exit(1); }
            Log("server stub listening on 127.0.0.1:" + port);
            Help();
            new Thread(ReadInput) { IsBackground = true }.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Conn c = new Conn { Client = client, Stream = client.GetStream() }, old;
                lock (gate) { old = current; current = c; }
                if (old != null) old.Client.Close();     // a reconnecting client replaces the old one
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }

        static void Log(string line)
        {
            lock (Console.Out) { Console.WriteLine(line); Console.Out.Flush(); }
        }

        static void Help()
        {
            Log("commands:\n" +
                "  notice [type=N] [model=N] [device=ID] TEXT   keep a notice for the matching devices and announce it\n" +
                "  user ID NAME                                 put a monitoring user on the online list\n" +
                "  say ID TEXT                                  online chat from user ID\n" +
                "  keep ID TEXT                                 keep a chat from user ID for download and announce it\n" +
                "  file ID URL                                  file message (an ftp:// link) from user ID\n" +
                "  sysinfo                                      ask the device for its system information\n" +
                "  runopts AUTH PROBDAYS OFFLINEDAYS            set run options (AUTH 0 authorised, 1 probation, 2 disabled; days -1 = no limit)\n" +
                "  mask START END [AGENT]                       set the disabled reagent range\n" +
                "  startup AUTH PROBDAYS OFFLINEDAYS START END  send the startup parameters (run options and reagent mask)\n" +
                "  upgrade VERSION URL [FORCE]                  offer an upgrade package (FORCE 0 or 1)\n" +
                "  help                                         show this list\n" +
                "  quit                                         stop the server stub");
        }

        static string Name(int cmd)
        {
            return Enum.IsDefined(typeof(Link), cmd) ? ((Link)cmd).ToString() : ((BusinCommand)cmd).ToString();
        }

        // every public field as name=value, nested structs flattened as outer.inner=value
        static string Fields(object o, string prefix = "")
        {
            StringBuilder sb = new StringBuilder();
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object v = f.GetValue(o);
                if (f.FieldType.IsValueType && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType.Namespace != "System")
                    sb.Append(Fields(v, prefix + f.Name + "."));
                else
                    sb.Append(' ').Append(prefix).Append(f.Name).Append('=')
                      .Append(v is string || f.FieldType == typeof(string) ? "\"" + v + "\"" : Convert.ToString(v, CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        // decodes and prints a received struct
        static object Show(int cmd, byte[] data, Type t)
        {
            object o = CommonFunc.BytesToStruct(data, t);
            int size = Marshal.SizeOf(t);
            Log("<- " + Name(cmd) + Fields(o) + (data.Length != size ? string.Format(" ({0} bytes, {1} expected)", data.Length, size) : ""));
            return o;
        }

        static bool Send(Conn c, int cmd, int userID, byte[] data, string note)
        {
            if (c == null) { Log("not sent (" + Name(cmd) + "): no device connected"); return false; }
            int len = data == null ? 0 : data.Length;
            byte[] packet = new byte[12 + len];
            BitConverter.GetBytes(cmd).CopyTo(packet, 0);
            BitConverter.GetBytes(userID).CopyTo(packet, 4);
            BitConverter.GetBytes(len).CopyTo(packet, 8);
            if (len > 0) data.CopyTo(packet, 12);
            try { lock (c) c.Stream.Write(packet, 0, packet.Length); }
            catch (Exception e) { Log("not sent (" + Name(cmd) + "): " + e.Message); return false; }
            Log("-> " + Name(cmd) + (userID != 0 ? " user " + userID : "") + note);
            return true;
        }

        static bool SendStruct(Conn c, BusinCommand cmd, object data)
        {
            Send(c, (int)cmd, 0, CommonFunc.StructToBytes(data), Fields(data));
            return true;
        }

        static byte[] Read(NetworkStream s, int count)
        {
            byte[] b = new byte[count];
            for (int off = 0, n; off < count; off += n)
                if ((n = s.Read(b, off, count - off)) <= 0) throw new EndOfStreamException("closed by the device");
            return b;
        }

        static void Serve(Conn c)
        {
            string why = "";
            try
            {
                while (true)
                {
                    byte[] header = Read(c.Stream, 12);
                    int len = BitConverter.ToInt32(header, 8);
                    if (len < 0 || len > 16 << 20) throw new InvalidDataException("bad data length " + len);
                    Handle(c, BitConverter.ToInt32(header, 0), BitConverter.ToInt32(header, 4), Read(c.Stream, len));
                }
            }
            catch (Exception e) { why = e.Message; }
            lock (gate) { if (current == c) current = null; else why = "replaced by a new connection"; }
            c.Client.Close();
            Log("device disconnected: id " + c.Device.strDeviceID + " (" + why + ")");
        }

        static bool Matches(ProductInfo filter, ProductInfo dev)
        {
            return (filter.nProductType == 0 || filter.nProductType == dev.nProductType)
                && (filter.nProductModel == 0 || filter.nProductModel == dev.nProductModel)
                && (string.IsNullOrEmpty(filter.strDeviceID) || filter.strDeviceID == dev.strDeviceID);
        }

        static void Handle(Conn c, int cmd, int userID, byte[] data)
        {
            Type t;
            if (cmd == (int)Link.lnkLogin)
            {
                c.Device = (ProductInfo)CommonFunc.BytesToStruct(data, typeof(ProductInfo));
                Log(string.Format("device connected: type {0} model {1} id {2}", c.Device.nProductType, c.Device.nProductModel, c.Device.strDeviceID));
            }
            else if (cmd == (int)Link.lnkKeepAlive) { }
            else if (cmd == (int)Link.lnkUserList)
            {
                Log("<- lnkUserList");
                List<MonitorUserInfo> list;
                lock (gate) list = users.ToList();
                if (list.Count > 0)
                    Send(c, cmd, 0, list.SelectMany(u => CommonFunc.StructToBytes(u)).ToArray(), string.Concat(list.Select(u => Fields(u))));
                Send(c, cmd, 0, null, " (end of list)");
            }
            else if (uploads.TryGetValue((BusinCommand)cmd, out t))
            {
                Show(cmd, data, t);
                int nParam = data.Length >= 4 ? BitConverter.ToInt32(data, 0) : 0;
                Send(c, cmd, 0, BitConverter.GetBytes(nParam), " confirm nParam=" + nParam);
            }
            else switch ((BusinCommand)cmd)
            {
                case BusinCommand.cmdLocalSysInfo:
                    Show(cmd, data, typeof(DeviceLocalSysInfo));
                    break;
                case BusinCommand.cmdChat:
                case BusinCommand.cmdChatFile:
                    Show(cmd, data, typeof(ChatInfo));
                    break;
                case BusinCommand.cmdDownloadNotify:
                {
                    DownloadNotifyInfo req = (DownloadNotifyInfo)Show(cmd, data, typeof(DownloadNotifyInfo));
                    Notice n;
                    lock (gate) n = notices.FirstOrDefault(x => x.Info.nSerial > req.nSerial && Matches(x.Filter, c.Device));
                    if (n == null) Send(c, cmd, 0, null, " (no notice left)");
                    else Send(c, cmd, 0, CommonFunc.StructToBytes(n.Info), Fields(n.Info));
                    break;
                }
                case BusinCommand.cmdDownloadChat:
                {
                    DownloadChatInfo req = (DownloadChatInfo)Show(cmd, data, typeof(DownloadChatInfo));
                    ChatInfo? ci;
                    lock (gate) ci = keptChats.Where(x => x.nSerial > req.nSerial).Select(x => (ChatInfo?)x).FirstOrDefault();
                    if (ci == null) Send(c, cmd, 0, null, " (no chat left)");
                    else Send(c, cmd, ci.Value.nUserID, CommonFunc.StructToBytes(ci.Value), Fields(ci.Value));
                    break;
                }
                case BusinCommand.cmdCheckUpgrade:
                {
                    Log("<- cmdCheckUpgrade");
                    DeviceUpgradeInfo? up;
                    lock (gate) up = upgrade;
                    if (up == null) Send(c, cmd, 0, null, " (no upgrade offered)");
                    else Send(c, cmd, 0, CommonFunc.StructToBytes(up.Value), Fields(up.Value));
                    break;
                }
                default:
                    Log("<- unknown command " + cmd + (Enum.IsDefined(typeof(BusinCommand), cmd) ? " (" + (BusinCommand)cmd + ")" : "")
                        + ", user " + userID + ", " + data.Length + " bytes");
                    break;
            }
        }

        static void ReadInput()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)     // end of input: the server goes on without it
            {
                try { if (!Command(line.Trim())) Log("unknown command: " + line.Trim() + " (type help)"); }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
                { Log("bad arguments: " + line.Trim() + " (type help)"); }
            }
        }

        // the first word of rest, which keeps the remainder
        static string Next(ref string rest)
        {
            int i = rest.IndexOf(' ');
            string word = i < 0 ? rest : rest.Substring(0, i);
            rest = i < 0 ? "" : rest.Substring(i + 1).TrimStart();
            return word;
        }

        static string Text(string rest)
        {
            if (rest.Length == 0) throw new ArgumentException("text missing");
            return rest;
        }

        static ChatInfo NewChat(int userID, int dataType, string msg, long now)
        {
            lock (gate) return new ChatInfo { nSerial = ++chatSerial, nDirect = 1, nDataType = dataType, nUserID = userID, strMsg = msg, nSaveTime = now };
        }

        static DeviceRunOptions RunOpts(ref string rest, long now)
        {
            byte auth = byte.Parse(Next(ref rest));
            if (auth > 2) throw new ArgumentException("AUTH is 0, 1 or 2");
            return new DeviceRunOptions { nParam = 1, nAuthorised = auth, nMaxProbationDays = int.Parse(Next(ref rest)), nMaxOfflineDays = int.Parse(Next(ref rest)), nSaveTime = now };
        }

        static DeviceChemReagentMaskInfo Mask(ref string rest, long now)
        {
            return new DeviceChemReagentMaskInfo { nParam = 1, nStartPos = int.Parse(Next(ref rest)), nEndPos = int.Parse(Next(ref rest)),
                nAgentID = rest.Length > 0 ? int.Parse(Next(ref rest)) : 0, nSaveTime = now };
        }

        static bool Command(string line)
        {
            string rest = line, word = Next(ref rest).ToLowerInvariant();
            long now = CommonFunc.DateTimeToTime_t(DateTime.Now);
            Conn c;
            lock (gate) c = current;
            switch (word)
            {
                case "": return true;
                case "help": Help(); return true;
                case "quit": Log("bye"); Environment.Exit(0); return true;
                case "notice":
                {
                    ProductInfo filter = new ProductInfo { strDeviceID = "" };
                    for (string w; ; Next(ref rest))
                    {
                        w = rest.Split(' ')[0];
                        if (w.StartsWith("type=")) filter.nProductType = int.Parse(w.Substring(5));
                        else if (w.StartsWith("model=")) filter.nProductModel = int.Parse(w.Substring(6));
                        else if (w.StartsWith("device=")) filter.strDeviceID = w.Substring(7);
                        else break;
                    }
                    Notice n = new Notice { Filter = filter };
                    lock (gate)
                    {
                        n.Info = new NotifyInfo { nSerial = notices.Count + 1, nType = 0, strMsg = Text(rest), nSaveTime = now };
                        notices.Add(n);
                    }
                    Log("notice " + n.Info.nSerial + " kept:" + Fields(n.Info));
                    Send(c, (int)BusinCommand.cmdNotify, 0, CommonFunc.StructToBytes(filter), Fields(filter));
                    return true;
                }
                case "user":
                {
                    MonitorUserInfo u = new MonitorUserInfo { nUserID = int.Parse(Next(ref rest)), strUserName = Text(rest) };
                    int count;
                    lock (gate) { users.RemoveAll(x => x.nUserID == u.nUserID); users.Add(u); count = users.Count; }
                    Log("user " + u.nUserID + " " + u.strUserName + " is online (" + count + " users)");
                    return true;
                }
                case "say":
                case "keep":
                case "file":
                {
                    int id = int.Parse(Next(ref rest));
                    ChatInfo ci = NewChat(id, word == "file" ? 1 : 0, Text(rest), now);
                    if (word == "keep")
                    {
                        lock (gate) keptChats.Add(ci);
                        Log("chat kept:" + Fields(ci));
                        Send(c, (int)BusinCommand.cmdMonitorDownloadChat, 0, null, "");
                    }
                    else Send(c, (int)(word == "say" ? BusinCommand.cmdChat : BusinCommand.cmdChatFile), id, CommonFunc.StructToBytes(ci), Fields(ci));
                    return true;
                }
                case "sysinfo":
                    Send(c, (int)BusinCommand.cmdGetLocalSysInfo, 0, null, "");
                    return true;
                case "runopts": return SendStruct(c, BusinCommand.cmdSetRunOptions, RunOpts(ref rest, now));
                case "mask": return SendStruct(c, BusinCommand.cmdChemSetReagentMask, Mask(ref rest, now));
                case "startup":
                    return SendStruct(c, BusinCommand.cmdStartupParams, new DeviceStartupParams { RunOpts = RunOpts(ref rest, now), ChemRgtMask = Mask(ref rest, now) });
                case "upgrade":
                {
                    DeviceUpgradeInfo up = new DeviceUpgradeInfo { strVersion = Next(ref rest), strUrl = Text(Next(ref rest)) };
                    up.nMode = rest.Length > 0 ? byte.Parse(Next(ref rest)) : (byte)0;
                    if (up.strVersion.Length == 0 || up.nMode > 1) throw new ArgumentException("VERSION URL [FORCE 0|1]");
                    lock (gate) upgrade = up;
                    Log("upgrade offer kept:" + Fields(up));
                    Send(c, (int)BusinCommand.cmdNotifyUpgrade, 0, null, "");
                    return true;
                }
            }
            return false;
        }
    }
}
