/*
 * Replaces the OxyPlot tracker display with a plain WinForms label laid over the plot view. The
 * label is created on the first ShowTracker call and reused after that: each call sets its text
 * from the hit result and moves it to the hit point. HideTracker only hides the label.
 */
using OxyPlot;
using OxyPlot.WindowsForms;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZaldeTia.UI.Component
{
    class EnhancedTrackerPlotView : PlotView, IPlotView
    {
        [NonSerialized]
        private Label _trackerLabel;

        public Color TrackerBackgroundColor { get; set; } = Color.LightSkyBlue;

        public void ShowTracker(TrackerHitResult data)
        {
            if (_trackerLabel == null)
                _trackerLabel = new Label
                {
                    Parent = this,
                    AutoSize = true,
                    Padding = new Padding(5)
                };
            _trackerLabel.Text = data.ToString();
            // If the label would stick out past the top edge, it goes below the point instead;
            // e.g. with height 30, Y=10 gives Top=10 while Y=100 gives Top=70.
            var above = (int)data.Position.Y - _trackerLabel.Height < 0;
            _trackerLabel.Top = (int)data.Position.Y - (above ? 0 : _trackerLabel.Height);
            // Centres the label horizontally on the hit point.
            _trackerLabel.Left = (int)data.Position.X - (_trackerLabel.Width / 2);
            // not OxyColor
            _trackerLabel.BackColor = TrackerBackgroundColor;
            _trackerLabel.Visible = true;
            // Ampersands in the tracker text show as written instead of becoming underline
            // prefixes.
            _trackerLabel.UseMnemonic = false;
        }

        public void HideTracker()
        {
            if (_trackerLabel != null)
            {
                _trackerLabel.Visible = false;
            }
        }
    }
}
