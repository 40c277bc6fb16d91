/*
 * Tracks how many times an AI action has been used and whether it is still cooling down, measured
 * against TacticalModeManager's EffectTime. Init resets the counters and sets the limits, and
 * BeginCooldown records each use.
 */
using Onyx;

namespace Game.AI
{
public class ActionCooldown
{
	public ActionCooldown()
	{
	}

	public bool HasUsesLeft
	{
		get
		{
			// A maxUses of zero or less means there is no limit on uses.
			return m_maxUses <= 0 || m_useCount < m_maxUses;
		}
	}

	public bool InCooldown
	{
		get
		{
			// Example: cooldown 5, last use at 10, current time 13 gives 3 < 5, so it is in
			// cooldown. After Reset the last use time is 0, so the action is never in cooldown
			// until it is used again.
			return m_cooldownTime > float.Epsilon && m_lastUseTime > float.Epsilon && (CurrentTime - m_lastUseTime < m_cooldownTime);
		}
	}

	public int UseCount
	{
		get
		{
			return m_useCount;
		}
	}

	public void Init(int maxUses, float cooldownTime)
	{
		Reset();

		m_maxUses = maxUses;
		m_cooldownTime = cooldownTime;
	}

	public void Reset()
	{
		m_useCount = 0;
		m_lastUseTime = 0.0f;
	}

	public void BeginCooldown()
	{
		m_lastUseTime = CurrentTime;
		m_useCount += 1;
	}

	static private float CurrentTime
	{
		get
		{
			return SingletonBehavior<TacticalModeManager>.Instance.EffectTime;
		}
	}

	private int m_maxUses;
	private float m_cooldownTime;
	private int m_useCount;
	private float m_lastUseTime;
}

}
