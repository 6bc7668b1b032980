// Stand-in for the UnityEngine.Analytics namespace (Unity Analytics): the game imports it (SaveManager)
// and calls nothing in it, so it is only declared.
namespace UnityEngine.Analytics
{
}
