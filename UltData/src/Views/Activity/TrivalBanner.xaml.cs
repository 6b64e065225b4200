/*
 * Shows a banner with the current activity's image, its remaining-time text and a ticking
 * countdown, and keeps it collapsed until the image is ready. ShowActivityInfo runs once from the
 * constructor, then again each time ActivityViewModel.Instance raises ActionGettedInfo while the
 * control is loaded. ShowRemaingTime follows ActionRemainingTime. Both subscriptions are added on
 * Loaded and removed on Unloaded. Image saving runs on a background task, and the result is
 * applied on the UI thread.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using UltData.ViewModels;

namespace UltData.Views.Activity
{
    /// <summary>
    /// Interaction logic for TrivalBanner.xaml
    /// </summary>
    public partial class TrivalBanner : UserControl
    {
        public TrivalBanner()
        {
            InitializeComponent();
            this.Loaded += TrivalBanner_Loaded;
            this.Unloaded += TrivalBanner_Unloaded;
            // Called before the control is loaded, so the banner can appear without waiting for an
            // ActionGettedInfo event.
            ShowActivityInfo();
        }

        private void TrivalBanner_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removing both handlers before adding them keeps one subscription each when
                // Loaded fires more than once.
                ActivityViewModel.Instance.ActionGettedInfo -= ShowActivityInfo;
                ActivityViewModel.Instance.ActionRemainingTime -= ShowRemaingTime;
                ActivityViewModel.Instance.ActionGettedInfo += ShowActivityInfo;
                ActivityViewModel.Instance.ActionRemainingTime += ShowRemaingTime;
            }
            catch
            {
            }
        }

        private void TrivalBanner_Unloaded(object sender, RoutedEventArgs e)
        {
            ActivityViewModel.Instance.ActionGettedInfo -= ShowActivityInfo;
            ActivityViewModel.Instance.ActionRemainingTime -= ShowRemaingTime;
        }
        private void ShowActivityInfo()
        {
            try
            {
                // The banner is collapsed first, so old content is hidden while a new image is
                // prepared; if CurrentAct is null it stays collapsed.
                this.Visibility = Visibility.Collapsed;
                ActivityInfo info = ActivityViewModel.Instance.CurrentAct;
                if (info != null)
                {
                    // SaveImage runs off the UI thread; the task uses the captured info, so a
                    // later change of CurrentAct does not alter this run.
                    Task.Factory.StartNew(() =>
                    {
                        var imgname = info.Banner;
                        string imgpath;
                        // Only a true result shows the banner; on false it stays collapsed and
                        // imgpath is not used.
                        if (ActivityViewModel.Instance.SaveImage(imgname, "banner", out imgpath))
                        {
                            // Invoke blocks the task until the visibility, text and image are set
                            // on the UI thread.
                            this.Dispatcher.Invoke(() =>
                            {
                                this.Visibility = Visibility.Visible;
                                runInfo.Text = info.Remaining;
                                img.Source = Helper.ImageHelper.GetBitmapImageFromFilePath(imgpath);
                            });
                        }
                        else
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                this.Visibility = Visibility.Collapsed;
                            });
                        }
                    });
                }

            }
            catch
            { }
        }
        private void ShowRemaingTime(int days, int hours, int minutes, int seconds)
        {
            this.Dispatcher.Invoke(() =>
            {
                // Each part is padded to two digits, so 1, 2, 3, 4 displays as "01 : 02 : 03 :
                // 04".
                runRemainingTime.Text = days.ToString("00") + " : " + hours.ToString("00") + " : " + minutes.ToString("00") + " : " + seconds.ToString("00");
            }
           );
        }
    }
}
