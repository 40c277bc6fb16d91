/*
 * Status-effect timer for a terrified AI whose GetPosition and SetPosition read and write
 * TargetPosition, while HomePosition is only stored.
 */
using UnityEngine;


using Game.GameData;

namespace Game.AI
{
	public class TerrifiedParams : StatusEffectInstanceParams
	{
		public Vector3 HomePosition;
		public Vector3 TargetPosition;

		public TerrifiedParams() : base()
		{
		}

		public override Vector3 GetPosition()
		{
			return TargetPosition;
		}

		public override void SetPosition(Vector3 position)
		{
			TargetPosition = position;
		}
	}
}
