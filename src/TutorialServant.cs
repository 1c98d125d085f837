/*
 * Interacting first makes the object named "Tutorial" swap its guide texts and enable its door,
 * then runs Npc's interaction.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialServant : Npc
{
    // Use this for initialization
    public TutorialServant()
    {

    }

    public override void Interact()
    {
        GameObject.Find("Tutorial").GetComponent<Tutorial>().ChangeTexts();
        base.Interact();
    }
}
