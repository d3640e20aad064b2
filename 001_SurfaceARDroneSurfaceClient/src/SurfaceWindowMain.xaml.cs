/*
 * Hosts the main window, bound to the shared MainViewModel instance. When the view model reports
 * that EmergencyMode has turned on, the window plays its TableauToStartStoryboard resource. On
 * closing, it detaches its handler and shuts the view model down.
 */
using System.Windows;
using SurfaceARDrone.SurfaceClient.ViewModels;

namespace SurfaceARDrone.SurfaceClient
{
    public partial class SurfaceWindowMain
    {
        public SurfaceWindowMain()
        {
            DataContext = MainViewModel.Instance;
            MainViewModel.Instance.PropertyChanged += InstancePropertyChanged;
            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            MainViewModel.Instance.PropertyChanged -= InstancePropertyChanged;
            MainViewModel.Instance.Shutdown();
        }

        void InstancePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "EmergencyMode" && MainViewModel.Instance.EmergencyMode)
            {
                // BeginInvoke queues the storyboard onto this window's dispatcher thread, so it
                // starts there whichever thread raised PropertyChanged.
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    BeginStoryboard(Resources["TableauToStartStoryboard"] as System.Windows.Media.Animation.Storyboard);
                }));
            }
        }
    }
}
