/*
 * Models a Chinese chess game for a WinForms client. Each piece derives from Chess, supplies its
 * own CanMoveTo rule and sprite, and moves through the shared MoveTo, which updates the
 * ChessBoard's 9x10 grid and throws GameLoseException when a King is captured. ChessBoard turns
 * mouse clicks into select-then-move steps for Red, applies moves received for Black, redraws a
 * cloned board bitmap, and switches the per-side timers in GameControlPanel. UI changes are passed
 * through SetImage, SetTimer and ControlButtonHandle delegates run with Control.Invoke.
 * ChessBoard.Reset must run before play, because the grid starts empty.
 */
using System;
using System.Drawing;

using System.Windows.Forms;
using PelsaTec.ChineseChess.Res;
using Properties = PelsaTec.ChineseChess.Res.Properties;

namespace PelsaTec.ChineseChess.Library
{
    /// <summary>
    /// 棋子基类
    /// </summary>
    public abstract class Chess
    {
        #region 属性

        /// <summary>
        /// Decides which sprite a piece shows, and blocks MoveTo from capturing a piece of the same
        /// colour.
        /// </summary>
        protected ChessColor _color;
        /// <summary>
        /// Changed only by MoveTo after an accepted move, so it stays equal to the grid cell that
        /// holds this piece.
        /// </summary>
        protected ChessPoint _currentPoint;
        /// <summary>
        /// One board shared by every piece: rule checks read it for blockers, and MoveTo writes the
        /// move into it.
        /// </summary>
        protected ChessBoard _chessboard;

        public ChessColor Color
        {
            get { return _color; }
        }

        public ChessPoint CurrentPoint
        {
            get { return _currentPoint; }
        }

        public abstract Image ChessImage { get; }

        #endregion

        /// <summary>
        /// Does not place the piece on the board; the caller must also store it in the grid at the
        /// same point, as ChessBoard.Reset does, or CurrentPoint and the grid disagree.
        /// </summary>
        public Chess(ChessColor color, ChessPoint p, ChessBoard board)
        {
            _color = color;
            _currentPoint = p;
            _chessboard = board;
        }

        #region 走棋

        /// <summary>
        /// 是否符合本棋子的走法
        /// </summary>
        protected abstract bool CanMoveTo(ChessPoint p);

        /// <summary>
        /// 同一行或同一列上两点之间(不含两端)的棋子数
        /// </summary>
        protected int GetChessCount(ChessPoint from, ChessPoint to)
        {
            // Only squares strictly between the ends are counted, e.g. (0,2) to (0,7) checks rows
            // 3 to 6. Equal points, or points sharing neither row nor column, give 0.
            int count = 0;
            if (from.X == to.X)
            {
                for (int y = Math.Min(from.Y, to.Y) + 1; y < Math.Max(from.Y, to.Y); y++)
                    if (_chessboard[from.X, y] != null) count++;
            }
            else if (from.Y == to.Y)
            {
                for (int x = Math.Min(from.X, to.X) + 1; x < Math.Max(from.X, to.X); x++)
                    if (_chessboard[x, from.Y] != null) count++;
            }
            return count;
        }

        /// <summary>
        /// 走到目标位置,不合法时位置不变;吃掉对方的将帅时抛出GameLoseException
        /// </summary>
        public void MoveTo(ChessPoint p)
        {
            // The target is read before the grid is overwritten, so the King check after the move
            // still knows what was captured.
            Chess target = _chessboard[p];
            // A rejected move returns without any signal; callers detect it by comparing
            // CurrentPoint with the requested point.
            if (target != null && target.Color == _color) return;
            if (!CanMoveTo(p)) return;

            // The old square is cleared before the new one is written, and a capture happens
            // simply by overwriting the target's reference.
            _chessboard[_currentPoint] = null;
            _chessboard[p] = this;
            _currentPoint = p;

            // Thrown after the grid and CurrentPoint are updated, so the winning capture is
            // already on the board when the caller catches it.
            if (target is King)
                throw new GameLoseException("您吃掉了对方的将帅,您胜利了!");
        }

        #endregion
    }

    /// <summary>
    /// The direction of travel is fixed once, from the starting row, and a flag records crossing
    /// the river between rows 4 and 5.
    /// </summary>
    public class Pawns : Chess
    {
          /// <summary>
        /// 是否过河
        /// </summary>
        private bool _isRiverCrossed = false;

        /// <summary>
        /// 上下走步，上为-1， 下为1
        /// </summary>
        private int _step =0;

        public Pawns(ChessColor color, ChessPoint point, ChessBoard board)
            : base(color, point, board)
        {
            // Rows 5 to 9 are the lower half, so those pawns move up (-1): Red starts on row 6 and
            // gets -1, Black starts on row 3 and gets +1.
            if (_currentPoint.Y > 4)
                _step = -1;
            else
                _step = 1;
        }



