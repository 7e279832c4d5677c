/*
 * Keeps the signed-in player, the game list, the game being played, search results and suggested
 * words in static fields. Every engine instance, every page and every listener therefore shares
 * that state. Each request method hands a fresh listener and usually the player id to the net
 * field. The listener's setResponse parses a text reply, split on characters such as '\n', '&',
 * '%', '#', '$', '-' and '*', into the static fields. Results reach pages only through this shared
 * state, which LoginPage and Statistics read on a timer. The instance itself carries only the
 * network object and an optional data context.
 */
using System.Collections.Generic;
using Microsoft.Phone.Shell;
using System;
using Meme2.GameClasses;
using System.Collections.ObjectModel;
using DrawAndGuess.GameClasses;
using System.Windows;

namespace Meme2
{
    public class GameEngine
    {
        /// <summary>
        /// Null until a word-suggestion reply is parsed or after RemoveSuggestedWords.
        /// HasSuggestedWords tests exactly this.
        /// </summary>
        public static string[] words;
        private ToDoDataContext ToDoDb;
        /// <summary>
        /// A null name together with an id of -1 means logged out. isLoggedIn needs both the name
        /// and the id to be set.
        /// </summary>
        public static string player = null;
        public static int playerId = -1;
        public Meme2.GameClasses.Network net = new Meme2.GameClasses.Network();
        /// <summary>
        /// GetGameListener clears and refills this collection, and LoginUser empties it. Anything
        /// bound to it follows each reply.
        /// </summary>
        public static ObservableCollection<Game> games = new ObservableCollection<Game>();
        /// <summary>
        /// Set to true only after a whole game-list reply parses without an exception.
        /// </summary>
        public static bool gamesLoaded = false;
        public static ObservableCollection<Player> searchList = new ObservableCollection<Player>();
        /// <summary>
        /// The game that the draw, guess and statistics pages work on, and null when there is none.
        /// AddPlayerToActiveGame, RemoveActivePlayer and SetWordActiveGame use it without a null
        /// check, so call them only after NewGame.
        /// </summary>
        public static Game activeGame = null;
        public ToDoDataContext ToDoDB { get { return ToDoDb; } }

        public GameEngine(string username)
        {
        }

        public GameEngine(ToDoDataContext todoDb)
        {
            this.ToDoDb = todoDb;
        }
        public GameEngine()
        {
        }

        public void SetDataContext(ToDoDataContext tdd)
        {
            this.ToDoDb = tdd;
        }


        public bool isLoggedIn()
        {
            // The id is set only by GetLoginListener on a numeric reply. A name alone, such as one
            // left by a failed registration, does not count as logged in.
            return playerId != -1 && player != null;
        }
        public void LogOutUser()
        {
            playerId = -1;
            player = null;
        }

        public static void ShowMessageBox(String str)
        {
            MessageBox.Show(str);
        }

        public void setUsername(string username)
        {
            player = username;
        }

        public void SetPlayerId(int id)
        {
            GameEngine.playerId = id;
        }

        public string getUsername()
        {
            return player;
        }


        public void SearchUser(string username)
        {
            net.SearchUser(new GetSearchResultListener(), GameEngine.playerId, username);
        }

        /// <summary>
        /// The name is stored and any earlier id dropped before the server answers, so a failed
        /// registration leaves a name set with the id still -1.
        /// </summary>
        public void createUser(string username, string password, string email)
        {
            GameEngine.playerId = -1;
            setUsername(username);
            // Registration uses the login listener. A numeric reply becomes the player id, and any
            // other text is shown in a message box.
            net.CreateUser(new GetLoginListener(), username, password, email);
        }

        /// <summary>
        /// Games, the active game and the player id from any earlier session are dropped before the
        /// id lookup, so the new player sees none of them.
        /// </summary>
        public void LoginUser(string username)
        {
            GameEngine.games.Clear();
            activeGame = null;
            GameEngine.playerId = -1;
            setUsername(username);
            // The id is looked up by the stored name. Until the reply arrives the id stays -1, so
            // isLoggedIn stays false.
            GetPlayerId();

        }

        public ObservableCollection<Game> getGames()
        {
            // Returns the shared collection straight away. GetGameListener clears and refills this
            // same object, so callers should bind to it rather than copy it.
            net.GetGames(new GetGameListener(), GameEngine.playerId);
            return GameEngine.games;
        }

