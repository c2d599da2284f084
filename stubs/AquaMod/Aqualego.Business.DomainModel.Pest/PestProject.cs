// Stand-in for the host application: the PEST control file's domain model, its sections as plain
// lists that the module fills through AddNew().
using System.Collections.Generic;

namespace Velroren.Welnenex.Aqualego.Business.DomainModel.Pest
{
    public class PestList<T> : List<T> where T : new()
    {
        public T AddNew()
        {
            T item = new T();
            Add(item);
            return item;
        }
    }

    public class PestProject
    {
        public PestProject()
        {
            B_ParameterGroups = new ParameterGroupSection();
            C_Parameters = new ParameterSection();
            D_ObservationGroupSection = new ObservationGroupSection();
            E_Observations = new ObservationSection();
            G_ModelIO = new ModelIOSection();
        }

        public ParameterGroupSection B_ParameterGroups { get; private set; }
        public ParameterSection C_Parameters { get; private set; }
        public ObservationGroupSection D_ObservationGroupSection { get; private set; }
        public ObservationSection E_Observations { get; private set; }
        public ModelIOSection G_ModelIO { get; private set; }
    }

    public class ParameterGroupSection
    {
        public ParameterGroupSection()
        {
            ParameterGroups = new PestList<ParameterGroup>();
        }

        public PestList<ParameterGroup> ParameterGroups { get; private set; }
    }

    public class ParameterGroup
    {
        public string Pargpnme { get; set; }
    }

    public class ParameterSection
    {
        public ParameterSection()
        {
            Parameters = new PestList<Parameter>();
        }

        public PestList<Parameter> Parameters { get; private set; }
    }

    public class Parameter
    {
        public string ParNme { get; set; }
        public string ParGp { get; set; }
        public string ParType { get; set; }
        public int ParZone { get; set; }
        public string ParTrans { get; set; }
        public string TiedTo { get; set; }
        public double ParVal { get; set; }
        public double ParLBnd { get; set; }
        public double ParUBnd { get; set; }
    }

    public class ObservationGroupSection
    {
        public ObservationGroupSection()
        {
            ObservationGroups = new PestList<ObservationGroup>();
        }

        public PestList<ObservationGroup> ObservationGroups { get; private set; }
    }

    public class ObservationGroup
    {
        public string ObgNme { get; set; }
    }

    public class ObservationSection
    {
        public ObservationSection()
        {
            Observations = new PestList<Observation>();
        }

        public PestList<Observation> Observations { get; private set; }
    }

    public class Observation
    {
        public string ObsNme { get; set; }
        public string ObgNme { get; set; }
        public double ObsVal { get; set; }
        public double Weight { get; set; }
    }

    public class ModelIOSection
    {
        public ModelIOSection()
        {
            ModelOutputInstructions = new PestList<ModelIO>();
        }

        public PestList<ModelIO> ModelOutputInstructions { get; private set; }
    }

    public class ModelIO
    {
        public string InstructionFile { get; set; }
        public string ModelFile { get; set; }
    }
}
