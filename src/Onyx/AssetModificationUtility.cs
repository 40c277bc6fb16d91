/*
 * Dirty-marking entry points for objects and scenes; the array overload forwards each element in
 * order to the single-object overload, which, like the scene methods, has an empty body.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Onyx {
	public static class AssetModificationUtility {
        public static void SetDirty(UnityEngine.Object[] objs) {
            for(int i = 0; i < objs.Length; ++i) {
                SetDirty(objs[i]);
            }
        }

		public static void SetDirty(UnityEngine.Object obj) {
		}
		
		public static void SetSceneOfObjectDirty(UnityEngine.Object obj) {
		}
		
		public static void SetSceneDirty(Scene scene) {
		}
    }
}
