// Stand-in for the host application: the tables an object's settings are made of - the viewer
// independent "/General" (with its Info, Details and Statistics tables) and "/Operations", and
// the viewer dependent "/Style".
using Velroren.Welnenex.AquaMod.Backbone.Utility;

namespace Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices
{
	public class SettingsGeneral : PropertyTable
	{
		public SettingsGeneral()
			: base(StringKey.Path_General)
		{
			this[StringKey.Path_General_Info] = new PropertyTable(StringKey.Path_General_Info);
			this[StringKey.Path_General_Details] = new PropertyTable(StringKey.Path_General_Details);

			PropertyTable statistics = new PropertyTable(StringKey.Path_GeneralStatistics);
			statistics[StringKey.Path_GeneralStatisticsGeneral] = new PropertyTable(StringKey.Path_GeneralStatisticsGeneral);
			this[StringKey.Path_GeneralStatistics] = statistics;
		}
	}

	public class SettingsOperations : PropertyTable
	{
		public SettingsOperations()
			: base("/Operations")
		{
		}
	}

	public class Settings4Viewer : PropertyTable
	{
		public Settings4Viewer()
			: base(StringKey.Path_Style)
		{
		}
	}
}
