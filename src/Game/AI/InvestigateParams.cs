/*
 * Describes a two-leg investigation: the AI moves to InvestigatePosition, then to OriginalPosition
 * once IsReturning is set. IsReturning is the one switch behind both the destination from
 * GetPosition and the gait from GetMovementType, so the two always change together. As IMoveParams
 * it reports no line-of-sight need, no destination circle, no script callback and no forced path.
 * Its arrival radius is Range.
 */
using System;

using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class InvestigateParams : AIParams, IMoveParams
	{
		public Vector3 InvestigatePosition;
		public float Range;
		public GameData.MovementType InvestigateMovementType;
		public GameData.MovementType ReturnMovementType;
		public Vector3 OriginalPosition;
		public bool IsReturning;
		public bool IsHostile;

		public InvestigateParams()
		{
			OriginalPosition = Vector3.zero;
			InvestigatePosition = Vector3.zero;
			InvestigateMovementType = GameData.MovementType.Walk;
			ReturnMovementType = GameData.MovementType.Walk;
			Range = 0f;
			IsReturning = false;
			IsHostile = false;
		}

		public override void Reset()
		{
			base.Reset();

			OriginalPosition = Vector3.zero;
			InvestigatePosition = Vector3.zero;
			InvestigateMovementType = GameData.MovementType.Walk;
			ReturnMovementType = GameData.MovementType.Walk;
			Range = 0f;
			IsReturning = false;
			IsHostile = false;
		}

		public override Vector3 GetPosition()
		{
			if(IsReturning) {
				return OriginalPosition;
			}

			return InvestigatePosition;
		}

		public GameData.MovementType GetMovementType()
		{
			if(IsReturning) {
				return ReturnMovementType;
			}

			return InvestigateMovementType;
		}

		public bool GetRequiresLOS()
		{
			return false;
		}

		public bool GetShowDestinationCircle()
		{
			return false;
		}

		public bool HasScriptCallback()
		{
			return false;
		}

		public override float GetRadius()
		{
			return Range;
		}

		public override string GetDebugText()
		{
			// Only the investigate point is shown, passed through ToVector2, even while returning.
			return "Position - " + InvestigatePosition.ToVector2() + "\nIs Returning - " + IsReturning;
		}

		public Vector3[] GetForcedPath()
		{
			return null;
		}
	}
}
