/*
 * Sets statuses from the parallel statusName and statusValue arrays in Awake, then in Start loads
 * a scene, or a map when sceneId is empty. This lets a chosen game state be entered directly.
 */
using UnityEngine;

public class TestingScene : MonoBehaviour
{
    public string[] statusName;
    public string[] statusValue;

    public string sceneId;
    public string mapId;
    public string door;

    // Use this for initialization
    void Awake()
    {
        Singleton<GameManager>.instantiateSingleton();

        for (int i = 0; i < statusName.Length; i++)
        {
            // Each name must be a key in statusDic. Its value must parse as an int for a
            // NumberStatus and as a bool otherwise, or an exception is thrown.
            var status = Singleton<StatusManager>.instance.statusDic[statusName[i]];
            if (status is NumberStatus)
            {
                status.intValue = int.Parse(statusValue[i]);
            }
            else
            {
                status.boolValue = bool.Parse(statusValue[i]);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // A null or empty sceneId selects the map and door.
        if (sceneId == null || sceneId == string.Empty)
            Singleton<GameManager>.instance.LoadMap(mapId, door);
        else
            Singleton<GameManager>.instance.LoadScene(sceneId, 0.5f);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
