/*
 * Switches this object's scale and position between a landscape preset and a portrait preset. The
 * screen size is checked every frame, and the preset is reapplied only when the size changes.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.GamePlay
{
	class GameSceneViewResizer : MonoBehaviour {

		Vector2 res = new Vector2 ();
		Vector3 landscapeScale = new Vector3 (1.06f, 1.06f, 1f);
		Vector3 landscapePosition = new Vector3 (0f, 0.4f, 0f);
		Vector3 portraitScale = new Vector3 (1f, 1f, 1f);
		Vector3 portraitPosition = new Vector3 (0f, 0f, 0f);
		Vector2 resTmp = new Vector2 ();

		// Use this for initialization
		void Start () {
			res.x = Screen.width;
			res.y = Screen.height;
			RecalcRect ();
		}
		
		// Update is called once per frame
		void Update () {
			resTmp.x = Screen.width;
			resTmp.y = Screen.height;
			if (!res.Equals (resTmp)) {
				res.x = resTmp.x;
				res.y = resTmp.y;
				RecalcRect ();
			}
		}

		void RecalcRect() {
			// Only a width strictly greater than the height counts as landscape, so a square
			// screen such as 1080x1080 gets the portrait preset.
			if (res.x > res.y) {
				transform.localScale = landscapeScale;
				transform.position = landscapePosition;
			} else {
				transform.localScale = portraitScale;
				transform.position = portraitPosition;
			}
		}
	}
}
