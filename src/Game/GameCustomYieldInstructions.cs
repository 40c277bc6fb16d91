/*
 * Unity coroutine yield instructions: Unity reads keepWaiting once per frame, and the coroutine
 * resumes on the first check that returns false. The timed ones fix their deadline at
 * construction. The others read game state at each check, so a condition already met resumes at
 * the first check.
 */
using UnityEngine;
using Game;

namespace Game
{
    public class CustomWaitForSeconds : CustomYieldInstruction
    {
        float m_endTime;

        public CustomWaitForSeconds(float seconds)
        {
            // Uses scaled Time.time, so time scale stretches the wait. At Time.time 10 with
            // seconds 2, it resumes at the first check at or after 12.
            m_endTime = Time.time + seconds;
        }

        public override bool keepWaiting
        {
            get { return Time.time < m_endTime; }
        }
    }
}


namespace Game
{
	/// <summary>
	/// Custom advanced instruction that waits until a character is in a idle state.
    /// Currently only works if the behavior script uses an IdleState.
	/// </summary>
	public class WaitForCharacterIdle : CustomYieldInstruction
	{
		AIController m_aiController;

		/// <summary>
		/// Constructs a <see cref="WaitForCharacterIdle"/> yield instruction.
		/// </summary>
		/// <param name="character">The character.</param>
		public WaitForCharacterIdle(GameObject character)
		{
			// The controller is read once here, so the character must carry an AIController when
			// the instruction is built.
			m_aiController = character.GetComponent<AIController>();
		}

		public override bool keepWaiting
		{
			// The is test also accepts types derived from AI.IdleState.
			get { return !(m_aiController.BehaviorStack.CurrentBehavior.CurrentState is AI.IdleState); }
		}
	}
}

namespace Game
{
    /// <summary>
    /// Custom advanced instruction that waits until a combat event has ended..
    /// </summary>
    public class WaitForCombatEnd : CustomYieldInstruction
	{
		/// <summary>
		/// Constructs a <see cref="WaitForCombatEnd"/> yield instruction.
		/// </summary>
		public WaitForCombatEnd()
		{
		}

		public override bool keepWaiting
		{
			// If combat has already ended when this is built, the coroutine resumes at the first
			// check.
			get { return GameState.InCombat; }
		}
    }
}


namespace Game
{
    /// <summary>
    /// Custom advanced instruction that waits until a combat event has started.
    /// </summary>
    public class WaitForCombatStart : CustomYieldInstruction
	{
        /// <summary>
        /// Constructs a <see cref="WaitForCombatStart"/> yield instruction.
        /// </summary>
        public WaitForCombatStart()
		{
		}

		public override bool keepWaiting
		{
			get { return !GameState.InCombat; }
		}
    }
}

namespace Game
{
    /// <summary>
    /// Custom advanced instruction that waits until a cutscene has completed.
    /// </summary>
    public class WaitForCutscene : CustomYieldInstruction
	{
        /// <summary>
        /// Constructs a <see cref="WaitForCutscene"/> yield instruction.
        /// </summary>
        public WaitForCutscene()
		{
		}

		public override bool keepWaiting
		{
			get { return Cutscene.CutsceneActive; }
		}
    }
}

namespace Onyx
{
	/// <summary>
	/// Custom advanced instruction that waits for a specified number of frames.
	/// </summary>
	public class WaitForFrames : CustomYieldInstruction
	{
		int m_untilFrame;

		/// <summary>
		/// Constructs a <see cref="WaitForFrames"/> yield instruction.
		/// </summary>
		/// <param name="totalFrames">The number of frames to wait before continuing execution.</param>
		public WaitForFrames(int totalFrames = 1)
		{
			// At frame 100 with totalFrames 3, it resumes once frameCount reaches 103; zero or a
			// negative count resumes at the first check.
			m_untilFrame = Time.frameCount + totalFrames;
		}

		public override bool keepWaiting
		{
			get { return Time.frameCount < m_untilFrame; }
		}
	}
}

namespace Game
{
    /// <summary>
    /// Custom advanced instruction that waits until a scene has loaded as detected by the GameState.IsLoading property.
    /// </summary>
    public class WaitForSceneLoad : CustomYieldInstruction
	{
        /// <summary>
        /// Constructs a <see cref="WaitForSceneLoad"/> yield instruction.
        /// </summary>
        public WaitForSceneLoad()
		{
		}

		public override bool keepWaiting
		{
			// It waits only while IsLoading is true, so yielding before a load has begun returns
			// at once.
			get { return GameState.IsLoading; }
		}
	}
}
