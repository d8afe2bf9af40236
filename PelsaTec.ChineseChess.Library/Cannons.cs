/*
 * Defines the cannon piece: it picks its red or black picture from the shared piece sprite and
 * judges legal moves by straight line and by how many pieces stand on the path.
 */
using System.Drawing;
using PelsaTec.ChineseChess.Res.Properties;

namespace PelsaTec.ChineseChess.Library
{
    public class Cannons : Chess
    {
        public Cannons(ChessColor color, ChessPoint point, ChessBoard board)
            : base(color, point, board)
        {
        }

        public override Image ChessImage
        {
            get
            {
                if (_color == ChessColor.Red)
                    return ImageHelper.GetImageByAverageIndex(Resources.xchess, 14, 3);
                else
                    return ImageHelper.GetImageByAverageIndex(Resources.xchess, 14, 10);
            }
        }

        protected override bool CanMoveTo(ChessPoint targPoint)
        {
            // 炮能够移动的条件：
            //横向和纵向可以移动
            //目标位置没有棋子时移动范围内不能有棋子
            //目标位置有棋子时移动范围内只能有一个棋子

            if (targPoint.X != _currentPoint.X && targPoint.Y != _currentPoint.Y)
                return false;

            // Capture case: an occupied target needs exactly one piece counted on the path, e.g.
            // from (1,2) to (1,7) with only (1,4) counted passes, while (1,4) and (1,5) counted
            // fails.
            if (_chessboard[targPoint] != null && GetChessCount(_currentPoint, targPoint) != 1)
                return false;

            // Plain move: an empty target needs a clear path, as for a rook.
            if (_chessboard[targPoint] == null && GetChessCount(_currentPoint, targPoint) > 0)
                return false;

            return true;
        }
    }
}
