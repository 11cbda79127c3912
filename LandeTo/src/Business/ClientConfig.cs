using System.IO;
using System.Xml.Serialization;

namespace LandeTo.Business
{
    /// <summary>
    /// LandeTo.config 中的配置
    /// </summary>
    public class ConfigData
    {
        public int nUploadInterval = 10000;             // 上传时间间隔（毫秒）
        public int nCollectInterval = 24 * 60 * 60 * 1000;  // 采集时间间隔（毫秒）
        public ClientOptions Options;
        public string strWiFiPort;                      // 无线数传模块的串口，空则不启动
        public string strSettingsPassword;              // 系统设置密码
    }

    /// <summary>
    /// 读写配置文件
    /// </summary>
    internal class ClientConfig : BaseBusin
    {
        private static XmlSerializer serializer = new XmlSerializer(typeof(ConfigData));
        private ConfigData data;

        public string FileName { get; set; }

        public ConfigData Data
        {
            get
            {
                if (data == null)
                {
                    using (FileStream stream = File.OpenRead(FileName))
                    {
                        data = (ConfigData)serializer.Deserialize(stream);
                    }
                }
                return data;
            }
        }

        public void Save(ConfigData value)
        {
            using (FileStream stream = File.Create(FileName))
            {
                serializer.Serialize(stream, value);
            }
            data = value;
            DoTraceLog("ClientConfig saved.");
        }
    }
}
