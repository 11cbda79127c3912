/*
 * Reads the device list from an XML file, turning each DeviceInfo child of the root into a
 * DeviceNode built from its _key, _type and _model attributes. A missing file yields an empty
 * list, and any load or parse error is logged while the nodes read before it are still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;


namespace LandeTo.Business
{
    class DeviceNode
    {
        private string _key;
        private int _type = 0;
        private int _model = 0;
        public DeviceNode(string key, int t, int m)
        {
            _key = key;
            Type = t;
            Model = m;
        }

        /// <summary>
        /// Returns the key, so anything that prints a node shows its key.
        /// </summary>
        public override string ToString()
        {
            return _key;
        }

        public string Key { get { return _key; } set { _key = value; } }
        public int Model { get { return _model; } set { _model = value; } }
        public int Type { get { return _type; } set { _type = value; } }
    }

    class DeviceInfo : BaseBusin
    {
        private string fileName;
        public string FileName { get { return fileName; } set { fileName = value; } }
        /// <summary>
        /// Rereads the file on every call; nothing is cached.
        /// </summary>
        public List<DeviceNode> All()
        {
            return GetDeviceNodes();
        }
        private List<DeviceNode> GetDeviceNodes()
        {
            List<DeviceNode> list = new List<DeviceNode>();
            try
            {
                if (File.Exists(fileName))
                {
                    XElement root = GetRootElement();
                    var infoElements = from info in root.Elements("DeviceInfo")
                                       select info;
                    foreach (var item in infoElements)
                    {
                        // Attribute returns null for an absent attribute and Convert.ToInt32
                        // throws on non-numeric text, so either one stops the scan at this
                        // element.
                        DeviceNode node = new DeviceNode(item.Attribute("_key").Value, Convert.ToInt32(item.Attribute("_type").Value), Convert.ToInt32(item.Attribute("_model").Value));
                        list.Add(node);
                    }
                }
            }
            catch (Exception e)
            {
                DoTraceLog(e.Message);
            }
            return list;
        }
        private XElement GetRootElement()
        {
            XElement root = XElement.Load(FileName, LoadOptions.SetLineInfo);
            return root;
        }
    }
}
