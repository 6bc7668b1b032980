using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// The prep's backdrop follows the location of the challenge: of its children, only the one named
    /// after the location shows.
    /// </summary>
    public class LocationBasedAssetSwapper : MonoBehaviour
    {
        public void Initialize(eLocationId locationId)
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(child.name == (string)locationId);
            }
        }
    }
}
