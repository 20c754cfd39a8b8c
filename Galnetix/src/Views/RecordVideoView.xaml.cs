using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Galnetix.ViewModels;
using System.Windows.Threading;

namespace Galnetix.Views
{
    /// <summary>
    /// This page shows the viewfinder.
    /// </summary>
    public partial class RecordVideoView : PhoneApplicationPage
    {
        // Video brush for the viewfinder
        VideoBrush videoRecorderBrush;

        // Video source
        CaptureSource captureSource;
        VideoCaptureDevice videoCaptureDevice;
        FileSink fileSink;
        
        private DateTime initialTimer = DateTime.Now;
        /// <summary>
        /// Back navigation is blocked for this many seconds after recorder setup starts.
        /// </summary>
        private const double videoDevInitialSeconds = 1.8;


        public RecordVideoView()
        {
            this.InitializeComponent();
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        DispatcherTimer _timer;
        TimeSpan ts;
        int elapsedSeconds = 0;
        /// <summary>
        /// Counts one tick per second and shows the elapsed time without zero padding, so 65 ticks
        /// shows "0:1:5".
        /// </summary>
        void _timer_Tick(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(()=>
            { 
                elapsedSeconds++;
                ts = new TimeSpan(0, 0, elapsedSeconds);
                this.timerText.Text = ts.Hours.ToString() + ":" + ts.Minutes.ToString() + ":" + ts.Seconds.ToString();
            });
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
           InitializeVideoRecorder();
           base.OnNavigatedTo(e);
        }
      
        // Initialize the video recorder.
        public void InitializeVideoRecorder()
        {
            // If uploading is not allowed, nothing is created and no viewfinder is shown.
            var viewmodel = this.DataContext as UploadVideoPageViewModel;
            if (!viewmodel.CheckIsAbleToUpload())
            {
                return;
            }
         
            // Setup runs only while no recorder exists. DisposeVideoRecorder clears it, so the
            // next visit builds a new one.
            if (captureSource == null)
            {
                // Marks the start of setup for the back-key guard.
                initialTimer = DateTime.Now;
                // Initialize the video capture device, 
                // audio source, and file sink.
                captureSource = new CaptureSource();
                 // Disable audio recording
                captureSource.AudioCaptureDevice = null;
                fileSink = new FileSink();
                videoCaptureDevice = CaptureDeviceConfiguration.GetDefaultVideoCaptureDevice();
                // Attach a handler for CaptureFailed events. 
                // This event occurs when recording fails.
                captureSource.CaptureFailed += OnCaptureFailed;

                if (videoCaptureDevice != null)
                {
                    // Create the VideoBrush for the viewfinder.
                    videoRecorderBrush = new VideoBrush();
                    videoRecorderBrush.SetSource(captureSource);
                    // Display the viewfinder image on the rectangle.
                    viewfinderRectangle.Fill = videoRecorderBrush;

                    // Release the file for editing by the app whether it
                    // exists in the Video file directory or not.
                    viewmodel.ReleaseVideoFile(false);

                    // The sink is tied to the capture source and the upload file before Start, so
                    // that capture writes to that file.
                    fileSink.CaptureSource = captureSource;
                    fileSink.IsolatedStorageFileName = viewmodel.GetUploadFileName();

                    // Start video capture and display it on the viewfinder.
                    captureSource.Start();

                    // Display the viewfinder.
                    this.UpdateUI(AppResources.MyUploadTitle15 + "...");
                    // The elapsed-time counter runs only when a camera was found, from zero for
                    // each new recorder.
                    elapsedSeconds = 0;
                    this._timer.Start();
                }
                else
                {
                    this.UpdateUI(AppResources.MyUploadTitle17);
                }
            }
        }

        // Update the UI with a message.
        private void UpdateUI(string message)
        {
            this.Dispatcher.BeginInvoke(() =>
                {
                    messageTextBlock.Text = message;
                }
            );
        }

        // If recording fails, display an error message.
        private void OnCaptureFailed(object sender, ExceptionRoutedEventArgs e)
        {
            UpdateUI(AppResources.MyUploadTitle18 + e.ErrorException.Message.ToString());
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
           
                _timer.Stop();
                // The recording is reported as finished only when capture was actually running.
                if (captureSource != null && captureSource.VideoCaptureDevice != null
                    && captureSource.State == CaptureState.Started)
                {
                    if (captureSource.State == CaptureState.Started)
                    {
                        captureSource.Stop();
                    }
                    (this.DataContext as UploadVideoPageViewModel).NotifyRecordedOK();
                }
                // The recorder is released on every departure, so returning to the page builds a
                // new one.
                DisposeVideoRecorder();
                base.OnNavigatedFrom(e);
       }

      
       
        private void AcceptVideo_Click(object sender, EventArgs e)
        {
            if (captureSource != null && captureSource.VideoCaptureDevice != null &&
                captureSource.State == CaptureState.Started)
            {
                captureSource.Stop();
                (this.DataContext as UploadVideoPageViewModel).NotifyRecordedOK();
            }

            DisposeVideoRecorder();
           
        
            // Going back needs a page on the back stack. Otherwise the page stays open with the
            // recorder already released.
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
        }


        // Stop recording if it is in progress,
        // and dispose of the video recorder objects.
        private void DisposeVideoRecorder()
        {
            // fileSink is created together with captureSource, so it is non-null here.
            if (captureSource != null)
            {
                // Stop captureSource if it is running.
                if (this.captureSource.VideoCaptureDevice != null
                    && captureSource.State == CaptureState.Started)
                {
                    captureSource.Stop();
                }
              
                // Detaching the handler keeps the discarded source from calling back into this
                // page.
                captureSource.CaptureFailed -= OnCaptureFailed;
             
                // Dispose of the objects for reuse.
                captureSource = null;
                videoCaptureDevice = null;
                fileSink.CaptureSource = null;
                fileSink.IsolatedStorageFileName = null;
                fileSink = null;
                videoRecorderBrush = null;

               
            }
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            (this.DataContext as UploadVideoPageViewModel).ReleaseVideoFile(true);  
            var now = DateTime.Now;
            // Back within 1.8 s of setup start is cancelled, so with setup at 0.0 s a Back press
            // at 1.5 s stays on the page. The file is released even when Back is cancelled.
            if (initialTimer.AddSeconds(videoDevInitialSeconds) > now)
            {
                e.Cancel = true;
            }           
        }
        
    }
}
