// Stands in for the engine's post-processing stack (v1): the FXAA pass and the profile/context it is set up with; nothing is rendered.
using UnityEngine;

namespace UnityEngine.PostProcessing
{
	public class AntialiasingModel
	{
		public enum Method { Fxaa }
		public enum FxaaPreset { ExtremeQuality = 4 }
		public struct FxaaSettings { public FxaaPreset preset; }
		public struct Settings { public Method method; public FxaaSettings fxaaSettings; }

		public bool enabled;
		public Settings settings;
	}

	public class PostProcessingProfile : ScriptableObject
	{
		public AntialiasingModel antialiasing = new AntialiasingModel();
	}

	public class MaterialFactory { }
	public class RenderTextureFactory { }

	public class PostProcessingContext
	{
		public PostProcessingProfile profile;
		public Camera camera;
		public MaterialFactory materialFactory;
		public RenderTextureFactory renderTextureFactory;

		public PostProcessingContext Reset()
		{
			profile = null; camera = null; materialFactory = null; renderTextureFactory = null;
			return this;
		}
	}

	public class FxaaComponent
	{
		public PostProcessingContext context;
		public AntialiasingModel model;

		public void Init(PostProcessingContext pcontext, AntialiasingModel pmodel) { context = pcontext; model = pmodel; }

		// No image is filtered: the source is copied to the destination.
		public void Render(RenderTexture source, RenderTexture destination) { Graphics.Blit(source, destination); }
	}

	public class PostProcessingBehaviour : MonoBehaviour
	{
		public PostProcessingProfile profile;
	}
}
