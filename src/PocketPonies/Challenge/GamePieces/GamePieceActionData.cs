using System.Collections;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// Base data of a game piece action. "ActionType" holds the full name of the data class, so that
    /// loading can create the same subclass again.
    /// </summary>
    [System.Serializable]
    public class GamePieceActionData : ISerializable
    {
        private const string SAVE_KEY_ACTION_TYPE = "ActionType";

        public virtual Hashtable Serialize()
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add(SAVE_KEY_ACTION_TYPE, GetType().ToString());
            return hashtable;
        }

        public virtual void Deserialize(Hashtable hashtable, int serializationVersion)
        {
        }
    }
}
