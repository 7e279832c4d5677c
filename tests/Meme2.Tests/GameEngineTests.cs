/*
 * Drives GameEngine through registration, login, search, game creation, word suggestions, drawing
 * and guessing against a DrawServer that each test starts for itself, and waits by polling because
 * every reply arrives asynchronously. The helpers build on each other: StartGame logs in, finds
 * the opponents by search and saves a new game; Draw starts a game and submits drawings; GameOf
 * reloads one player's only game. Each helper logs in as someone, so which player's session is
 * active changes as a test goes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Meme2.GameClasses;
using Stubs;
using WindowsPhonePostClient;
using Xunit;

// The engine keeps its state in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Meme2.Tests
{
    /// <summary>
    /// Each job driven through GameEngine as the pages call it, against a fresh stand-in of the
    /// game's server.
    /// </summary>
    public class GameEngineTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a new server on a new port
        /// with no players or games.
        /// </summary>
        private readonly DrawServer server = new DrawServer();
        private readonly GameEngine gE = new GameEngine();

        public GameEngineTests()
        {
            // Network.Address is static, so it has to point at this test's server before the first
            // request, and search results from an earlier test are dropped.
            Network.Address = server.Address;
            gE.clearSearchList();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Polls up to 200 times at 50 ms, about ten seconds, then asserts once more, so a
        /// condition that never holds fails the test instead of hanging it.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        private int Register(string name)
        {
            // Logging out first clears the id from any earlier login, so isLoggedIn only turns
            // true once this registration's reply has arrived.
            gE.LogOutUser();
            gE.createUser(name, "secret", name + "@example.org");
            WaitFor(gE.isLoggedIn);
            return GameEngine.playerId;
        }

        private void Login(string name)
        {
            gE.LogOutUser();
            gE.LoginUser(name);
            WaitFor(gE.isLoggedIn);
        }

        /// <summary>
        /// As MainPage and WordPage do: the players found by search join a new game.
        /// </summary>
        private Game StartGame(string name, int language, params string[] opponents)
        {
            Login(name);
            // An empty search text matches every name on the stub server except the searcher's
            // own, so the wait expects exactly the opponents, in the order they registered.
            gE.SearchUser("");
            WaitFor(() => GameEngine.searchList.ToList().Select(player => player.Username).SequenceEqual(opponents));
            GameEngine.activeGame = new Game();
            foreach (Player player in GameEngine.searchList.ToList())
            {
                GameEngine.activeGame.AddPlayer(player);
            }
            // The wait ends only when HasLoaded reports that the save has come back from the
            // server.
            gE.SaveActiveGame(language);
            WaitFor(GameEngine.activeGame.HasLoaded);
            return GameEngine.activeGame;
        }

        private Game GameOf(string name)
        {
            Login(name);
            // Reset before fetching, or a flag left true by an earlier load would end the wait
            // before this player's list arrived. Single then requires the player to be in exactly
            // one game.
            GameEngine.gamesLoaded = false;
            gE.getGames();
            WaitFor(() => GameEngine.gamesLoaded);
            return GameEngine.games.Single();
        }

        /// <summary>
        /// Reads the numbers six at a time: start x, start y, end x, end y, then the last two
        /// addLine arguments. For example (1, 2, 3, 4, 6, 10) is one line from (1,2) to (3,4).
        /// </summary>
        private static Drawing DrawingOf(params int[] line)
        {
            Drawing drawing = new Drawing();
            for (int i = 0; i < line.Length; i += 6)
            {
                drawing.addLine(new Point(line[i], line[i + 1]), new Point(line[i + 2], line[i + 3]), line[i + 4], line[i + 5]);
            }
            return drawing;
        }

        /// <summary>
        /// As DrawPage does; returns once the guesser sees the drawing in the game list.
        /// </summary>
        private void Draw(string drawer, string guesser, string word, params Drawing[] drawings)
        {
            // Language 2 is the Norwegian word list. The drawer creates the game, so the first
            // turn is the drawer's.
            StartGame(drawer, 2, guesser);
            gE.SetWordActiveGame(word);
            foreach (Drawing drawing in drawings)
            {
                GameEngine.activeGame.addDrawing(drawing);
            }
            gE.DrawDone();
            // GameOf logs in as the guesser, so after Draw returns the session and
            // GameEngine.games belong to the guesser. hasAnswered drops to false once a drawing is
            // waiting for the guesser.
            WaitFor(() => !GameOf(guesser).hasAnswered);
        }

        [Fact]
        public void RegisterThenLogInGetsTheIdAndAnUnknownNameGetsTheServersMessage()
        {
            int annId = Register("ann");
            Register("bob");
            Login("ann");
            Assert.Equal(annId, GameEngine.playerId);

            gE.LogOutUser();
            gE.LoginUser("nobody");
            // The server's message names the unknown player; it reaches MessageBox, where the stub
            // keeps it for the wait to find.
            WaitFor(() => MessageBox.Shown.Any(message => message.Contains("nobody")));
            Assert.False(gE.isLoggedIn());

            // A login over a session whose id is still set does not keep that id.
            Login("ann");
            // ann is still logged in here, so this checks that a failed login clears the old id
            // instead of leaving ann's session active.
            gE.LoginUser("nemo");
            WaitFor(() => MessageBox.Shown.Any(message => message.Contains("nemo")));
            Assert.False(gE.isLoggedIn());
        }

        [Fact]
        public void LogOutEndsTheSession()
        {
            Register("ann");
            gE.LogOutUser();
            Assert.False(gE.isLoggedIn());
        }

        [Fact]
        public void SearchListsOtherPlayersUntilCleared()
        {
            Register("ann");
            int bobId = Register("bob");
            Register("annie");
            Login("ann");

            // Among ann, bob and annie only bob contains "b", and ann's own name is never
            // returned.
            gE.SearchUser("b");
            WaitFor(() => GameEngine.searchList.Count > 0);
            Player found = GameEngine.searchList.Single();
            Assert.Equal(bobId, found.PlayerId);
            Assert.Equal("bob", found.Username);

            gE.clearSearchList();
            // Clearing needs no request, so no wait comes before this check.
            Assert.Empty(gE.getUsers());
        }

        [Fact]
        public void NewGameGetsItsIdAndWordsInItsLanguage()
        {
            Register("ann");
            Register("bob");
            Game game = StartGame("ann", 1, "bob");
            Assert.True(game.GameId > 0);

            // Cleared first, so HasSuggestedWords can only turn true on this request's reply.
            gE.RemoveSuggestedWords();
            gE.GetWord(1);
            WaitFor(gE.HasSuggestedWords);
            Assert.NotEmpty(gE.GetSuggestedWords());
            // The stub returns three words picked at random from the chosen language's list, so
            // only membership is checked.
            Assert.All(gE.GetSuggestedWords(), word => Assert.Contains(word, DrawServer.Words[1]));
        }

        [Fact]
        public void GameListShowsOpponentsAndWhoseTurnItIs()
        {
            Register("ann");
            Register("bob");
            Register("cy");
            int gameId = StartGame("ann", 0, "bob", "cy").GameId;

            // ann created the game, so she draws first and has not answered, because no drawing is
            // stored yet.
            Game drawing = GameOf("ann");
            Assert.Equal(gameId, drawing.GameId);
            Assert.Equal(new[] { "bob", "cy" }, drawing.Opponents.Select(player => player.Username));
            Assert.True(drawing.curPlaying);
            Assert.False(drawing.hasAnswered);
            Assert.Equal("blue", drawing.Color);

            // bob has nothing to guess until a drawing is stored, so the server reports him as
            // answered.
            Game waiting = GameOf("bob");
            Assert.Equal(new[] { "ann", "cy" }, waiting.Opponents.Select(player => player.Username));
            Assert.False(waiting.curPlaying);
            Assert.True(waiting.hasAnswered);
            Assert.Equal("red", waiting.Color);
        }

        [Fact]
        public void DrawingReplaysForTheGuesserLineByLineThroughEveryDrawing()
        {
            Register("ann");
            Register("bob");
            // Two lines in the first drawing and one in the second: the replay must return all
            // three in order and then null.
            Drawing first = DrawingOf(10, 20, 30, 40, 1, 5, 30, 40, 35, 41, 1, 5);
            Drawing second = DrawingOf(100, 200, 110, 210, 6, 12);
            Draw("ann", "bob", "katt", first, second);

            Game game = GameEngine.games.Single();
            GameEngine.activeGame = game;
            // Cleared so that the wait ends only when LoadDrawData has filled the drawings in
            // again.
            game.drawings = null;
            gE.LoadDrawData();
            WaitFor(() => game.drawings != null);

            Assert.Equal("katt", game.word);
            Assert.Equal("norwegian", game.Language());
            List<PaintLine> drawn = first.Lines.Concat(second.Lines).ToList();
            foreach (PaintLine line in drawn)
            {
                PaintLine replayed = game.GetNextDrawLine();
                Assert.Equal(line.startPos, replayed.startPos);
                Assert.Equal(line.endPos, replayed.endPos);
                Assert.Equal(line.color, replayed.color);
                Assert.Equal(line.size, replayed.size);
            }
            Assert.Null(game.GetNextDrawLine());
        }

        [Fact]
        public void GuessStoresTheRoundsAndMovesTheTurnOn()
        {
            Register("ann");
            Register("bob");
            Draw("ann", "bob", "katt", DrawingOf(1, 2, 3, 4, 6, 10));

            Game game = GameEngine.games.Single();
            GameEngine.activeGame = game;
            gE.LoadDrawData();
            WaitFor(() => game.word == "katt");
            // bob is the only guesser, so his guess completes the round and the server passes the
            // turn to him.
            gE.GuessDone(false);
            WaitFor(() => game.history.Count > 0);
            // Each round comes back as the drawer's name and the word.
            Assert.Equal(new[] { "ann", "katt" }, game.history.Single());

            Game next = GameOf("bob");
            Assert.True(next.curPlaying);
            Assert.False(next.hasAnswered);
        }

        [Fact]
        public void FailedPostReportsTheErrorAndNoResult()
        {
            // The server is closed first, so the POST to its old address fails and only the error
            // path runs.
            server.Dispose();
            DownloadStringCompletedEventArgs completed = null;
            PostClient client = new PostClient(new Dictionary<string, object> { { "u", 1 } });
            client.DownloadStringCompleted += (sender, e) => completed = e;
            client.DownloadStringAsync(new Uri(server.Address + "/draw/gl.php"));
            WaitFor(() => completed != null);
            Assert.NotNull(completed.Error);
            Assert.Null(completed.Result);

            // Through Network the player is told of the failure.
            gE.LoginUser("ann");
            WaitFor(() => MessageBox.Shown.Contains(completed.Error.Message));
        }
    }
}
