namespace Meme2.GameClasses
{
    /// <summary>
    /// Listener of one Network request: Post hands it the server's reply when the call succeeds.
    /// </summary>
    public interface Networking
    {
        void setResponse(string response);
    }
}
