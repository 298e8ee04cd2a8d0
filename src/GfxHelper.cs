/*
 * Scales sprites to the visible area of the main camera and composites two equal-sized textures
 * into a new one.
 */
using UnityEngine;

public class GfxHelper : MonoBehaviour {

	/** resize a SpriteRenderer to fit the screen size.
	 * set scale of sprite then set world location to contorl your object */
	public static void ResizeSprite(SpriteRenderer sr,bool keepAspect = false){
		Transform t = sr.transform;
		t.localScale = new Vector3 (1f, 1f, 1f);

		float width = sr.sprite.bounds.size.x; 
		float height = sr.sprite.bounds.size.y;
		// Visible world height is twice the orthographic size and width follows from the screen
		// aspect: size 5 on a 1920 by 1080 screen gives 10 by about 17.78 units, so a 2 by 1 unit
		// sprite is scaled to about 8.89 by 10.
		float worldScreenHeight = Camera.main.orthographicSize * 2.0f;
		float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;


		Vector3 scale = new Vector3 (1f, 1f, 1f);
		if (keepAspect) {
			// Keeping the aspect fits the height only, so the sprite may end up wider or narrower
			// than the screen.
			scale.y = worldScreenHeight / height;
			scale.x = scale.y;
		} else {
			scale.x = worldScreenWidth / width;
			scale.y = worldScreenHeight / height; 
		}
		t.localScale =scale;
	}

    /** resize a SpriteRenderer to fit the screen size.
	 * set scale of sprite then set world location to contorl your object */
    public static void ResizeSpriteScale(SpriteRenderer sr, float fScale, bool keepAspect = false)
    {
        Transform t = sr.transform;
        t.localScale = new Vector3(1f, 1f, 1f);

        float width = sr.sprite.bounds.size.x;
        float height = sr.sprite.bounds.size.y;
        float worldScreenHeight = Camera.main.orthographicSize * 2.0f;
        float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;


        Vector3 scale = new Vector3(1f, 1f, 1f);
        if (keepAspect)
        {
            // Here the width is fitted and multiplied by fScale; without keepAspect the sprite
            // fills the screen and fScale has no effect.
            scale.x = fScale * worldScreenWidth / width;
            scale.y = scale.x;
        }
        else
        {
            scale.x = worldScreenWidth / width;
            scale.y = worldScreenHeight / height;
        }
        t.localScale = scale;
    }

    public static Texture2D TextureAlphaBlend(Texture2D aBottom, Texture2D aTop)
    {
        if (aBottom.width != aTop.width || aBottom.height != aTop.height)
            throw new System.InvalidOperationException("AlphaBlend only works with two equal sized images");

        Color[] bgC = aBottom.GetPixels();
        Color[] wmC = aTop.GetPixels();

        Color[] nC = new Color[bgC.Length];
        for (int i = 0; i < nC.Length; i++)
        {
            Color bg = bgC[i];
            Color wm = wmC[i];

            // Merge alpha's:
            var alphaFinal = wm.a + (1 - wm.a) * bg.a;

            // Become color:
            Color wm_a = wm * wm.a;      // Pre-multiply
            Color bg_a = bg * bg.a;
            // Over compositing: top (1,0,0,0.5) over bottom (0,0,1,1) gives alpha 1 and colour
            // (0.5,0,0.5), half red and half blue.
            Color nc = wm_a + bg_a * (1 - wm.a);
            // When both pixels are fully transparent the final alpha is 0 and the division is
            // skipped, leaving a transparent black pixel.
            if (alphaFinal > 0f)
                nc /= alphaFinal;                // Unmultiply..
            nc.a = alphaFinal;            // .. & adjust alpha

            nC[i] = nc;

        }
        
        Texture2D ret = new Texture2D(aTop.width, aTop.height);
        ret.SetPixels(nC);
        ret.Apply();
        return ret;
    }
}
