/*
 * Creates an empty object named ResolutionController in Awake, adds that controller component, and
 * parents it under the game-global root container.
 */
using Game;
using UnityEngine;

public class ResolutionControllerBootstrap : MonoBehaviour
{
	private void Awake()
	{
        GameObject obj = ResourceManager.CreateEmptyGameObject();
        obj.name = "ResolutionController";
		ResourceManager.AddComponent<ResolutionController>(obj);
        RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.GameGlobal).ParentGameObjectToRootContainer(obj);
	}
}
