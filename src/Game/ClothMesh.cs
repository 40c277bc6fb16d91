/*
 * Stores a cloth text asset, a skeleton object and skinned mesh renderers; the renderer array
 * starts with one empty slot.
 */
using UnityEngine;

namespace Game
{
    public class ClothMesh : MonoBehaviour
    {
        public TextAsset ClothFile;
        public GameObject SkeletonObject;
        public SkinnedMeshRenderer[] SkinnedMeshes = new SkinnedMeshRenderer[1];
    }

}
