// Example host: does the analyzer software's part. It gives the client its product information,
// starts it, runs the Windows Forms message loop and shuts the client down when the loop ends.
// Usage: ExampleHost PRODUCTTYPE PRODUCTMODEL DEVICEID
// Lines typed on its input make the calls that the analyzer software makes (see "help").
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using LandeTo;
using LandeTo.Business;
using LandeTo.Business.Collect;
using RMCommon;

class Program
{
    static CollectNotifyCallback notifyCallback = OnCollectNotify;

    static void OnCollectNotify(IntPtr sender, int type, IntPtr data)
    {
        if (type == (int)CollectNotifyType.cntChemReagentMask)
        {
            DeviceChemReagentMaskInfo mask = (DeviceChemReagentMaskInfo)Marshal.PtrToStructure(data, typeof(DeviceChemReagentMaskInfo));
            Console.WriteLine("notify: reagent mask {0} - {1}", mask.nStartPos, mask.nEndPos);
        }
        else
        {
            DeviceRunOptions opts = (DeviceRunOptions)Marshal.PtrToStructure(data, typeof(DeviceRunOptions));
            Console.WriteLine("notify: run options authorised={0} probation days={1} offline days={2}", opts.nAuthorised, opts.nMaxProbationDays, opts.nMaxOfflineDays);
        }
    }

    static long Now(string daysAgo)
    {
        return CommonFunc.DateTimeToTime_t(DateTime.Now.AddDays(-Convert.ToDouble(daysAgo)));
    }

    static DeviceBarcodeInfo Barcode(string[] a)
    {
        DeviceBarcodeInfo b = new DeviceBarcodeInfo();
        b.strBarcode = a[1];
        if (a.Length > 4)
        {
            b.strReagentName = a[2];
            b.strReagentType = a[3];
            b.fTotalVolume = Convert.ToSingle(a[4]);
        }
        return b;
    }

