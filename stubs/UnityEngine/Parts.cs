// A stand-in for the Unity engine: cameras, colliders and rays, renderers, GUI elements and sound. Nothing is drawn or played.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float orthographicSize = 5;

		float TanHalf { get { return (float)Math.Tan(fieldOfView * Math.PI / 360); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 local = new Vector3((2 * p.x / Screen.width - 1) * TanHalf * Aspect, (2 * p.y / Screen.height - 1) * TanHalf, 1);
			return new Ray(transform.position, transform.rotation * local);
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			return new Vector3((local.x / (local.z * TanHalf * Aspect) + 1) * Screen.width / 2, (local.y / (local.z * TanHalf) + 1) * Screen.height / 2, local.z);
		}
	}

	public class Collider : Component
	{
	}

	// A unit box scaled by the transform's localScale and turned by its rotation.
	public class BoxCollider : Collider
	{
		internal bool Hit(Ray ray, out float distance)
		{
			Quaternion back = Quaternion.Inverse(transform.rotation);
			Vector3 o = Descale(back * (ray.origin - transform.position));
			Vector3 d = Descale(back * ray.direction);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9)
				{
					if (Math.Abs(os[i]) > 0.5f)
					{
						distance = 0;
						return false;
					}
					continue;
				}
				float t1 = (-0.5f - os[i]) / ds[i], t2 = (0.5f - os[i]) / ds[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			distance = near;
			return near <= far && near >= 0;
		}

		Vector3 Descale(Vector3 v) { return new Vector3(v.x / transform.localScale.x, v.y / transform.localScale.y, v.z / transform.localScale.z); }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			// Only BoxColliders are tested, so other colliders are never hit, unlike Unity's
			// Raycast.
			foreach (BoxCollider box in GameObject.Find(typeof(BoxCollider), false))
			{
				float d;
				if ((layerMask & (1 << box.gameObject.layer)) != 0 && box.Hit(ray, out d) && d <= distance && d < hitInfo.distance)
					hitInfo = new RaycastHit { distance = d, point = ray.origin + ray.direction * d, collider = box };
			}
			return hitInfo.collider != null;
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = new Color(1, 1, 1);
		public Material() { }
		public Material(Material source) { mainTexture = source.mainTexture; color = source.color; name = source.name; }

		public void SetTexture(string propertyName, Texture texture)
		{
			// Only the main texture property is kept; a texture set under any other name is
			// dropped, while Unity sets the named shader property.
			if (propertyName == "_MainTex")
				mainTexture = texture;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material Own;

		public Material material
		{
			get
			{
				if (Own == null)
					Own = sharedMaterial = new Material(sharedMaterial ?? new Material());
				return Own;
			}
			set { Own = sharedMaterial = value; }
		}

		internal override Component Clone()
		{
			Renderer copy = (Renderer)base.Clone();
			copy.Own = null;
			return copy;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		public bool HitTest(Vector3 screenPosition)
		{
			Rect r = pixelInset;
			r.x += transform.position.x * Screen.width;
			r.y += transform.position.y * Screen.height;
			return r.Contains(screenPosition);
		}
	}

	public class GUIText : Behaviour
	{
		public string text = string.Empty;
		public int fontSize;
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class Font : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public void PlayOneShot(AudioClip clip) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}
}
