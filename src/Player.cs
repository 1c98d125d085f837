using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player (tag "Player"): walks left and right at speed and talks to the Npc whose trigger it
/// stands in. It is an Npc too, so a dialogue line can be spoken by "Player".
/// </summary>
public class Player : Npc
{
    public float speed = 3f;

    private int moveDir;
    private List<Npc> npcsInReach = new List<Npc>();

    protected override void Start()
    {
        // The managers, the main UI and the language preference exist wherever the player can
        // walk, even when a debug load skips the start menu.
        Singleton<GameManager>.instantiateSingleton();
        LocalizationHelper helper = LocalizationHelper.instance;
        base.Start();
    }

    protected override void Update()
    {
        transform.position = transform.position + new Vector3(moveDir * speed * Time.deltaTime, 0, 0);
    }

    /// <summary>
    /// -1 walks left, 1 walks right, 0 stands; walking also faces that way.
    /// </summary>
    public void SetDirection(int dir)
    {
        moveDir = dir;
        if (dir != 0)
            SetSpriteDirection(dir);
    }

    public void SetSpriteDirection(int dir)
    {
        this.dir = dir;
    }

    /// <summary>
    /// Talks to the nearest active Npc in reach, if any.
    /// </summary>
    public override void Interact()
    {
        Npc nearest = null;
        foreach (Npc npc in npcsInReach)
        {
            if (npc == null || !npc.gameObject.activeInHierarchy)
                continue;
            if (nearest == null || Mathf.Abs(npc.transform.position.x - transform.position.x) < Mathf.Abs(nearest.transform.position.x - transform.position.x))
                nearest = npc;
        }
        if (nearest != null)
            nearest.Interact();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Npc npc = other.GetComponent<Npc>();
        if (npc != null && npc != this && !npcsInReach.Contains(npc))
            npcsInReach.Add(npc);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        npcsInReach.Remove(other.GetComponent<Npc>());
    }
}
