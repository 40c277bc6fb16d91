/*
 * A chant: phrases sung one after another, over and over, while the chant is active. Each phrase
 * is recited for its duration and puts its status effects on the chanter and the friends around
 * it (within ChantRadius). A new chant is empty until phrases are set on it; after one is
 * cancelled the chanter waits out DelayTimer before singing again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Chant : GenericAbility
    {
        public static new readonly Guid TypeID = new Guid("e2b87a41-6d0c-4f95-b3e8-25a9c7d1f06b");

        /// <summary>Metres around the chanter that its phrases reach.</summary>
        public const float ChantRadius = 5f;

        public List<Phrase> CurrentPhrases = new List<Phrase>();
        public float DelayTimer;
        /// <summary>Place of the chant among the chanter's chants on the ability bar.</summary>
        public int UiIndex;

        private int m_phraseIndex;
        private float m_phraseTimeLeft;

        protected override void UpdateImpl()
        {
            float dt = Time.deltaTime;
            if (DelayTimer > 0f) DelayTimer = Mathf.Max(0f, DelayTimer - dt);
            if (!IsActive || CurrentPhrases.Count == 0 || DelayTimer > 0f)
            {
                m_phraseIndex = 0;
                m_phraseTimeLeft = 0f;
                return;
            }
            m_phraseTimeLeft -= dt;
            if (m_phraseTimeLeft > 0f) return;
            Phrase phrase = CurrentPhrases[m_phraseIndex++ % CurrentPhrases.Count];
            m_phraseTimeLeft = phrase.Duration;
            Sing(phrase);
        }

        private void Sing(Phrase phrase)
        {
            if (phrase.PhraseData == null || Owner == null) return;
            Faction chanter = Owner.GetComponent<Faction>();
            foreach (Faction listener in Faction.ActiveFactionComponents)
            {
                if (listener == null || listener.CharacterStats == null) continue;
                bool friend = listener.gameObject == Owner || (chanter != null && chanter.IsFriendly(listener));
                if (!friend || Onyx.Math.Distance2D(Owner.transform.position, listener.transform.position) > ChantRadius) continue;
                foreach (StatusEffectGameData effect in phrase.PhraseData.PhraseComponent.StatusEffects)
                    listener.CharacterStats.StatusEffectManager.AddNewEffect(effect, phrase);
            }
        }

        public static Chant CreateEmptyChant(GameObject owner)
        {
            Chant chant = new Chant();
            chant.Owner = owner;
            return chant;
        }

        public void SetPhrases(IEnumerable<PhraseGameData> phrases)
        {
            CurrentPhrases.Clear();
            foreach (PhraseGameData data in phrases)
            {
                Phrase phrase = new Phrase();
                phrase.Initialize(data, this);
                CurrentPhrases.Add(phrase);
            }
        }

        /// <summary>The names of the chant's phrases, one to a line.</summary>
        public string GetPhraseList()
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < CurrentPhrases.Count; i++)
            {
                if (i > 0) text.AppendLine();
                PhraseGameData data = CurrentPhrases[i].PhraseData;
                text.Append(data != null ? data.PhraseComponent.GetDisplayName() : string.Empty);
            }
            return text.ToString();
        }

        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return 1; }

        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
            PersistentUtils.WriteInt(writer, UiIndex);
            PersistentUtils.WriteInt(writer, CurrentPhrases.Count);
            foreach (Phrase phrase in CurrentPhrases) PersistentUtils.WriteGuid(writer, phrase.PhraseData != null ? phrase.PhraseData.ID : Guid.Empty);
        }

        public override void Load(BinaryReader reader, int version)
        {
            base.Load(reader, PersistentUtils.ReadInt(reader));
            UiIndex = PersistentUtils.ReadInt(reader);
            int count = PersistentUtils.ReadInt(reader);
            List<PhraseGameData> phrases = new List<PhraseGameData>();
            for (int i = 0; i < count; i++) phrases.Add(ResourceManager.GetGameDataObject<PhraseGameData>(PersistentUtils.ReadGuid(reader)));
            SetPhrases(phrases);
        }
    }
}
