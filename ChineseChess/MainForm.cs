/*
 * Builds a fixed-size window with the board picture on the left and a column of controls from
 * x=460: the black and red history panes, three image buttons, an address box and an invite
 * button. The constructor hands these controls and small callback delegates to the shared Game's
 * ChessBoard and GameControlPanel. Those objects then change images, timers and button states only
 * through ShowImage, EnableTimer and the EnableButton methods. In the other direction, each click
 * handler forwards to one Game method. Board and panel are created in the constructor but reset
 * only in the Load handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelsaTec.ChineseChess.Library;
using PelsaTec.ChineseChess.Res.Properties;

namespace PelsaTec.ChineseChess
{
    /// <summary>
    /// 主窗口:棋盘、双方信息栏、按钮和计时器
    /// </summary>
    public class MainForm : Form
    {
        #region 属性

        private const string TITLE = "中国象棋";

        /// <summary>
        /// The process-wide Game instance; the tests reach the same object through
        /// Game.CurrentGame.
        /// </summary>
        private Game _game = Game.CurrentGame;
        private PictureBox _pbBoard = new PictureBox();
        private PictureBox _pbBlackHistory = new PictureBox();
        private PictureBox _pbRedHistory = new PictureBox();
        private PictureBox _pbBegin = new PictureBox();
        private PictureBox _pbRegret = new PictureBox();
        private PictureBox _pbLost = new PictureBox();
        private TextBox _txtAddress = new TextBox();
        private Button _btnInvite = new Button();
        /// <summary>
        /// Both clocks tick every second once enabled, and only EnableTimer, called by the control
        /// panel, switches them on or off.
        /// </summary>
        private Timer _redTimer = new Timer();
        private Timer _blackTimer = new Timer();

        #endregion

        #region 构造函数

        public MainForm()
        {
            Text = TITLE;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            ClientSize = new Size(690, 500);

            // The board takes the size of its resource image and keeps the default top-left
            // location; it is added with AddRange below rather than through AddPicture.
            _pbBoard.Size = Resources.xqboard.Size;
            AddPicture(_pbBlackHistory, 460, 0, 180, 200);
            AddPicture(_pbBegin, 460, 210, 70, 28).Image = Resources.button_begin;
            AddPicture(_pbRegret, 535, 210, 70, 28).Image = Resources.button_regret;
            AddPicture(_pbLost, 610, 210, 70, 28).Image = Resources.button_lost;
            AddPicture(_pbRedHistory, 460, 300, 180, 200);
            // Regret and resign stay disabled until the library enables them through the handlers
            // wired below.
            _pbRegret.Enabled = false;
            _pbLost.Enabled = false;
            _txtAddress.SetBounds(460, 252, 140, 24);
            _btnInvite.SetBounds(605, 250, 75, 26);
            _btnInvite.Text = "邀请";
            Controls.AddRange(new Control[] { _pbBoard, _txtAddress, _btnInvite });
            _redTimer.Interval = 1000;
            _blackTimer.Interval = 1000;

            // Only the red, local player is created here; PlayerBlack, which OnConnection reads,
            // is not set in this class.
            _game.PlayerRed = new Player(ChessColor.Red, _game.GetPlayerName());
            // ChessBoard and GameControlPanel must exist before Load fires, since MainForm_Load
            // resets both.
            _game.ChessBoard = new ChessBoard(_pbBoard, _game, new SetImage(ShowImage));
            _game.ControlPanel = new GameControlPanel(_pbRedHistory, _pbBlackHistory, _pbBegin, _pbRegret, _pbLost
                , _redTimer, _blackTimer, new SetImage(ShowImage), new SetTimer(EnableTimer));
            _game.ControlPanel.HSetButtonStart = new ControlButtonHandle(EnableButtonStart);
            _game.ControlPanel.HSetButtonLost = new ControlButtonHandle(EnableButtonLost);
            _game.ControlPanel.HSetButtonRegret = new ControlButtonHandle(EnableButtonRegret);

            Load += new EventHandler(MainForm_Load);
            FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
            _pbBegin.Click += new EventHandler(Begin_Click);
            _pbRegret.Click += new EventHandler(Regret_Click);
            _pbLost.Click += new EventHandler(Lost_Click);
            _btnInvite.Click += new EventHandler(Invite_Click);
        }

        private PictureBox AddPicture(PictureBox pb, int x, int y, int width, int height)
        {
            pb.SetBounds(x, y, width, height);
            Controls.Add(pb);
            return pb;
        }

        #endregion

        #region 事件

        private void MainForm_Load(object sender, EventArgs e)
        {
            _game.ChessBoard.Reset();
            _game.ControlPanel.Reset();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _game.CloseGame();
        }

        private void Begin_Click(object sender, EventArgs e)
        {
            _game.StandBy(true);
        }

        private void Regret_Click(object sender, EventArgs e)
        {
            _game.Regret();
        }

        private void Lost_Click(object sender, EventArgs e)
        {
            _game.Lost();
        }

        private void Invite_Click(object sender, EventArgs e)
        {
            // The address is trimmed before connecting, and the outcome comes back as a string to
            // OnConnection rather than as a return value.
            _game.ConnectPlayer(new ConnectionCallBack(OnConnection), _txtAddress.Text.Trim(), _game.GetPlayerName());
        }

        #endregion

        #region 供类库调用的委托

        /// <summary>
        /// 邀请的结果:成功时在标题上显示对手
        /// </summary>
        private void OnConnection(string backMsg)
        {
            // Only the exact string SUCCESS counts; any other reply is shown as a warning and the
            // caption stays unchanged.
            if (backMsg == "SUCCESS")
                Text = TITLE + " - " + _game.PlayerBlack.Name;
            else
                Msg.Warning(backMsg);
        }

        /// <summary>
        /// ShowImage and EnableTimer are passed to the library as SetImage and SetTimer delegates,
        /// so it changes the controls and timers it was given by calling back into the form.
        /// </summary>
        private void ShowImage(PictureBox control, Image img)
        {
            control.Image = img;
        }

        private void EnableTimer(Timer timer, bool enable)
        {
            timer.Enabled = enable;
        }

        private void EnableButtonStart(bool enable)
        {
            _pbBegin.Enabled = enable;
        }

        private void EnableButtonLost(bool enable)
        {
            _pbLost.Enabled = enable;
        }

        private void EnableButtonRegret(bool enable)
        {
            _pbRegret.Enabled = enable;
        }

        #endregion
    }
}