        /// <summary>
        /// Cuts a new image from the xchess strip on every read, so callers must dispose it. The
        /// strip is split into 14 equal columns (1-based): Red uses column 7 and Black column 14.
        /// </summary>
        public override Image ChessImage
        {
            get 
            {
                if (_color == ChessColor.Red)
                    return ImageHelper.GetImageByAverageIndex(Properties.Resources.xchess, 14, 7);
                else
                    return ImageHelper.GetImageByAverageIndex(Properties.Resources.xchess, 14, 14);
            }
        }
  

      

        /// <summary>
        /// Rejects a backward step, then anything other than one orthogonal square. For a Red pawn
        /// at (4,5) moving to (4,4): the difference -1 is not -step (+1), the distance is 1, and
        /// the row change 5 to 4 sets the river flag.
        /// </summary>
        protected override bool CanMoveTo(ChessPoint p)
        {

            //只能前进
            if (p.Y - _currentPoint.Y == -_step) return false;

            //只能横竖走
            if (Math.Abs(_currentPoint.X - p.X) + Math.Abs(_currentPoint.Y - p.Y) != 1) return false;

            //未过河范围生成的规则
            if (!_isRiverCrossed)
            {
                //判断横向走步是否开始过河
                if (_currentPoint.Y == 4 && p.Y == 5) _isRiverCrossed = true;
                // The flag is set during the check itself and never cleared. Only Reset, by
                // building new pawns, starts again with an uncrossed pawn.
                if (_currentPoint.Y == 5 && p.Y == 4) _isRiverCrossed = true;                
            }

            //未过河时只能向前走,若有横向走动，则为非法
            if (!_isRiverCrossed)
            {
                // Before crossing, a sideways step has a row difference of 0, which is not equal
                // to _step, so it fails.
                if (p.Y - _currentPoint.Y != _step) return false;
            }

            // After crossing, any single orthogonal step that is not backward is allowed.
            return true;
        }
    }

    /// <summary>
    /// Mandarins move one square diagonally and must stay inside a palace area.
    /// </summary>
    public class Mandarins : Chess
    {
        public Mandarins(ChessColor color, ChessPoint point, ChessBoard board)
            : base(color, point, board)
        {
        }



        /// <summary>
        /// Red uses column 5 of the 14-column strip and Black uses column 12.
        /// </summary>
        public override Image ChessImage
        {
            get 
            {
                if (_color == ChessColor.Red)
                    return ImageHelper.GetImageByAverageIndex(Properties.Resources.xchess, 14, 5);
                else
                    return ImageHelper.GetImageByAverageIndex(Properties.Resources.xchess, 14, 12);
            }
        }


