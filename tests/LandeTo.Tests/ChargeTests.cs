using LandeTo.Business;
using LandeTo.Business.Collect;
using Xunit;
using static LandeTo.Tests.ClientFixture;

namespace LandeTo.Tests
{
    [Collection("client")]
    public class ChargeTests
    {
        private ClientFixture f;
        private CollectManager c = CollectHelper.Instance;

        public ChargeTests(ClientFixture f)
        {
            this.f = f;
        }

        private static DeviceBarcodeInfo Bottle(string barcode, string name = null, float volume = 0)
        {
            return new DeviceBarcodeInfo { strBarcode = barcode, strReagentName = name, strReagentType = "CG", fTotalVolume = volume };
        }

        [Fact]
        public void ChargesAndBarcodesAreKeptUploadedAndReadBackFromTheDatabase()
        {
            Assert.Equal(BarcodeReturnResult.brrSuccess, c.AddChargeValue("ALT", "CG", 100));
            Assert.Equal(BarcodeReturnResult.brrSuccess, c.DecChargeValue("ALT", "CG", 30));
            Assert.Equal(70, c.GetChargeValue("ALT", "CG"));
            Assert.Contains("ALT|CG", c.GetChargeValues().Keys);

            Assert.Equal(BarcodeReturnResult.brrSuccess, c.AddBarcode(Bottle("B001", "AST", 50)));
            Assert.Equal(BarcodeReturnResult.brrAlreadyExists, c.AddBarcode(Bottle("B001", "AST", 50)));
            Assert.Equal(BarcodeReturnResult.brrSuccess, c.UpdateBarcode("B001", 20));
            BarcodeData bottle;
            c.FindBarcode("B001", out bottle);
            Assert.Equal(20, bottle.ConsumeVolume);
            Assert.Equal(BarcodeReturnResult.brrSuccess, c.RevokeBarcode(Bottle("B001")));
            c.FindBarcode("B001", out bottle);
            Assert.Equal(bottle.TotalVolume, bottle.ConsumeVolume);
            Assert.Equal(BarcodeReturnResult.brrAlreadyRevoke, c.AddChargeValue(Bottle("B001")));
            Assert.Equal(BarcodeReturnResult.brrSuccess, c.AddChargeValue(Bottle("B002", "AST", 40)));
            Assert.Equal(40, c.GetChargeValue("AST", "CG"));

            Assert.Equal(BarcodeReturnResult.brrNotExists, c.DecChargeValue("NONE", "CG", 1));
            Assert.Equal(BarcodeReturnResult.brrSuccess, c.DecChargeValue("AST", "CG", 40));
            Assert.Equal(BarcodeReturnResult.brrVolumeShortage, c.DecChargeValue("AST", "CG", 1));

            DeviceChargeInfo charge = f.Server.Next(BusinCommand.cmdChargeInfo).As<DeviceChargeInfo>();
            Assert.Equal("ALT", charge.strReagentName);
            Assert.Equal(100f, charge.fChargeVolume);
            Assert.Equal(1, f.Server.Next(BusinCommand.cmdChargeInfo).As<DeviceChargeInfo>().nDataType);
            Assert.Equal(50f, f.Server.Next(BusinCommand.cmdBarcodeConsumeInfo).As<DeviceBarcodeInfo>().fTotalVolume);
            Assert.Equal(20f, f.Server.Next(BusinCommand.cmdBarcodeConsumeInfo).As<DeviceBarcodeInfo>().fConsumeVolume);
            Assert.Equal(2, f.Server.Next(BusinCommand.cmdBarcodeConsumeInfo).As<DeviceBarcodeInfo>().nDataType);
            WaitFor(() => Count("select count(*) from T_Collect") == 0);
            Assert.Equal(0L, Count("select count(*) from T_ChargeInfo where Flag <> 1") + Count("select count(*) from T_BarcodeConsume where Flag <> 1"));

            // What a restarted client reads: the totals and bottles kept in the database
            BarManager restarted = new BarManager { Manager = c.CltManager };
            restarted.Initialize();
            Assert.Equal(70, restarted.GetChargeValue("ALT", "CG"));
            Assert.Equal(0, restarted.GetChargeValue("AST", "CG"));
            Assert.Equal(BarcodeReturnResult.brrSuccess, restarted.FindBarcode("B001", out bottle));
            Assert.Equal(50, bottle.ConsumeVolume);
            Assert.Equal(BarcodeReturnResult.brrAlreadyExists, restarted.AddBarcode(Bottle("B002", "AST", 40)));
        }

