/*
 * Defines the rook piece: it chooses its picture by color and allows moves only along a row or
 * column.
 */
using System.Drawing;
using PelsaTec.ChineseChess.Res.Properties;

namespace PelsaTec.ChineseChess.Library
{
    public class Rooks : Chess
    {
        public Rooks(ChessColor color, ChessPoint point, ChessBoard board)
            : base(color, point, board)
        {
        }

        public override Image ChessImage
        {
            get
            {
                if (_color == ChessColor.Red)
                    return ImageHelper.GetImageByAverageIndex(Resources.xchess, 14, 1);
                else
                    return ImageHelper.GetImageByAverageIndex(Resources.xchess, 14, 8);
            }
        }

        protected override bool CanMoveTo(ChessPoint targetPoint)
        {
            if (targetPoint.X != _currentPoint.X && targetPoint.Y != _currentPoint.Y)
                return false;

            // Any piece counted on the path blocks the move, e.g. from (0,0) to (0,5) needs a
            // count of zero; an occupied target is not rejected here.
            if (GetChessCount(_currentPoint, targetPoint) > 0)
                return false;

            return true;
        }

       
    }
}
