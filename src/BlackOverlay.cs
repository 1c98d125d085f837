using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The black screen over everything (prefab "Prefabs/UI/BlackOverlay", tag BlackOverlay), with a
/// work picture from Resources "Images/Work/(type)" shown on it while someone works.
/// </summary>
public class BlackOverlay : MonoBehaviour {
	public static BlackOverlay instance;

	public Image blackImage;
	public Image workingImage;

	void Awake() {
		instance = this;
		blackImage.canvasRenderer.SetAlpha(0);
		workingImage.canvasRenderer.SetAlpha(0);
		workingImage.enabled = false;
	}

	void OnDestroy() {
		instance = null;
	}

	/// <summary>
	/// Clears the screen (clear) or covers it over duration; the work picture fades with it.
	/// </summary>
	public IEnumerator FadeCoroutine(bool clear, float duration) {
		float alpha = clear ? 0f : 1f;
		blackImage.CrossFadeAlpha(alpha, duration, false);
		workingImage.CrossFadeAlpha(alpha, duration, false);
		yield return new WaitForSeconds(duration);
	}

	/// <summary>
	/// Shows that work's picture on the overlay; null removes it.
	/// </summary>
	public void SetSprite(string workType) {
		if (workType == null) {
			workingImage.sprite = null;
			workingImage.enabled = false;
			return;
		}
		workingImage.sprite = Resources.Load("Images/Work/" + workType, typeof(Sprite)) as Sprite;
		workingImage.enabled = true;
	}

	public IEnumerator WorkingImgShakeCoroutine(float duration, float magnitude) {
		RectTransform rect = workingImage.rectTransform;
		Vector2 origin = rect.anchoredPosition;
		float time = 0f;
		while (time < duration) {
			rect.anchoredPosition = origin + new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * magnitude;
			time += Time.deltaTime;
			yield return null;
		}
		rect.anchoredPosition = origin;
	}
}
