using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// A piece on the challenge board; its actions act on its behalf.
    /// </summary>
    public class GamePieceBase : MonoBehaviour
    {
    }
}
