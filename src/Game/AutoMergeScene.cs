/*
 * Empties this object's root container into another container, then can unload the scene it was
 * loaded with. The move happens on awake and the unload on start, both driven by serialized
 * settings.
 */
using Onyx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
    [ClassTooltip("On Awake, automatically moves all objects out of this container to the specified one.")]
    [RequireComponent(typeof(RootObjectContainer))]
    public class AutoMergeScene : OnyxBehavior
    {
        [SerializeField]
        private RootObjectContainer.ContainerType m_targetContainer = RootObjectContainer.ContainerType.CrossScene;
        [SerializeField]
        private bool m_unloadScene = true;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            var root = GetComponent<RootObjectContainer>();
            var target = RootObjectContainer.GetRootObjectContainer(m_targetContainer);
            // Walks children backward because each SetParent removes a child from this transform
            // and shifts later indices; passing false keeps local transforms as they were.
            for (var i = root.transform.childCount-1; i >= 0; --i)
            {
                root.transform.GetChild(i).SetParent(target.transform, false);
            }
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            if (m_unloadScene)
            {
                SceneManager.UnloadSceneAsync(gameObject.scene);
            }
        }
    }
}
