// Stand-in for the host application: the geometry interfaces of the host's conceptual model.
using System;
using System.Collections.Generic;
using System.Data;

namespace Velroren.Welnenex.AquaMod.Interface
{
    public interface IPoint
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
        DataRow Attributes();
    }

    public interface IXYZPoint
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    }

    public interface IPoints
    {
        int Count { get; }
        IPoint GetPoint(int index);
    }

    public interface IPolygon
    {
        List<IPoints> Parts { get; }
    }

    public interface IPolyline
    {
        List<IPoints> Parts { get; }
    }

    public interface ISurface : IMinMax
    {
        double GetValue(double x, double y);
    }

    public interface IWells : IModel
    {
        List<IPolyline> Screens { get; }
        bool HasHeadObservations { get; }
        bool HasConcentrationObservations { get; }
    }

    public interface IWell
    {
        object GetElement(string name);
    }

    public interface IPropertyZone : IIdentifiable
    {
        DefinitionMethod Method { get; }
        bool IsInside(double x, double y, double z);
    }

    public interface IProperty
    {
        Quantity Quantity { get; }
    }

    public interface IPropertySet
    {
        int Count { get; }
        IProperty GetProperty(int index);
    }

    /// <summary>
    /// A modelled quantity such as "kx" (hydraulic conductivity in x).
    /// </summary>
    [Serializable]
    public class Quantity
    {
        public Quantity(string id, string description)
        {
            ID = id;
            Description = description;
        }

        public string ID { get; private set; }
        public string Description { get; private set; }
    }
}
