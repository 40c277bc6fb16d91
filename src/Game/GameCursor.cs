/*
 * The mouse cursor in the world: what lies under it (character, object, collider, UI element),
 * where it points on the ground, which cursor shape the game wants (DesiredCursor, set each frame
 * by whoever handles the hover; the UI cursor and an override take precedence), and the input
 * mode (casting, empowering, retargeting). Anyone may hide the cursor; it shows again when no one
 * hides it any more.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game
{
	public class GameCursor : SingletonBehavior<GameCursor>
	{
		public enum CursorType
		{
			None,
			Normal,
			NormalN,
			Walk,
			NoWalk,
			Attack,
			AttackAdvantage,
			AttackNoActionPoint,
			SpecialAttack,
			Disengage,
			CastAbility,
			CastAbilityFar,
			CastAbilityInvalid,
			CastAbilityNoLOS,
			Empower,
			Interact,
			Loot,
			Talk,
			Pickpocket,
			RotateFormation,
			SelectionAdd,
			SelectionSubtract,
			Direction_Right,
		}

		public enum InputMode
		{
			Default,
			Empowering,
			EmpoweredCasting,
			Retargeting,
		}

		public static bool ShowDebug;

		public static CursorType DesiredCursor = CursorType.Normal;
		public static CursorType UiCursor = CursorType.None;
		public static CursorType CursorOverride = CursorType.None;
		public static InputMode CurrentMode = InputMode.Default;

		public static GameObject CharacterUnderCursor;
		public static GameObject OverrideCharacterUnderCursor;
		public static GameObject ObjectUnderCursor;
		public static GameObject GenericUnderCursor;
		public static GameObject UiObjectUnderCursor;
		public static Usable UnusableUnderCursor;
		public static Usable ColliderUnderCursor;
		public static CharacterStats CachedEmpowerCharacter;
		public static Vector3 WorldPickPosition;

		static GenericAbility s_castingAbility;
		readonly HashSet<object> m_hiders = new HashSet<object>();

		/// <summary>The cursor shown: the UI's, else the override, else the desired one.</summary>
		public static CursorType ActiveCursor
		{
			get
			{
				if (UiCursor != CursorType.None) return UiCursor;
				return CursorOverride != CursorType.None ? CursorOverride : DesiredCursor;
			}
		}

		public static bool IsCasting { get { return s_castingAbility != null; } }
		public static bool IsEmpowering { get { return CurrentMode == InputMode.Empowering || CurrentMode == InputMode.EmpoweredCasting; } }
		public static bool ActiveCursorIsTargeting { get { return IsCastCursor(ActiveCursor) || IsInteractCursor(ActiveCursor); } }

		public static bool IsCastCursor(CursorType cursor)
		{
			return cursor == CursorType.CastAbility || cursor == CursorType.CastAbilityFar || cursor == CursorType.CastAbilityInvalid || cursor == CursorType.CastAbilityNoLOS;
		}

		public static bool IsInteractCursor(CursorType cursor)
		{
			return cursor == CursorType.Interact || cursor == CursorType.Loot || cursor == CursorType.Talk || cursor == CursorType.Pickpocket;
		}

		/// <summary>Switches to the casting cursors for the ability being aimed.</summary>
		public static void GenerateCastCursors(GenericAbility ability)
		{
			s_castingAbility = ability;
			CursorOverride = CursorType.CastAbility;
		}

		public static void EndCasting()
		{
			s_castingAbility = null;
			if (IsCastCursor(CursorOverride)) CursorOverride = CursorType.None;
		}

		/// <summary>Hides (or stops hiding) the cursor on behalf of the given requester.</summary>
		public void SetShowCursor(object requester, bool show)
		{
			if (show) m_hiders.Remove(requester); else m_hiders.Add(requester);
			Cursor.visible = m_hiders.Count == 0;
		}

		public void ResetShowCursor()
		{
			m_hiders.Clear();
			Cursor.visible = true;
		}

		void Update()
		{
			WorldPickPosition = GameInput.WorldMousePosition;
		}
	}
}
