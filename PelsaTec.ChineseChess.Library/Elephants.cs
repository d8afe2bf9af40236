/*
 * Defines the elephant piece: it chooses its picture by color and allows only moves of exactly two
 * squares diagonally that stay on its own half of the board.
 */
using System;
using System.Drawing;
using PelsaTec.ChineseChess.Res.Properties;

namespace PelsaTec.ChineseChess.Library
{
    public class Elephants : Chess
    {
        public Elephants(ChessColor color, ChessPoint p, ChessBoard board)
            : base(color, p, board)
        {
        }
        public override Image ChessImage
        {
            get
            {
                if (_color == ChessColor.Red)
                    return ImageHelper.GetImageByAverageIndex(Resources.xchess, 14, 6);
                else
                    return ImageHelper.GetImageByAverageIndex(Resources.xchess, 14, 13);
            }
        }

        protected override bool CanMoveTo(ChessPoint p)
        {
            if ((Math.Abs(_currentPoint.X - p.X) == 2 && Math.Abs(_currentPoint.Y - p.Y) == 2) == false)
                return false;

            // The midpoint must be empty, e.g. from (2,0) to (4,2) a piece on (3,1) blocks the
            // move.
            if (_chessboard[(_currentPoint.X + p.X) / 2, (_currentPoint.Y + p.Y) / 2] != null)
                return false;

            // Rows 0–4 and rows 5–9 are the two halves, and a move may not cross from one to the
            // other.
            if (_currentPoint.Y <= 4 && p.Y > 4)
                return false;

            if (_currentPoint.Y >= 5 && p.Y < 5)
                return false;

            return true;
        }
    }
}
