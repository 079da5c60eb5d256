// Stand-in for the Unity engine (renderers, materials, camera, particles, render settings, sprites,
// IMGUI): nothing is drawn; the values the game sets are kept.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Sprite : Object
	{
		[SerializeField] private Rect rect_ = new Rect(0f, 0f, 100f, 100f);

		public Rect rect
		{
			get { return rect_; }
			set { rect_ = value; }
		}
	}

	public class Shader : Object
	{
		public static int PropertyToID(string name)
		{
			return Animator.StringToHash(name);
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<int, Color> colors_ = new Dictionary<int, Color>();

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			foreach (var pair in source.colors_)
			{
				colors_[pair.Key] = pair.Value;
			}
		}

		public void SetColor(int nameID, Color color)
		{
			colors_[nameID] = color;
		}

		public Color GetColor(int nameID)
		{
			return colors_.TryGetValue(nameID, out var color) ? color : Color.white;
		}
	}

	public class Renderer : Component
	{
		[SerializeField] private bool enabled_ = true;
		[SerializeField] private Material[] materials_ = new Material[0];
		private bool instanced_;

		public bool enabled
		{
			get { return enabled_; }
			set { enabled_ = value; }
		}

		/// <summary>Reading gives the renderer its own copies, as in Unity.</summary>
		public Material[] materials
		{
			get
			{
				if (!instanced_)
				{
					instanced_ = true;
					for (int i = 0; i < materials_.Length; i++)
					{
						// Copies keep the source's name here; Unity names an instanced material
						// with " (Instance)" appended.
						materials_[i] = materials_[i] != null ? new Material(materials_[i]) : null;
					}
				}
				return (Material[])materials_.Clone();
			}
			set
			{
				materials_ = value;
				instanced_ = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class Camera : Behaviour
	{
		[SerializeField] private float fieldOfView_ = 60f;

		public float fieldOfView
		{
			get { return fieldOfView_; }
			set { fieldOfView_ = value; }
		}
	}

	public class Projector : Behaviour
	{
	}

	public class ParticleSystem : Component
	{
		[SerializeField] private Color startColor_ = Color.white;
		[SerializeField] private float playbackSpeed_ = 1f;
		private bool playing_;
		private bool paused_;

		public Color startColor
		{
			get { return startColor_; }
			set { startColor_ = value; }
		}

		public float playbackSpeed
		{
			get { return playbackSpeed_; }
			set { playbackSpeed_ = value; }
		}

		public bool isPlaying
		{
			get { return playing_ && !paused_; }
		}

		public bool isPaused
		{
			get { return paused_; }
		}

		public bool isStopped
		{
			get { return !playing_ && !paused_; }
		}

		/// <summary>Plays, with the particle systems below it, as Unity's default does.</summary>
		public void Play()
		{
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				ps.playing_ = true;
				ps.paused_ = false;
			}
		}

		public void Stop()
		{
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				ps.playing_ = false;
				ps.paused_ = false;
			}
		}

		public void Pause()
		{
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (ps.playing_)
				{
					ps.paused_ = true;
				}
			}
		}

		/// <summary>
		/// Nothing is emitted in this stub, so there are no particles to remove; Unity's Clear
		/// removes them, with the children's by default.
		/// </summary>
		public void Clear()
		{
		}
	}

	public static class RenderSettings
	{
		public static AmbientMode ambientMode { get; set; }
		public static Color ambientLight { get; set; }
		public static Material skybox { get; set; }

		internal static void Reset()
		{
			ambientMode = AmbientMode.Skybox;
			ambientLight = Color.white;
			skybox = null;
		}
	}

	public static class GUI
	{
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
	}

	public static class GUIUtility
	{
		/// <summary>
		/// Leaves GUI.matrix unchanged in this stub, unlike Unity, which multiplies it by a scale
		/// about the pivot.
		/// </summary>
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
		}
	}
}
