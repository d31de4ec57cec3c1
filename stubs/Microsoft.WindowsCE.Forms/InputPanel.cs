// Stand-in for Microsoft.WindowsCE.Forms.InputPanel of the .NET Compact Framework: the soft input
// panel (on-screen keyboard) of a Pocket PC. This host has none, so the panel covers nothing
// (Bounds is empty) and cannot be raised: Enabled stays false, as on a device whose user has
// closed the panel, so the forms that lay themselves out around it keep their full layout.
using System;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        private bool enabled;

        public event EventHandler EnabledChanged;

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // There is no panel to show, and no user who could close it again.
                value = false;
                if (enabled == value) return;
                enabled = value;
                if (EnabledChanged != null) EnabledChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Screen area the panel takes: none on this host.
        /// </summary>
        public Rectangle Bounds
        {
            get { return Rectangle.Empty; }
        }
    }
}
