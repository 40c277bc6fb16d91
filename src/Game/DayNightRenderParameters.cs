/*
 * Declares a set of light colors and intensities for day, dusk, night and dawn, and a wind
 * reacter. Each frame the reacter samples the weather manager's wind at its position and turns it
 * into a rigidbody force, a yaw rotation or a cloth acceleration. In awake it caches its
 * components and a random phase, and disables itself if its reaction type lacks the component it
 * needs. It does nothing while the game is paused or no weather manager exists.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Onyx;

namespace Game
{
    /// <summary>
    /// Per-time-of-day light colors and intensities held as public inspector fields; every
    /// intensity defaults to 1.
    /// </summary>
    public class DayNightRenderParameters : MonoBehaviour
    {
        public Color lightColorDay = new Color (1f, 0.9372549f, 0.8f, 1f);
        public Color lightColorDusk = new Color (1f, 0.87058824f, 0.77254903f, 1f);
        public Color lightColorNight = new Color (0.29803923f, 0.5137255f, 0.6901961f, 1f);
        public Color lightColorDawn = new Color (1f, 0.87058824f, 0.77254903f, 1f);
        public float lightIntensityDay = 1f;
        public float lightIntensityDusk = 1f;
        public float lightIntensityNight = 1f;
        public float lightIntensityDawn = 1f;
    }

    public class WindZoneReacter : OnyxBehavior
    {
        public enum ReactionType
        {
            ApplyForce,
            ApplyRotation,
            ApplyCloth
        }

        [Tooltip("How the object will react to the wind.")]
        public ReactionType m_reactionType;

        [Tooltip("ApplyForce - Magnitude of force.")]
        public float m_magnitude = 200f;
        [Tooltip("ApplyForce - Minimum force scalar when pulsing (should be between 0 and 1).")]
        public float m_minimumPulse = 0.6f;

        [Tooltip("ApplyRotation - Rotation rate (degrees/second) when going between different wind directions.")]
        public float m_rotationRate = 25f;
        [Tooltip("ApplyRotation - Minimum rotation variation (degrees) when simulating turbulence.")]
        public float m_minRotationVariation = 15f;
        [Tooltip("ApplyRotation - Maximum rotation variation (degrees) when simulating turbulence.")]
        public float m_maxRotationVariation = 45f;
        [Tooltip("ApplyRotation - Rotation variation rate (periods/second) when simulating turbulence.")]
        public float m_turbulenceRate = 2f;

        [Tooltip("ApplyCloth - Magnitude of acceleration.")]
        public float m_clothMagnitude = 14f;
        [Tooltip("ApplyCloth - Minimum acceleration scalar when pulsing (should be between 0 and 1).")]
        public float m_clothMinimumPulse = 0.8f;
        [Tooltip("ApplyCloth - Magnitude of cloth turbulence acceleration.")]
        public float m_clothTurbulence = 5f;

        //Members
        private Quaternion m_baseRotation = Quaternion.LookRotation(Vector3.left);

        /// <summary>
        /// Passed to the wind simulation each frame, and also the starting value of the turbulence
        /// progress.
        /// </summary>
        private float m_phaseOffset;

        private Rigidbody m_rigidBody;
        private Transform m_transform;

        //For turbulence rotation:
        private float m_turbulenceProgress;

        //For cloth reaction:
        private Cloth m_cloth;

        protected override void OnyxAwake ()
        {
            base.OnyxAwake ();

            m_transform = transform;
            // Rigidbody and Cloth may be null here; the switch below disables the script when the
            // one its reaction type needs is missing.
            m_rigidBody = GetComponent<Rigidbody> ();
            m_cloth = GetComponent<Cloth> ();

            //Offset the wind by a random value.
            m_phaseOffset = UnityEngine.Random.Range (0.0f, 20f * Mathf.PI);

            //Initialize the offset for the turbulence.  It needs to start based off of the phase offset so that it is not continuous.
            m_turbulenceProgress = m_phaseOffset;

            //Test validity:
            switch (m_reactionType)
            {
                case ReactionType.ApplyForce:
                    if (m_rigidBody == null)
                    {
                        UIDebug.LogOnScreenWarning ("WindZoneReacter is set to ApplyForce but does not have a rigidbody.", this, UIDebug.Department.Design, 10f);
                        enabled = false;	// disable the script, otherwise it might throw errors
                    }
                    break;
                case ReactionType.ApplyRotation:
                    if (m_transform == null)
                    {
                        UIDebug.LogOnScreenWarning ("WindZoneReacter is set to ApplyRotation but does not have a transform.", this, UIDebug.Department.Design, 10f);
                        enabled = false;	// disable the script, otherwise it might throw errors
                    }
                    break;
                case ReactionType.ApplyCloth:
                    if (m_cloth == null)
                    {
                        UIDebug.LogOnScreenWarning ("WindZoneReacter is set to ApplyCloth but does not have a cloth.", this, UIDebug.Department.Design, 10f);
                        enabled = false;	// disable the script, otherwise it might throw errors
                    }
                    break;
            }
        }

        //Functions
        protected override void OnyxUpdate ()
        {
            base.OnyxUpdate ();

            // Returning here means no force, rotation or cloth acceleration changes while paused
            // or without a weather manager.
            if (WeatherManager.Instance == null || GameState.Paused)
                return;

            Vector3 force;
            float turbulence;

            float minPulse;

            // Rotation and any unknown reaction type pass a minimum pulse of 1. Force and cloth
            // pass their own inspector minimums.
            switch (m_reactionType)
            {
                case ReactionType.ApplyForce:
                    minPulse = m_minimumPulse;
                    break;
                case ReactionType.ApplyRotation:
                    minPulse = 1;
                    break;
                case ReactionType.ApplyCloth:
                    minPulse = m_clothMinimumPulse;
                    break;
                default:
                    minPulse = 1;
                    break;
            }

            // Fills force and turbulence for this position and phase; the second switch passes
            // both to the matching handler.
            WeatherManager.Instance.Wind.SimulateWindZones (transform.position, m_phaseOffset, minPulse, out force, out turbulence);

            switch (m_reactionType)
            {
                case ReactionType.ApplyForce:
                    ApplyForce (force, turbulence);
                    break;
                case ReactionType.ApplyRotation:
                    ApplyRotation (force, turbulence);
                    break;
                case ReactionType.ApplyCloth:
                    ApplyCloth (force, turbulence);
                    break;
            }
        }

        private void ApplyForce (Vector3 force, float turbulence)
        {
            // Added every frame in the default force mode: a unit wind with magnitude 200 pushes
            // with 200 units.
            force *= m_magnitude;

            m_rigidBody.AddForce (force);
        }

        private void ApplyRotation (Vector3 force, float turbulence)
        {
            // A zero wind is replaced by a fixed diagonal so LookRotation always receives a
            // non-zero vector.
            if (force == Vector3.zero)
            {
                force = new Vector3 (1, 0, -1);
            }

            Vector3 direction = force.normalized;
            // Zeroing y keeps the target rotation a yaw only.
            direction.y = 0f;

            //Update the turbulence progress not based off of the physically simulated turbulence.
            m_turbulenceProgress += m_turbulenceRate * Time.deltaTime;

            //Create a new turbulence offset.  Use several sine waves of different frequencies.
            //Clamp the turbulence to force it between 0 and 1.
            float maxTurbulence = m_minRotationVariation + (m_maxRotationVariation - m_minRotationVariation) * Mathf.Clamp (turbulence, 0f, 1f);
            // Example: turbulence 0.5 with variations 15 and 45 gives maxTurbulence 30. The
            // product of three sines stays within -1..1, so the angle stays within ±15 degrees.
            float turbulenceAngle = 0.5f * maxTurbulence * Mathf.Sin (m_turbulenceProgress) * Mathf.Sin (0.33f * m_turbulenceProgress) * Mathf.Sin (0.66f * m_turbulenceProgress);

            Quaternion targetRotation = m_baseRotation * Quaternion.LookRotation (direction) * Quaternion.Euler (0f, turbulenceAngle, 0f);

            float rotationChange = m_rotationRate * Time.deltaTime;

            // RotateTowards caps each frame's turn: a rate of 25 at 0.02 seconds per frame turns
            // at most 0.5 degrees.
            m_transform.rotation = Quaternion.RotateTowards (m_transform.rotation, targetRotation, rotationChange);
        }

        private void ApplyCloth (Vector3 force, float turbulence)
        {
            force *= m_clothMagnitude;
            m_cloth.externalAcceleration = force;

            // Random acceleration follows the wind direction with size turbulence ×
            // m_clothTurbulence. For example, turbulence 0.5 with the default 5 gives 2.5.
            m_cloth.randomAcceleration = force.normalized * turbulence * m_clothTurbulence;
        }
    }
}
