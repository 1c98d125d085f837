/*
 * Declares a one-method contract for anything that can run an event.
 */
using UnityEngine;

public interface EventListener
{
    void ExecuteEvent();
}
