// Stand-in for Unity's Post Processing Stack v1 (UnityEngine.PostProcessing) (package not rebuilt): a profile holds its effect models, their on/off state and settings; no image is processed.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingBehaviour : MonoBehaviour
	{
		// Every camera of the game has its profile asset assigned.
		public PostProcessingProfile profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
	}

	public class PostProcessingProfile : ScriptableObject
	{
		public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
		public AntialiasingModel antialiasing = new AntialiasingModel();
		public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
		public BloomModel bloom = new BloomModel();
		public ColorGradingModel colorGrading = new ColorGradingModel();
		public UserLutModel userLut = new UserLutModel();
	}

	public abstract class PostProcessingModel
	{
		public bool enabled;
	}

	public class AmbientOcclusionModel : PostProcessingModel { }
	public class AntialiasingModel : PostProcessingModel { }

	public class DepthOfFieldModel : PostProcessingModel
	{
		public struct Settings { public float focusDistance, focalLength; }
		public Settings settings = new Settings { focusDistance = 10f, focalLength = 50f };
	}

	public class BloomModel : PostProcessingModel
	{
		public struct BloomSettings { public float intensity, threshold; }
		public struct Settings { public BloomSettings bloom; }
		public Settings settings = new Settings { bloom = new BloomSettings { intensity = 0.5f, threshold = 1.1f } };
	}

	public class ColorGradingModel : PostProcessingModel
	{
		public struct BasicSettings { public float postExposure; }
		public struct Settings { public BasicSettings basic; }
		public Settings settings;
	}

	public class UserLutModel : PostProcessingModel
	{
		public struct Settings { public float contribution; }
		public Settings settings = new Settings { contribution = 1f };
	}
}

namespace UnityEngine.Rendering.PostProcessing
{
	// Post Processing Stack v2: only named in a using line; its camera layer stands for the namespace.
	public class PostProcessLayer : MonoBehaviour { }
}
