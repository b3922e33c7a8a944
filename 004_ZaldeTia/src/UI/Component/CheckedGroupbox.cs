/*
 * Turns a group box into one whose caption is a check box: ticking it enables every other child
 * control, and unticking disables them. The constructor places the check box over the caption area
 * and wires its change handler. Children added later take the current checked state in
 * OnControlAdded, so they start out matching the box.
 */
using System;
using System.Windows.Forms;

namespace ZaldeTia.UI.Component
{
    class CheckedGroupBox : GroupBox
    {
        private readonly CheckBox _checkBox;

        public CheckedGroupBox()
        {
            _checkBox = new CheckBox();
            Controls.Add(_checkBox);
            _checkBox.Location = new System.Drawing.Point(6, 0);
            _checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            _checkBox.AutoSize = true;
            _checkBox.CheckedChanged += CheckBox_CheckedChanged;
        }

        public override string Text
        {
            // At run time the group box reports an empty caption so its own frame text never draws
            // under the check box, which holds the real caption.
            get => DesignMode ? _checkBox.Text : "";
            set
            {
                base.Text = "";
                _checkBox.Text = value;
            }
        }

        public bool Checked
        {
            get => _checkBox.Checked;
            set
            {
                if (_checkBox.Checked != value)
                    _checkBox.Checked = value;
            }
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            foreach (Control c in Controls)
            {
                if (c != _checkBox)
                    c.Enabled = Checked;
            }
        }

        /// <summary>
        /// Without this, a control added after the box was unticked would stay enabled until the
        /// next toggle.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control != _checkBox)
                e.Control.Enabled = Checked;
        }
    }
}
