/*
 * Resolves Unity layer names to layer numbers and bit masks, and reassigns layers over GameObject
 * hierarchies. The static constructor looks up a fixed set of names once and stores the results in
 * an array whose slots follow the private LayerName enum, and the index and mask properties read
 * from that array. FindLayerValue also memoizes every lookup in a dictionary, so each name reaches
 * LayerMask.NameToLayer at most once. A layer missing from the project logs an error and is
 * treated as layer 0.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LayerUtility
{
	/// <summary>
	/// These strings must match the layer names set up in the project exactly, since they are
	/// passed to LayerMask.NameToLayer.
	/// </summary>
	public const string DefaultLayerName = "Default";

    public const string IgnoreRaycastLayerName = "Ignore Raycast";

    public const string TransparentFX = "TransparentFX";

    public const string BackgroundLayerName = "Background";

    public const string WalkableLayerName = "Walkable";

    public const string WallLayerName = "Wall";

    public const string CollidableLayerName = "Collidable";

    public const string DynamicsLayerName = "Dynamics";

	public const string DynamicsNoShadowLayerName = "Dynamics No Shadow";

    public const string PostLayerName = "Post";

    public const string DoorsLayerName = "Doors";

    public const string AnchorPointsLayerName = "AnchorPoints";

    public const string CharacterLayerName = "Character";

    public const string InGameUILayerName = "InGameUI";

	public const string PaperdollLayerName = "Paperdoll";

	public const string PaperdollTransparentFXLayerName = "PaperdollTransparentFX";

	public const string PaperdollPostLayerName = "PaperdollPost";

    public const string NGUILayerName = "NGUI";

    public const string FlyingLayerName = "Fly";

    public const string ForegroundLayerName = "Foreground";

    public const string BackgroundParallaxLayerName = "BackgroundParallax";

    public const string TransparentFXLayerName = "TransparentFX";

    public const string FloorPlaneLayerName = "FloorPlane";

	/// <summary>
	/// Slot i holds the layer number for LayerName value i; the size 20 equals LayerName.Count.
	/// </summary>
	private static int[] CachedLayerValues = new int[20];

    /// <summary>
    /// Memo from name to layer number. It also holds the 0 stored for a missing layer, so that
    /// layer's error is logged only once.
    /// </summary>
    private static Dictionary<string, int> m_layerValues = new Dictionary<string, int>();
	
	/// <summary>
	/// Static field initializers run before this body, so m_layerValues already exists when
	/// FindLayerValue is called here.
	/// </summary>
	static LayerUtility()
	{
		CachedLayerValues[0] = FindLayerValue(DefaultLayerName);
		CachedLayerValues[1] = FindLayerValue(BackgroundLayerName);
		CachedLayerValues[2] = FindLayerValue(WalkableLayerName);
		CachedLayerValues[3] = FindLayerValue(CollidableLayerName);
		CachedLayerValues[4] = FindLayerValue(DynamicsLayerName);
		CachedLayerValues[5] = FindLayerValue(DynamicsNoShadowLayerName);
		CachedLayerValues[6] = FindLayerValue(PostLayerName);
		CachedLayerValues[7] = FindLayerValue(DoorsLayerName);
		CachedLayerValues[8] = FindLayerValue(AnchorPointsLayerName);
		CachedLayerValues[9] = FindLayerValue(CharacterLayerName);
		CachedLayerValues[10] = FindLayerValue(InGameUILayerName);
		CachedLayerValues[11] = FindLayerValue(PaperdollLayerName);
		// Slots 12 and 13 are filled out of textual order, but each still matches its LayerName
		// value.
		CachedLayerValues[13] = FindLayerValue(PaperdollPostLayerName);
		CachedLayerValues[12] = FindLayerValue(PaperdollTransparentFXLayerName);
		CachedLayerValues[14] = FindLayerValue(NGUILayerName);
		CachedLayerValues[15] = FindLayerValue(FlyingLayerName);
		CachedLayerValues[16] = FindLayerValue(ForegroundLayerName);
		CachedLayerValues[17] = FindLayerValue(BackgroundParallaxLayerName);
		CachedLayerValues[18] = FindLayerValue(TransparentFXLayerName);
		CachedLayerValues[19] = FindLayerValue(FloorPlaneLayerName);

    }
	
	/// <summary>
	/// Each index property returns a layer number, not a mask; shift it with 1 &lt;&lt; to build a
	/// mask.
	/// </summary>
	public static int DefaultLayerIndex
	{
		get
		{
			return CachedLayerValues[0];
		}
	}

    public static int TransparentFXLayerIndex
    {
        get
        {
            return CachedLayerValues[18];
        }
    }

    public static int InGameUILayerIndex
    {
        get
        {
            return CachedLayerValues[10];
        }
    }

    public static int ForegroundLayerIndex
    {
        get
        {
            return CachedLayerValues[16];
        }
    }

    public static int DynamicsLayerIndex
    {
        get
        {
            return CachedLayerValues[4];
        }
    }

    public static int PostLayerIndex
    {
        get
        {
            return CachedLayerValues[6];
        }
    }

    public static int DynamicsNoShadowLayerIndex
    {
        get
        {
            return CachedLayerValues[5];
        }
    }

    public static int BackgroundLayerIndex
    {
        get
        {
            return CachedLayerValues[1];
        }
    }

    public static int BackgroundParallaxLayerIndex
    {
        get
        {
            return CachedLayerValues[17];
        }
    }

	public static int PaperdollLayerIndex
	{
		get
		{
			return CachedLayerValues[11];
		}
	}

	public static int PaperdollPostLayerIndex
	{
		get
		{
			return CachedLayerValues[13];
		}
	}

	public static int PaperdollTransparentFXLayerIndex
	{
		get
		{
			return CachedLayerValues[12];
		}
	}

    public static int NGUILayerIndex
    {
        get
        {
            return CachedLayerValues[14];
        }
    }
	
	/// <summary>
	/// The mask has only the bit of the layer set. For example, Walkable on layer 9 gives 1
	/// &lt;&lt; 9 = 512.
	/// </summary>
	public static int WalkableLayersMask
	{
		get
		{
			return 1 << CachedLayerValues[(int)LayerName.Walkable];
		}
	}

    public static int FlyingLayerMask
    {
        get
        {
            return 1 << CachedLayerValues[(int)LayerName.Flying];
        }
    }

    /// <summary>
    /// ORs the two single-bit masks; if both names resolve to the same layer, the result has one
    /// bit.
    /// </summary>
    public static int WalkOrFlyLayerMask
    {
        get
        {
            return WalkableLayersMask | FlyingLayerMask;
        }
    }

    public static int FloorPlaneLayerMask
    {
        get
        {
            return 1 << CachedLayerValues[(int)LayerName.FloorPlane];
        }
    }

    /// <summary>
    /// Checks the memo first and only then asks Unity, whose NameToLayer returns -1 for an unknown
    /// name.
    /// </summary>
    public static int FindLayerValue(string layerName)
    {
        int result;
        if (m_layerValues.TryGetValue(layerName, out result))
        {
            return result;
        }
        result = LayerMask.NameToLayer(layerName);
        if (result == -1)
        {
            Debug.LogError("Cannot find layer: '" + layerName + "'. Please add missing layer and reimport!");
            // Falls back to 0, so a mask built from this value is 1 << 0 rather than a shift by
            // -1.
            result = 0;
        }
        m_layerValues[layerName] = result;
        return result;
    }

    /// <summary>
    /// Goes through the memo, so repeated calls do not call NameToLayer again.
    /// </summary>
    public static int FindLayerMask(string layerName)
    {
        return 1 << LayerUtility.FindLayerValue(layerName);
    }

    /// <summary>
    /// Depth-first over every descendant, setting the parent before its children.
    /// </summary>
    public static void SetLayerRecursive(this GameObject obj, int layer)
    {
        obj.layer = layer;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            LayerUtility.SetLayerRecursive(obj.transform.GetChild(i).gameObject, layer);
        }
    }

    public static void SetLayerRecursiveIfDefault(GameObject obj, int layer)
    {
        // Compares against 0, the numeric value of LayerName.Default, not against the cached
        // Default slot.
        if (obj.layer == (int)LayerName.Default)
        {
            obj.layer = layer;
        }
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            LayerUtility.SetLayerRecursiveIfDefault(obj.transform.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// Objects already on currentLayerCheck keep their layer, but the recursion still visits their
    /// children.
    /// </summary>
    public static void SetLayerRecursiveExceptLayer(GameObject obj, int layer, int currentLayerCheck)
    {
        if (obj.layer != currentLayerCheck)
        {
            obj.layer = layer;
        }
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            LayerUtility.SetLayerRecursiveExceptLayer(obj.transform.GetChild(i).gameObject, layer, currentLayerCheck);
        }
    }
	
	/// <summary>
	/// The order here fixes each name's slot in CachedLayerValues; Count is the slot total, 20.
	/// </summary>
	private enum LayerName
	{
		Default,
		BackgroundLayer,
		Walkable,
		Collidable,
		Dynamics,
		DynamicsNoShadow,
		Post,
		Doors,
		AnchorPoints,
		CharacterLayer,
		InGameUI,
		Paperdoll,
		PaperdollTransparentFX,
		PaperdollPost,
		NGUI,
		Flying,
		Foreground,
		BackgroundParallax,
		TransparentFX,
		FloorPlane,
		Count
	}
}
