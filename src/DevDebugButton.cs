/*
 * Deactivates its own game object as soon as Awake runs; subclasses may override this.
 */
using UnityEngine;

public class DevDebugButton : MonoBehaviour
{
    protected virtual void Awake()
    {
        this.gameObject.SetActive(false);
    }
}
