// Stand-in for the host application: the keys of the settings tables. A value key is its own name;
// a Path_ key is the path of a table among an object's settings.
namespace Velroren.Welnenex.AquaMod.Backbone.Utility
{
	/// <summary>
	/// Constant keys for settings tables: Path_ values are slash-separated table paths, the General
	/// ones nested under "/General", and each other key's value equals its own constant name.
	/// </summary>
	public static class StringKey
	{
		#region Table paths
		public const string Path_General = "/General";
		public const string Path_General_Info = "/General/Info";
		public const string Path_General_Details = "/General/Details";
		public const string Path_GeneralStatistics = "/General/Statistics";
		public const string Path_GeneralStatisticsGeneral = "/General/Statistics/General";
		public const string Path_Style = "/Style";
		#endregion

		#region General values
		public const string Summary = "Summary";
		public const string Color = "Color";
		#endregion

		#region Color values
		public const string Attribute = "Attribute";
		public const string Category = "Category";
		public const string GlobalTemplate = "GlobalTemplate";
		public const string Stretched = "Stretched";
		public const string NumOfClass = "NumOfClass";
		public const string ColorTable = "ColorTable";
		#endregion

		#region Legend values
		public const string Size = "Size";
		public const string FontColor = "FontColor";
		public const string FontSize = "FontSize";
		public const string X = "X";
		public const string Y = "Y";
		public const string NumOfDecimal = "NumOfDecimal";
		#endregion

		#region Isoline values
		public const string ShowAllOption = "ShowAllOption";
		public const string ColorOption = "ColorOption";
		public const string Transparency = "Transparency";
		public const string ShowActiveZone = "ShowActiveZone";
		public const string ShowInCutaway = "ShowInCutaway";
		public const string UseVirtualGrid = "UseVirtualGrid";
		public const string NumberOfContour = "NumberOfContour";
		public const string StartValue = "StartValue";
		public const string AttributeName = "AttributeName";
		public const string Interval = "Interval";
		public const string SliceOption = "SliceOption";
		public const string SliceNumber = "SliceNumber";
		public const string Polylines = "Polylines";
		public const string PolylinesName = "PolylinesName";
		public const string LineWidth = "LineWidth";
		public const string LineTypeOption = "LineTypeOption";
		public const string UseNumberOfContours = "UseNumberOfContours";
		public const string ShowLabelOption = "ShowLabelOption";
		public const string UpperCutoffsLevel = "UpperCutoffsLevel";
		public const string UseUpperCutoffs = "UseUpperCutoffs";
		public const string LowerCutoffsLevel = "LowerCutoffsLevel";
		public const string UseLowerCutoffs = "UseLowerCutoffs";
		public const string Ax = "Ax";
		public const string Ay = "Ay";
		public const string Az = "Az";
		public const string Ad = "Ad";
		#endregion
	}
}
