/*
 * Re-raises handler calls from its child controls as four public events: forward, back, refresh
 * and page back. Each handler invokes its event only when a subscriber is attached, passing the
 * original sender and a new empty EventArgs.
 */
using System;
using Microsoft.Practices.Unity;
using Xamarin.Forms;


namespace SyteTra.Core.Controls
{
    public partial class WebBarView : ContentView
    {
        public event EventHandler WebForward;
        public event EventHandler WebBack;
        public event EventHandler WebRefresh;
        public event EventHandler PageBack;

        public WebBarView()
        {
            InitializeComponent();
        }

        protected void OnBrowserFwd(object sender, EventArgs e)
        {
            if (WebForward != null)
            {
                // Subscribers receive the tapped control as sender, not this view, and never see
                // the incoming EventArgs.
                WebForward(sender, new EventArgs());
            }
        }

        protected void OnBrowserRefresh(object sender, EventArgs e)
        {

            if (WebRefresh != null)
            {
                WebRefresh(sender, new EventArgs());
            }

        }

        protected void OnBrowserBack(object sender, EventArgs e)
        {
            if (WebBack != null)
            {
                WebBack(sender, new EventArgs());
            }

        }

        protected void OnPageBack(object sender, EventArgs e)
        {
            if (PageBack != null)
            {
                PageBack(sender, new EventArgs());
            }
        }
    }
}
