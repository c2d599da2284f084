// Stand-in for the host application: the default values of an object property's style.
using Velroren.Welnenex.AquaMod.Backbone.WinForms;

namespace Velroren.Welnenex.AquaMod.Backbone.Business.CommonObjects
{
	public static class Property
	{
		public static class Default
		{
			/// <summary>
			/// The attribute an object is coloured by unless chosen otherwise.
			/// </summary>
			public const AttributeType AttributeName = AttributeType.Value;
		}
	}
}
