/*
 * Shows a picture by fading its Image through the CanvasRenderer alpha. ShowPicture loads a sprite
 * by name from Resources/Images and fades it in over one second. HidePicture fades it out, then
 * clears the sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PictureUI : MonoBehaviour
{
    Image image;

	// Use this for initialization
	void Start ()
    {
        image = GetComponent<Image>();
        image.color = Color.white;
        image.canvasRenderer.SetAlpha(0);
	}

    void OnEnable()
    {
        if(image != null)
        {
            image.canvasRenderer.SetAlpha(0);
        }
    }

    public bool isClear
    {
        // Compares alpha to exactly zero, so it is true only once the fade has fully finished.
        get { return image.canvasRenderer.GetAlpha() == 0; }
    }

    public IEnumerator ShowPicture(string name)
    {
        print(name);
        image.sprite = Resources.Load("Images/" + name, typeof(Sprite)) as Sprite;
        Fade(false);

        yield return new WaitForSeconds(1.0f);
    }

    public IEnumerator HidePicture()
    {
        Fade(true);
        yield return new WaitForSeconds(1.0f);
        image.sprite = null;
    }

    void Fade(bool clear)
    {
        float alpha = (clear) ? 0 : 1;
        image.CrossFadeAlpha(alpha, 1f, false);
    }
}
