/*
 * Turns the duel widget's ship graphics to match each ship's bearing to the other. On enable the
 * rotations are set at once from the manager's current state. After that, each frame compares the
 * manager's bearings with the last ones applied and starts a tween when one changes. The player's
 * bearing rotates the opponent ship's parent and tilts the player ship widget. The opponent's
 * bearing rotates the opponent ship widget, using the inverted mapping.
 */
using Game.GameData;
using Onyx;

namespace Game.UI
{
    public class UIShipDuelBearingWidget : OnyxBehavior
    {
        #region Properties

        [UnityEngine.SerializeField]
        private UnityEngine.Transform m_opponentShipParent = null;

        [UnityEngine.SerializeField]
        private UnityEngine.Transform m_playerShipShipWidget = null;

        [UnityEngine.SerializeField]
        private UnityEngine.Transform m_opponentShipShipWidget = null;

        #endregion // Properties

        #region Fields

        /// <summary>
        /// Last bearings applied, initialized to Fore. OnyxUpdate compares against them so each
        /// change starts only one tween.
        /// </summary>
        private ShipCombatRelativeBearing m_lastBearingToEnemy = ShipCombatRelativeBearing.Fore;
        private ShipCombatRelativeBearing m_lastBearingToPlayer = ShipCombatRelativeBearing.Fore;

        #endregion // Fields

        #region Unity

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            SetPlayerRotation(SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Player.BearingToOther);
            SetEnemyRotation(SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Opponent.BearingToOther);
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (m_lastBearingToEnemy != SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Player.BearingToOther)
            {
                StartPlayerRotation(SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Player.BearingToOther);
            }

            if (m_lastBearingToPlayer != SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Opponent.BearingToOther)
            {
                StartEnemyRotation(SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Opponent.BearingToOther);
            }
        }

        private void StartPlayerRotation(ShipCombatRelativeBearing targetBearing)
        {
            // Tweens the opponent's parent from its current angle to the angle for the new
            // bearing.
            TweenRotation twr = m_opponentShipParent.gameObject.GetOrAddComponent<TweenRotation>();
            twr.from = m_opponentShipParent.localRotation.eulerAngles;
            twr.to = BearingToRotation(targetBearing, false).eulerAngles;
            twr.ResetToStart();
            twr.Play(true);

            TweenRotation twr2 = m_playerShipShipWidget.gameObject.GetOrAddComponent<TweenRotation>();
            // Tilts the player ship 25 degrees on z against the turn direction, taking the sign of
            // the shortest signed angle from the start angle to the end angle. Example: from 0 to
            // 90, DeltaAngle is 90, so the tilt target is -25.
            twr2.to = new UnityEngine.Vector3(0f, 0f, -UnityEngine.Mathf.Sign(UnityEngine.Mathf.DeltaAngle(twr.from.z, twr.to.z)) * 25f);
            twr2.ResetToStart();
            twr2.Play(true);

            m_lastBearingToEnemy = targetBearing;
        }

        private void SetPlayerRotation(ShipCombatRelativeBearing targetBearing)
        {
            // Running tweens on both objects are disabled and reset so they cannot keep writing
            // rotation after the direct set below.
            TweenRotation tw = m_playerShipShipWidget.GetComponent<TweenRotation>();
            if (tw != null)
            {
                tw.enabled = false;
                tw.ResetToStart();
            }

            tw = m_opponentShipParent.GetComponent<TweenRotation>();
            if (tw != null)
            {
                tw.enabled = false;
                tw.ResetToStart();
            }

            m_opponentShipParent.localRotation = BearingToRotation(targetBearing, false);

            m_lastBearingToEnemy = targetBearing;
        }

        private void StartEnemyRotation(ShipCombatRelativeBearing targetBearing)
        {
            TweenRotation twr = m_opponentShipShipWidget.gameObject.GetOrAddComponent<TweenRotation>();
            twr.from = m_opponentShipShipWidget.localRotation.eulerAngles;
            twr.to = BearingToRotation(targetBearing, true).eulerAngles;
            twr.ResetToStart();
            twr.Play(true);

            m_lastBearingToPlayer = targetBearing;
        }

        private void SetEnemyRotation(ShipCombatRelativeBearing targetBearing)
        {
            TweenRotation tw = m_opponentShipShipWidget.GetComponent<TweenRotation>();
            if (tw != null)
            {
                tw.enabled = false;
                tw.ResetToStart();
            }

            m_opponentShipShipWidget.localRotation = BearingToRotation(targetBearing, true);

            m_lastBearingToPlayer = targetBearing;
        }

        /// <summary>
        /// Converts a bearing to a rotation about z. Without inversion, Fore is 0, Port 90, Aft 180
        /// and Starboard 270. Inversion swaps Fore and Aft and leaves Port and Starboard unchanged.
        /// Any other value throws ArgumentOutOfRangeException.
        /// </summary>
        private static UnityEngine.Quaternion BearingToRotation(ShipCombatRelativeBearing bearing, bool invert)
        {
            if (invert)
            {
                switch (bearing)
                {
                    case ShipCombatRelativeBearing.Fore:
                        return UnityEngine.Quaternion.AngleAxis(180f, UnityEngine.Vector3.forward);
                    case ShipCombatRelativeBearing.Port:
                        return UnityEngine.Quaternion.AngleAxis(90f, UnityEngine.Vector3.forward);
                    case ShipCombatRelativeBearing.Aft:
                        return UnityEngine.Quaternion.AngleAxis(0f, UnityEngine.Vector3.forward);
                    case ShipCombatRelativeBearing.Starboard:
                        return UnityEngine.Quaternion.AngleAxis(270f, UnityEngine.Vector3.forward);
                    default:
                        throw new System.ArgumentOutOfRangeException("bearing");
                }
            }
            else
            {
                switch (bearing)
                {
                    case ShipCombatRelativeBearing.Fore:
                        return UnityEngine.Quaternion.AngleAxis(0f, UnityEngine.Vector3.forward);
                    case ShipCombatRelativeBearing.Port:
                        return UnityEngine.Quaternion.AngleAxis(90f, UnityEngine.Vector3.forward);
                    case ShipCombatRelativeBearing.Aft:
                        return UnityEngine.Quaternion.AngleAxis(180f, UnityEngine.Vector3.forward);
                    case ShipCombatRelativeBearing.Starboard:
                        return UnityEngine.Quaternion.AngleAxis(270f, UnityEngine.Vector3.forward);
                    default:
                        throw new System.ArgumentOutOfRangeException("bearing");
                }
            }
        }

        #endregion // Unity
    } // UIShipDuelBearingWidget
}
