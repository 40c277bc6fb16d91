/*
 * Holds a single instance that creates invisible click targets as its children. Each target is an
 * empty object on the NGUI layer with a box collider at the parent's origin, returned as a
 * UIEventListener so callers can attach handlers. All children are destroyed when a level finishes
 * loading.
 */
namespace Game.UI
{
    public class UISceneTransitionSubstitutes : UnityEngine.MonoBehaviour
    {
        public static UISceneTransitionSubstitutes Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            OnStart();
        }

        private void OnStart()
        {
            GameState.OnLevelLoaded += GameStateLevelLoaded;
        }

        private void OnDestroy()
        {
            // The static reference is cleared only if it still points here, so a newer instance is
            // not lost when an older one is destroyed.
            if (Instance == this)
            {
                Instance = null;
            }
            GameState.OnLevelLoaded -= GameStateLevelLoaded;
        }

        private void GameStateLevelLoaded(string sceneName)
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                ResourceManager.DestroyGameObject(transform.GetChild(i).gameObject);
            }
        }

        public UIEventListener Create()
        {
            var substitute = ResourceManager.CreateEmptyGameObject("Substitute");
            substitute.transform.parent = transform;
            substitute.transform.localScale = UnityEngine.Vector3.one;
            substitute.transform.localPosition = UnityEngine.Vector3.zero;
            substitute.transform.localRotation = UnityEngine.Quaternion.identity;
            substitute.layer = LayerUtility.FindLayerValue("NGUI");
            ResourceManager.AddComponent<UnityEngine.BoxCollider>(substitute);
            return UIEventListener.Get(substitute);
        }
    }
}
