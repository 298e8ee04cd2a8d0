/*
 * Layers textures onto one render texture. The first ApplyTexture allocates a temporary target at
 * that texture's size and copies the texture into it, and later calls draw through an unlit
 * transparent material created in Start. Finish reads the target into a new Texture2D and releases
 * the target and the material.
 */
using UnityEngine;
using System;

namespace Assets.Scripts.GamePlay
{
	class TextureMerger : MonoBehaviour {

		RenderTexture source, rt;
		Material mm;

		// Use this for initialization
		public void Start () {
			mm = new Material (Shader.Find ("Unlit/Transparent"));
			mm.hideFlags = HideFlags.DontSave;
		}

		public void ApplyTexture(Texture2D texRef)  {
			if (rt == null) {
				rt = RenderTexture.GetTemporary (texRef.width, texRef.height, 0);
				Graphics.Blit (texRef, rt);
			} else {
				Graphics.Blit (texRef, rt, mm, 0);
			}
		}

		public Texture2D Finish () {
			var result = new Texture2D (rt.width, rt.height, TextureFormat.RGBA32, true);
			result.ReadPixels (new Rect (0, 0, rt.width, rt.height), 0, 0);
			result.Apply ();
			RenderTexture.ReleaseTemporary (rt);
			UnityEngine.Object.Destroy (mm);
			return result;
		}
	}
}
