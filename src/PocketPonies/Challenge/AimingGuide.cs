using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// The guide line a pony aims along, in the pony's element colours: shown from the pony along the aim
    /// while the player aims, hidden otherwise. The aim hint follows its position and angle.
    /// </summary>
    public class AimingGuide : MonoBehaviour
    {
        public void Initialize(eElementId elementId)
        {
            eElementId.SetMultiRampColor(elementId, new List<AlriLix>(GetComponentsInChildren<AlriLix>(true)));
        }

        public void UpdateGuide(Vector3 origin, Vector2 direction)
        {
            gameObject.SetActive(true);
            transform.position = origin;
            transform.up = direction;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
