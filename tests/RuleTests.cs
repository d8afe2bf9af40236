/*
 * Checks each piece's movement rules on a fresh ChessBoard per test, holding only the pieces a
 * case needs. A move counts as allowed when MoveTo leaves the piece on the target. A refused move
 * leaves it in place, so each call starts from the square the last successful one reached.
 * Parallel runs are off for the whole assembly because these tests and GameTests share
 * Game.CurrentGame.
 */
using System.Windows.Forms;
using PelsaTec.ChineseChess.Library;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelsaTec.ChineseChess.Tests
{
    /// <summary>
    /// 各棋子走法的规则
    /// </summary>
    public class RuleTests
    {
        private const ChessColor Red = ChessColor.Red;
        private const ChessColor Black = ChessColor.Black;
        private ChessBoard _board = new ChessBoard(new PictureBox(), Game.CurrentGame, null);

        private static ChessPoint P(int x, int y)
        {
            return new ChessPoint(x, y);
        }

        private Chess Put(Chess chess)
        {
            _board[chess.CurrentPoint] = chess;
            return chess;
        }

        private static bool Moves(Chess chess, int x, int y)
        {
            chess.MoveTo(P(x, y));
            // MoveTo gives no result, so success is read from the piece's position afterwards.
            return chess.CurrentPoint.Equals(P(x, y));
        }

        [Fact]
        public void Rook_MovesInAnOpenLine()
        {
            Chess rook = Put(new Rooks(Red, P(0, 9), _board));
            Put(new Pawns(Black, P(0, 6), _board));
            Assert.False(Moves(rook, 1, 8));
            // The black pawn at (0, 6) blocks the file, so (0, 5) beyond it is refused while (0,
            // 7) before it is allowed.
            Assert.False(Moves(rook, 0, 5));
            Assert.True(Moves(rook, 0, 7));
        }

        [Fact]
        public void Cannon_CapturesOverExactlyOneScreen()
        {
            Chess cannon = Put(new Cannons(Red, P(4, 7), _board));
            Put(new Pawns(Black, P(4, 3), _board));
            Put(new Pawns(Black, P(4, 1), _board));
            Assert.False(Moves(cannon, 5, 6));
            // (4, 2) is an empty square past one screen, and (4, 3) has no screen before it; only
            // the capture at (4, 1), over the single pawn at (4, 3), succeeds.
            Assert.False(Moves(cannon, 4, 2));
            Assert.False(Moves(cannon, 4, 3));
            Assert.True(Moves(cannon, 4, 1));
        }

        [Fact]
        public void Knight_IsStoppedByItsLeg()
        {
            Chess knight = Put(new Knights(Red, P(1, 9), _board));
            Put(new Pawns(Red, P(1, 8), _board));
            Assert.False(Moves(knight, 1, 7));
            // (2, 7) needs the leg at (1, 8), which the pawn holds; (3, 8) goes sideways first,
            // past the empty leg (2, 9).
            Assert.False(Moves(knight, 2, 7));
            Assert.True(Moves(knight, 3, 8));
        }

        [Fact]
        public void Elephant_IsStoppedByItsEyeAndTheRiver()
        {
            Chess elephant = Put(new Elephants(Red, P(2, 9), _board));
            Put(new Pawns(Red, P(3, 8), _board));
            Assert.False(Moves(elephant, 2, 7));
            // The eye for (4, 7) is (3, 8), held by the pawn. The moves to (0, 7) and then (2, 5)
            // pass empty eyes, while (4, 3) would cross the river past row 5.
            Assert.False(Moves(elephant, 4, 7));
            Assert.True(Moves(elephant, 0, 7));
            Assert.True(Moves(elephant, 2, 5));
            Assert.False(Moves(elephant, 4, 3));
        }

        [Fact]
        public void Mandarin_StepsDiagonallyInsideThePalace()
        {
            Chess mandarin = Put(new Mandarins(Red, P(3, 9), _board));
            Assert.False(Moves(mandarin, 3, 8));
            Assert.True(Moves(mandarin, 4, 8));
            Assert.True(Moves(mandarin, 5, 7));
            Assert.False(Moves(mandarin, 6, 6));
        }

        [Fact]
        public void King_StepsStraightInsideThePalace()
        {
            Chess king = Put(new King(Red, P(4, 9), _board));
            Assert.False(Moves(king, 5, 8));
            Assert.True(Moves(king, 3, 9));
            Assert.False(Moves(king, 2, 9));
        }

        [Fact]
        public void Pawn_GoesSidewaysOnlyAfterTheRiver()
        {
            Chess pawn = Put(new Pawns(Red, P(0, 6), _board));
            // Before the river a red pawn only steps forward one row, so back, two rows and
            // sideways all fail. From row 4 it may go sideways but still never back.
            Assert.False(Moves(pawn, 0, 7));
            Assert.False(Moves(pawn, 0, 4));
            Assert.False(Moves(pawn, 1, 6));
            Assert.True(Moves(pawn, 0, 5));
            Assert.True(Moves(pawn, 0, 4));
            Assert.True(Moves(pawn, 1, 4));
            Assert.False(Moves(pawn, 1, 5));

            Chess black = Put(new Pawns(Black, P(8, 3), _board));
            Assert.True(Moves(black, 8, 4));
            Assert.True(Moves(black, 8, 5));
            Assert.True(Moves(black, 7, 5));
        }

        [Fact]
        public void MoveTo_RefusesOwnPieceBeforeTheRulesAndCaptures()
        {
            Chess pawn = Put(new Pawns(Red, P(0, 5), _board));
            Chess rook = Put(new Rooks(Red, P(0, 4), _board));
            Assert.False(Moves(pawn, 0, 4));
            // (1, 5) is a sideways step before the pawn has crossed, so it is refused as well.
            Assert.False(Moves(pawn, 1, 5));

            Put(new Pawns(Black, P(0, 2), _board));
            Assert.True(Moves(rook, 0, 2));
            Assert.Null(_board[0, 4]);
            Assert.Same(rook, _board[0, 2]);
        }

        [Fact]
        public void MoveTo_CapturingTheKingWinsTheGame()
        {
            Chess rook = Put(new Rooks(Red, P(4, 5), _board));
            Put(new King(Black, P(4, 0), _board));
            Assert.Throws<GameLoseException>(() => rook.MoveTo(P(4, 0)));
        }
    }
}
