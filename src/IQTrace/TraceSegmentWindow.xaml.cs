/*
 * Modal dialog that lists trace segments as 'start ... end' time ranges, with the first one
 * preselected. OK records the highlighted index in SelectedSegment, while Cancel or closing the
 * window leaves it at -1.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using com.galnoria.iqtools.UserControls;
using com.galnoria.iqtools.Utils;
using com.galnoria.iqtools.IoLink.Model;

namespace IQTrace
{
	/// <summary>
	/// Interaction logic for TraceSegmentWindow.xaml
	/// </summary>
	public partial class TraceSegmentWindow : Window
	{
        private List<TraceSegment> segments;
        /// <summary>
        /// -1 means nothing was chosen; callers read SelectedSegment after ShowDialog returns.
        /// </summary>
        private int selectedSegment = -1;

        public int SelectedSegment
        {
            get { return selectedSegment; }
        }

        public TraceSegmentWindow(List<TraceSegment> segments)
		{
			this.InitializeComponent();
            this.Icon = BitmapFrame.Create(IQToolResourceManager.GetUri("IconUrl"));

            this.segments = segments;

            foreach (TraceSegment seg in segments)
            {
                String startTime = Utils.TimeToShowVal(seg.EnterTimestampMicroSec);
                String endTime = Utils.TimeToShowVal(seg.ExitTimestampMicroSec);
                // Items are added in list order, so a list index equals the segment's index in
                // segments.
                SegmentListBox.Items.Add( startTime + " ... " + endTime);
            }
            SegmentListBox.SelectedIndex = 0;
		}

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            selectedSegment = SegmentListBox.SelectedIndex;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
