// Stand-in for UnityEngine.WrapMode (Unity engine), written from the game's calls.
namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }
}
