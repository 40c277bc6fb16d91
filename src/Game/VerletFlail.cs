/*
 * Simulates one or more flail chains with Verlet integration and poses instantiated link and ball
 * meshes along them. On the first frame with a nonzero step, Setup builds a particle list for each
 * chain: the handle, ChainLength links, then a ball. Each step sets gravity, integrates with
 * damping and a speed cap, and relaxes distance constraints while pinning the handle and pushing
 * balls apart. Apply then copies the particles onto the mesh transforms. Paperdoll objects use
 * unscaled time, so they keep swinging regardless of the time scale.
 */
namespace Game
{
  using UnityEngine;

  public class VerletFlail : Onyx.OnyxBehavior
  {
    public Transform HandlePivot;

    /// <summary>
    /// Each chain holds ChainLength + 2 particles. For example, 3 links give 5 particles.
    /// </summary>
    public int ChainLength = 3;

    public int NumberOfChains = 1;

    public GameObject ChainPart;

    public Transform ChainPivotTop;

    public Transform ChainPivotBottom;

    public GameObject Ball;

    public float BallSize = 0.04f;

    public Transform BallPivot;

    /// <summary>
    /// Set once by Setup. Apply does nothing until a frame with a nonzero step has run Setup.
    /// </summary>
    private bool m_setup;

    private Chain[] m_chains;

    /// <summary>
    /// Fraction of the last step's displacement carried into the next, so the velocity decays by 5%
    /// per step.
    /// </summary>
    private float m_dampFactor = 0.95f;

    public static int ITERATION_COUNT = 100;

    public static float ms_gravity = -10f;

    protected override void OnyxUpdate()
    {
      if (Paperdoll.IsObjectPaperdoll(this.gameObject))
      {
        this.UpdateInternal(Time.unscaledDeltaTime);
      }
      else
      {
        this.UpdateInternal(Time.deltaTime);
      }
    }

    private void UpdateInternal(float dt)
    {
      // Caps the step at 0.02 s. For example, a 0.05 s frame advances the simulation only 0.02 s.
      if (dt > 0.02f)
      {
        dt = 0.02f;
      }

      // A zero step skips the simulation and delays Setup. Apply still poses the meshes from the
      // last particle state.
      if (dt != 0f)
      {
        this.Setup();
        this.AccumulateForces(dt);
        this.ProcessVerlet(dt);
        this.SatisfyConstraints();
      }

      this.Apply();
    }

    public void Setup()
    {
      if (this.m_setup)
      {
        return;
      }

      this.m_setup = true;
      this.m_chains = new Chain[this.NumberOfChains];
      for (int cId = 0; cId < this.NumberOfChains; cId++)
      {
        this.m_chains[cId] = new Chain();
        // tempChain holds bare marker objects, each parented to the previous one, used only to
        // find the particles' start positions. m_meshChain holds the visible transforms, with the
        // handle at index 0.
        Transform[] tempChain = new Transform[this.ChainLength + 2];
        this.m_chains[cId].m_meshChain = new Transform[this.ChainLength + 2];
        this.m_chains[cId].m_meshChain[0] = this.HandlePivot;
        tempChain[0] = this.HandlePivot;
        // Each marker sits one ChainPivotTop-to-ChainPivotBottom offset beyond the previous one in
        // world space, so every rest length equals that offset's length.
        Vector3 offset = this.ChainPivotBottom.localPosition - this.ChainPivotTop.localPosition;
        for (int i = 1; i < this.ChainLength + 1; i++)
        {
          GameObject newObj = new GameObject();
          newObj.transform.position = tempChain[i - 1].position + offset;
          newObj.transform.parent = tempChain[i - 1];
          newObj.name = "Chain Link " + i;
          tempChain[i] = newObj.transform;

          GameObject pMeshChain = Instantiate(this.ChainPart);
          pMeshChain.SetActive(true);
          // Each link mesh is placed at the previous marker, the top of its segment, and parented
          // to the previous mesh, or to the handle for the first link.
          pMeshChain.transform.position = tempChain[i - 1].position;
          pMeshChain.transform.parent = this.m_chains[cId].m_meshChain[i - 1].transform;

          // Every second link is turned 90 degrees about its forward axis so neighbouring links
          // alternate. Apply repeats this after each rotation update.
          if (i % 2 == 0)
          {
            pMeshChain.transform.Rotate(Vector3.forward, 90);
          }

          this.m_chains[cId].m_meshChain[i] = pMeshChain.transform;
        }

        GameObject newBall = new GameObject();
        newBall.transform.position = tempChain[this.ChainLength].position + offset;
        newBall.transform.parent = tempChain[this.ChainLength];
        newBall.name = "Ball";
        tempChain[this.ChainLength + 1] = newBall.transform;

        GameObject pBall = Instantiate(this.Ball);
        pBall.SetActive(true);
        pBall.transform.position = tempChain[this.ChainLength].position;
        pBall.transform.parent = this.m_chains[cId].m_meshChain[this.ChainLength].transform;
        this.m_chains[cId].m_meshChain[this.ChainLength + 1] = pBall.transform;

        this.m_chains[cId].m_particles = new VerletParticle[this.m_chains[cId].m_meshChain.Length];
        for (int i = 0; i < this.m_chains[cId].m_particles.Length; i++)
        {
          this.m_chains[cId].m_particles[i] = new VerletParticle();
          this.m_chains[cId].m_particles[i].m_currentPosition = tempChain[i].position;
          this.m_chains[cId].m_particles[i].m_previousPosition = this.m_chains[cId].m_particles[i].m_currentPosition;
          this.m_chains[cId].m_particles[i].m_force = Vector3.zero;
          if (i > 0)
          {
            // Each particle after the first is constrained to its predecessor at their initial
            // distance, with inverse mass 1.
            this.m_chains[cId].m_particles[i].m_constraint.m_otherParticleIndex = i - 1;
            this.m_chains[cId].m_particles[i].m_constraint.m_restLength = (this.m_chains[cId].m_particles[i].m_currentPosition - this.m_chains[cId].m_particles[i - 1].m_currentPosition).magnitude;
            this.m_chains[cId].m_particles[i].m_inverseMass = 1f;
          }
          else
          {
            // Inverse mass 0 keeps the constraint solver from moving the handle.
            this.m_chains[cId].m_particles[i].m_inverseMass = 0f;
          }
        }

        // Inverse mass 0.1 makes the ball ten times as heavy as a link. In a link–ball constraint
        // the link moves ten times as far as the ball.
        this.m_chains[cId].m_particles[this.m_chains[cId].m_particles.Length - 1].m_inverseMass = 0.1f;
        // Every later marker, including the ball marker, is a descendant of tempChain[1].
        // Afterwards only the particle positions carry the layout.
        ResourceManager.DestroyGameObject(tempChain[1].gameObject);
      }
    }

