/*
 * Removes character objects either at once or after a countdown, and holds off the actual
 * destruction while combat runs. A positive fade time queues a FadingCharacter that OnyxUpdate
 * counts down each frame. When it reaches zero, the private overload deactivates the object,
 * cancels its AI threats, clears its status effects and notifies OnCharacterDestroyed. During
 * combat the object is queued and marked in persistence until OnCombatEnd destroys it; otherwise
 * ResourceManager destroys it after a fixed delay.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game
{
public class CharacterObjectManager : SingletonBehavior<CharacterObjectManager>
{
    #region -==- Fading Character Object -==-

    public class FadingCharacter
    {
        public GameObject Target;
        public float FadeTime;

        //==---------------------------------------------==//

        public bool IsTime { get { return FadeTime <= 0.0f; } }
		public void Init(GameObject target, float fadeTime)
		{
			this.Target = target;
			this.FadeTime = fadeTime;
		}

		/// <summary>
		/// IsTime becomes true once this reaches zero or below; at 60 frames per second a 1.0
		/// second fade takes about 60 frames.
		/// </summary>
		public void Update() { FadeTime -= Time.deltaTime; }

		public void Reset()
		{
			Target = null;
			FadeTime = 0.0f;
		}
    }
    #endregion


    /// <summary>
    /// Delay in seconds passed to ResourceManager.DestroyGameObject.
    /// </summary>
    private const float DestroyTime = 10F;

    public OnyxEvent<GameObject> OnCharacterDestroyed = new OnyxEvent<GameObject>();

    private List<GameObject> m_charactersToDestroy = new List<GameObject>();
    private List<FadingCharacter> m_fadingCharacters = new List<FadingCharacter>();
    //--------------------------------------------------------------

    protected override void OnyxAwake()
    {
        base.OnyxAwake();
        GameState.OnCombatEnd.Subscribe(OnCombatEnd);
    }

    protected override void OnyxDestroy()
    {
        base.OnyxDestroy();
        GameState.OnCombatEnd.UnsubscribeSafe(OnCombatEnd);
    }

    protected override void OnyxUpdate()
    {
        base.OnyxUpdate();

        // Iterating backwards lets RemoveAt drop the current entry without skipping the next one.
        for (int i = m_fadingCharacters.Count - 1; i >= 0; i--)
        {
            m_fadingCharacters[i].Update();
            if (m_fadingCharacters[i].IsTime)
            {
                // If the target was destroyed during the fade, Unity's null comparison makes
                // DestroyCharacter return without doing anything.
                DestroyCharacter(m_fadingCharacters[i].Target, 0.0f);
                m_fadingCharacters.RemoveAt(i);
            }
        }
    }

    public void DestroyCharacter(GameObject character, float fadeTime = 0.0f)
	{
		if(character == null)
		{
			return;
		}
		// A fade time of zero or less destroys the object at once.
		if(fadeTime > 0f)
		{
			var fadingCharacter = new CharacterObjectManager.FadingCharacter();
			fadingCharacter.Init(character, fadeTime);
			m_fadingCharacters.Add(fadingCharacter);
		}
		else
		{
			// With a single argument, this call binds to the private one-parameter overload
			// instead of calling this method again.
			DestroyCharacter(character);
		}
	}

    private void DestroyCharacter(GameObject character)
    {
        // --- Disable to stop visualization and re-enable renderers for persistence
        character.SetActive(false);

        AIController aiController = character.GetComponent<AIController>();
        if (aiController != null)
        {
            aiController.CancelAllThreats();
        }

        StatusEffectManager statusManager = character.GetComponent<StatusEffectManager>();
        if (statusManager != null)
        {
            // get rid of linked material changes!
            statusManager.ClearAllStatusEffects();
        }

        // queue for destruction ... delete after combat ends
        if (GameState.InCombat)
        {
            // A queued object that is destroyed elsewhere before combat ends is skipped by the
            // null check in OnCombatEnd.
            m_charactersToDestroy.Add(character);

            // Characters queued for death must be destroyed on save and reload in case combat has not ended
            Persistence persistence = character.GetComponent<Persistence>();
            if (persistence)
            {
                persistence.MarkForDestroy();
            }
        }
        else
        {
            DestroyCharacterObject(character);
        }

        // Listeners are notified right away, even when the actual destruction is deferred.
        OnCharacterDestroyed.Trigger(character);
    }

    public void OnCombatEnd()
    {
        for (int i = m_charactersToDestroy.Count - 1; i >= 0; i--)
        {
            if (m_charactersToDestroy[i] != null)
            {
                DestroyCharacterObject(m_charactersToDestroy[i]);
            }
        }

        m_charactersToDestroy.Clear();
    }

    private void DestroyCharacterObject(GameObject character)
    {
		ResourceManager.DestroyGameObject(character, DestroyTime);
    }
}
}
