/*
 * Delegate signatures for connection messages and for setting images, timers and button enabled
 * state.
 */
using System.Windows.Forms;
using System.Drawing;

namespace PelsaTec.ChineseChess.Library
{
    public delegate void ConnectionCallBack(string backMsg);
    public delegate void SetImage(PictureBox control, Image img);
    public delegate void SetTimer(Timer timer,bool enable);
    public delegate void ControlButtonHandle(bool enable);
}
