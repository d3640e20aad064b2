/*
 * Starts the WPF application. Main creates the App, loads its markup and start window through
 * InitializeComponent, and then runs the message loop on an STA thread.
 */
#pragma warning disable 1591

namespace PriviZa.SurfaceV1Client {
    
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
        
        #region Fields

        /// <summary>
        /// Guards InitializeComponent so the markup is loaded at most once per instance.
        /// </summary>
        private bool _contentLoaded;

        #endregion

        #region Methods

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            this.StartupUri = new System.Uri("SurfaceWindowMain.xaml", System.UriKind.Relative);
            System.Uri resourceLocater = new System.Uri("/PriviZa.SurfaceV1Client;component/app.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.STAThreadAttribute()]
        public static void Main() {
            PriviZa.SurfaceV1Client.App app = new PriviZa.SurfaceV1Client.App();
            app.InitializeComponent();
            app.Run();
        }

        #endregion
    }
}

#pragma warning restore 1591
