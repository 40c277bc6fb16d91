/*
 * Which asset bundle an asset is looked for in: each value names one bundle file that
 * ResourceManager opens at start-up (Unknown opens none).
 */
namespace Game
{
	public enum AssetBundleHint
	{
		Unknown,
		Animation,
		Audio,
		Cameras,
		CharacterHD,
		Characters,
		GlobalPrefabs,
		GUI,
		Items,
		Lists,
		Materials,
		Movies,
		ProgressionTables,
		Projectiles,
		Shaders,
		Ships,
		VFX,
		WeaponHD,
		CharacterHeadAndSkinHD,
	}
}
