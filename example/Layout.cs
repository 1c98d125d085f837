using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stands in for Unity's layout components in the scenes laid out here: stacks the children one
/// row under another and grows to hold them.
/// </summary>
public class ListLayout : MonoBehaviour
{
    public float rowHeight = 20f;

    void Update()
    {
        var rect = (RectTransform)transform;
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = (RectTransform)transform.GetChild(i);
            child.anchoredPosition = new Vector2(0, -i * rowHeight);
        }
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, transform.childCount * rowHeight);
    }
}

/// <summary>
/// Stands in for a content size fitter: a text's height follows its length.
/// </summary>
public class FitText : MonoBehaviour
{
    public int charsPerLine = 40;
    public float lineHeight = 20f;

    void Update()
    {
        var text = GetComponent<Text>();
        int lines = 0;
        foreach (var paragraph in text.text.Split('\n'))
            lines += Mathf.Max(1, (paragraph.Length + charsPerLine - 1) / charsPerLine);
        text.rectTransform.sizeDelta = new Vector2(text.rectTransform.sizeDelta.x, lines * lineHeight);
    }
}