        public ObservableCollection<Player> getUsers()
        {
            return GameEngine.searchList;
        }

        public string[] GetSuggestedWords()
        {
            return words;
        }

        public void clearSearchList()
        {
            GameEngine.searchList.Clear();
        }




        public void NewGame(Player opponent)
        {
            // Replaces any active game with a new one that has one opponent. Its id stays -1 until
            // the reply to SaveActiveGame is handled.
            GameEngine.activeGame = new Game(player);
            GameEngine.activeGame.Opponents.Add(opponent);
        }

        public ObservableCollection<Player> getActivePlayers()
        {
            if (GameActive())
            {
                // The copy lets a caller change the list it gets without touching the game's
                // opponents.
                return new ObservableCollection<Player>(activeGame.Opponents);
            }
            else
            {
                return new ObservableCollection<Player>();
            }
        }

        public bool GameActive()
        {
            if (activeGame == null)
                return false;
            return true;
        }

        public void RemoveActiveGame()
        {
            activeGame = null;
        }

        public void AddPlayerToActiveGame(Player player)
        {
            activeGame.Opponents.Add(player);
        }

        public void RemoveActivePlayer(Player player)
        {
            activeGame.Opponents.Remove(player);
        }

        public void SetWordActiveGame(String word)
        {
            activeGame.word = word;
        }

        public void createGame(List<Player> opponents)
        {
            // Only adds to the local list. It neither sets activeGame nor sends anything to the
            // server.
            GameEngine.games.Add(new Game(player, opponents));
        }

        public void GetPlayerId()
        {
            net.GetUserId(new GetLoginListener(), player);
        }

        public void GetWord(int language)
        {
            net.GetWordSuggestions(new WordSuggestionListener(), GameEngine.playerId, player, language);
        }

        public void RemoveSuggestedWords()
        {
            GameEngine.words = null;
        }

        public bool HasSuggestedWords()
        {
            if (GameEngine.words == null)
            {
                return false;
            }
            return true;
        }

        public Game GetActiveGame()
        {
            return GameEngine.activeGame;
        }

        public void SaveActiveGame(int language)
        {
            // Opponents go out as "id%name\n" lines. The reply is an id that GetGameIdListener
            // passes to TrySetId.
            net.CreateGame(new GetGameIdListener(), GameEngine.playerId, player, language, activeGame.OpponentsToString());
        }

        public void GuessDone(bool passed)
        {
            // The reply is parsed by StatisticsListener, which rebuilds the active game's history.
            net.SendGuessData(new StatisticsListener(), GameEngine.playerId, activeGame, passed);
        }

        public void DrawDone()
        {
            // DrawPage calls this right after adding its drawing, so the active game sent here
            // already includes it.
            net.SendDrawData(new DrawDataResponseListener(), GameEngine.playerId, activeGame);
        }

        public void LoadDrawData()
        {
            // The reply replaces the active game's word, language and drawings through
            // GetDrawDataListener.
            net.GetDrawData(new GetDrawDataListener(), GameEngine.playerId, activeGame);
        }


        public class WordSuggestionListener : Networking
        {
            public void setResponse(string response)
            {
                // A reply of "cat#dog#sun" gives three words. An empty reply gives one empty
                // string, so HasSuggestedWords still returns true.
                GameEngine.words = response.Split('#');
            }
        }

        public class GetGameIdListener : Networking
        {
            public void setResponse(string response)
            {
                int id;
                // A reply that is not a number is ignored. TrySetId also ignores it once the game
                // already has a positive id.
                if(Int32.TryParse(response, out id)) {
                    if(GameEngine.activeGame != null) {
                        GameEngine.activeGame.TrySetId(id);
                    }
                }
            }
        }

        public class DummyListener : Networking
        {
            public void setResponse(string response)
            {
            }
        }

