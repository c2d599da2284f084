// Stand-in for the host application: a plug-in manifest, read from the plug-in's embedded .mft file
// (XML: the Manifest element's attributes and its Property elements).
using System;
using System.Collections;
using System.IO;
using System.Xml;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Backbone
{
    [Serializable]
    public class Manifest
    {
        private readonly Hashtable m_properties = new Hashtable();

        public Manifest(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            document.Load(stream);
            XmlElement root = document.DocumentElement;
            TypeName = root.GetAttribute("TypeName");
            AssemblyFileName = root.GetAttribute("AssemblyFileName");
            ModuleTypeName = root.GetAttribute("ModuleTypeName");
            PluginType = root.GetAttribute("PluginType");
            foreach (XmlElement property in root.SelectNodes("Property"))
            {
                m_properties[property.GetAttribute("Name")] = property.InnerText.Trim();
            }
        }

        public string TypeName { get; private set; }
        public string AssemblyFileName { get; private set; }
        public string ModuleTypeName { get; private set; }
        public string PluginType { get; private set; }

        public IDictionary Properties
        {
            get { return m_properties; }
        }

        public bool IsSupported(PluginType type)
        {
            return type.ToString() == PluginType;
        }
    }
}
