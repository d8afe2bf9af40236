/*
 * Drives a whole networked game end to end. A fixture runs MainForm on its own STA thread, while
 * the test thread plays a remote opponent through a TCP listener and one-shot client connections.
 * The GameTests steps share that fixture and the Game.CurrentGame singleton. ByNameOrderer runs
 * them in name order, so each step starts from the board, clocks and connection the previous one
 * left. Private members are reached by reflection, and work on controls is marshalled to the
 * form's thread through Invoke or BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PelsaTec.ChineseChess.Library;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using Timer = System.Windows.Forms.Timer;

namespace PelsaTec.ChineseChess.Tests
{
    /// <summary>
    /// 按方法名的顺序运行:每一步接着上一步进行
    /// </summary>
    public class ByNameOrderer : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            // Ordering is by plain name comparison, so Step1 to Step9 run in number order; a
            // Step10 would sort before Step2.
            return testCases.OrderBy(t => t.TestMethod.Method.Name);
        }
    }

    /// <summary>
    /// 主窗口在自己的线程上运行,游戏这台主机是127.0.0.1;测试本身是另一台主机上的对手(127.0.0.2)
    /// </summary>
    public class GameFixture : IDisposable
    {
        private const int PORT = 26978;
        private static readonly IPAddress PeerAddress = IPAddress.Parse("127.0.0.2");

        public MainForm Form;
        public TcpListener Peer = new TcpListener(PeerAddress, PORT);

        public GameFixture()
        {
            // WinForms needs an STA thread with its own message loop; making it a background
            // thread keeps it from holding the test process open.
            Thread thread = new Thread(new ThreadStart(RunForm));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // Waits until the form has loaded and the board picture has an image, or fails after
            // ten seconds.
            WaitUntil(() => Form != null && Field<PictureBox>("_pbBoard").Image != null);
        }

        private void RunForm()
        {
            MainForm form = new MainForm();
            // This handler is attached after the constructor's own Load handler, so Form becomes
            // visible to the tests only after MainForm_Load has run.
            form.Load += delegate { Form = form; };
            Application.Run(form);
        }

        public T Field<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
        }

        public void OnForm(Action action)
        {
            Form.Invoke(action);
        }

        /// <summary>
        /// 像用户一样点击主窗口上的一个控件
        /// </summary>
        public void ClickOn(string name, EventArgs e)
        {
            Control control = Field<Control>(name);
            // A MouseEventArgs goes to the protected OnMouseClick so handlers get the click
            // position; anything else goes to OnClick, as for the image buttons.
            string method = e is MouseEventArgs ? "OnMouseClick" : "OnClick";
            OnForm(() => typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e }));
        }

        [DllImport("libc")]
        private static extern int setsockopt(IntPtr socket, int level, int name, ref int value, int length);

        /// <summary>
        /// 游戏开始监听后,对手才在同一端口监听;两边都设SO_REUSEPORT,像两台主机一样各占一个地址
        /// </summary>
        public void StartPeer()
        {
            TcpListener game = (TcpListener)typeof(Game).GetField("_Listener", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.CurrentGame);
            foreach (Socket socket in new Socket[] { game.Server, Peer.Server })
            {
                int on = 1;
                // Each native call must return 0, and both sockets get the option before
                // Peer.Start binds the second listener to the port the game already holds.
                Assert.Equal(0, setsockopt(socket.Handle, 1, 15, ref on, sizeof(int)));
            }
            Peer.Start();
        }

        /// <summary>
        /// 收下游戏发来的一条命令
        /// </summary>
        public string Receive()
        {
            // Poll takes microseconds, so this waits up to ten seconds for a pending connection on
            // the listener.
            Assert.True(Peer.Server.Poll(10000000, SelectMode.SelectRead), "the game sent nothing");
            using (TcpClient client = Peer.AcceptTcpClient())
            {
                client.ReceiveTimeout = 10000;
                byte[] data = new byte[1024];
                // One Read per connection: a command is whatever arrives in the first read, at
                // most 1024 bytes, decoded with the same Encoding.Default that Send uses.
                int length = client.GetStream().Read(data, 0, data.Length);
                return Encoding.Default.GetString(data, 0, length);
            }
        }

        /// <summary>
        /// 像SendCommand一样发一条命令给游戏,每条一个连接
        /// </summary>
        public void Send(string cmd)
        {
            using (TcpClient client = new TcpClient(new IPEndPoint(PeerAddress, 0)))
            {
                client.Connect(IPAddress.Loopback, PORT);
                byte[] data = Encoding.Default.GetBytes(cmd);
                client.GetStream().Write(data, 0, data.Length);
            }
        }

        public static void WaitUntil(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for the game");
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            if (Form != null) Form.BeginInvoke(new MethodInvoker(Form.Close));
            Peer.Stop();
        }
    }

    /// <summary>
    /// 一局游戏的各步,经由主窗口和它连起来的Game、ChessBoard、GameControlPanel
    /// </summary>
    [TestCaseOrderer("PelsaTec.ChineseChess.Tests.ByNameOrderer", "ChineseChess.Tests")]
    public class GameTests : IClassFixture<GameFixture>
    {
        private GameFixture _f;
        private Game _game = Game.CurrentGame;

        public GameTests(GameFixture fixture)
        {
            _f = fixture;
        }

        private ChessBoard Board
        {
            get { return _game.ChessBoard; }
        }

        private void Click(int x, int y)
        {
            // Calls MoveChess with board coordinates on the form's thread, skipping the
            // pixel-to-point step that a ClickOn on the board goes through.
            _f.OnForm(() => Board.MoveChess(new ChessPoint(x, y)));
        }

        private void AssertAtStart()
        {
            int count = 0;
            for (int x = 0; x < 9; x++)
                for (int y = 0; y < 10; y++)
                    if (Board[x, y] != null) count++;
            Assert.Equal(32, count);
            // Black starts on row 0 and red on row 9, with x running 0 to 8 across.
            Assert.True(Board[4, 0] is King && Board[4, 0].Color == ChessColor.Black);
            Assert.True(Board[4, 9] is King && Board[4, 9].Color == ChessColor.Red);
            Assert.True(Board[1, 7] is Cannons && Board[7, 2] is Cannons);
            Assert.True(Board[0, 3] is Pawns && Board[0, 3].Color == ChessColor.Black);
        }

        [Fact]
        public void Step1_Start_ShowsTheBoardWithItsPiecesAndBothPanes()
        {
            Assert.True(_f.Form.Visible);
            AssertAtStart();
            Assert.NotNull(_f.Field<PictureBox>("_pbRedHistory").Image);
            Assert.NotNull(_f.Field<PictureBox>("_pbBlackHistory").Image);
        }

        [Fact]
        public void Step2_Begin_ListensAndSwitchesTheButtons()
        {
            PictureBox begin = _f.Field<PictureBox>("_pbBegin");
            _f.ClickOn("_pbBegin", EventArgs.Empty);
            _f.StartPeer();

            // 还没有对手时悔棋:什么也不发
            _f.ClickOn("_pbRegret", EventArgs.Empty);
            Assert.False(_f.Peer.Pending());
            _f.Send("");
            Assert.False(begin.Enabled);
            Assert.True(_f.Field<PictureBox>("_pbRegret").Enabled);
            Assert.True(_f.Field<PictureBox>("_pbLost").Enabled);
        }

        [Fact]
        public void Step3_Invite_JoinsThePeerAndStartsWithRedToMove()
        {
            _f.OnForm(() => _f.Field<TextBox>("_txtAddress").Text = "127.0.0.2");
            // BeginInvoke queues the click without waiting, so this thread is free to receive the
            // JOIN and answer it while the invitation is in progress.
            _f.Form.BeginInvoke(new MethodInvoker(_f.Field<Button>("_btnInvite").PerformClick));

            Assert.Equal("JOIN:" + _game.GetPlayerName(), _f.Receive());
            _f.Send("JOIN_YES:bob");
            Assert.Equal("BEGIN:", _f.Receive());
            GameFixture.WaitUntil(() => _game.IsPlaying);

            Assert.Equal("bob", _game.PlayerBlack.Name);
            Assert.Equal("127.0.0.2", _game.PlayerBlack.IpAddress);
            Assert.True(Board.EnableMove);
            GameFixture.WaitUntil(() => _f.Form.Text.Contains("bob"));
        }

        [Fact]
        public void Step4_Clocks_RunForTheSideToMove()
        {
            GameFixture.WaitUntil(() => _f.Field<Timer>("_redTimer").Enabled);
            Assert.False(_f.Field<Timer>("_blackTimer").Enabled);
            // Worked example: 1:02:05 gives minutes 02 and seconds 05 joined by four spaces, and
            // the hour is not shown.
            Assert.Equal("02    05", _game.ControlPanel.GetTimerStr(new DateTime(1900, 1, 1, 1, 2, 5)));
        }

        [Fact]
        public void Step5_Move_SendsTheMoveAndWaitsForTheAnswer()
        {
            // 点在右下角车的左上部分(棋子画在48像素的格子里)
            _f.ClickOn("_pbBoard", new MouseEventArgs(MouseButtons.Left, 1, 396, 444, 0));
            // Pixel (396, 444) divided by 48 gives column 8, row 9 in whole cells, which is the
            // red rook in the corner.
            Assert.Same(Board[8, 9], Board.CurrentChess);

            // Picks the other rook, then a square behind its own pawn at (0, 6): the move is
            // refused, nothing is sent and the rook stays.
            Click(0, 9);
            Click(0, 4);
            Assert.False(_f.Peer.Pending());
            Assert.True(Board[0, 9] is Rooks);
            Assert.Null(Board[0, 4]);

            Click(1, 7);
            Click(1, 4);
            // A legal cannon move is sent to the peer as MOVE:fromX,fromY,toX,toY, and the local
            // side then may not move until the answer comes.
            Assert.Equal("MOVE:1,7,1,4", _f.Receive());
            Assert.True(Board[1, 4] is Cannons);
            Assert.Null(Board[1, 7]);
            Assert.False(Board.EnableMove);
        }

        [Fact]
        public void Step6_ReceiveMove_MirrorsALegalMove()
        {
            // The first move is blocked by black's own pawn and changes nothing. The second is
            // mirrored as x to 8 - x and y to 9 - y, so (1,7)-(1,4) becomes (7,2)-(7,5).
            _f.Send("MOVE:0,9,0,4");
            _f.Send("MOVE:1,7,1,4");
            GameFixture.WaitUntil(() => Board[7, 5] is Cannons);

            Assert.Null(Board[7, 2]);
            Assert.True(Board[8, 0] is Rooks);
            Assert.Null(Board[8, 5]);
            Assert.True(Board.EnableMove);
        }

        [Fact]
        public void Step7_Regret_AsksThePeer()
        {
            _game.Regret();
            Assert.Equal("REGRET:", _f.Receive());
        }

        [Fact]
        public void Step8_Resign_TellsThePeerItWonAndResets()
        {
            // Selects a piece first, so the check below shows that resigning also clears the
            // selection.
            Click(0, 6);
            _f.OnForm(() => _game.Lost());
            Assert.Equal("YOU_VICTORY:", _f.Receive());
            Assert.False(_game.IsPlaying);
            AssertAtStart();
            Assert.Null(Board.CurrentChess);
        }

        [Fact]
        public void Step9_BeginFromThePeer_StartsWithBlackToMove()
        {
            // When the peer starts the game, the local red side waits and black's clock runs
            // first.
            _f.Send("BEGIN:");
            GameFixture.WaitUntil(() => _game.IsPlaying);
            Assert.False(Board.EnableMove);
            GameFixture.WaitUntil(() => _f.Field<Timer>("_blackTimer").Enabled);
        }
    }
}
