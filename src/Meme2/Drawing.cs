/*
 * Holds a drawing as an ordered list of line segments with a replay cursor: addLine appends,
 * GetNextDrawLine hands segments out one at a time in the order added, and isPainted is true once
 * the cursor has reached the end.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media;
namespace Meme2
{
    public class Drawing
    {
        private List<PaintLine> lines = new List<PaintLine>();

        public List<PaintLine> Lines { get { return lines; } }
        public int color = 6;
        public int size = 10;
        public SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
        public int currentLine = 0;

        public void addLine(Point startPos, Point endPos, int color, int size)
        {
            lines.Add(new PaintLine(startPos, endPos, color, size));
        }

        public bool isPainted()
        {
            if (lines.Count > currentLine)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null once every segment has been handed out; nothing in this class moves
        /// currentLine back.
        /// </summary>
        public PaintLine GetNextDrawLine()
        {
            if (lines.Count > currentLine)
            {
                return lines[currentLine++];
            }
            return null;
        }
    }
}