        [Fact]
        public void StoppedClientAnswersException()
        {
            CollectManager stopped = new CollectManager();
            BarcodeData bottle;
            Assert.Equal(BarcodeReturnResult.brrException, stopped.AddChargeValue("ALT", "CG", 1));
            Assert.Equal(BarcodeReturnResult.brrException, stopped.DecChargeValue("ALT", "CG", 1));
            Assert.Equal(BarcodeReturnResult.brrException, stopped.FindBarcode("B001", out bottle));
            Assert.Null(stopped.GetChargeValues());
        }

        [Fact]
        public void SamplesAndTestsAreCountedPerDayAndEarlierDaysUploaded()
        {
            foreach (string key in new[] { "S1", "S2", "S3" })
                c.AddSample(new CollSampleInfo { strSampleKey = key, nTestType = 1, nSaveDate = Now() });
            c.DecSample(new CollSampleInfo { strSampleKey = "S1", nTestType = 1, nSaveDate = Now() });
            c.IncTest(new DeviceTestInfo { strReagentName = "T1", strReagentType = "CG", nTestCount = 1, nSaveDate = Now() });
            c.IncTest(new DeviceTestInfo { strReagentName = "T1", strReagentType = "CG", nTestCount = 1, nSaveDate = Now() });
            c.CltManager.SampleManager.SaveData();
            c.CltManager.TestManager.SaveData();
            Assert.Equal(3L, Count("select SampleCount from T_SampleInfo where TestType = 1 and Flag = 0"));
            Assert.Equal(2L, Count("select TestCount from T_TestInfo where ReagentName = 'T1' and Flag = 0"));

            c.IncTest(new DeviceTestInfo { strReagentName = "T1", strReagentType = "CG", nTestCount = 1, nSaveDate = Now() });
            c.CltManager.TestManager.SaveData();
            Assert.Equal(3L, Count("select TestCount from T_TestInfo where ReagentName = 'T1' and Flag = 0"));

            c.AddSample(new CollSampleInfo { strSampleKey = "S9", nTestType = 2, nSaveDate = Now(1) });
            c.IncTest(new DeviceTestInfo { strReagentName = "T2", strReagentType = "CG", nTestCount = 5, nSaveDate = Now(1) });
            c.CltManager.SampleManager.SaveData();
            c.CltManager.TestManager.SaveData();
            DeviceSampleInfo sample = f.Server.Next(BusinCommand.cmdSampleInfo).As<DeviceSampleInfo>();
            Assert.Equal(2, sample.nTestType);
            Assert.Equal(1, sample.nSampleCount);
            Assert.Equal(5, f.Server.Next(BusinCommand.cmdTestInfo).As<DeviceTestInfo>().nTestCount);
            WaitFor(() => Count("select count(*) from T_TestInfo where ReagentName = 'T2' and Flag = 1") == 1);

            // Samples that could not be written are written at the next save
            Scalar("create trigger nosample before insert on T_SampleInfoDetail begin select raise(abort, 'locked'); end");
            c.AddSample(new CollSampleInfo { strSampleKey = "S4", nTestType = 1, nSaveDate = Now() });
            c.CltManager.SampleManager.SaveData();
            Scalar("drop trigger nosample");
            c.CltManager.SampleManager.SaveData();
            Assert.Equal(1L, Count("select count(*) from T_SampleInfoDetail where SampleNo = 'S4'"));
        }
    }
}
