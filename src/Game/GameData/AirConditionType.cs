/*
 * Air condition kinds, None at zero; labels name the two fog variants.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AirConditionType
	{
		None,
		[Description("Fog (Depth)")]
		DepthFog,
		[Description("Fog (Volume)")]
		VolumeFog,
		Dust,
		Ash
	}
}
