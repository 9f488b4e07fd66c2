// Stand-in for the device-management server's client API (SS_ApiEx). The real server commands
// other machines and is not rebuilt here: this one serves devices from the folder named by the
// environment variable SS_DEVICES, one file <destination>.xml a device, and prints each action
// it is given to standard output.
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Intermec.DeviceManagement.SmartSystem
{
    public class SS_ApiEx
    {
        private const uint SS_OK = 0;
        private const uint SS_NOT_CONNECTED = 1;
        private const uint SS_NO_DEVICE = 2;
        private const uint SS_NOT_FOUND = 3;

        public uint ActionTimeout;

        public SS_ApiEx(string instanceName)
        {
        }

        /// <summary>
        /// Takes the key and checks nothing.
        /// </summary>
        public uint Init(byte[] key)
        {
            return SS_OK;
        }

        public uint Connect(int timeout)
        {
            return Directory.Exists(Environment.GetEnvironmentVariable("SS_DEVICES")) ? SS_OK : SS_NOT_CONNECTED;
        }

        public uint Disconnect()
        {
            return SS_OK;
        }

        /// <summary>
        /// Get answers with the device's element of the same name and Name attribute as the
        /// innermost element of the request; any other action answers with the request itself.
        /// </summary>
        public uint DoAction(string destination, string action, string xml, StringBuilder reply, string app)
        {
            Console.WriteLine(destination + ":" + app + " " + action + " " + xml);
            reply.Length = 0;

            string deviceFile = Path.Combine(Environment.GetEnvironmentVariable("SS_DEVICES"), destination + ".xml");
            if (!File.Exists(deviceFile))
            {
                reply.Append("Device " + destination + " not found");
                return SS_NO_DEVICE;
            }

            string answer = xml;
            if (action == "Get")
            {
                XmlDocument request = new XmlDocument();
                request.LoadXml(xml);
                XmlElement inner = request.DocumentElement;
                while (inner.SelectSingleNode("*") != null)
                    inner = (XmlElement)inner.SelectSingleNode("*");

                XmlDocument device = new XmlDocument();
                device.Load(deviceFile);
                answer = null;
                foreach (XmlElement element in device.GetElementsByTagName(inner.Name))
                {
                    if (element.GetAttribute("Name") == inner.GetAttribute("Name"))
                    {
                        answer = element.OuterXml;
                        break;
                    }
                }
                if (answer == null)
                {
                    reply.Append(inner.Name + " " + inner.GetAttribute("Name") + " not found on " + destination);
                    return SS_NOT_FOUND;
                }
            }

            reply.Append(answer.Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;"));
            return SS_OK;
        }
    }
}