    // One call of the client for each input line
    static object Execute(string[] a)
    {
        CollectManager c = CollectHelper.Instance;
        string text = a.Length > 2 ? string.Join(" ", a, 2, a.Length - 2) : "";
        switch (a[0])
        {
            case "alarm": c.CollectAlarmInfo(new DeviceAlarmInfo { strCode = a[1], strContent = text, nSaveTime = Now("0") }); return null;
            case "easyalarm": c.CollectEasyAlarmInfo(new DeviceEasyAlarmInfo { strCode = a[1], nAlarmParams = Convert.ToInt32(a[2]), nSaveTime = Now("0") }); return null;
            case "log": c.CollectLogInfo(new DeviceLogInfo { strContent = string.Join(" ", a, 1, a.Length - 1), nSaveTime = Now("0") }); return null;
            case "version": c.CollectVersionInfo(new DeviceVersionInfo { strParentName = a[1], strFileName = a[2], strVersion = a[3], nFileSize = Convert.ToInt64(a[4]), nLastWriteTime = Now("1") / 86400 * 86400 }); return null;
            case "lifespan": c.CollectLifeSpanInfo(new DeviceLifeSpanInfo { nDeviceID = Convert.ToInt32(a[1]), strDeviceName = a[2], strUnit = "h", nMaxValue = Convert.ToInt64(a[3]), nCurrentValue = Convert.ToInt64(a[4]) }); return null;
            case "consume": c.CollectReagentConsumeInfo(new DeviceReagentConsumeInfo { strReagentName = a[1], strReagentType = a[2], fConsumeVolume = Convert.ToSingle(a[3]), nSaveTime = Now(a.Length > 4 ? a[4] : "0") }); return null;
            case "mask": c.ChemCollectReagentMask(new DeviceChemReagentMaskInfo { nStartPos = Convert.ToInt32(a[1]), nEndPos = Convert.ToInt32(a[2]), nSaveTime = Now("0") }); return null;
            case "setmask": c.ChemReagentMask = new DeviceChemReagentMaskInfo { nStartPos = Convert.ToInt32(a[1]), nEndPos = Convert.ToInt32(a[2]), nSaveTime = Now("0") }; return null;
            case "charge": return c.AddChargeValue(a[1], a[2], Convert.ToSingle(a[3]));
            case "dec": return c.DecChargeValue(a[1], a[2], Convert.ToSingle(a[3]));
            case "value": return c.GetChargeValue(a[1], a[2]);
            case "values":
                Dictionary<string, ChargeData> values = c.GetChargeValues();
                if (values == null) return "not active";
                foreach (ChargeData v in values.Values)
                    Console.WriteLine("{0}|{1} total {2} consumed {3}", v.ReagentName, v.ReagentType, v.TotalVolume, v.ConsumeVolume);
                return values.Count;
            case "barcode": return c.AddBarcode(Barcode(a));
            case "chargebar": return c.AddChargeValue(Barcode(a));
            case "find":
                BarcodeData data;
                BarcodeReturnResult r = c.FindBarcode(a[1], out data);
                return data == null ? r.ToString() : string.Format("{0} {1}|{2} total {3} consumed {4}", r, data.ReagentName, data.ReagentType, data.TotalVolume, data.ConsumeVolume);
            case "usebar": return c.UpdateBarcode(a[1], Convert.ToDouble(a[2]));
            case "revoke": return c.RevokeBarcode(Barcode(a));
            case "sample": c.AddSample(new CollSampleInfo { strSampleKey = a[1], nTestType = Convert.ToInt32(a[2]), nSaveDate = Now("0") }); return null;
            case "unsample": c.DecSample(new CollSampleInfo { strSampleKey = a[1], nTestType = Convert.ToInt32(a[2]), nSaveDate = Now("0") }); return null;
            case "test": c.IncTest(new DeviceTestInfo { strReagentName = a[1], strReagentType = a[2], nTestCount = Convert.ToInt32(a[3]), nSaveDate = Now("0") }); return null;
            case "reg": return c.ExecuteReg(new DeviceInstallInfo { strCompanyName = a[1], strPhoneCardNo = a[2], strRemark = a.Length > 3 ? string.Join(" ", a, 3, a.Length - 3) : "" });
            case "regform": c.ShowRegistryForm(); return null;
            case "state": return string.Format("active {0} connected {1} registered {2} run {3} test {4}", c.Active, c.Connected, c.Registered, c.IsRunEnabled, c.IsTestEnabled);
            case "quit": Application.Exit(); return null;
            default:
                return "alarm CODE TEXT | easyalarm CODE N | log TEXT | version DIR FILE VER SIZE | lifespan ID NAME MAX CUR | consume NAME TYPE VOL [DAYSAGO]"
                    + " | mask START END | setmask START END | charge NAME TYPE VOL | dec NAME TYPE VOL | value NAME TYPE | values | barcode CODE NAME TYPE VOL"
                    + " | chargebar CODE [NAME TYPE VOL] | find CODE | usebar CODE VOL | revoke CODE [NAME TYPE VOL] | sample KEY TYPE | unsample KEY TYPE"
                    + " | test NAME TYPE COUNT | reg COMPANY PHONE [REMARK] | regform | state | quit";
        }
    }

    static void ReadCommands(object context)
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] a = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0)
                continue;
            ((SynchronizationContext)context).Send(o =>
            {
                try
                {
                    object result = Execute(a);
                    if (result != null)
                        Console.WriteLine(result);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }, null);
        }
    }

    [STAThread]
    static void Main(string[] args)
    {
        ProductInfo info = new ProductInfo();
        info.nProductType = args.Length > 0 ? Convert.ToInt32(args[0]) : 0;
        info.nProductModel = args.Length > 1 ? Convert.ToInt32(args[1]) : 0;
        info.strDeviceID = args.Length > 2 ? args[2] : "";

        SynchronizationContext context = new WindowsFormsSynchronizationContext();
        SynchronizationContext.SetSynchronizationContext(context);
        CollectHelper.Instance.ProductInfo = info;
        CollectHelper.Instance.SetCollectNotifyCallback(notifyCallback, IntPtr.Zero);
        Console.WriteLine(CollectHelper.Instance.Initialize() ? "client started" : "client start failed");

        Thread input = new Thread(ReadCommands);
        input.IsBackground = true;
        input.Start(context);
        Application.Run();
        CollectHelper.Instance.Shutdown();
        Console.WriteLine("client stopped");
    }
}
