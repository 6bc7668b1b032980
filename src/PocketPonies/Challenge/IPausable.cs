namespace PocketPonies.Challenge
{
    /// <summary>
    /// Something of the challenge that stops while the game is paused and goes on when it resumes.
    /// </summary>
    public interface IPausable
    {
        void OnPause();
        void OnResume();
    }
}
