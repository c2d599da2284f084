// Stand-in for the host application: the category and caption texts of the style properties.
namespace Velroren.Welnenex.AquaMod.Backbone.Utility
{
	public static class Terminology
	{
		public const string Plugin_Property_Category = "Style";
		public const string Plugin_Setting_Color = "Color";
	}
}
