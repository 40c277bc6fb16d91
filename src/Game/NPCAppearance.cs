/*
 * The look of a character built from pieces: body type (race) and gender, head, hair and facial
 * hair models, skin and nude overrides, the colours of skin, hair, eyes and clothes, and which
 * equipment slots show their items. Changing any of it regenerates the appearance; the colours
 * are applied as tints. Models come from the character art folders by gender, race and subrace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    public class NPCAppearance : BaseAppearance
    {
        public static new readonly Guid TypeID = new Guid("d4f1a7b3-9c2e-4e85-b0d6-6a3f2c8e1b97");
        public new const int SaveVersion = 2;

        public Gender gender;
        public Race RacialBodyType;
        public AppearancePiece headAppearance = new AppearancePiece();
        public AppearancePiece hairAppearance = new AppearancePiece();
        public AppearancePiece facialHairAppearance = new AppearancePiece();
        public bool hasHead = true;
        public bool hasHair = true;
        public bool hasFacialHair;
        public string skinOverride = string.Empty;
        public string skinPathOverride = string.Empty;
        public string nudeModelOverride = string.Empty;
        public string nudeAppearanceOverride = string.Empty;
        public Color skinColor = Color.white;
        public Color skinColor2 = Color.white;
        public Color hairColor = Color.white;
        public Color hairColor2 = Color.white;
        public Color eyeColor = Color.white;
        public Color primaryColor = Color.white;
        public Color secondaryColor = Color.white;

        /// <summary>The layer the generated model is put on (the paperdoll uses its own).</summary>
        public int CharacterLayer;

        /// <summary>Raised with the slot whose visibility changed.</summary>
        public OnyxEvent<EquipmentSlot> OnSlotVisibilityChanged = new OnyxEvent<EquipmentSlot>();

        private readonly HashSet<EquipmentSlot> m_hiddenSlots = new HashSet<EquipmentSlot>();

        public static string GetRaceSubfolder(Race race) { return race.ToString(); }

        public static string GetHeadSubRaceFolder(Subrace subrace) { return subrace.ToString(); }

        public AppearancePiece GetAppearancePiece(UICharacterCreationAppearanceSetter.AppearanceType type)
        {
            switch (type)
            {
                case UICharacterCreationAppearanceSetter.AppearanceType.Hair: return hairAppearance;
                case UICharacterCreationAppearanceSetter.AppearanceType.FacialHair: return facialHairAppearance;
                default: return headAppearance;
            }
        }

        /// <summary>Sets the model of a piece from loaded visual data: the path it was loaded from.</summary>
        public void SetVisualData(UICharacterCreationAppearanceSetter.AppearanceType type, CharacterModelVisualData data)
        {
            SetVisualData(type, data != null ? data.name : null);
        }

        /// <summary>Sets the model of a piece, by its visual data's file path, and regenerates.</summary>
        public void SetVisualData(UICharacterCreationAppearanceSetter.AppearanceType type, string modelPath)
        {
            AppearancePiece piece = GetAppearancePiece(type);
            AppearancePieceType pieceType = type == UICharacterCreationAppearanceSetter.AppearanceType.Hair ? AppearancePieceType.Hair
                : type == UICharacterCreationAppearanceSetter.AppearanceType.FacialHair ? AppearancePieceType.FacialHair : AppearancePieceType.Head;
            AppearancePiece replacement = new AppearancePiece(piece, pieceType);
            // The piece takes its model path only from data, so it is given one as data.
            replacement.Parse(new JsonTextReader(new StringReader("{\"ModelVisualDataPath\":" + JsonConvert.ToString(modelPath ?? string.Empty) + "}")));
            bool has = !string.IsNullOrEmpty(modelPath);
            switch (type)
            {
                case UICharacterCreationAppearanceSetter.AppearanceType.Hair: hairAppearance = replacement; hasHair = has; break;
                case UICharacterCreationAppearanceSetter.AppearanceType.FacialHair: facialHairAppearance = replacement; hasFacialHair = has; break;
                default: headAppearance = replacement; hasHead = has; break;
            }
            Regenerate();
        }

        public Color GetColor(CharacterColorType type)
        {
            switch (type)
            {
                case CharacterColorType.Skin: return skinColor;
                case CharacterColorType.Skin2: return skinColor2;
                case CharacterColorType.Hair: return hairColor;
                case CharacterColorType.Hair2: return hairColor2;
                case CharacterColorType.Eye: return eyeColor;
                case CharacterColorType.Major: return primaryColor;
                default: return secondaryColor;
            }
        }

        public void SetColor(CharacterColorType type, Color color)
        {
            switch (type)
            {
                case CharacterColorType.Skin: skinColor = color; break;
                case CharacterColorType.Skin2: skinColor2 = color; break;
                case CharacterColorType.Hair: hairColor = color; break;
                case CharacterColorType.Hair2: hairColor2 = color; break;
                case CharacterColorType.Eye: eyeColor = color; break;
                case CharacterColorType.Major: primaryColor = color; break;
                default: secondaryColor = color; break;
            }
        }

        public bool GetSlotVisibility(EquipmentSlot slot) { return !m_hiddenSlots.Contains(slot); }

        public void SetSlotVisibility(EquipmentSlot slot, bool visible)
        {
            bool changed = visible ? m_hiddenSlots.Remove(slot) : m_hiddenSlots.Add(slot);
            if (changed) OnSlotVisibilityChanged.Trigger(slot);
        }

        /// <summary>Sets the tint colours on the renderers of the generated model.</summary>
        public IEnumerator ApplyTints()
        {
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                Material material = renderer.sharedMaterial;
                if (material == null) continue;
                material.SetColor("_SkinColor", skinColor);
                material.SetColor("_HairColor", hairColor);
                material.SetColor("_EyeColor", eyeColor);
                material.SetColor("_PrimaryColor", primaryColor);
                material.SetColor("_SecondaryColor", secondaryColor);
                yield return null;
            }
        }

        /// <summary>Builds the model from the pieces: puts it on its layer and tints it.</summary>
        public IEnumerator GenerateRoutine()
        {
            if (CharacterLayer != 0)
                foreach (Transform child in GetComponentsInChildren<Transform>(true)) child.gameObject.layer = CharacterLayer;
            IEnumerator tints = ApplyTints();
            while (tints.MoveNext()) yield return tints.Current;
        }

        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return SaveVersion; }

        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
            PersistentUtils.WriteInt(writer, (int)gender);
            PersistentUtils.WriteInt(writer, (int)RacialBodyType);
            foreach (Color c in new[] { skinColor, skinColor2, hairColor, hairColor2, eyeColor, primaryColor, secondaryColor }) PersistentUtils.WriteColor(writer, c);
        }

        public override void Load(BinaryReader reader, int version)
        {
            base.Load(reader, PersistentUtils.ReadInt(reader));
            gender = (Gender)PersistentUtils.ReadInt(reader);
            RacialBodyType = (Race)PersistentUtils.ReadInt(reader);
            skinColor = PersistentUtils.ReadColor(reader);
            skinColor2 = PersistentUtils.ReadColor(reader);
            hairColor = PersistentUtils.ReadColor(reader);
            hairColor2 = PersistentUtils.ReadColor(reader);
            eyeColor = PersistentUtils.ReadColor(reader);
            primaryColor = PersistentUtils.ReadColor(reader);
            secondaryColor = PersistentUtils.ReadColor(reader);
        }
    }
}