    private void AccumulateForces(float dT)
    {
      Vector3 globalForces = Vector3.up * ms_gravity;
      for (int cId = 0; cId < this.NumberOfChains; cId++)
      {
        for (int i = 0; i < this.m_chains[cId].m_particles.Length; i++)
        {
          this.m_chains[cId].m_particles[i].m_force = globalForces;
        }
      }
    }

    private void ProcessVerlet(float dT)
    {
      float dT2 = (dT * dT);
      for (int cId = 0; cId < this.NumberOfChains; cId++)
      {
        for (int i = 0; i < this.m_chains[cId].m_particles.Length; i++)
        {
          Vector3 newPosition = this.m_chains[cId].m_particles[i].m_currentPosition;

          // damp off any velocity
          Vector3 particleVelocity = this.m_chains[cId].m_particles[i].m_currentPosition - this.m_chains[cId].m_particles[i].m_previousPosition;
          // Verlet step: new = current + 0.95 × (current − previous) + force × dt². Force acts
          // directly as acceleration, since mass is not applied. The handle drifts here too, but
          // SatisfyConstraints snaps it back.
          newPosition += this.m_dampFactor * particleVelocity;

          // update position according to forces
          newPosition += this.m_chains[cId].m_particles[i].m_force * dT2;

          // clamp the velocity
          this.m_chains[cId].m_particles[i].m_previousPosition = this.m_chains[cId].m_particles[i].m_currentPosition;
          Vector3 dV = newPosition - this.m_chains[cId].m_particles[i].m_previousPosition;
          // Caps speed at 15 units per second. With dt 0.02, a step moves a particle at most 0.3
          // units. A zero displacement normalizes to zero, so the particle stays put.
          float vMag = Mathf.Min(15f, dV.magnitude / dT); // max speed, velocity per second
          dV = dV.normalized * (vMag * dT);
          this.m_chains[cId].m_particles[i].m_currentPosition = this.m_chains[cId].m_particles[i].m_previousPosition + dV;
        }
      }
    }

