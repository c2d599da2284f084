// Stand-in for the host application: the geometry schema of a plug-in, read from the "Geometry"
// property of its manifest (XML: Element entries with a Type and a Name).
using System;
using System.Collections.Generic;
using System.Xml;

namespace Velroren.Welnenex.AquaMod.Schemas
{
    [Serializable]
    public class Geometry
    {
        private readonly List<TElement> m_elements = new List<TElement>();

        public Geometry(string schema)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(schema);
            foreach (XmlElement element in document.DocumentElement.SelectNodes("Element"))
            {
                m_elements.Add(new TElement(element.GetAttribute("Type"), element.GetAttribute("Name")));
            }
        }

        public List<TElement> ElementCollection
        {
            get { return m_elements; }
        }

        [Serializable]
        public class TElement
        {
            public TElement(string type, string name)
            {
                Type = type;
                Name = name;
            }

            public string Type { get; private set; }
            public string Name { get; private set; }
        }
    }

    /// <summary>
    /// Keeps a plug-in's manifest and the geometry schema read from it.
    /// </summary>
    [Serializable]
    public class GeometryUpdater
    {
        public GeometryUpdater(Backbone.Manifest manifest)
        {
            CurrentManifest = manifest;
            CurrentGeometry = new Geometry((string)manifest.Properties["Geometry"]);
        }

        public Backbone.Manifest CurrentManifest { get; private set; }
        public Geometry CurrentGeometry { get; private set; }
    }
}
