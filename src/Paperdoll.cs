/*
 * The paperdoll: a copy of a party member shown turning on a stage in the inventory, character
 * sheet and character creation, seen by its own camera and drawn into its own render targets. The
 * copy lives on the paperdoll layer, apart from the world. One paperdoll (Instance) shows one
 * character at a time (ActivePaperdollCharacter); the player turns it by dragging.
 */
using Game;
using Onyx;
using UnityEngine;

public class Paperdoll : MonoBehaviour
{
    public static Paperdoll Instance { get; private set; }
    public static Camera s_Camera;
    public static PaperdollCharacter ActivePaperdollCharacter { get; private set; }
    public static CharacterModelVisualData AppearanceOverride;
    public static float Angle { get; private set; }
    public static RenderTexture RenderImage { get; private set; }
    public static RenderTargets RenderTargets { get; private set; }
    public static Bounds RenderBounds = new Bounds(Vector3.zero, new Vector3(2f, 2.5f, 2f));

    /// <summary>Where the stage stands, far from any map.</summary>
    public static readonly Vector3 StagePosition = new Vector3(0f, -1000f, 0f);

    public bool ZoomIn;
    public float Time;

    private static Rect s_renderSize = new Rect(0f, 0f, 512f, 512f);

    private void Update() { Time += UnityEngine.Time.deltaTime; }

    private static void EnsureStage()
    {
        if (Instance != null) return;
        GameObject stage = new GameObject("Paperdoll");
        stage.transform.position = StagePosition;
        DontDestroyOnLoad(stage);
        Instance = stage.AddComponent<Paperdoll>();
        GameObject cameraObject = new GameObject("Paperdoll Camera");
        cameraObject.transform.parent = stage.transform;
        s_Camera = cameraObject.AddComponent<Camera>();
        s_Camera.enabled = false;
        SetRenderSize(s_renderSize);
    }

    private static void CreateCamera(Vector3 offset)
    {
        EnsureStage();
        s_Camera.transform.position = StagePosition + offset;
        s_Camera.transform.LookAt(StagePosition + Vector3.up);
        s_Camera.enabled = true;
    }

    public static void CreateCameraInventory() { CreateCamera(new Vector3(0f, 1.2f, 3.5f)); }
    public static void CreateCameraCharacterCreation() { CreateCamera(new Vector3(0f, 1.2f, 3f)); }
    public static void CreateCameraLevelUp() { CreateCamera(new Vector3(0f, 1.2f, 3f)); }
    public static void CreateCameraRecruitment() { CreateCamera(new Vector3(0f, 1.2f, 3f)); }

    public static void DisableCamera() { if (s_Camera != null) s_Camera.enabled = false; }

    public static void SetRenderSize(Rect size)
    {
        s_renderSize = size;
        RenderTexture texture = new RenderTexture(Mathf.Max(1, (int)size.width), Mathf.Max(1, (int)size.height), 24);
        RenderImage = texture;
        if (s_Camera != null) s_Camera.targetTexture = texture;
    }

    /// <summary>Makes the paperdoll copy of a character, hidden until it is shown.</summary>
    public static PaperdollCharacter CreatePaperdollCharacter(GameObject source)
    {
        EnsureStage();
        GameObject copy = new GameObject(source.name + " (Paperdoll)");
        copy.SetActive(false);
        copy.transform.parent = Instance.transform;
        copy.transform.position = StagePosition;
        // The copy carries the parts that its appearance is rebuilt from: the appearance, the stats, the equipment, the bone mapper and
        // the animation controller that plays its equip animation.
        copy.AddComponent<NPCAppearance>();
        copy.AddComponent<CharacterStatsMutable>();
        copy.AddComponent<Equipment>();
        copy.AddComponent<Game.GameData.AnimationBoneMapper>();
        copy.AddComponent<AnimationController>();
        SetPaperdollLayer(copy, true);
        PaperdollCharacter character = copy.AddComponent<PaperdollCharacter>();
        character.Register(source);
        return character;
    }

    public static void LoadOrCreatePaperDoll(GameObject source)
    {
        PartyMember member = source != null ? source.GetComponent<PartyMember>() : null;
        SetPaperdollCharacter(member != null && member.PaperdollCharacter != null ? member.PaperdollCharacter : CreatePaperdollCharacter(source));
    }

    public static void SetPaperdollCharacter(PaperdollCharacter character)
    {
        if (ActivePaperdollCharacter != null && ActivePaperdollCharacter != character) ActivePaperdollCharacter.gameObject.SetActive(false);
        ActivePaperdollCharacter = character;
        if (character != null)
        {
            character.gameObject.SetActive(true);
            LookAt(Angle);
        }
    }

    public static bool IsObjectPaperdoll(GameObject obj)
    {
        return obj != null && (obj.layer == LayerUtility.PaperdollLayerIndex || obj.GetComponent<PaperdollCharacter>() != null);
    }

    public static void SetPaperdollLayer(GameObject obj, bool recursive)
    {
        if (obj == null) return;
        obj.layer = LayerUtility.PaperdollLayerIndex;
        if (!recursive) return;
        foreach (Transform child in obj.transform) SetPaperdollLayer(child.gameObject, true);
    }

    public static void Rotate(float turns) { LookAt(Angle + turns * 360f); }

    public static void LookAt(float angle)
    {
        Angle = Mathf.Repeat(angle, 360f);
        if (ActivePaperdollCharacter != null) ActivePaperdollCharacter.transform.rotation = Quaternion.Euler(0f, Angle, 0f);
    }

    /// <summary>A change of form has ended: the paperdoll shows the character's own model again.</summary>
    public static void HandleAlternateModelDisable()
    {
        AppearanceOverride = null;
        if (ActivePaperdollCharacter != null) ActivePaperdollCharacter.HandleAlternateModelDisable();
    }
}
