// Stand-in for the Unity engine's rendering, not rebuilt: cameras, materials, renderers,
// textures, render textures, GL and Graphics keep what they are given and draw nothing. A
// camera's screen and viewport maths are real perspective maths. GL's vertices and Blit's copies
// are kept as the target texture's content, so that what was painted can be read back.
// A renderer prints the materials that an active object shows when they change.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				foreach (Camera camera in Object.FindObjectsOfType(typeof(Camera)))
				{
					if (camera.enabled && camera.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Renders nothing, unlike Unity's Camera.Render, which draws the camera's view into its
		/// target at once.
		/// </summary>
		public void Render()
		{
		}

		private Vector3 ViewDirection(float x, float y)
		{
			float tanHalf = Mathf.Tan(this.fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			return new Vector3(x * tanHalf * aspect, y * tanHalf, 1f);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 local = this.ViewDirection(position.x / Screen.width * 2f - 1f, position.y / Screen.height * 2f - 1f);
			Vector3 direction = this.transform.rotation * local;
			return new Ray(this.transform.position + direction * this.nearClipPlane, direction);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 local = this.ViewDirection(position.x * 2f - 1f, position.y * 2f - 1f) * position.z;
			return this.transform.position + this.transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(this.transform.rotation) * (position - this.transform.position);
			Vector3 unit = this.ViewDirection(1f, 1f);
			return new Vector3(
				(local.x / (local.z * unit.x) + 1f) * 0.5f * Screen.width,
				(local.y / (local.z * unit.y) + 1f) * 0.5f * Screen.height,
				local.z);
		}
	}

	public class Texture : Object
	{
		/// <summary>What was drawn into the texture: GL's vertices, copied by ReadPixels and Blit.</summary>
		public readonly List<Vector3> content = new List<Vector3>();
		public TextureWrapMode wrapMode;
		public FilterMode filterMode;
		public int anisoLevel;
	}

	public enum TextureFormat
	{
		ARGB32
	}

	public enum RenderTextureFormat
	{
		ARGB32
	}

	public enum RenderTextureReadWrite
	{
		Default
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public class Texture2D : Texture
	{
		/// <summary>
		/// Width and height are dropped and the texture keeps no size, unlike Unity's Texture2D,
		/// which sets aside pixels of that size.
		/// </summary>
		public Texture2D(int width, int height)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
		}

		/// <summary>
		/// Copies the active render texture's whole content and ignores the source rectangle and
		/// destination, whereas Unity reads only that rectangle into the texture at destX, destY.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			this.content.Clear();
			if (RenderTexture.active != null)
			{
				this.content.AddRange(RenderTexture.active.content);
			}
		}

		public void Apply()
		{
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public bool useMipMap;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
		}

		public RenderTexture(int width, int height, int depth)
		{
		}

		public void DiscardContents(bool discardColor, bool discardDepth)
		{
			if (discardColor)
			{
				this.content.Clear();
			}
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Color color = Color.white;
		public Texture mainTexture;
		public string shader;

		public Material(string contents)
		{
			this.shader = contents;
		}

		public Material(Material source)
		{
			this.name = source.name;
			this.shader = source.shader;
			this.color = source.color;
			this.mainTexture = source.mainTexture;
			this.offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			this.offsets[propertyName] = offset;
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 offset;
			return this.offsets.TryGetValue(propertyName, out offset) ? offset : Vector2.zero;
		}

		public bool SetPass(int pass)
		{
			// Always reports success and sets nothing up, whereas Unity activates the pass for GL
			// drawing and can return false.
			return true;
		}
	}

	public class MaterialPropertyBlock
	{
		public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public void Clear()
		{
			this.colors.Clear();
		}

		public void AddColor(string name, Color value)
		{
			this.colors[name] = value;
		}
	}

	public class Renderer : Component
	{
		private Material[] materials = new Material[0];
		private bool instanced;
		public bool enabled = true;
		public MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

		public Material sharedMaterial
		{
			get { return this.materials.Length == 0 ? null : this.materials[0]; }
			set { this.sharedMaterials = new Material[] { value }; }
		}

		/// <summary>Prints the materials that an active object is seen with when they change.</summary>
		public Material[] sharedMaterials
		{
			get { return (Material[])this.materials.Clone(); }
			set
			{
				string before = string.Join<Material>(" + ", this.materials);
				this.instanced = false;
				this.materials = (Material[])value.Clone();
				string after = string.Join<Material>(" + ", this.materials);
				if (before != after && this.gameObject.activeInHierarchy && !PlayerLoop.loading)
				{
					System.Console.WriteLine("[material] " + this.name + ": " + after);
				}
			}
		}

		/// <summary>The renderer's own copy of its material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (!this.instanced && this.sharedMaterial != null)
				{
					this.materials = new Material[] { new Material(this.sharedMaterial) };
					this.instanced = true;
				}
				return this.sharedMaterial;
			}
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			this.propertyBlock = new MaterialPropertyBlock();
			foreach (KeyValuePair<string, Color> entry in properties.colors)
			{
				this.propertyBlock.AddColor(entry.Key, entry.Value);
			}
		}

		internal override Component Clone()
		{
			Renderer clone = (Renderer)base.Clone();
			clone.materials = (Material[])this.materials.Clone();
			return clone;
		}
	}

	public class Mesh : Object
	{
		public Bounds bounds;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class TrailRenderer : Renderer
	{
		public Bounds bounds;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest)
		{
			dest.content.Clear();
			if (source != null)
			{
				dest.content.AddRange(source.content);
			}
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			// The material is ignored and the copy is plain, whereas Unity draws the source
			// through the material's shader.
			Blit(source, dest);
		}
	}

	public static class GL
	{
		public const int QUADS = 7;

		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}

		public static void LoadOrtho()
		{
		}

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void TexCoord2(float x, float y)
		{
		}

		public static void Vertex3(float x, float y, float z)
		{
			if (RenderTexture.active != null)
			{
				RenderTexture.active.content.Add(new Vector3(x, y, z));
			}
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		/// <summary>Reads Resources/name.txt beside the program as a TextAsset.</summary>
		public static Object Load(string path)
		{
			// Only .txt files are found, and each comes back as a TextAsset, unlike Unity, which
			// loads any asset type built from Resources folders.
			string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".txt");
			if (!File.Exists(file))
			{
				return null;
			}
			return new TextAsset { name = path, text = File.ReadAllText(file) };
		}
	}
}
