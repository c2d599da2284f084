// Stand-in for the host application: the PEST interfaces of the host's plug-in interface, which
// only the PEST module gives meaning to.
using System;
using System.Collections.Generic;
using Velroren.Welnenex.Aqualego.Business.DomainModel.Pest.Interfaces;

namespace Velroren.Welnenex.AquaMod.Interface
{
    public interface IPestOptimizationModel
    {
        IModel PilotPoints { get; }
        IModel PestParameters { get; }
        IModel PestZones { get; }
        IModel Observations { get; }
        object TranslationPestState(int index);
        object GetTranslator(object settings);
    }

    public interface IPestParameter
    {
        string ParamType { get; set; }
        Guid ParentCM { get; set; }
        bool IsForPEST { get; set; }
        string Transformation { get; set; }
        bool Regularization { get; set; }
        IPestParameter IsTiedTo { get; set; }
        List<IPestZone> Zones();
        List<IPilotPoint> PilotPoints();
        void AddParamZone(IPropertyZone zone);
    }

    public interface IPestZone : IPlugin, IPersistable, IMultiModeSerialization, IGeometry
    {
        string ParamType { get; set; }
        Guid PropertyZoneId { get; set; }
        Guid ParentCM { get; set; }
        bool UsedInOpt { get; set; }
        bool UsedInView { get; set; }
    }

    public interface IPestZones
    {
        void AddParamZones(string parType);
        List<IPestZone> GetZones(string parType);
    }

    public interface IPestParamRange
    {
        string ParamType { get; set; }
        PestRangeMethod RangeMethod { get; set; }
        double Min { get; set; }
        double Max { get; set; }
    }

    public interface IPilotPoint : IPoints, IIdentifiable
    {
        Guid ParentCM { get; set; }
        List<string> Parameters { get; }
        List<IPestParamRange> ParamRanges { get; }
        bool IsParamDefined(string paramType);
        void AddParameter(string paramType, PestRangeMethod method, double min, double max);
        void Add(IPoints points);
    }

    public interface IPilotPoints
    {
        IPilotPoint Create(IPoints points);
        List<IPilotPoint> GetPilotPoints(string paramType);
    }

    public interface IZoneParameter
    {
        string ParamType { get; set; }
        Guid DataPluginId { get; }
    }

    public interface IObservation
    {
        double Value { get; set; }
        DateTime Time { get; set; }
    }

    public interface IObservationPoint : IIdentifiable
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        int ObservationCount { get; }
        object GetObservationByIndex(int index);
    }

    public interface IObservationPointCollection
    {
        void AddObservationPoint(Guid id, object obsPoint);
    }

    public interface IObservationGroup : IPestProjectProvider, IObservationPointCollection
    {
        ObservationType TargetType { get; set; }
        bool IsPESTGroup { get; set; }
        double Weight { get; set; }
    }
}
