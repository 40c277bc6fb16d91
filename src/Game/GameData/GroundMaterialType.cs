/*
 * Ground surface kinds numbered 0 to 17 in declared order, with Description labels putting spaces
 * into multiword names.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum GroundMaterialType
	{
		Default,
		Dirt,
		Stone,
		Wood,
		Water,
		Rug,
		Snow,
		Ice,
		[Description("In Between")]
		InBetween,
		Sand,
		Grass,
		Metal,
		[Description("Metal Grate")]
		MetalGrate,
		Flesh,
		Bones,
		[Description("Water Deep")]
		WaterDeep,
		Mud,
		Magma
	}
}
