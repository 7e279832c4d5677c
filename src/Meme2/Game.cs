/*
 * Models one game as the client sees it: its opponents, word, language code, turn flags, round
 * history, and drawings with their line segments. GameEngine's listeners fill it from server
 * replies, and DrawPage adds drawings to it. DataToString and OpponentsToString turn it back into
 * the text that requests send. GetNextDrawLine replays the drawings in order, using currentDrawing
 * as its cursor.
 */
using System;
using System.Collections.Generic;
using Meme2.GameClasses;
using System.Collections.ObjectModel;

namespace Meme2
{
    public class Game
    {
        /// <summary>
        /// Stays -1 until a server id is set. HasLoaded treats any value below 1 as not loaded, and
        /// TrySetId overwrites only values of 0 or less.
        /// </summary>
        int gameId = -1;
        public List<Drawing> drawings = new List<Drawing>();
        private List<Player> opponents = new List<Player>();
        /// <summary>
        /// 0, 1 and 2 map to names in Language(). The default of -1 means not set, which
        /// LanguageSet reports as false.
        /// </summary>
        public int language = -1;
        public bool curPlaying = true;
        public bool hasAnswered = true;
        public DrawAndGuess.GameClasses.Network.History history = new DrawAndGuess.GameClasses.Network.History();
        public string word;
        public string player;
        public int currentDrawing = 0;

        public void ClearHistory()
        {
            // Creating a new instance, rather than emptying the old one, changes the reference.
            // The Statistics page compares references to notice a new history.
            history = new DrawAndGuess.GameClasses.Network.History();
        }

        public String Language()
        {
            if(language == 0) {
                return "english";
            } else if(language == 1) {
                return "spanish";
            } else if(language == 2) {
                return "norwegian";
            } else {
                return "unknown language";
            }
        }

        public bool HasLoaded()
        {
            if (gameId < 1)
            {
                return false;
            }
            return true;
        }

        public String Color
        {
            // With hasAnswered true the result is red whatever curPlaying is. The defaults give
            // red. With hasAnswered false it is blue when curPlaying is true and green otherwise.
            get
            {
                if (!hasAnswered)
                {
                    if (curPlaying)
                    {
                        return "blue";
                    }
                    else
                    {
                        return "green";
                    }
                }
                return "red";
            }

        }

        public bool LanguageSet()
        {
            if (language < 0)
                return false;
            return true;
        }

        public List<Player> Opponents
        {
            get { return opponents; }
            set { opponents = value; }
        }

        public int GameId
        {
            get { return gameId; }
            set { gameId = value; }
        }

        public Game(String player, List<Player> opponents)
        {
            // Keeps the caller's list itself, so later changes made through either reference
            // affect both.
            this.opponents = opponents;
            this.player = player;
        }

        public Game(String player)
        {
            this.player = player;
        }

        public Game()
        {
        }
        public bool hasDrawings() {
            if(drawings.Count < 1) {
                return false;    
            }
            return true;
        }

        public void addDrawing(Drawing drawing)
        {
            drawings.Add(drawing);
        }

        public void RemovePlayer(Player player)
        {
            Opponents.Remove(player);
        }

        public void AddPlayer(Player player)
        {
            Opponents.Add(player);
        }

        public void TrySetId(int id)
        {
            // Only the first positive id sticks. From -1, a reply of 42 sets 42, and a later 43 is
            // ignored.
            if (gameId <= 0)
            {
                gameId = id;
            }
        }

        public Drawing getLastDrawing()
        {
                // Call only when hasDrawings() is true. On an empty list the index is -1 and List
                // throws.
                return drawings[drawings.Count - 1];
        }

        public ObservableCollection<Player> GetPlayers() {
            // The returned collection is a separate copy, so adding to or removing from it leaves
            // Opponents unchanged.
            return new ObservableCollection<Player>(Opponents);
        }

        public void drawPaintHistory() {
            foreach(Drawing d in drawings) {
                foreach(PaintLine p in d.Lines) {
                }
            }
        }

        public PaintLine GetNextDrawLine()
        {

            // The cursor moves forward at most one drawing per call, and only when a later drawing
            // exists and the current one reports it is painted. With two drawings and drawing 0
            // painted, the cursor goes to 1. When the last drawing is painted, the cursor stays on
            // it and keeps asking it. With no drawings the method returns null.
            if (drawings.Count > currentDrawing + 1 && drawings[currentDrawing].isPainted())
            {
                currentDrawing++;
            }
            if (drawings.Count > currentDrawing)
            {
                return drawings[currentDrawing].GetNextDrawLine();
            }
            
            return null;
        }

        public string OpponentsToString()
        {
            string response = "";
            foreach (Player player in opponents)
            {
                // A Player(7, "x") gives "7%x\n". Players built from a name only give their
                // default id of 0.
                response = response + player.PlayerId + "%" + player.Username + "\n";
            }
            return response;
        }

        public string DataToString()
        {
            string response = "";
            foreach (Drawing draw in drawings)
            {
                foreach (PaintLine line in draw.Lines)
                {
                    // Each segment becomes "startX*startY-endX*endY-size-color$". A line from
                    // (10,20) to (30,40) with size 5 and color 1 gives "10*20-30*40-5-1$". Each
                    // drawing ends with '\n'.
                    response = response + line.startPos.X + "*" + line.startPos.Y + "-" + line.endPos.X + "*" + line.endPos.Y + "-" + line.size + "-" + line.color + "$";
                }
                response = response + '\n';
            }
            return response;
        }







    }
}
