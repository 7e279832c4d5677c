/*
 * One recorded stroke segment: its two endpoints, thickness and numeric color code. The
 * constructor takes color before size.
 */
using System.Windows;

namespace Meme2
{
    public class PaintLine
    {
        public Point startPos;
        public Point endPos;
        public int size, color;

        public PaintLine(Point startPos, Point endPos, int color, int size)
        {
            this.startPos = startPos;
            this.endPos = endPos;
            this.color = color;
            this.size = size;
        }
    }
}
