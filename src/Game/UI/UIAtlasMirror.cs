/*
 * Copies the sprite list, coordinates and pixel size from an atlas to every target listed on its
 * UIAtlasMirror component and marks each target dirty. An atlas without the component is left
 * alone.
 */
using System.Reflection;
using UnityEngine;

namespace Game.UI
{
    [RequireComponent(typeof(UIAtlas))]
    public class UIAtlasMirror : MonoBehaviour
    {
        public UIAtlas[] TargetAtlases;

        public static void Mirror(UIAtlas atlas)
        {
            // Unity's boolean check also treats a destroyed atlas as absent.
            if (!atlas)
            {
                return;
            }

            UIAtlasMirror mirror = atlas.GetComponent<UIAtlasMirror>();

            if (mirror)
            {
                foreach (UIAtlas targetAtlas in mirror.TargetAtlases)
                {
                    if (targetAtlas)
                    {
                        // Targets receive the same list object, not a copy.
                        targetAtlas.spriteList = atlas.spriteList;
                        targetAtlas.coordinates = atlas.coordinates;
                        targetAtlas.pixelSize = atlas.pixelSize;

                        targetAtlas.MarkAsDirty();
                    }
                    else
                    {
                        // An empty slot is logged with the source atlas as context, and the other
                        // targets are still updated.
                        Debug.LogError("Missing atlas in Mirror component TargetList for '" + atlas.name + "'.", atlas);
                    }
                }
            }
        }
    }
}
