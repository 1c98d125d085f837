using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A status change popup: shows "+N" or "-N" in textColor, rises, fades and destroys itself.
/// </summary>
public class DeltaTextUI : MonoBehaviour {
	public Text text;
	public int delta;
	public Color textColor;
	public float duration = 1f;
	public float riseSpeed = 30f;

	private float time;

	void Start() {
		text.text = (delta > 0 ? "+" : "-") + Mathf.Abs(delta);
		text.color = textColor;
		text.CrossFadeAlpha(0f, duration, false);
	}

	void Update() {
		RectTransform rect = text.rectTransform;
		rect.anchoredPosition = rect.anchoredPosition + new Vector2(0, riseSpeed * Time.deltaTime);
		time += Time.deltaTime;
		if (time >= duration) {
			Destroy(gameObject);
		}
	}
}
