/*
 * Holds a player's color, name, step count, timeout, IP address and ready flag as plain fields
 * with no validation. Game uses the black player's IpAddress as the destination for commands and
 * checks the red player's Ready flag before accepting BEGIN.
 */
namespace PelsaTec.ChineseChess.Library
{
    public class Player
    {
        private string _name;
        private ChessColor _color;
        private int _steps = 0;
        private int _timeout = 0;
        /// <summary>
        /// Empty until Game fills it from the remote socket's endpoint.
        /// </summary>
        private string _IpAddress = "";
        /// <summary>
        /// False until StandBy marks the local player ready.
        /// </summary>
        private bool _ready = false;

        public Player(ChessColor color, string name)
        {
            _color = color;
            _name = name;
        }

        public ChessColor Color
        {
            set { _color = value; }
            get { return _color; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int Steps
        {
            set
            {
                _steps = value;
            }
            get
            {
                return _steps;
            }
        }

        public int TimeOut
        {
            set
            {
                _timeout = value;
            }
            get
            {
                return _timeout;
            }
        }

        public string IpAddress
        {
            get { return _IpAddress; }
            set { _IpAddress = value; }
        }

        public bool Ready
        {
            set
            {
                _ready = value;
            }
            get
            {
                return _ready;
            }
        }
    }
}
