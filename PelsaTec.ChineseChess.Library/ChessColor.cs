/*
 * Names the two sides a piece or player belongs to.
 */
namespace PelsaTec.ChineseChess.Library
{
    public enum ChessColor
    {
        Red,
        Black
    }
}
