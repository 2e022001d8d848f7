/*
 * Sends the four listed window message codes straight to default window handling, past
 * WebBrowser's own processing. All other messages take the normal base path.
 */
using System.Windows.Forms;

namespace HumanJapaneseClient.ui
{
    class FlashSafeWebBrowser : WebBrowser
    {
        protected override void WndProc(ref Message m) {
            switch(m.Msg) {
                case 0x0021:
                case 0x0201:
                case 0x0204:
                case 0x0207:
                    DefWndProc( ref m );
                    break;
                default:
                    base.WndProc (ref m);
                    break;
            }
        }

    }
}
