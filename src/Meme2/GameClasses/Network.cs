/*
 * Sends the game's server requests, each a set of named parameters posted to one PHP endpoint.
 * Every public method fills a dictionary, appends an endpoint path to the shared static Address
 * and calls Post, which starts the request and returns at once. The reply string arrives later
 * through the given Networking object's setResponse, so callers can act on results only in that
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Meme2;
using WindowsPhonePostClient;
using System.Windows;

namespace Meme2.GameClasses
{
    public class Network
    {
        // The game's server; a test or a run points it at a server on this machine.
        public static string Address = "https://draw.example";

        /// <summary>
        /// Asks for the game list of the player with this numeric id; u carries the id.
        /// </summary>
        public void GetGames(Networking source, int user)
        {
            string uri = Address+"/draw/gl.php";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("u", user);
            Post(source,param, uri); 
        }

        //Draws a word and has to be sent with game. 
        public void SendDrawData(Networking source, int user, Game game)
        {
            string uri = Address + "/draw/draw.php";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("u", user);
            param.Add("gId", game.GameId);
            param.Add("word", game.word);
            // The drawing travels as one string produced by the game's DataToString.
            param.Add("data", game.DataToString());
            Post(source, param, uri);
        }

        public void SendGuessData(Networking source, int user, Game game, bool passed)
        {
            string uri = Address + "/draw/guess.php";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("u", user);
            param.Add("gId", game.GameId);
            param.Add("w", game.word);
            // The passed flag is sent as "1" or "0" rather than as true or false.
            param.Add("p", BoolToShortString(passed));
            Post(source, param, uri);
        }

        private string BoolToShortString(bool value)
        {
            if (value)
            {
                return "1";
            }
            else {
                return "0";
            }
        }

        /// <summary>
        /// Requests the strokes of one game; only the user id and the game id are sent.
        /// </summary>
        public void GetDrawData(Networking source, int user, Game game)
        {
            string uri = Address + "/draw/getdraw.php";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("u", user);
            param.Add("gId", game.GameId);
            Post(source, param, uri);
        }

        /// <summary>
        /// Posts to the same user.php as CreateUser, but with u alone, without p and email.
        /// </summary>
        public void GetUserId(Networking source, string username)
        {
            string uri = Address + "/draw/user.php";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("u", username);
            Post(source, param, uri);
        }

        public void CreateUser(Networking source, string username, string password, string email)
        {
            string uri = Address + "/draw/user.php";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("u", username);
            param.Add("p", password);
            param.Add("email", email);
            Post(source, param, uri);

        }

        /// <summary>
        /// Here u carries the searching player's numeric id and s the text searched for, while in
        /// GetUserId and CreateUser u carries a username.
        /// </summary>
        public void SearchUser(Networking source, int playerId,string username)
        {
            string uri = Address + "/draw/search.php";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("u",playerId);
            param.Add("s", username);
            Post(source, param, uri);
        }

        /// <summary>
        /// Besides the creator's id, name and language, sends the given data string as d in the
        /// same request.
        /// </summary>
        public void CreateGame(Networking source, int playerId, string username, int language, string data)
        {
            string uri = Address + "/draw/cg.php";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("u", playerId);
            param.Add("n", username);
            param.Add("l", language);
            param.Add("d",data);
            Post(source, param, uri);
        }

        /// <summary>
        /// Same identifying fields as CreateGame, without data, sent to w.php.
        /// </summary>
        public void GetWordSuggestions(Networking source, int playerId, string username, int language)
        {
            string uri = Address + "/draw/w.php";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("u", playerId);
            param.Add("l", language);
            param.Add("n", username);
            Post(source, param, uri);
        }

        /// <summary>
        /// A failed request, or an exception while setting it up, never reaches the caller's
        /// response handler; the player is shown its error message instead.
        /// </summary>
        public void Post(Networking source, Dictionary<string, object> param, string uri) {
            try
            {
                PostClient postClient = new PostClient(param);
                // The handler is attached before DownloadStringAsync so the completion event has a
                // listener whenever it fires.
                postClient.DownloadStringCompleted += delegate(object sender, DownloadStringCompletedEventArgs e)
                {
                    if (e.Error == null)
                    {
                        source.setResponse(e.Result);
                    }
                    else
                    {
                        MessageBox.Show(e.Error.Message);
                    }
                };
                // Uri with UriKind.Absolute throws UriFormatException if Address plus the path is
                // not an absolute URI; the catch below shows that message too.
                postClient.DownloadStringAsync(new Uri(uri, UriKind.Absolute));
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); } //No internet...
        }
    }
}
