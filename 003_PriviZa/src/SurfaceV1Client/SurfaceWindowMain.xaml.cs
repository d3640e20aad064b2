/*
 * Main Surface window of the client. It binds to the shared MainViewModel singleton, loads its
 * markup, and wires named controls such as buttons, sticks and grids through Connect. It also
 * listens to the view model's PropertyChanged, so that when EmergencyMode turns off it plays the
 * TableauToStartStoryboard resource. The subscription made in the constructor is removed in
 * OnClosing, which then calls Shutdown on the shared view model.
 */
#pragma warning disable 1591

namespace PriviZa.SurfaceV1Client {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using Microsoft.Surface;
    using Microsoft.Surface.Presentation;
    using Microsoft.Surface.Presentation.Controls;
    
    
    /// <summary>
    /// SurfaceWindowMain
    /// </summary>
    public partial class SurfaceWindowMain : Microsoft.Surface.Presentation.Controls.SurfaceWindow, System.Windows.Markup.IComponentConnector {
        
        #region Fields

        /// <summary>
        /// Connect fills these fields when the markup loads, so they stay null until
        /// InitializeComponent has run.
        /// </summary>
        internal System.Windows.Controls.Image logos;
        internal Microsoft.Surface.Presentation.Controls.SurfaceButton startButton;
        internal SurfaceARDrone.SurfaceClient.Controls.HalfMoonSelector selectorHand;
        internal System.Windows.Shapes.Rectangle videoFlux;
        internal Microsoft.Surface.Presentation.Controls.SurfaceButton stopButton;
        internal System.Windows.Controls.Grid ecranTableau;
        internal System.Windows.Controls.Image imgFondTableau;
        internal System.Windows.Controls.Image logoJaldato;
        internal System.Windows.Controls.TextBlock txtAltitude;
        internal SurfaceARDrone.SurfaceClient.Controls.LinearStickAnalogique stickAltitude;
        internal System.Windows.Controls.TextBlock txtRotation;
        internal SurfaceARDrone.SurfaceClient.Controls.LinearStickAnalogique stickRotation;
        internal SurfaceARDrone.SurfaceClient.Controls.StickAnalogique stickMove;
        internal Microsoft.Surface.Presentation.Controls.SurfaceButton switchButton;
        internal System.Windows.Controls.Grid ecranIndicateurs;

        /// <summary>
        /// Set once the markup has loaded, so later InitializeComponent calls return at once.
        /// </summary>
        private bool _contentLoaded;

        #endregion

        /// <summary>
        /// SurfaceWindowMain
        /// </summary>
        public SurfaceWindowMain() {
            // The data context is set before InitializeComponent, so bindings in the markup
            // resolve against the view model as soon as they are created.
            this.DataContext = SurfaceARDrone.SurfaceClient.ViewModels.MainViewModel.Instance;
            // The shared view model keeps a reference to this window through this handler until
            // the window closes.
            SurfaceARDrone.SurfaceClient.ViewModels.MainViewModel.Instance.PropertyChanged += this.InstancePropertyChanged;
            this.InitializeComponent();
        }
        
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
	        base.OnClosing(e);
	        
            // Closing the window lets go of the view model and shuts down the drone link, after the
            // base handler has run.
            SurfaceARDrone.SurfaceClient.ViewModels.MainViewModel.Instance.PropertyChanged -= this.InstancePropertyChanged;
            SurfaceARDrone.SurfaceClient.ViewModels.MainViewModel.Instance.Shutdown();
        }
        
        /// <summary>
        /// Reacts only to EmergencyMode changes whose new value is false, and ignores other
        /// property names and a change to true. The storyboard starts through
        /// Dispatcher.BeginInvoke, so it runs on this window's UI thread even if the view model
        /// raises the event from another thread. It is looked up by key in the window's Resources
        /// when the queued action runs.
        /// </summary>
        private void InstancePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == "EmergencyMode" && !SurfaceARDrone.SurfaceClient.ViewModels.MainViewModel.Instance.EmergencyMode)
                this.Dispatcher.BeginInvoke(new Action(() => BeginStoryboard(Resources["TableauToStartStoryboard"] as Storyboard)));
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PriviZa.SurfaceV1Client;component/surfacewindowmain.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Creates a delegate of the given type, bound to this window, for the method named by
        /// handler, so the markup loader can hook events to instance methods by name. It throws if
        /// no matching method can be bound.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            // Each id from 1 to 15 assigns the target to one named field and casts it to that
            // field's type, so a target of another type throws InvalidCastException.
            switch (connectionId) {
            case 1:
                this.logos = ((System.Windows.Controls.Image)(target));
                return;
            case 2:
                this.startButton = ((Microsoft.Surface.Presentation.Controls.SurfaceButton)(target));
                return;
            case 3:
                this.selectorHand = ((SurfaceARDrone.SurfaceClient.Controls.HalfMoonSelector)(target));
                return;
            case 4:
                this.videoFlux = ((System.Windows.Shapes.Rectangle)(target));
                return;
            case 5:
                this.stopButton = ((Microsoft.Surface.Presentation.Controls.SurfaceButton)(target));
                return;
            case 6:
                this.ecranTableau = ((System.Windows.Controls.Grid)(target));
                return;
            case 7:
                this.imgFondTableau = ((System.Windows.Controls.Image)(target));
                return;
            case 8:
                this.logoJaldato = ((System.Windows.Controls.Image)(target));
                return;
            case 9:
                this.txtAltitude = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 10:
                this.stickAltitude = ((SurfaceARDrone.SurfaceClient.Controls.LinearStickAnalogique)(target));
                return;
            case 11:
                this.txtRotation = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 12:
                this.stickRotation = ((SurfaceARDrone.SurfaceClient.Controls.LinearStickAnalogique)(target));
                return;
            case 13:
                this.stickMove = ((SurfaceARDrone.SurfaceClient.Controls.StickAnalogique)(target));
                return;
            case 14:
                this.switchButton = ((Microsoft.Surface.Presentation.Controls.SurfaceButton)(target));
                return;
            case 15:
                this.ecranIndicateurs = ((System.Windows.Controls.Grid)(target));
                return;
            }
            // Reached only for ids outside 1 to 15, which mark the content as loaded instead of
            // assigning a field.
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
