// Stand-in for the host application: the open project, its units, coordinate system and data folder.
using System.Collections.Generic;
using Velroren.Welnenex.AquaMod.Business.Utils;

namespace Velroren.Welnenex.AquaMod.Business.Model
{
    public class Project
    {
        public Project(string dataRepository, CoordinateSystem coordinateSystem, UnitSettings unitSettings)
        {
            DataRepository = dataRepository;
            CoordinateSystem = coordinateSystem;
            UnitSettings = unitSettings;
        }

        public string DataRepository { get; private set; }
        public CoordinateSystem CoordinateSystem { get; private set; }
        public UnitSettings UnitSettings { get; private set; }
    }

    public class UnitSettings
    {
        private readonly List<UnitCategory> m_categories = new List<UnitCategory>();

        public UnitSettings(params UnitCategory[] categories)
        {
            m_categories.AddRange(categories);
        }

        public UnitCategory[] UnitCategories
        {
            get { return m_categories.ToArray(); }
        }

        public UnitCategory this[string name]
        {
            get { return m_categories.Find(c => c.Name == name); }
        }
    }

    public class UnitCategory
    {
        public UnitCategory(string name, Unit defaultUnit)
        {
            Name = name;
            DefaultUnit = defaultUnit;
        }

        public string Name { get; private set; }
        public Unit DefaultUnit { get; private set; }
    }

    public class Unit
    {
        public Unit(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }
}
