/*
 * Panel that shows the shared view model's video list in a data grid and forwards quality
 * selections to the view model. It lets the user remove single rows or clear every row whose
 * download is not in progress. When the grid's width changes, it walks the grid's template down to
 * the items presenter and resizes the sixth column to fill the remaining width.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using YouViewer;

namespace App
{
    /// <summary>
    ///     Interaction logic for VideoListPanel.xaml
    /// </summary>
    public sealed partial class VideoListPanel
    {
        internal static MainViewModel ViewModel = MainViewModel.GetInstance();

        public VideoListPanel()
        {
            InitializeComponent();
            DataContext = ViewModel;
        }

        private void Quality_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            var selectedQuality = comboBox.SelectedItem as QualityOption;
            // The selected item is passed on even when it is null or not a QualityOption, since
            // the cast then yields null.
            MainViewModel.GetInstance().QualityOptionChanged(selectedQuality);
        }

        /// <summary>
        ///     When the actual video titles grid is changed, the scrollviewer might now appear, if so
        ///     we need to change the Actions column to fit.
        /// </summary>
        private void VideoListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Sizes the Actions column to the width left after the other columns; e.g. a 900 wide
            // presenter with other columns totalling 820 gives 80.
            if (e.WidthChanged)
            {
                DataGrid dg = VideoGrid;
                // Each step of the template walk is null-checked, so nothing is resized if the
                // template is not applied yet or has a different shape.
                var decorator = VisualTreeHelper.GetChild(VideoGrid, 0) as Decorator;
                if (decorator != null)
                {
                    var scrollViewer = decorator.Child as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        var itemsPresenter = scrollViewer.Content as ItemsPresenter;
                        if (itemsPresenter != null)
                        {
                            // Starting at minus the sixth column's width makes the loop sum every
                            // other column; the grid needs at least six columns for this index.
                            double currentWidth = -dg.Columns[5].ActualWidth;
                            for (int i = 0; i < dg.Columns.Count; i++)
                            {
                                currentWidth += dg.Columns[i].ActualWidth;
                            }
                            dg.Columns[5].Width = new DataGridLength(itemsPresenter.ActualWidth - currentWidth);
                        }
                    }
                }
            }
        }

        #region EventHandlers

        private void Delete_Clicked(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            // Rows are removed whatever their download status; buttons bound to anything else are
            // ignored.
            if (button.DataContext is VideoInfoViewModel)
            {
                var video = (VideoInfoViewModel)button.DataContext;
                ViewModel.VideoList.Remove(video);
            }
        }

        private void ClearAll_Click(object sender, RoutedEventArgs e)
        {
            // Items are collected first because removing from the list while enumerating it would
            // throw.
            var remove = new List<VideoInfoViewModel>();
            foreach (VideoInfoViewModel item in ViewModel.VideoList)
            {
                // Items whose status shows a percentage are treated as still downloading and kept.
                if (!item.DownloadStatus.Contains("%"))
                {
                    remove.Add(item);
                }
            }

            foreach (VideoInfoViewModel item in remove)
            {
                ViewModel.VideoList.Remove(item);
            }

            remove.Clear();
        }

        #endregion EventHandlers
    }
}