        public class StatisticsListener : Networking
        {
            public void setResponse(string response)
            {
                try
                {
                    // The history is replaced before parsing. If a later row throws, the rows
                    // added so far stay, and the exception is swallowed.
                    GameEngine.activeGame.ClearHistory();
                    String[] data = response.Split('%');

                    // Only the text before the first '%' is used. Each row in it is "word&player".
                    String topics = data[0];
                    foreach (var topic in topics.Split('\n'))
                    {
                        // Rows of length 0 or 1 are skipped, which drops the empty piece after a
                        // trailing newline.
                        if (topic.Length > 1)
                        {
                            var wordplayer = topic.Split('&');

                            List<string> pair = new List<string>();
                            pair.Add(wordplayer[0]);
                            pair.Add(wordplayer[1]);
                            GameEngine.activeGame.history.Add(pair);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public class DrawDataResponseListener : Networking
        {
            public void setResponse(string response)
            {
            }

            public void setFailed()
            {
            }
        }

        public class GetGameListener : Networking
        {
            public void setResponse(string response)
            {
                try
                {
                    // The list is emptied before parsing. A row that throws leaves the rows before
                    // it in the list and gamesLoaded unchanged.
                    GameEngine.games.Clear();
                    foreach (var row in response.Split('\n'))
                    {
                        if (row.Length > 1)
                        {
                            // A row "12&x%y&1&0" gives game 12 with opponents x and y, curPlaying
                            // true and hasAnswered false, so its Color is blue.
                            var fields = row.Split('&');

                            String gameId = fields[0];

                            string[] names = fields[1].Split('%');
                            List<Player> players = new List<Player>();
                            foreach (String s in names)
                            {
                                // Empty names, such as the piece after a trailing '%', are
                                // skipped.
                                if(s.Length > 0)
                                players.Add(new Player(s));
                            }

                            Game game = new Game(GameEngine.player, players);
                            game.GameId = int.Parse(gameId);
                            // Any flag value other than 1 counts as false. A non-numeric value
                            // throws and ends the parse.
                            game.curPlaying = ((int.Parse(fields[2]) == 1) ? true : false);
                            game.hasAnswered = ((int.Parse(fields[3]) == 1) ? true : false);

                            GameEngine.games.Add(game);
                        }
                    }
                    GameEngine.gamesLoaded = true;
                } catch(Exception) {
                }
            }
        }

        public class GetDrawDataListener : Networking
        {
            public void setResponse(string response)
            {
                try
                {
                    Game g = GameEngine.activeGame;

                    List<Drawing> drawings = new List<Drawing>();

                    // The reply is "word#language#drawings". Drawings are separated by '\n' and
                    // their segments by '$', in the format Game.DataToString writes.
                    String[] fields = response.Split('#');
                    foreach (var drawing in fields[2].Split('\n'))
                    {
                        if (drawing.Length > 1)
                        {
                            Drawing d = new Drawing();
                            foreach (var entry in drawing.Split('$'))
                            {
                                // Pieces of 5 characters or fewer are skipped, such as the empty
                                // one after the last '$'.
                                if (entry.Length > 5)
                                {
                                    var points = entry.Split('-');

                                    if (points.Length > 3)
                                    {
                                        var startPos = points[0].Split('*');
                                        var endPos = points[1].Split('*');

                                        Point p_startPos = new Point(int.Parse(startPos[0]), int.Parse(startPos[1]));
                                        Point p_endPos = new Point(int.Parse(endPos[0]), int.Parse(endPos[1]));

                                        // The text holds size before color, so points[3] (color)
                                        // is passed before points[2] (size). This matches the
                                        // color-then-size order DrawPage uses with addLine.
                                        d.addLine(p_startPos, p_endPos, int.Parse(points[3]), int.Parse(points[2]));
                                    }
                                }
                            }
                            drawings.Add(d);
                        }
                    }

                    // Word, language and drawings replace the game's only after the whole reply
                    // parses; on any error the old ones stay.
                    g.language = Int32.Parse(fields[1]);
                    g.word = fields[0];
                    GameEngine.activeGame.drawings = drawings;
                }
                catch (Exception)
                {
                }
            }
        }

        public class GetSearchResultListener : Networking
        {
            public void setResponse(string response)
            {
                // Each search replaces the previous results instead of adding to them.
                GameEngine.searchList.Clear();
                foreach (var row in response.Split('\n'))
                {
                    if (row.Length > 1)
                    {
                        var fields = row.Split('%');
                        // Each row is "id%name". A row without '%' or with a non-numeric id
                        // throws, and this listener has no catch.
                        GameEngine.searchList.Add(new Player(Int32.Parse(fields[0]), fields[1]));
                    }
                }
            }
        }

        public class GetLoginListener : Networking
        {
            public void setResponse(string response)
            {
                int id;
                if (Int32.TryParse(response, out id))
                {
                    // Setting the id here is what LoginPage's timer waits for.
                    GameEngine.playerId = id;
                }
                else
                {
                    GameEngine.ShowMessageBox(response);
                }
            }
        }

    }
}
