/*
 * Shows one media file from the Customize folder under the app base directory each time the window
 * becomes visible, except the first time. Files are taken in turn by a running counter, not at
 * random. Videos play through the media element, gifs through the animation behaviour and other
 * images through a plain image. The window hides when a video ends, a gif animation completes, the
 * three-second timer fires, or F2 arrives through the keyboard command. HideWindow clears the
 * sources, and the visibility handler stops the timer whenever the window is hidden.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using XamlAnimatedGif;
using System.Drawing;
using System.Windows.Forms;

namespace Mascot_TX
{
    /// <summary>
    /// Interaction logic for PlayWindow.xaml
    /// </summary>
    public partial class PlayWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Background-priority timer that hides the window three seconds after it starts.
        /// FilePicker starts it for images and stops it for videos.
        /// </summary>
        public DispatcherTimer CloseTimer;
        /// <summary>
        /// Counter that picks the next file: with three files the picks run 0, 1, 2, 0. The list is
        /// re-read on each pick, so adding or removing files shifts which file a given count
        /// selects.
        /// </summary>
        private int sequentialSeed = 0;
        /// <summary>
        /// The first time the window turns visible, it hides at once without picking a file.
        /// </summary>
        private bool isFirstOpen = true;

        public PlayWindow()
        {
            InitializeComponent();
            CloseTimer = new DispatcherTimer(DispatcherPriority.Background)
            {
                Interval = TimeSpan.FromSeconds(3)
            };
            CloseTimer.Tick += CloseTimerTick;
            // The window itself is the DataContext, so bindings can reach KeyboardCommand.
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each read creates a new command. The parameter's string form is matched, and only F2 has
        /// an effect.
        /// </summary>
        public RelayCommand KeyboardCommand => new RelayCommand(StartButtonCommandExecute);

        public void StartButtonCommandExecute(object sender)
        {
            try
            {
                switch (sender.ToString())
                {
                    case "F2":
                        HideWindow();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }


        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // On becoming visible, a failed pick or the first showing hides the window again.
                // Hiding in turn raises this handler with false, which stops the timer.
                if ((bool)e.NewValue == true)
                {
                    if (!isFirstOpen && FilePicker())
                    {
                        RootGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Hide();
                    }
                }
                else
                {
                    CloseTimer.Stop();
                }

                isFirstOpen = false;
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        private void CloseTimerTick(object sender, EventArgs e)
        {
            try
            {
                HideWindow();
            }
            catch (Exception ex)
            {
                Logger.log_error(", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }

        }

        /// <summary>
        /// A video's size is known only once the media opens, so the stretch choice for videos is
        /// made here rather than in FilePicker.
        /// </summary>
        private void MediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                Rectangle dataRect = Rectangle.Empty;
                dataRect.Size = new System.Drawing.Size(mediaElement.NaturalVideoWidth, mediaElement.NaturalVideoHeight);
                SetWindowPosition(dataRect);
            }
            catch (Exception ex)
            {
                Logger.log_error(", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                HideWindow();
            }
            catch (Exception ex)
            {
                Logger.log_error(", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        private void RandomImage_gif_AnimationCompleted(DependencyObject d, AnimationCompletedEventArgs e)
        {
            try
            {
                HideWindow();
            }
            catch (Exception ex)
            {
                Logger.log_error(", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// When the gif animator exists, it plays and the three-second timer is stopped, leaving
        /// AnimationCompleted to hide the window.
        /// </summary>
        private void RandomImage_gif_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var animator = AnimationBehavior.GetAnimator(RandomImage_gif);
                if (animator != null)
                {
                    animator.Play();
                    CloseTimer.Stop();
                }

            }
            catch (Exception ex)
            {
                Logger.log_error(", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Returns true once a video starts. For an image it returns true only when the size is not
        /// 0x0: the rectangle stays at the origin, so IsEmpty depends on size alone. A false result
        /// makes the visibility handler hide the window.
        /// </summary>
        private bool FilePicker()
        {
            bool isSuccess = false;
            try
            {
                string randomFilePath = Path.Combine(AppInfo.BaseDir, "Customize");
                Rectangle dataRect = Rectangle.Empty;

                // Searches all subfolders and compares extensions ignoring case, so a.PNG matches,
                // while other extensions such as .jpeg are skipped.
                string[] files = Directory.GetFiles(randomFilePath, "*.*", SearchOption.AllDirectories)
                .Where(x => x.EndsWith(".bmp", StringComparison.OrdinalIgnoreCase) || x.EndsWith(".gif", StringComparison.OrdinalIgnoreCase) || x.EndsWith(".exif", StringComparison.OrdinalIgnoreCase) || x.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) ||
                            x.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || x.EndsWith(".tif", StringComparison.OrdinalIgnoreCase) || x.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) || x.EndsWith(".wmv", StringComparison.OrdinalIgnoreCase)).ToArray();

                if (files.Count() == 0)
                {
                    Logger.log_error("Error : No acceptable file in the folder.", 0, MethodBase.GetCurrentMethod());
                }

                int randomIndex = sequentialSeed % files.Count();
                sequentialSeed++;

                // Videos hide the image grid and return before the size check, because their size
                // arrives later in MediaOpened.
                if (files[randomIndex].EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) || files[randomIndex].EndsWith(".wmv", StringComparison.OrdinalIgnoreCase))
                {
                    CloseTimer.Stop();
                    Logger.log_trace("PlayWindow : Video", MethodBase.GetCurrentMethod());
                    mediaElement.Source = new Uri(files[randomIndex]);
                    ImageGrid.Visibility = Visibility.Hidden;
                    mediaElement.Play();
                    return true;
                }
                else
                {
                    Logger.log_trace("PlayWindow : Image", MethodBase.GetCurrentMethod());
                    CloseTimer.Start();
                    if (files[randomIndex].EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
                    {
                        AnimationBehavior.SetSourceUri(RandomImage_gif, new Uri(files[randomIndex]));
                        // Solve gif image size 0x0
                        var gifImage = ImageHelper.BitmapImage_IgnoreImageCache(files[randomIndex]);
                        dataRect.Size = new System.Drawing.Size((int)gifImage.Width, (int)gifImage.Height);

                        RandomImage.Visibility = Visibility.Hidden;
                        RandomImage_gif.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        RandomImage.Source = ImageHelper.BitmapImage_IgnoreImageCache(files[randomIndex]);
                        dataRect.Size = new System.Drawing.Size(width: (int)RandomImage.Source.Width, height: (int)RandomImage.Source.Height);

                        RandomImage.Visibility = Visibility.Visible;
                        RandomImage_gif.Visibility = Visibility.Hidden;
                    }

                    ImageGrid.Visibility = Visibility.Visible;
                }

                if (!dataRect.IsEmpty)
                {
                    SetWindowPosition(dataRect);
                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error(", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }

            return isSuccess;
        }

        /// <summary>
        /// If the window is not at the primary screen's working-area origin, it is restored, moved
        /// to 0,0 and maximised again, so the maximised window lands on the primary screen.
        /// </summary>
        private void SetWindowPosition(Rectangle dataRect)
        {
            try
            {
                Screen currentScreen = Screen.PrimaryScreen;
                if (this.Left != currentScreen.WorkingArea.X || this.Top != currentScreen.WorkingArea.Y)
                {
                    WindowState = WindowState.Normal;
                    this.Left = 0.0d;
                    this.Top = 0.0d;
                    WindowState = WindowState.Maximized;
                }

                // Media smaller than the primary screen in both dimensions shows at native size;
                // otherwise it is scaled to fit, keeping its aspect. A 1920x1080 image on a
                // 1920x1080 screen is not smaller, so it is scaled.
                if (dataRect.Width < SystemParameters.PrimaryScreenWidth && dataRect.Height < SystemParameters.PrimaryScreenHeight)
                {
                    RandomImage.Stretch = Stretch.None;
                    mediaElement.Stretch = Stretch.None;
                }
                else
                {
                    RandomImage.Stretch = Stretch.Uniform;
                    mediaElement.Stretch = Stretch.Uniform;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error(", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Stops the timer and clears whichever source is shown; for a gif it also pauses and
        /// disposes the animator. It then waits 200 ms before hiding. Being async void, it returns
        /// to its caller at the await, and exceptions after that point are still caught here.
        /// </summary>
        private async void HideWindow()
        {
            try
            {
                CloseTimer.Stop();
                if (ImageGrid.IsVisible)
                {
                    RandomImage.Source = null;
                    var animator = AnimationBehavior.GetAnimator(RandomImage_gif);
                    if (animator != null)
                    {
                        AnimationBehavior.SetSourceUri(RandomImage_gif, null);
                        animator.Pause();
                        animator.Dispose();
                    }
                }
                else
                {
                    mediaElement.Source = null;
                }
                await Task.Delay(200);

                Hide();
            }
            catch (Exception ex)
            {
                Logger.log_error(", Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

    }
}
