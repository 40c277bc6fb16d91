/*
 * One phrase of a chant as it is sung: the phrase data and the chant that sings it. Its effects
 * last as long as the phrase is recited (its Duration), so they overlap with the next phrase's.
 */
using System;
using System.IO;
using Game.GameData;
using Onyx;

namespace Game
{
    public class Phrase : GenericAbility
    {
        public static new readonly Guid TypeID = new Guid("c61f4e08-3a9d-4b27-91e5-7f0b2d6c8a13");

        /// <summary>Seconds a phrase takes to recite when its data gives none.</summary>
        public const float DefaultDuration = 6f;

        public PhraseGameData PhraseData { get; private set; }
        public Chant ParentChant { get; private set; }
        public float Duration = DefaultDuration;

        public void Initialize(PhraseGameData data, Chant chant)
        {
            PhraseData = data;
            ParentChant = chant;
            Owner = chant != null ? chant.Owner : null;
        }

        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return 1; }

        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
            PersistentUtils.WriteGuid(writer, PhraseData != null ? PhraseData.ID : Guid.Empty);
        }

        public override void Load(BinaryReader reader, int version)
        {
            base.Load(reader, PersistentUtils.ReadInt(reader));
            Guid id = PersistentUtils.ReadGuid(reader);
            PhraseData = id == Guid.Empty ? null : ResourceManager.GetGameDataObject<PhraseGameData>(id);
        }
    }
}
