/*
 * The chanter's trait: the phrases the character knows (those learnt at level 1 kept apart, as a
 * respec keeps them) and whether it is chanting, that is whether one of its chants is active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game.GameData;
using Onyx;

namespace Game
{
    /// <summary>
    /// PhrasesKnownLevel1 stays a subset of PhrasesKnown as long as phrases are added and removed
    /// through these methods.
    /// </summary>
    public class ChanterTrait : GenericAbility
    {
        public static new readonly Guid TypeID = new Guid("48d3b6f0-9c1e-4a72-8e05-b7f2c4a19d63");

        public List<PhraseGameData> PhrasesKnown = new List<PhraseGameData>();
        public List<PhraseGameData> PhrasesKnownLevel1 = new List<PhraseGameData>();

        public int PhraseCount { get { return PhrasesKnown.Count; } }

        /// <summary>
        /// Null and duplicate phrases are ignored. A phrase learnt at level 1 or below goes into
        /// both lists, while one learnt at level 3 goes only into PhrasesKnown.
        /// </summary>
        public void AddKnownPhrase(PhraseGameData phrase, int characterLevel)
        {
            if (phrase == null || PhrasesKnown.Contains(phrase)) return;
            PhrasesKnown.Add(phrase);
            if (characterLevel <= 1) PhrasesKnownLevel1.Add(phrase);
        }

        /// <summary>
        /// Removes the phrase from both lists, but the result reports only whether it was in
        /// PhrasesKnown.
        /// </summary>
        public bool RemoveKnownPhrase(PhraseGameData phrase)
        {
            PhrasesKnownLevel1.Remove(phrase);
            return PhrasesKnown.Remove(phrase);
        }

        /// <summary>
        /// An object that is not a PhraseGameData is looked up as null, which AddKnownPhrase and
        /// ReadPhrases never add.
        /// </summary>
        public bool HasKnownPhrase(GameDataObject phrase) { return PhrasesKnown.Contains(phrase as PhraseGameData); }

        /// <summary>Forgets the phrases; a respec keeps those learnt at level 1.</summary>
        public void ClearKnownPhrases(bool respec)
        {
            // After a respec, PhrasesKnown holds exactly the level-1 phrases; without one, both
            // lists end up empty.
            PhrasesKnown.Clear();
            if (respec) PhrasesKnown.AddRange(PhrasesKnownLevel1);
            else PhrasesKnownLevel1.Clear();
        }

        /// <summary>
        /// Returns the live lists, not copies, so changes made by callers change the trait.
        /// </summary>
        public List<PhraseGameData> GetKnownPhrases() { return PhrasesKnown; }
        public List<PhraseGameData> GetKnownPhrasesLevel1() { return PhrasesKnownLevel1; }

        public bool IsChanting()
        {
            // Chanting is read from the owner's chants, so this is false when there is no owner or
            // it has no CharacterStats.
            CharacterStats stats = Owner != null ? Owner.GetComponent<CharacterStats>() : null;
            if (stats == null) return false;
            foreach (Chant chant in stats.AbilityList.FindAbilitiesByType<Chant>()) if (chant.IsActive) return true;
            return false;
        }

        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return 2; }

        /// <summary>
        /// Layout: base save version, base data, then each list as a count followed by that many
        /// guids. Load must read these in the same order.
        /// </summary>
        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
            WritePhrases(writer, PhrasesKnown);
            WritePhrases(writer, PhrasesKnownLevel1);
        }

        public override void Load(BinaryReader reader, int version)
        {
            base.Load(reader, PersistentUtils.ReadInt(reader));
            ReadPhrases(reader, PhrasesKnown);
            ReadPhrases(reader, PhrasesKnownLevel1);
        }

        private static void WritePhrases(BinaryWriter writer, List<PhraseGameData> phrases)
        {
            PersistentUtils.WriteInt(writer, phrases.Count);
            foreach (PhraseGameData phrase in phrases) PersistentUtils.WriteGuid(writer, phrase.ID);
        }

        /// <summary>
        /// Clears the list first so loading replaces it. Every guid is read to keep the stream
        /// aligned, but ids that do not resolve are dropped, so the list can come back shorter than
        /// the count written.
        /// </summary>
        private static void ReadPhrases(BinaryReader reader, List<PhraseGameData> phrases)
        {
            phrases.Clear();
            for (int i = PersistentUtils.ReadInt(reader); i > 0; i--)
            {
                PhraseGameData phrase = ResourceManager.GetGameDataObject<PhraseGameData>(PersistentUtils.ReadGuid(reader));
                if (phrase != null) phrases.Add(phrase);
            }
        }
    }
}
