// Stand-in for the host application: the style tables of a view (colour, colour legend, isolines)
// and the options their values take.

namespace Velroren.Welnenex.AquaMod.Backbone.WinForms
{
	#region Style tables
	/// <summary>
	/// Colouring of an object; its path is "/Color" until the owner prefixes it.
	/// </summary>
	public class SettingsColor : PropertyTable
	{
		public SettingsColor()
			: base("/Color")
		{
		}
	}

	public class SettingsGridColorLegend : PropertyTable
	{
		public SettingsGridColorLegend()
			: base("/Legend")
		{
		}
	}

	public class SettingsGridIsolines : PropertyTable
	{
		public SettingsGridIsolines()
			: base("/Isolines")
		{
		}
	}
	#endregion

	#region Options
	/// <summary>
	/// What an object is coloured by.
	/// </summary>
	public enum AttributeType
	{
		Value
	}

	public enum ColorOption
	{
		Uniform,
		Single,
		Color,
		FixedColor,
		Cutting,
		WhiteToBlack
	}

	public enum SliceOption
	{
		None,
		Single,
		Running,
		All,
		AllSlice,
		OrthogonalZ
	}

	public enum LineSymbol
	{
		Solid,
		Dash,
		DashLine,
		Arrow
	}
	#endregion
}
