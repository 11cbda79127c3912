using System.Data.SQLite;
using System.IO;
using LandeTo.Business;
using LandeTo.Business.Collect;
using Xunit;
using static LandeTo.Tests.ClientFixture;

namespace LandeTo.Tests
{
    [Collection("client")]
    public class RecordTests
    {
        private ClientFixture f;
        private CollectManager c = CollectHelper.Instance;

        public RecordTests(ClientFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void DeviceRecordsAreStoredUploadedOnceAndConfirmed()
        {
            DeviceVersionInfo version = new DeviceVersionInfo { strParentName = "bin", strFileName = "app.exe", strVersion = "1.2.3", nFileSize = 100, nLastWriteTime = Now(1) };
            DeviceLifeSpanInfo life = new DeviceLifeSpanInfo { nDeviceID = 1, strDeviceName = "Pump", strUnit = "h", nMaxValue = 1000, nCurrentValue = 10 };
            c.CollectAlarmInfo(new DeviceAlarmInfo { strCode = "E01", strContent = "Pressure low", nSaveTime = Now() });
            c.CollectAlarmInfo(new DeviceAlarmInfo { strCode = "E02", strContent = "Lamp", nSaveTime = Now() });
            c.CollectEasyAlarmInfo(new DeviceEasyAlarmInfo { strCode = "A1", nAlarmParams = 3, nSaveTime = Now() });
            c.CollectLogInfo(new DeviceLogInfo { strContent = "log line", nSaveTime = Now() });
            c.CollectVersionInfo(version);
            c.CollectVersionInfo(version);
            c.CollectLifeSpanInfo(life);
            c.CollectLifeSpanInfo(life);
            c.ChemCollectReagentMask(new DeviceChemReagentMaskInfo { nStartPos = 3, nEndPos = 8, nSaveTime = Now() });

            Assert.Equal("Pressure low", f.Server.Next(BusinCommand.cmdAlarmInfo).As<DeviceAlarmInfo>().strContent);
            Assert.Equal("E02", f.Server.Next(BusinCommand.cmdAlarmInfo).As<DeviceAlarmInfo>().strCode);
            Assert.Equal(3, f.Server.Next(BusinCommand.cmdEasyAlarmInfo).As<DeviceEasyAlarmInfo>().nAlarmParams);
            Assert.Equal("log line", f.Server.Next(BusinCommand.cmdLogInfo).As<DeviceLogInfo>().strContent);
            DeviceVersionInfo sent = f.Server.Next(BusinCommand.cmdDeviceVersion).As<DeviceVersionInfo>();
            Assert.Equal(version.nLastWriteTime, sent.nLastWriteTime);
            Assert.Equal("Pump", f.Server.Next(BusinCommand.cmdDeviceLifeSpan).As<DeviceLifeSpanInfo>().strDeviceName);
            Assert.Equal(8, f.Server.Next(BusinCommand.cmdChemUploadReagentMask).As<DeviceChemReagentMaskInfo>().nEndPos);

            WaitFor(() => Count("select count(*) from T_Collect") == 0 && Count("select count(*) from T_ChemReagentMask where Flag = 1") == 1);
            foreach (string table in new[] { "T_Alarm", "T_EasyAlarm", "T_Log", "T_DeviceVersion", "T_DeviceLifeSpan" })
                Assert.Equal(0L, Count("select count(*) from " + table + " where Flag <> 1"));
            Assert.Equal(1L, Count("select count(*) from T_DeviceVersion"));
            Assert.Equal(1L, Count("select count(*) from T_DeviceLifeSpan"));

            // A mask that could not be stored is not uploaded in place of an older one
            Scalar("create trigger nomask before insert on T_ChemReagentMask begin select raise(abort, 'locked'); end");
            try
            {
                f.Server.Drain();
                c.ChemCollectReagentMask(new DeviceChemReagentMaskInfo { nStartPos = 4, nEndPos = 9, nSaveTime = Now() });
                c.CollectAlarmInfo(new DeviceAlarmInfo { strCode = "E09", nSaveTime = Now() });
                WaitFor(() => Count("select count(*) from T_Alarm where Code = 'E09' and Flag = 1") == 1);
            }
            finally
            {
                Scalar("drop trigger nomask");
            }
            Assert.DoesNotContain(f.Server.Drain(), p => p.Cmd == (int)BusinCommand.cmdChemUploadReagentMask);
        }

        [Fact]
        public void TodaysConsumptionAddsUpAndEarlierDaysAreUploaded()
        {
            c.CollectReagentConsumeInfo(new DeviceReagentConsumeInfo { strReagentName = "RC1", strReagentType = "CG", fConsumeVolume = 4, nSaveTime = Now(1) });
            c.CollectReagentConsumeInfo(new DeviceReagentConsumeInfo { strReagentName = "RC1", strReagentType = "CG", fConsumeVolume = 2, nSaveTime = Now() });
            c.CollectReagentConsumeInfo(new DeviceReagentConsumeInfo { strReagentName = "RC1", strReagentType = "CG", fConsumeVolume = 3, nSaveTime = Now() });

            Assert.Equal(4f, f.Server.Next(BusinCommand.cmdReagentConsumeInfo).As<DeviceReagentConsumeInfo>().fConsumeVolume);
            WaitFor(() => Count("select count(*) from T_ReagentConsume where ReagentName = 'RC1' and Flag = 1") == 1);
            Assert.Equal(5.0, Scalar("select ConsumeVolume from T_ReagentConsume where ReagentName = 'RC1' and Flag = 0"));
        }

        [Fact]
        public void RecordsWaitForTheServerAndAreIgnoredBeforeTheStart()
        {
            new CollectManager().CollectAlarmInfo(new DeviceAlarmInfo { strCode = "E00", nSaveTime = Now() });

            f.Server.Stop();
            try
            {
                WaitFor(() => !c.Connected);
                c.CollectAlarmInfo(new DeviceAlarmInfo { strCode = "E03", strContent = "offline", nSaveTime = Now() });
                WaitFor(() => Count("select count(*) from T_Alarm where Code = 'E03'") == 1);
            }
            finally
            {
                f.Server.Start();
            }
            Assert.Equal("E03", f.Server.Next(BusinCommand.cmdAlarmInfo).As<DeviceAlarmInfo>().strCode);
            WaitFor(() => Count("select count(*) from T_Alarm where Code = 'E03' and Flag = 1") == 1);
            Assert.Equal(0L, Count("select count(*) from T_Alarm where Code = 'E00'"));
        }

        [Fact]
        public void UnconfirmedRecordsAreSentAgainOnlyAfterTheRetryInterval()
        {
            string file = Path.Combine(ModulePath, "flow.db");
            File.Delete(file);
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + file))
            {
                conn.Open();
                CollectFlowManager flow = new CollectFlowManager { Connection = conn };
                flow.ExecSQL(File.ReadAllText(Path.Combine(ModulePath, "RMSchema.sql")));
                flow.Insert(8, 1);
                flow.Insert(8, 2);
                int id = 0, type = 0, rec = 0;
                Assert.True(flow.First(ref id, ref type, ref rec));
                flow.UpdateState(id);
                Assert.True(flow.First(ref id, ref type, ref rec));
                Assert.Equal(2, rec);
                flow.UpdateState(id);
                Assert.False(flow.First(ref id, ref type, ref rec));
                flow.ExecSQL("update T_Collect set SendDate = datetime('now', 'localtime', '-7 hours') where DataRecNo = 1");
                Assert.True(flow.First(ref id, ref type, ref rec));
                Assert.Equal(1, rec);
            }
        }
    }
}
