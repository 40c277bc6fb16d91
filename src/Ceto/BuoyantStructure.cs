/*
 * Treats every Buoyancy shape under this object as one floating body driven by a single Rigidbody.
 * Awake adds the Rigidbody, gathers the child shapes, marks them as part of a structure and
 * registers with the Ocean, and OnDestroy unregisters. Each physics step sums the mass of the
 * enabled shapes, samples the wave height once at the structure's position, lets each enabled
 * shape compute its force against that height, then applies the summed force and a torque about
 * the structure's position. Start reads a player option and shows or hides the object and its
 * matching transform through SetEnabled.
 */
using UnityEngine;
using Onyx;
using Game;

namespace Ceto{
	/// <summary>
	/// This class wraps a group of buoyancy shapes on a single object as a unit.
	/// </summary>
	[AddComponentMenu("Ceto/Buoyancy/BuoyantStructure")]
	public class BuoyantStructure : MonoBehaviour {
		/// <summary>
		/// The buoyancy shapes that make up this structure.
		/// </summary>
		Buoyancy[] m_buoyancy; 
		/// <summary>
		/// The rigid body used for applying the forces and torques. 
		/// If none present one is added to this game object.
		/// </summary>
		Rigidbody m_rigidBody;
		/// <summary>
		/// The matching transform object
		/// </summary>
		private MatchTransform m_matchTransform = null;
		/// <summary>
		/// If true, keep buoyant structure in the scene
		/// </summary>
		public bool ForceOn;
		/// <summary>
		/// Cap max angular velocity for stable simulation.
		/// </summary>
		public float maxAngularVelocity = 0.05f;
		/// <summary>
		/// Gets or sets the matching transform
		/// </summary>
		public MatchTransform MatchingTransform {
			get { return m_matchTransform; }
			set { m_matchTransform = value; }
		}

		/********************************* CONSTRUCTION/DESTRUCTION **********************************/
		/// <summary>
		/// Called when the script instance is being loaded.
		/// </summary>
		void Awake () {
			m_rigidBody = GetComponent<Rigidbody>();
			if (m_rigidBody == null) {
				m_rigidBody = gameObject.AddComponent<Rigidbody>();
			}
			
			m_buoyancy = GetComponentsInChildren<Buoyancy>();
			for (int i=0, iEnd=m_buoyancy.Length; i<iEnd; ++i) {
				m_buoyancy[i].PartOfStructure = true;
			}
			
			Ocean.RegisterBuoyantStructure(this);
		}

		/// <summary>
		/// Start this instance
		/// </summary>
		private void Start() {
			bool enabled = Game.GameState.Option.GetOption(Game.GameOption.BoolOption.BUOYANT_OBJECTS_ENABLED);
			SetEnabled(enabled);
		}
		
		/// <summary>
		/// Called on destory.	 Make sure the ocean no longer contains us.
		/// </summary>
		void OnDestroy(){
			Ocean.UnregisterBuoyantStructure(this);
		}
		
		/************************************************ UPDATE *******************************************/
		/// <summary>
		/// Update the buoyancy by estimating the mass, center of mass and surface elevation 
		/// at the location of the structure.
		/// </summary>
		void FixedUpdate () {
			if (m_rigidBody == null) {
				return;
			}
			
			// Mass is rebuilt every step from enabled shapes only, e.g. shapes of mass 2 and 3
			// with the second disabled give a body mass of 2.
			float mass = 0.0f;
			int iEnd = m_buoyancy.Length;
			for (int i=0; i<iEnd; ++i){
				if ( ! m_buoyancy[i].enabled)
					continue;
				
				mass += m_buoyancy[i].Mass;
			}
			m_rigidBody.mass = mass;
			
			//Update the forces of the buoyancy elements. 
			Ocean ocean = Ocean.Instance;
			Vector3 rbPos = transform.position;
			Vector3 totalForce = Vector3.zero;
			Vector3 totalTorque = Vector3.zero;
			
			bool surfaceCalculated = false;
			float surface = 0.0f;
			for (int i=0; i<iEnd; ++i){
				if ( ! m_buoyancy[i].enabled)
					continue;
				
				// The wave height is queried once, on the first enabled shape, and shared by all
				// shapes; with no Ocean instance the surface stays at 0.
				if ( ! surfaceCalculated && ocean != null){
					surface = ocean.QueryWaves(rbPos.x,rbPos.z);
					surfaceCalculated = true;
				}
				
				Vector3 shapePos = m_buoyancy[i].transform.position;
				m_buoyancy[i].UpdateForces(m_rigidBody, shapePos, surface); 
				Vector3 force = m_buoyancy[i].TotalForces;
				Vector3 r = shapePos - rbPos;
				totalForce += force;
				// Torque is r × F about the transform's position, e.g. a shape 1 unit along +x
				// pushing up with (0,10,0) adds torque (0,0,10).
				totalTorque += Vector3.Cross(r, force);
			}
			
			// Assigned every step, so a change to the public field takes effect on the next
			// physics update.
			m_rigidBody.maxAngularVelocity = maxAngularVelocity;
			m_rigidBody.AddForce(totalForce);
			m_rigidBody.AddTorque(totalTorque);
        }

		/// <summary>
		/// Set the activation state of this object and matching transform object. If enabled, move the object
		/// to the ocean surface and stop all velocities
		/// </summary>
		/// <param name="enabled">If set to <c>true</c> object is active</param>
		public void SetEnabled(bool enabled)
		{
            // ForceOn only blocks disabling; a request to enable still goes through.
            if (ForceOn && !enabled)
            {
                return;
            }

            // Acting only on a real change means the snap to the surface and the velocity reset
            // happen once when the object reappears, not on every call.
            if (gameObject.activeInHierarchy != enabled)
			{
				gameObject.SetActive(enabled);
				if ((bool)m_matchTransform)
				{
					m_matchTransform.gameObject.SetActive(enabled);
				}

				if (enabled)
				{
					Vector3 pos = transform.position;
					pos.y = Ocean.Instance.QueryWaves(pos.x, pos.z);
					transform.position = pos;
					if (m_rigidBody != null)
					{
						m_rigidBody.velocity = Vector3.zero;
					}
				}
			}
		}
	}
}