        protected override bool CanMoveTo(ChessPoint targetPoint)
        {
            // Allows columns 3 to 5 on rows 0 to 2 or rows 7 to 9, so a target in either palace
            // passes this test.
            if (!((targetPoint.X >= 3 && targetPoint.X <= 5) && (targetPoint.Y <= 2 || targetPoint.Y >= 7)))
            {
                return false;
            }

            // Both deltas must be exactly 1, e.g. (3,9) to (4,8); a straight step such as (4,9) to
            // (4,8) fails.
            if ((Math.Abs(targetPoint.X - _currentPoint.X) != 1) || (Math.Abs(targetPoint.Y - _currentPoint.Y) != 1))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Knights move in an L shape and are blocked by a piece on the adjoining leg square.
    /// </summary>
    public class Knights : Chess
    {
        public Knights(ChessColor color, ChessPoint point, ChessBoard board)
            : base(color, point, board)
        {
        }



        /// <summary>
        /// Red uses column 2 of the 14-column strip and Black uses column 9.
        /// </summary>
        public override Image ChessImage
        {
            get
            {
                if (_color == ChessColor.Red)
                    return ImageHelper.GetImageByAverageIndex(Properties.Resources.xchess, 14, 2);
                else
                    return ImageHelper.GetImageByAverageIndex(Properties.Resources.xchess, 14, 9);
            }
        }

        protected override bool CanMoveTo(ChessPoint p)
        {
            // For a long horizontal L, the leg square is the X midpoint on the current row: from
            // (1,9) to (3,8), the check is on (2,9).
            if ((Math.Abs(_currentPoint.X - p.X) == 2) && (Math.Abs(_currentPoint.Y - p.Y) == 1))
            {
                if ( _chessboard[(_currentPoint.X + p.X) / 2, _currentPoint.Y] == null )
                {
                    return true;
                }
            }

            // For a long vertical L, the leg square is the Y midpoint on the current column: from
            // (1,9) to (2,7), the check is on (1,8).
            if ((Math.Abs(_currentPoint.X - p.X) == 1) && (Math.Abs(_currentPoint.Y - p.Y) == 2))
            {
                if (_chessboard[_currentPoint.X, (_currentPoint.Y + p.Y) / 2] == null)
                {
                    return true;
                }
            }

            // Any other shape, or a blocked leg, is rejected.
            return false;
        }
    }


    /// <summary>
    /// Owns the two side info panels, the control buttons and the per-side clocks. Every change to
    /// a control goes through Invoke, so the delegate runs on the thread that owns that control.
    /// </summary>
    public class GameControlPanel
    {
        private PictureBox _redHistory;
        private PictureBox _blackHistory;
        private PictureBox _pbBegin;
        private PictureBox _pbRegret;
        private PictureBox _pbLost;

        /// <summary>
        /// Used as the zero time. The clocks count by adding seconds to it, and GetTimerStr shows
        /// only minutes and seconds.
        /// </summary>
        private DateTime NullDate = new DateTime(1900, 1, 1, 0, 0, 0);

        /// <summary>
        /// 记录红方全局用时
        /// </summary>
        private DateTime _RedGlobalTimer;

        /// <summary>
        /// 记录红方最近操作用时
        /// </summary>
        private DateTime _RedStepTimer;

        /// <summary>
        /// 记录黑方全局用时
        /// </summary>
        private DateTime _BlackGlobalTimer;

        /// <summary>
        /// 记录黑方最近操作用时
        /// </summary>
        private DateTime _BlackStepTimer;

        /// <summary>
        /// WinForms timers, so their Tick handlers run on the UI thread.
        /// </summary>
        private Timer _RedTimer;
        private Timer _BlackTimer;


        /// <summary>
        /// Zeroes only that side's step time and keeps its total. _SetTimer must be bound to an
        /// instance method of a Form, because its Target is cast to Form to reach Invoke.
        /// </summary>
        public void StartTimer(ChessColor playerColor)
        {
            if (ChessColor.Red == playerColor)
            {
                _RedStepTimer = NullDate;
                (_SetTimer.Target as Form).Invoke(_SetTimer, _RedTimer, true);
            }
            else
            {
                _BlackStepTimer = NullDate;
                (_SetTimer.Target as Form).Invoke(_SetTimer, _BlackTimer, true);
            }

        }

        /// <summary>
        /// The clock is disabled before the step time is zeroed, so the step display restarts from
        /// zero on the next StartTimer.
        /// </summary>
        public void StopTimer(ChessColor playerColor)
        {
            if (ChessColor.Red == playerColor)
            {
               (_SetTimer.Target as Form).Invoke(_SetTimer, _RedTimer, false);
               _RedStepTimer = NullDate;
            }
            else
            {
                (_SetTimer.Target as Form).Invoke(_SetTimer, _BlackTimer, false);
               _BlackStepTimer = NullDate;
              
            }

           
            
        }
        /// <summary>
        /// Tick handlers are attached here once, and all four clock values start at NullDate.
        /// </summary>
        public  GameControlPanel(PictureBox redHistory, PictureBox blackHistory, PictureBox begin
            , PictureBox regret, PictureBox lost, Timer red, Timer black, SetImage setImage, SetTimer setTimer)
        {
            _SetImage = setImage;
            _SetTimer = setTimer;
            _redHistory = redHistory;
            _blackHistory = blackHistory;
            _pbBegin = begin;
            _pbRegret = regret;
            _pbLost = lost;
            _RedTimer = red;
            _BlackTimer = black;
            // Adding these handlers again, for example by a second panel built on the same timers,
            // would make each Tick count twice.
            _RedTimer.Tick += new EventHandler(RedTimer_Tick);
            _BlackTimer.Tick += new EventHandler(BlackTimer_Tick);
            _RedGlobalTimer = NullDate;
            _RedStepTimer = NullDate;
            _BlackGlobalTimer = NullDate;
            _BlackStepTimer = NullDate;
        }

        private SetImage _SetImage;
        private SetTimer _SetTimer;

        /// <summary>
        /// Each Tick adds one second to both Red values, whatever the timer's Interval is, and then
        /// repaints Red's panel.
        /// </summary>
        private void RedTimer_Tick(object sender, EventArgs e)
        {

            _RedStepTimer = _RedStepTimer.AddSeconds(1);
            _RedGlobalTimer = _RedGlobalTimer.AddSeconds(1);
            this.DrawTimerString(ChessColor.Red);
        }

        /// <summary>
        /// Same as the Red handler, for Black's clock values and panel.
        /// </summary>
        private void BlackTimer_Tick(object sender, EventArgs e)
        {
 
            _BlackStepTimer = _BlackStepTimer.AddSeconds(1);
            _BlackGlobalTimer = _BlackGlobalTimer.AddSeconds(1);
            this.DrawTimerString(ChessColor.Black);
        }

        /// <summary>
        /// Stamps the moved piece onto a copy of that side's panel image, then swaps the copy in
        /// through _SetImage.
        /// </summary>
        public void ShowHistory(Chess chess)
        {        
            if( chess.Color == ChessColor.Red )
            {
                Image img = DrawHistoryChess(_redHistory.Image, chess);
                _redHistory.Invoke(_SetImage, _redHistory, img);
               
            }
            else
            {
                Image img = DrawHistoryChess(_blackHistory.Image, chess);
                _blackHistory.Invoke(_SetImage, _blackHistory, img);
                
            }
        }

        /// <summary>
        /// new Bitmap(source) makes a separate bitmap, so the source is not drawn on. The piece is
        /// placed at the fixed offset (36,20), its temporary image is disposed, and the caller owns
        /// the result.
        /// </summary>
        public static Image DrawHistoryChess(Image source, Chess chess)
        {
            Bitmap copyOfImage = new Bitmap(source);

            using (Graphics g = Graphics.FromImage(copyOfImage))
            {
                using (Image image = chess.ChessImage)
                    g.DrawImage(image, 36, 20);
            }
                      
           return copyOfImage;            

        }

        /// <summary>
        /// 写计时到棋盘上
        /// </summary>
        public void DrawTimerString(ChessColor color )
        {
            // Picks the side's panel and its two clock values, draws them on the timer background,
            // and pastes that onto the panel image in place.
            Graphics graph;           
            Font font;
            PictureBox pb;
            DateTime time, moment;
            if (ChessColor.Red == color)
            {
                pb = _redHistory;
                time = _RedGlobalTimer;
                moment = _RedStepTimer;
            }
            else 
            {
                 pb = _blackHistory;
                 time = _BlackGlobalTimer;
                 moment = _BlackStepTimer;
               
            }

            // The total time is drawn at y=6 and the step time at y=30, both in red Arial 12 bold.
            Bitmap bt = Properties.Resources.timer;
            graph = Graphics.FromImage(bt);
            font = new Font("Arial", 12, FontStyle.Bold);
            graph.DrawString(this.GetTimerStr(time), font,
                Brushes.Red, 12, 6);
             graph.DrawString(this.GetTimerStr(moment), font,
                Brushes.Red, 12, 30);
            graph.Dispose();
            font.Dispose();

            // The background is placed at (43,82) on the panel image, at its own size.
            Rectangle rect = new Rectangle(new Point( 33+10, 72 + 10), bt.Size);
           // This draws straight onto the current panel image rather than a copy, so Invalidate is
           // needed to show the change.
           graph = Graphics.FromImage(pb.Image);
           graph.DrawImage(bt, rect);
           graph.Dispose();
           bt.Dispose();
            pb.Invalidate();
        }

        /// <summary>
        /// Produces "MM    SS", e.g. 00:03:07 gives "03    07". Hours are ignored, so 1:05:00 shows
        /// "05    00".
        /// </summary>
        public string GetTimerStr(DateTime time)
        {
            string minutes = GetPad(time.Minute.ToString());
            string seconds = GetPad(time.Second.ToString());
            return string.Format("{0}    {1}", minutes, seconds);
        }

        private string GetPad(string s)
        {
            // Pads to at least two digits and keeps the last two; minute and second values (0 to
            // 59) never need trimming.
            s = s.PadLeft(2, char.Parse("0"));
            return s.Substring(s.Length - 2, 2);
        }

        /// <summary>
        /// The three button delegates must be assigned before the matching SetButton* method is
        /// called, because those methods pass them to Invoke.
        /// </summary>
        public ControlButtonHandle HSetButtonStart
        {
            get { return _SetButtonStart; }
            set { _SetButtonStart = value; }
        }

        public ControlButtonHandle HSetButtonLost
        {
            get { return _SetButtonLost; }
            set { _SetButtonLost = value; }
        }
        public ControlButtonHandle HSetButtonRegret
        {
            get { return _SetButtonRegret; }
            set { _SetButtonRegret = value; }
        }

        private ControlButtonHandle _SetButtonStart;
        private ControlButtonHandle _SetButtonLost;
        private ControlButtonHandle _SetButtonRegret;

        /// <summary>
        /// Runs the start-button delegate on the thread that owns the begin picture box, passing
        /// the enabled state.
        /// </summary>
        public void SetButtonStart(bool enable)
        {
            _pbBegin.Invoke(_SetButtonStart,  enable );      
        }

        public void SetButtonLost(bool enable)
        {
            _pbLost.Invoke(_SetButtonLost,enable);
        }

        public void SetButtonRegret(bool enable)
        {
            _pbRegret.Invoke(_SetButtonRegret, enable);
        }

        /// <summary>
        /// Stops both clocks, which zeroes the step times, and restores both panels to the infopane
        /// image. The running totals are left as they are.
        /// </summary>
        public void Reset()
        {
            StopTimer(ChessColor.Black);
            StopTimer(ChessColor.Red);
            _redHistory.Invoke(_SetImage, _redHistory, Properties.Resources.infopane);
            _blackHistory.Invoke(_SetImage, _blackHistory, Properties.Resources.infopane);
        }

    }


    /// <summary>
    /// The King moves one orthogonal square inside a palace area, and capturing it ends the game
    /// through MoveTo.
    /// </summary>
    public class King : Chess
    {
        public King(ChessColor color, ChessPoint point, ChessBoard board)
            : base(color, point, board)
        {
        }

        /// <summary>
        /// Red uses column 4 of the 14-column strip and Black uses column 11.
        /// </summary>
        public override Image ChessImage
        {
            get
            {
                if (_color == ChessColor.Red)
                    return ImageHelper.GetImageByAverageIndex(Properties.Resources.xchess, 14, 4);
                else
                    return ImageHelper.GetImageByAverageIndex(Properties.Resources.xchess, 14, 11);
            }
        }

        protected override bool CanMoveTo(ChessPoint targetPoint)
        {
            // Same palace test as Mandarins: columns 3 to 5, rows 0 to 2 or 7 to 9.
            if (!(targetPoint.X >= 3 && targetPoint.X <= 5 && (targetPoint.Y <= 2 || targetPoint.Y >= 7)))
            {
                return false;
            }

            // The Manhattan distance must be exactly 1, so diagonal steps fail.
            if ((Math.Abs(targetPoint.X - _currentPoint.X) + Math.Abs(targetPoint.Y - _currentPoint.Y)) != 1)
            {
                return false;
            }

            return true;

        }



    }

    /// <summary>
    /// 坐标辅具
    /// </summary>
    public class CoordinateHelper
    {
        /// <summary>
        /// Pixel size of one grid cell, shared by both conversions.
        /// </summary>
        private static int _cellWidth = 48;



        public static Point CalculatePhysicalPoint(ChessPoint p)
        {
            // The top-left corner of a cell is 48 pixels per step plus a 10-pixel margin: (0,0)
            // maps to (10,10) and (4,9) maps to (202,442).
            return new Point(_cellWidth * p.X + 31 - 21, _cellWidth * p.Y + 31 - 21);

        }

        /// <summary>
        /// Inverse of CalculatePhysicalPoint: (202,442) minus 10 is (192,432), which divides to
        /// (4,9).
        /// </summary>
        public static ChessPoint TranslatePointToChessPoint(Point p)
        {
           
            int offsetX = 10; // x偏差
            int offsetY = 10;  // y偏差

            int x = p.X - offsetX;
            int y = p.Y - offsetY;

            // Integer division truncates toward zero, so a click up to 47 pixels left of or above
            // the margin still maps to column or row 0. The result is not range-checked here.
            return new ChessPoint(x / _cellWidth, y / _cellWidth);
        }

        /// <summary>
        /// Mirrors a point through the board centre: (0,0) becomes (8,9) and (1,2) becomes (7,7).
        /// For in-range points, Abs equals 8-X and 9-Y.
        /// </summary>
        public static ChessPoint Reverse(ChessPoint point)
        {
            int x = Math.Abs(point.X -8);
            int y = Math.Abs(point.Y - 9);
            return new ChessPoint(x, y);

        }
    }

    /// <summary>
    /// Cuts single sprites out of a horizontal sprite strip.
    /// </summary>
    public class ImageHelper
    {
        public static Image GetImageByAverageIndex(Image original, int count, int index)
        {
            // Integer division drops any leftover pixels. The index is 1-based: with a 560-pixel
            // strip and count 14, the width is 40 and index 7 starts at x=240.
            int width = original.Width / count;
         
            return CutImage(original, width * (index - 1), width, original.Height);
         
        }

        private static Image CutImage(Image original, int start, int width, int height)
        {
            // Copies one full-height column into a new bitmap; the caller owns the returned image.
            Bitmap bm = new Bitmap(width, height);
            Graphics graph = Graphics.FromImage(bm);
            Rectangle srcRect = new Rectangle(start, 0, width, height);
            Rectangle destRect = new Rectangle(0, 0, width, height);
            graph.DrawImage(original, destRect, srcRect, GraphicsUnit.Pixel);         
            // Magenta (255,0,255) pixels become transparent, so the board shows through around the
            // piece.
            bm.MakeTransparent(Color.FromArgb(255, 0, 255));
            graph.Dispose();
            return bm;
        }
    }

    /// <summary>
    /// A value type, so the default Equals compares X and Y. MoveChess and MoveChessByRemote rely
    /// on this to tell whether MoveTo accepted a move.
    /// </summary>
    public struct ChessPoint
    {
        public ChessPoint(int x, int y)
        {
            _x = x;
            _y = y;
        }
        private int _x;

        public int X
        {
            get { return _x; }
            set { _x = value; }
        }
        private int _y;

        public int Y
        {
            get { return _y; }
            set { _y = value; }
        }
    }

    /// <summary>
    /// Carries the win message from MoveTo up to ChessBoard.MoveChess, which catches it.
    /// </summary>
    public class GameLoseException : Exception
    {
        public GameLoseException(string msg)
            : base(msg)
        {

        }
    }

    /// <summary>
    /// 出错信息提示类
    /// </summary>
    public class Msg
    {
        /// <summary>
        /// 询问
        /// </summary>
        /// <param name="msg">提示信息</param>
        /// <returns>false:cancel，true:OK</returns>
        public static bool AskQuestion(string msg)
        {
            // Button2 makes "No" the default, so only an explicit "Yes" returns true.
            DialogResult d = MessageBox.Show(msg, "确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            return (d == DialogResult.Yes);
        }

        /// <summary>
        /// 显示异常信息
        /// </summary>
        /// <param name="e">异常</param>
        public static void ShowException(Exception e)
        {
            // Shows only the exception's Message, in a warning box.
            Warning(e.Message);

        }

        /// <summary> 
        /// 警告信息
        /// </summary>
        /// <param name="msg">消息</param>
        public static void Warning(string msg)
        {
            MessageBox.Show(msg, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }
        /// <summary> 
        /// 错误信息
        /// </summary>
        /// <param name="msg">消息</param>
        public static void ShowError(string msg)
        {
            // Shows the Stop icon, but with the same caption as Warning.
            MessageBox.Show(msg, "警告", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// 一般信息
        /// </summary>
        /// <param name="msg">消息</param>
        public static void ShowInformation(string msg)
        {
            MessageBox.Show(msg, "信息", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        }
    }

    /// <summary>
    /// 棋盘
    /// </summary>
    public class ChessBoard
    {
      


       /// <summary>
       /// Delegate that ChessBoard passes to the board PictureBox's Invoke to set its image on that
       /// control's thread.
       /// </summary>
       private SetImage _SetImage;


       /// <summary>
       /// Rebuilds the starting position: Black fills rows 0 to 3 and Red rows 6 to 9. Each piece
       /// gets the same point as its array index, which keeps CurrentPoint and the grid in step.
       /// The selection is cleared and the board redrawn.
       /// </summary>
       public void  Reset()
       {
           // A new array drops every old piece, including pawn river flags.
           _chesses = new Chess[9, 10];
           _currentChess = null;

           // black
           _chesses[0, 0] = new Rooks(ChessColor.Black, new ChessPoint(0, 0), this);
           _chesses[1, 0] = new Knights(ChessColor.Black, new ChessPoint(1, 0), this);
           _chesses[2, 0] = new Elephants(ChessColor.Black, new ChessPoint(2, 0), this);
           _chesses[3, 0] = new Mandarins(ChessColor.Black, new ChessPoint(3, 0), this);
           _chesses[4, 0] = new King(ChessColor.Black, new ChessPoint(4, 0), this);
           _chesses[5, 0] = new Mandarins(ChessColor.Black, new ChessPoint(5, 0), this);
           _chesses[6, 0] = new Elephants(ChessColor.Black, new ChessPoint(6, 0), this);
           _chesses[7, 0] = new Knights(ChessColor.Black, new ChessPoint(7, 0), this);
           _chesses[8, 0] = new Rooks(ChessColor.Black, new ChessPoint(8, 0), this);

           _chesses[1, 2] = new Cannons(ChessColor.Black, new ChessPoint(1, 2), this);
           _chesses[7, 2] = new Cannons(ChessColor.Black, new ChessPoint(7, 2), this);

           _chesses[0, 3] = new Pawns(ChessColor.Black, new ChessPoint(0, 3), this);
           _chesses[2, 3] = new Pawns(ChessColor.Black, new ChessPoint(2, 3), this);
           _chesses[4, 3] = new Pawns(ChessColor.Black, new ChessPoint(4, 3), this);
           _chesses[6, 3] = new Pawns(ChessColor.Black, new ChessPoint(6, 3), this);
           _chesses[8, 3] = new Pawns(ChessColor.Black, new ChessPoint(8, 3), this);


           // red
           _chesses[0, 9] = new Rooks(ChessColor.Red, new ChessPoint(0, 9), this);
           _chesses[1, 9] = new Knights(ChessColor.Red, new ChessPoint(1, 9), this);
           _chesses[2, 9] = new Elephants(ChessColor.Red, new ChessPoint(2, 9), this);
           _chesses[3, 9] = new Mandarins(ChessColor.Red, new ChessPoint(3, 9), this);
           _chesses[4, 9] = new King(ChessColor.Red, new ChessPoint(4, 9), this);
           _chesses[5, 9] = new Mandarins(ChessColor.Red, new ChessPoint(5, 9), this);
           _chesses[6, 9] = new Elephants(ChessColor.Red, new ChessPoint(6, 9), this);
           _chesses[7, 9] = new Knights(ChessColor.Red, new ChessPoint(7, 9), this);
           _chesses[8, 9] = new Rooks(ChessColor.Red, new ChessPoint(8, 9), this);

           _chesses[1, 7] = new Cannons(ChessColor.Red, new ChessPoint(1, 7), this);
           _chesses[7, 7] = new Cannons(ChessColor.Red, new ChessPoint(7, 7), this);

           _chesses[0, 6] = new Pawns(ChessColor.Red, new ChessPoint(0, 6), this);
           _chesses[2, 6] = new Pawns(ChessColor.Red, new ChessPoint(2, 6), this);
           _chesses[4, 6] = new Pawns(ChessColor.Red, new ChessPoint(4, 6), this);
           _chesses[6, 6] = new Pawns(ChessColor.Red, new ChessPoint(6, 6), this);
           _chesses[8, 6] = new Pawns(ChessColor.Red, new ChessPoint(8, 6), this);

           this.DrawChessBoard();
       }

        /// <summary>
        /// Only wires the click handler; the grid stays empty until Reset runs.
        /// </summary>
        public ChessBoard(PictureBox pb, Game game,SetImage handle)
        {
         
            _SetImage = handle;
            _currentGame = game;
            _pbChessBoard = pb;
            _pbChessBoard.MouseClick += new MouseEventHandler(OnChessBoard_MouseClick);                    
        }

        private PictureBox _pbChessBoard = null;

        /// <summary>
        /// 棋子的集合
        /// </summary>
        private Chess[,] _chesses = new Chess[9, 10];

        /// <summary>
        /// No bounds check, so a point outside 9x10 throws IndexOutOfRangeException.
        /// </summary>
        public Chess this[ChessPoint p]
        {
            get { return _chesses[p.X, p.Y]; }
            set { _chesses[p.X, p.Y] = value; }
        }
        public Chess this[int x, int y]
        {
            get { return _chesses[x, y]; }
            set { _chesses[x, y] = value; }
        }

        /// <summary>
        /// Gates mouse input. A local move clears it, and an accepted remote move sets it again.
        /// </summary>
        private bool _EnableMove = false;
        public bool EnableMove
        {
            get { return _EnableMove; }
            set { _EnableMove = value; }
        }

        /// <summary>
        /// Draws on a clone so the resource image stays unchanged. Each piece is drawn 43x43 at its
        /// cell corner, and the selected piece gets the focus overlay with its white made
        /// transparent.
        /// </summary>
        public void DrawChessBoard()
        {    
            //复制一份图片
          Bitmap board = Properties.Resources.xqboard.Clone()  as Bitmap;         
            Graphics graph = Graphics.FromImage(board);
           

            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    if (_chesses[x, y] != null)
                    {
                        Point p = CoordinateHelper.CalculatePhysicalPoint(new ChessPoint(x, y));
                        using (Image image = _chesses[x, y].ChessImage)
                            graph.DrawImage(image, p.X, p.Y,43,43);
                        if (_chesses[x, y] == _currentChess)
                        {
                            Bitmap focus = Properties.Resources.focus.Clone()  as Bitmap;
                            focus.MakeTransparent(Color.FromArgb(255, 255, 255));
                            graph.DrawImage(focus, p.X, p.Y,43,43);
                            focus.Dispose();
                        }
                    }
                }
            }
            graph.Dispose();
            // The new bitmap is handed to the PictureBox through _SetImage on the control's
            // thread.
            _pbChessBoard.Invoke(_SetImage, _pbChessBoard, board);	
        
        }
        /// <summary>
        /// 根据收到的数据，远程走棋
        /// </summary>
        /// <param name="fromPoint">被移动用ChessPoint</param>
        /// <param name="toPoint">移动到ChessPoint</param>
        public void MoveChessByRemote(ChessPoint fromPoint, ChessPoint toPoint)
        {
            // Remote coordinates are checked before indexing, because the indexer has no bounds
            // check.
            if (!IsOnBoard(fromPoint) || !IsOnBoard(toPoint)) return;

            Chess c = this[fromPoint];
            // Only Black pieces may be moved by remote data, and an empty source square is
            // ignored.
            if (c == null || c.Color != ChessColor.Black) return;

            // A GameLoseException from this call is not caught here and reaches the caller.
            c.MoveTo(toPoint);
            //如果移动后位置没有改变，则不是合法移动
            if (!c.CurrentPoint.Equals(toPoint)) return;

            // Once the remote move is accepted, local input is re-enabled, the move is recorded
            // and drawn, and the clock passes to Red.
            _EnableMove = true;
            _currentGame.ShowHistory(c);
            this.DrawChessBoard();


            CurrentGame.ControlPanel.StartTimer(ChessColor.Red);
            CurrentGame.ControlPanel.StopTimer(ChessColor.Black);
        }

        /// <summary>
        /// Valid points are X from 0 to 8 and Y from 0 to 9, taken from the grid's dimensions.
        /// </summary>
        private bool IsOnBoard(ChessPoint p)
        {
            return p.X >= 0 && p.X < _chesses.GetLength(0) && p.Y >= 0 && p.Y < _chesses.GetLength(1);
        }

        /// <summary>
        /// Runs a click state machine. With nothing selected, a click selects a Red piece. Clicking
        /// the selected piece does nothing. Clicking another piece of its colour moves the
        /// selection. Any other click tries to move there.
        /// </summary>
        public void MoveChess(ChessPoint point)
        {
           
            try
            {
               
                Chess movingChess = this[point];

                // The first click only accepts a Red piece; clicks on empty or Black squares are
                // ignored.
                if (CurrentChess == null)
                {
                    if (movingChess == null) return;
                    if (movingChess.Color != ChessColor.Red)
                    {
                        return;
                    }
                    CurrentChess = movingChess;
                    this.DrawChessBoard();

                    return;
                }

                // Clicking the already selected piece keeps the selection.
                if (movingChess == CurrentChess) return;

                // Switching to another own piece redraws so the focus overlay moves.
                if ((movingChess != null) && (movingChess.Color == CurrentChess.Color))
                {
                    CurrentChess = movingChess;
                    DrawChessBoard();
                    return;
                }
                // Saved before MoveTo changes CurrentPoint, because the remote side needs the
                // source square.
                ChessPoint beforePoint = CurrentChess.CurrentPoint;

                CurrentChess.MoveTo(point);
                //如果移动后位置没有改变，则不是合法移动
                if (!CurrentChess.CurrentPoint.Equals(point)) return;

                // Sent only after the move was accepted locally. Moving is blocked before sending, so
                // an early reply's MoveChessByRemote re-enables it and is not undone here.
                _EnableMove = false;
                CurrentGame.SendPointToRemote(beforePoint, point);
                // Recorded before the selection is cleared, since ShowHistory uses CurrentChess.
                _currentGame.ShowHistory(CurrentChess);
                this.CurrentChess = null;
                DrawChessBoard();               
                // After a local move, Red's clock stops and Black's starts, the reverse of
                // MoveChessByRemote.
                CurrentGame.ControlPanel.StopTimer(ChessColor.Red);
                CurrentGame.ControlPanel.StartTimer(ChessColor.Black);
                
            }
            catch (GameLoseException e)
            {                
                // On a King capture, the game is marked won and over before the message box
                // blocks. This path does not redraw the board.
                _currentGame.Victory();              
                _currentGame.Gameover();                
                Msg.ShowInformation(e.Message);
            }
          
        }

        /// <summary>
        /// 鼠标消息函数
        /// </summary>
        /// <param name="sender">消息发送者</param>
        /// <param name="e">参数</param>
        private void OnChessBoard_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks are ignored unless moves are enabled, the Red player is ready and a game is
            // playing.
            if (!EnableMove) return;

            if (!this._currentGame.PlayerRed.Ready) return;                

            if (!_currentGame.IsPlaying) return;

            // The translated point is not range-checked before MoveChess indexes the grid with it.
            ChessPoint point = CoordinateHelper.TranslatePointToChessPoint(e.Location);
            MoveChess(point);
            
        }



        /// <summary>
        /// 当前棋子
        /// </summary>
        private Chess _currentChess = null;

        /// <summary>
        /// The selected piece, drawn with the focus overlay and moved by the next valid click.
        /// </summary>
        public Chess CurrentChess
        {
            get { return _currentChess; }
            set { _currentChess = value; }
        }

        

        private Game _currentGame = null;

        /// <summary>
        /// The game that supplies the control panel, remote sending and the win and game-over
        /// handling.
        /// </summary>
        public Game CurrentGame
        {
            get { return _currentGame; }          
        }
    }
}
