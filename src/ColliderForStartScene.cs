using UnityEngine;

/// <summary>
/// Hides this object for good once the named status flag turns true, checked every frame.
/// </summary>
public class ColliderForStartScene : MonoBehaviour
{
    public string checkId;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Singleton<StatusManager>.instance.statusDic[checkId].boolValue)
        {
            gameObject.SetActive(false);
        }
    }
}
