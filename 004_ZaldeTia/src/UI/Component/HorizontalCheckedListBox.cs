/*
 * Shows a list of objects as a row of auto-sized check boxes in a flow layout panel, kept in step
 * with the Items collection. Adding to or removing from Items raises CollectionChanged. The
 * handler then creates or drops check boxes at the same indices in both the private list and the
 * panel's controls, so index i means the same item everywhere. Checked state is read and written
 * by index only. Replacing, moving or clearing Items reaches the default branch and throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZaldeTia.UI.Component
{
    public class HorizontalCheckedListBox : UserControl
    {
        private ObservableCollection<object> _items;
        private List<CheckBox> _checkBoxes;

        public IList<object> Items
        {
            get { return _items; }
        }

        public HorizontalCheckedListBox()
        {
            InitializeComponent();

            _checkBoxes = new List<CheckBox>();
            _items = new ObservableCollection<object>();
            _items.CollectionChanged += Items_CollectionChanged;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // The box text is taken from ToString once, at insertion; later changes to the
                    // item's state don't update it.
                    for (int i = e.NewStartingIndex; i < e.NewStartingIndex + (e.NewItems?.Count ?? 0); i++)
                    {
                        var checkBox = new CheckBox
                        {
                            TextAlign = ContentAlignment.MiddleLeft,
                            Text = _items[i].ToString(),
                            AutoSize = true,
                        };
                        _checkBoxes.Insert(i, checkBox);
                        flowLayoutPanel.Controls.Add(checkBox);
                        // Controls.Add appends at the end, so SetChildIndex moves the new box to
                        // position i; inserting at 0 when three boxes exist makes it the first one
                        // laid out.
                        flowLayoutPanel.Controls.SetChildIndex(checkBox, i);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = e.OldStartingIndex; i < e.OldStartingIndex + (e.OldItems?.Count ?? 0); i++)
                    {
                        _checkBoxes.RemoveAt(i);
                        flowLayoutPanel.Controls.RemoveAt(i);
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        public bool GetItemChecked(int index)
        {
            // Valid indices run from 0 to Count-1; anything else throws before the list is
            // touched.
            if (index < 0 || index >= _checkBoxes.Count) throw new ArgumentOutOfRangeException(nameof(index));
            return _checkBoxes[index].Checked;
        }

        public void SetItemChecked(int index, bool value)
        {
            if (index < 0 || index >= _checkBoxes.Count) throw new ArgumentOutOfRangeException(nameof(index));
            _checkBoxes[index].Checked = value;
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private FlowLayoutPanel flowLayoutPanel;
        #region Component Designer generated code

        private void InitializeComponent()
        {
            flowLayoutPanel = new FlowLayoutPanel();
            SuspendLayout();

            flowLayoutPanel.AutoScroll = true;
            flowLayoutPanel.AutoSize = true;
            flowLayoutPanel.Dock = DockStyle.Fill;
            flowLayoutPanel.Location = new Point(0, 0);
            flowLayoutPanel.Name = "flowLayoutPanel";
            flowLayoutPanel.Size = new Size(150, 150);
            flowLayoutPanel.TabIndex = 0;

            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(flowLayoutPanel);
            Name = "HorizontalCheckedListBox";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