    private void SatisfyConstraints()
    {
      for (int iterations = 0; iterations < ITERATION_COUNT; iterations++)
      {
        for (int cId = 0; cId < this.NumberOfChains; cId++)
        {
          for (int i = 1; i < this.m_chains[cId].m_particles.Length; i++)
          {
            Vector3 distVector = this.m_chains[cId].m_particles[i].m_currentPosition - this.m_chains[cId].m_particles[this.m_chains[cId].m_particles[i].m_constraint.m_otherParticleIndex].m_currentPosition;
            float dist = distVector.magnitude;
            // Moves each pair along their separation, split by inverse mass, closing half the
            // length error per pass. For example, with rest 1, distance 1.2 and two links, each
            // moves 0.05 toward the other, leaving 1.1. The repeated passes converge the chain.
            float factor = (dist - this.m_chains[cId].m_particles[i].m_constraint.m_restLength) / (dist * (this.m_chains[cId].m_particles[i].m_inverseMass + this.m_chains[cId].m_particles[this.m_chains[cId].m_particles[i].m_constraint.m_otherParticleIndex].m_inverseMass));

            distVector *= 0.5f * factor;
            this.m_chains[cId].m_particles[i].m_currentPosition = this.m_chains[cId].m_particles[i].m_currentPosition - distVector * this.m_chains[cId].m_particles[i].m_inverseMass;
            this.m_chains[cId].m_particles[this.m_chains[cId].m_particles[i].m_constraint.m_otherParticleIndex].m_currentPosition =
              this.m_chains[cId].m_particles[this.m_chains[cId].m_particles[i].m_constraint.m_otherParticleIndex].m_currentPosition + distVector * this.m_chains[cId].m_particles[this.m_chains[cId].m_particles[i].m_constraint.m_otherParticleIndex].m_inverseMass;
          }

          // Runs after each chain's pass, so the handle particle follows HandlePivot however it
          // was moved.
          this.m_chains[cId].m_particles[0].m_currentPosition = this.m_chains[cId].m_meshChain[0].position;
          for (int i = 0; i < this.NumberOfChains; i++)
          {
            if (i == cId)
            {
              continue;
            }

            // If another chain's ball is closer than two BallSize, this ball is pushed out to
            // exactly that distance along the line between them. Only the current chain's ball
            // moves.
            Vector3 otherBallPos = this.m_chains[i].m_particles[this.m_chains[i].m_particles.Length - 1].m_currentPosition;
            Vector3 tBallPos = this.m_chains[cId].m_particles[this.m_chains[cId].m_particles.Length - 1].m_currentPosition;
            Vector3 bDist = new Vector3(tBallPos.x - otherBallPos.x, tBallPos.y - otherBallPos.y, tBallPos.z - otherBallPos.z);
            float ballDiameter = this.BallSize * 2f;
            if (bDist.sqrMagnitude < (ballDiameter * ballDiameter)) // hacky
            {
              this.m_chains[cId].m_particles[this.m_chains[cId].m_particles.Length - 1].m_currentPosition = otherBallPos + (bDist.normalized * ballDiameter);
            }
          }
        }
      }
    }

    private void Apply()
    {
      if (!this.m_setup)
      {
        return;
      }

      for (int cId = 0; cId < this.NumberOfChains; cId++)
      {
        for (int i = 1; i < this.m_chains[cId].m_particles.Length; i++)
        {
          // axis points from particle i back to its predecessor. Mesh i sits at particle i−1, and
          // LookRotation(-axis) aims its forward toward particle i, with HandlePivot.forward as
          // up.
          Vector3 axis = (this.m_chains[cId].m_particles[i - 1].m_currentPosition - this.m_chains[cId].m_particles[i].m_currentPosition).normalized;
          this.m_chains[cId].m_meshChain[i].position = this.m_chains[cId].m_particles[i - 1].m_currentPosition;
          this.m_chains[cId].m_meshChain[i].rotation = Quaternion.LookRotation(-axis, this.HandlePivot.forward);
          if (i % 2 == 0)
          {
            this.m_chains[cId].m_meshChain[i].transform.Rotate(Vector3.forward, 90);
          }
        }
      }
    }

    private void RenderSimulation()
    {
      this.RenderParticles();
      this.RenderContraints();
    }

    private void RenderParticles()
    {
      Gizmos.color = Color.black;
      Vector3 boundingBox = new Vector3(0.04f, 0.04f, 0.04f);
      for (int cId = 0; cId < this.NumberOfChains; cId++)
      {
        for (int i = 0; i < this.m_chains[cId].m_particles.Length; i++)
        {
          Gizmos.DrawCube(this.m_chains[cId].m_particles[i].m_currentPosition, boundingBox);
        }
      }
    }

    private void RenderContraints()
    {
      Gizmos.color = Color.red;
      for (int cId = 0; cId < this.NumberOfChains; cId++)
      {
        for (int i = 1; i < this.m_chains[cId].m_particles.Length; i++)
        {
          Gizmos.DrawLine(this.m_chains[cId].m_particles[i].m_currentPosition, this.m_chains[cId].m_particles[this.m_chains[cId].m_particles[i].m_constraint.m_otherParticleIndex].m_currentPosition);
        }

        Gizmos.DrawWireSphere(this.m_chains[cId].m_particles[this.m_chains[cId].m_particles.Length - 1].m_currentPosition, 0.04f);
      }
    }

    /// <summary>
    /// The first particle's m_constraint is never read, because every constraint loop starts at
    /// index 1.
    /// </summary>
    private class VerletParticle
    {
      public Vector3 m_currentPosition;

      public Vector3 m_previousPosition;

      public Vector3 m_force;

      public float m_inverseMass;

      public VerletParticleConstraint m_constraint = new VerletParticleConstraint();
    }

    private class VerletParticleConstraint
    {
      public float m_restLength;

      public int m_otherParticleIndex;
    }

    /// <summary>
    /// m_meshChain and m_particles are parallel arrays of equal length: index 0 is the handle and
    /// the last entry is the ball.
    /// </summary>
    private class Chain
    {
      public Transform[] m_meshChain;

      public VerletParticle[] m_particles;
    }
  }
}
