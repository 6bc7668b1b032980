// Stand-in for UnityEngine.Networking.DownloadHandler and DownloadHandlerScript (Unity
// engine): UnityWebRequest passes the content length, each received chunk and the end on the main thread.
namespace UnityEngine.Networking
{
  public abstract class DownloadHandler : System.IDisposable
  {
    internal float Progress { get { return GetProgress(); } }

    protected virtual byte[] GetData() { return null; }
    protected virtual float GetProgress() { return 0f; }
    protected virtual bool ReceiveData(byte[] data, int dataLength) { return true; }
    protected virtual void ReceiveContentLength(int contentLength) { }
    protected virtual void CompleteContent() { }
    public virtual void Dispose() { }

    internal void OnContentLength(long length) { ReceiveContentLength((int)System.Math.Min(length, int.MaxValue)); }
    internal void OnData(byte[] chunk, int length) { ReceiveData(chunk, length); }
    internal void OnComplete() { CompleteContent(); }
  }

  public abstract class DownloadHandlerScript : DownloadHandler
  {
  }
}
