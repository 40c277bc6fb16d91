/*
 * Streamed tile layer kinds, with Background first at zero.
 */
namespace Game
{
	public enum StreamTileType
	{
		Background,
		Height,
		Normal,
		Albedo,
		Specular
	}
}
