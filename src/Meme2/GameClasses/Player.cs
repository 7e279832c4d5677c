/*
 * Holds a player's name and numeric id. The name-only constructor leaves the id at 0, and
 * GetGameListener uses that constructor for opponents listed by name alone.
 */
namespace Meme2.GameClasses
{
    public class Player
    {
        private string username;
        private int playerId;

        public Player(int playerId, string username)
        {
            this.username = username;
            this.playerId = playerId;
        }

        public Player(string username)
        {
            this.username = username;
        }

        public int PlayerId
        {
            get { return playerId; }
        }

        public string Username
        {
            get { return username; }
        }
    }
}
