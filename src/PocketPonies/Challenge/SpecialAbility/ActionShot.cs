using System;
using System.Collections;
using UnityEngine;

namespace PocketPonies.Challenge.SpecialAbility
{
    /// <summary>
    /// The close-up of a pony shown as its special starts: it plays for its duration, then hides.
    /// </summary>
    public class ActionShot : MonoBehaviour
    {
        [SerializeField]
        private float m_Duration = 1.0f;

        public void Play(Action onDone)
        {
            gameObject.SetActive(true);
            StartCoroutine(PlayFor(onDone));
        }

        private IEnumerator PlayFor(Action onDone)
        {
            yield return new WaitForSeconds(m_Duration);
            gameObject.SetActive(false);
            onDone();
        }
    }
}
