/*
 * Runs a two-player networked game over TCP. A single shared instance listens on a fixed port on a
 * background thread, and each incoming connection carries one text command of the form
 * NAME:argument that ProcessCommand dispatches. Outgoing commands open a new connection per
 * message to the remote player's IP, kept in _PlayerBlack, so replies arrive through the listener
 * rather than on the sending socket. An invitation flows JOIN, then JOIN_YES, JOIN_NO or
 * GAME_RUNNING, then BEGIN, after which MOVE, REGRET and result commands are exchanged.
 * ChessBoard, ControlPanel and PlayerRed must be assigned before StandBy or any incoming command
 * that uses them.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.IO;

namespace PelsaTec.ChineseChess.Library
{
    public class Game
    {
        #region 属性

        /// <summary>
        /// Used both to listen and to connect, so both peers must use the same port.
        /// </summary>
        private int LISTENING_PORT = 26978;
        private TcpListener _Listener = null;
        private Thread _ListenerThread = null;
        private bool _ListenerRunning = false;
        private bool _IsPlayGame = false;

        private Player _PlayerRed = null;
        private Player _PlayerBlack = null;
        private ChessBoard _chessBoard = null;
        private ConnectionCallBack _callBack = null;
        private GameControlPanel _controlPanel = null;

        #endregion

        #region 构造函数
        /// <summary>
        /// Created on first access through CurrentGame and shared by every caller.
        /// </summary>
        private static Game _currentGame = null;
        public static Game CurrentGame
        {
            get
            {
                if (_currentGame == null) _currentGame = new Game();
                return _currentGame;
            }
        }

        public bool IsPlaying
        {
            get { return _IsPlayGame; }
        }

        public ChessBoard ChessBoard
        {
            get { return _chessBoard; }
            set { _chessBoard = value; }
        }

        public Player PlayerRed
        {
            get { return _PlayerRed; }
            set { _PlayerRed = value; }
        }

        public Player PlayerBlack
        {
            get { return _PlayerBlack; }
            set { _PlayerBlack = value; }
        }

        public GameControlPanel ControlPanel
        {
            get { return _controlPanel; }
            set { _controlPanel = value; }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// Resets this side; when a remote player is known and notifyRemote is true, it also sends
        /// BEGIN so the other side starts, playing second.
        /// </summary>
        public void StandBy(bool notifyRemote)
        {
            StandBy();
            if (_PlayerBlack != null&&notifyRemote)
                SendCommand(_PlayerBlack.IpAddress, "BEGIN:");
        }

        /// <summary>
        /// Starting the listener does nothing after the first call; the board and panel are reset
        /// and the local player is marked ready, which lets a later BEGIN from the remote be
        /// accepted.
        /// </summary>
        public void StandBy()
        {
            StartListener();
            _controlPanel.SetButtonStart(false);
            _controlPanel.SetButtonLost(true);
            _controlPanel.SetButtonRegret(true);
            _controlPanel.Reset();
            _chessBoard.Reset();
            _PlayerRed.Ready = true;
            _chessBoard.EnableMove = true;
        }

        /// <summary>
        /// 游戏开始
        /// </summary>
        /// <param name="move">是否是红子走</param>
        public void Play(bool move)
        {
            //初始化图形显示界面
            _IsPlayGame = true;

            // Only the timers are switched here; whether the local board accepts moves is set by
            // the caller through EnableMove.
            if (move)
            {
                _controlPanel.StartTimer(ChessColor.Red);
                _controlPanel.StopTimer(ChessColor.Black);
            }
            else
            {
                _controlPanel.StartTimer(ChessColor.Black);
                _controlPanel.StopTimer(ChessColor.Red);
            }
        }
        
        private void StartListener()
        {
            // IPAddress.Any, parsed back in DoStartListening, binds the listener to every local
            // interface.
            string ip = IPAddress.Any.ToString();
            DoStartListening(ip, LISTENING_PORT);
        }

        /// <summary>
        /// 发送棋子走的路径
        /// </summary>
        /// <param name="targetPoint"></param>
        public void SendPointToRemote(ChessPoint fromPoint, ChessPoint targetPoint)
        {
            //传送数据格式  MOVE:X,Y,TX,TY
            string msg = string.Format("MOVE:{0},{1},{2},{3}"
                                             , fromPoint.X, fromPoint.Y
                                             , targetPoint.X, targetPoint.Y);

            // The remote player is always stored as _PlayerBlack; the receiver converts these
            // coordinates with CoordinateHelper.Reverse before moving.
            SendCommand(_PlayerBlack.IpAddress, msg);
        }

        private void DoStartListening(string ip, int port)
        {
            // The guard keeps repeated StandBy calls from creating a second listener on the same
            // port.
            if (_ListenerRunning) return;
            _Listener = new TcpListener(IPAddress.Parse(ip), port);
            _Listener.Start(255);
            _ListenerRunning = true;
            _ListenerThread = new Thread(new ThreadStart(DoStartServerListener));
            // A background thread, so a blocked AcceptSocket does not keep the process alive on
            // exit.
            _ListenerThread.IsBackground = true;
            _ListenerThread.Start();
        }

        private void StopListening()
        {
            if (_ListenerRunning)
            {
                _ListenerRunning = false;
                // The abort state 101 is what the listener loop checks to treat this as a
                // deliberate stop instead of reporting it.
                _ListenerThread.Abort(101);
                _ListenerThread = null;
                _Listener.Stop();
            }
        }

        private void DoStartServerListener()
        {
            // Each accepted connection carries one command: one Receive, one ProcessCommand call,
            // then the socket is closed.
            while (_ListenerRunning)
            {
                try
                {
                    if (_Listener == null) return;

                    Socket socket = _Listener.AcceptSocket();
                    if (socket == null) continue;
                    byte[] data = new byte[socket.ReceiveBufferSize];
                    int length = socket.Receive(data);

                    if (length <= 0) { socket.Close(); continue; }
                    // The whole buffer is decoded, so trailing zero bytes are stripped; the sender
                    // also uses Encoding.Default, so both ends must share the code page.
                    string cmd = Encoding.Default.GetString(data).Replace("\0", "");

                    try { ProcessCommand(socket, cmd.Trim()); }
                    finally { socket.Close(); }
                }
                catch (Exception ex)
                {
                    // ThreadAbortException is rethrown at the end of the catch, so the loop ends
                    // either way; state 101 only keeps it from being shown as an error.
                    if (ex is ThreadAbortException)
                    {
                        if (((ThreadAbortException)ex).ExceptionState.ToString() == "101")
                        {
                            _ListenerRunning = false;
                        }
                    }
                    else
                        Msg.ShowException(ex);
                }
            }
        }

        private void ProcessCommand(Socket socket, string cmd)
        {
            // Keeps the text before the first colon of the endpoint, dropping the sender's
            // temporary port, because replies are sent to LISTENING_PORT on that address.
            string RemoteIp = socket.RemoteEndPoint.ToString();
            RemoteIp = RemoteIp.Substring(0, RemoteIp.IndexOf(":"));

            // Splits the name from the argument, e.g. MOVE:1,2,1,5 gives MOVE and 1,2,1,5; names
            // are compared upper-cased.
            string[] splits = cmd.Split(char.Parse(":"));
            if (splits.Length < 1) return;
            if (splits[0].ToUpper() == "REGRET")
            {
                if (Msg.AskQuestion("对方想悔棋,同意吗?"))
                    SendCommand(RemoteIp, "REGRET_YES:");
                else
                    SendCommand(RemoteIp, "REGRET_NO:");
            }
            else if (splits[0].ToUpper() == "REGRET_YES")
            {
                Msg.Warning("走棋前要三思啊!!!");
            }
            else if (splits[0].ToUpper() == "REGRET_NO")
            {
                Msg.Warning("对方不同意悔棋!"); 
            }
            else if (splits[0].ToUpper() == "JOIN")
            {
                //对方发来邀请
                if (CurrentGame.IsPlaying)
                {
                    //正在游戏中
                    SendCommand(RemoteIp, "GAME_RUNNING:");
                }
                else
                {
                    string player = splits[1];
                    string msg = string.Format("玩家'{0}'想和您玩游戏，同意吗?", player);

                    if (Msg.AskQuestion(msg))
                    {
                        _PlayerBlack = new Player(ChessColor.Black, player);
                        _PlayerBlack.IpAddress = RemoteIp;

                        string ownName = GetPlayerName();

                        SendCommand(RemoteIp, "JOIN_YES:" + ownName);
                    }
                    else
                        SendCommand(RemoteIp, "JOIN_NO:");
                }
            }
            else if (splits[0].ToUpper() == "GAME_RUNNING")
            {
                Msg.Warning("您邀请的玩家正在与其它玩家下棋!");
            }
            else if (splits[0].ToUpper() == "JOIN_YES")
            {
                string player = splits[1];
                _PlayerBlack = new Player(ChessColor.Black, player);
                _PlayerBlack.IpAddress = RemoteIp;
                if (_callBack != null)
                {
                    // The callback's Target is cast to a Form so the call is marshalled onto the
                    // UI thread with Invoke, since this code runs off that thread.
                    Form form = _callBack.Target as Form;
                    form.Invoke(_callBack, new object[] { "SUCCESS" });
                }
                SendCommand(_PlayerBlack.IpAddress, "BEGIN:");

                _chessBoard.EnableMove = true;
                Play(true);

            }
            else if (splits[0].ToUpper() == "JOIN_NO")
            {
                if (_callBack != null) _callBack("对方拒绝与您玩游戏!");
            }
            else if (splits[0].ToUpper() == "BEGIN")
            {
                // BEGIN is ignored until StandBy has marked the local player ready; the board is
                // locked because the remote side moves first.
                if (_PlayerRed.Ready == false) return;
                PlayerRed.Ready = true;
                PlayerBlack.Ready = true;
                _chessBoard.EnableMove = false;
                Play(false);
            }
            else if (splits[0].ToUpper() == "MOVE")
            {
                // The argument is X,Y,TX,TY; a malformed number makes int.Parse throw, and the
                // listener loop reports it through Msg.ShowException.
                string[] points = splits[1].Split(char.Parse(","));

                ChessPoint sPoint = new ChessPoint(int.Parse(points[0]), int.Parse(points[1]));
                ChessPoint tPoint = new ChessPoint(int.Parse(points[2]), int.Parse(points[3]));

                // Both points are converted with CoordinateHelper.Reverse before the remote move
                // is applied to this board.
                sPoint = CoordinateHelper.Reverse(sPoint);
                tPoint = CoordinateHelper.Reverse(tPoint);

                _chessBoard.MoveChessByRemote(sPoint, tPoint);
            }
            else if (splits[0].ToUpper() == "YOU_VICTORY")
            {
                Msg.ShowInformation("您的对手认输,您胜利了!");
                Gameover();
            }
            else if (splits[0].ToUpper() == "YOU_LOST")
            {
                Msg.ShowInformation("您失败了!");
                Gameover();
            }
        }

        /// <summary>
        /// Opens one connection per command; any failure, such as a refused connection or an
        /// unparsable ip, drops the remote player, warns and ends the game.
        /// </summary>
        public void SendCommand(string ip, string cmd)
        {
            try
            {
                TcpClient tcp = new TcpClient();
                tcp.Connect(IPAddress.Parse(ip), LISTENING_PORT);

                if (tcp.Connected)
                    SendCommand(tcp.Client, cmd);
                tcp.Close();
            }
            catch
            {
                _PlayerBlack = null;
                Msg.Warning("远程玩家已断线，程序中止!");
                Gameover();
            }

        }

        public void SendCommand(Socket socket, string cmd)
        {
            if (socket.Connected)
                socket.Send(Encoding.Default.GetBytes(cmd));
        }

        /// <summary>
        /// Blocks the calling thread while connecting and for up to 60 seconds waiting for a reply
        /// on the same socket; the callback is stored first so replies arriving later through the
        /// listener can reach it.
        /// </summary>
        public void ConnectPlayer(ConnectionCallBack callBack, string ip, string player)
        {
            TcpClient tcp = new TcpClient();
            try
            {
                _callBack = callBack;
                tcp.Connect(IPAddress.Parse(ip), LISTENING_PORT);
                if (tcp.Connected)
                {
                    SendCommand(tcp.Client, "JOIN:" + player);
                    byte[] data = new byte[1024];
                    tcp.ReceiveTimeout = 60000;
                    int length = tcp.Client.Receive(data);
                    if (length > 0)
                    {
                        string cmd = Encoding.Default.GetString(data).Replace("\0", "");
                        ProcessCommand(tcp.Client, cmd.Trim());
                    }
                    tcp.Close();
                }
            }
            catch (Exception ex)
            {
                tcp.Close();
                Msg.Warning(ex.Message);
            }
        }

        /// <summary>
        /// Unlike Lost, it has no null check on _PlayerBlack, so it expects a connected opponent.
        /// </summary>
        public void Victory()
        {
            this.SendCommand(_PlayerBlack.IpAddress, "YOU_LOST:");
            Gameover();
        }

        public void Lost()
        {
            if (_PlayerBlack != null)
                this.SendCommand(_PlayerBlack.IpAddress, "YOU_VICTORY:");
            Gameover();
        }

        /// <summary>
        /// Ends play locally; the listener stays open and _PlayerBlack is kept.
        /// </summary>
        public void Gameover()
        {
            _IsPlayGame = false;
            _controlPanel.Reset();
            _chessBoard.Reset();
            _chessBoard.EnableMove = true;
        }

        public void CloseGame()
        {
            StopListening();
        }

        /// <summary>
        /// Uses the full text of player.ini in the startup folder as the name, or the machine's
        /// host name when the file is absent.
        /// </summary>
        public string GetPlayerName()
        {
            string file = Application.StartupPath + "\\player.ini";
            if (File.Exists(file))
            {
                return File.ReadAllText(file);
            }
            else
                return Dns.GetHostName();
        }

        public void ShowHistory(Chess chess)
        {
            _controlPanel.ShowHistory(chess);
        }

        /// <summary>
        /// Only sends the request; the answer comes back as REGRET_YES or REGRET_NO through the
        /// listener.
        /// </summary>
        public void Regret()
        {
            if (_PlayerBlack != null)
                SendCommand(_PlayerBlack.IpAddress, "REGRET:");
        }
        #endregion
    }
}
