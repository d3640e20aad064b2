/*
 * Bridges the drone controller and the main screen: stick values become drone inputs, telemetry
 * and video frames become bindable properties, and Start, Stop, Reset and camera-switch commands
 * are exposed. The constructor reads app settings, builds the commands, subscribes to
 * DroneController's VideoStream and NavigationData events, and initialises the drone only when
 * DroneEnable is "1". Event callbacks queue their work on the application dispatcher, where
 * setters raise change notifications only for changed values. The stick properties keep no field;
 * they read and write DroneController.DroneInput directly. Shutdown detaches the handlers, then
 * shuts the controller down.
 */
namespace SurfaceARDrone.SurfaceClient.ViewModels
{
    using System;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using SurfaceARDrone.API;
    using SurfaceARDrone.SurfaceClient.Core;

    /// <summary>
    /// Implementation du view modele principal
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Instance unique
        /// </summary>
        public static MainViewModel Instance;

        /// <summary>
        /// Drone actif
        /// </summary>
        private static bool DRONE_ACTIVATED = false;

        /// <summary>
        /// altitude
        /// </summary>
        private int m_iAltitude;

        /// <summary>
        /// batterie
        /// </summary>
        private int m_iBaterie;

        /// <summary>
        /// emergency
        /// </summary>
        private bool m_bEmergencyMode;

        /// <summary>
        /// Integration video active
        /// </summary>
        private bool m_bVideoIntegrationEnable;

        /// <summary>
        /// rectangle de clip de la batterie
        /// </summary>
        private Rect m_oClipBattery;

        /// <summary>
        /// Brush de video
        /// </summary>
        private Brush m_oVideoBrush;

        /// <summary>
        /// Video channel
        /// </summary>
        private ZapVideoChannel m_eVideoChannel;

        /// <summary>
        /// Command du bouton Start
        /// </summary>
        private CommandViewModel m_oStart;

        /// <summary>
        /// Command du bouton Stop
        /// </summary>
        private CommandViewModel m_oStop;

        /// <summary>
        /// Command du bouton Switch
        /// </summary>
        private CommandViewModel m_oSwitch;

        /// <summary>
        /// Command du bouton Reset
        /// </summary>
        private CommandViewModel m_oReset;

        /// <summary>
        /// Constructeur statique
        /// </summary>
        static MainViewModel()
        {
            // Creates the shared instance on first use of the type, so settings are read and
            // controller events subscribed at that moment; any extra instance made through the
            // public constructor subscribes again and rewrites the static drone flag.
            Instance = new MainViewModel();
        }

        /// <summary>
        /// Construteur
        /// </summary>
        public MainViewModel()
        {
            // Altitude and battery start at zero and the brush empty until the first telemetry and
            // frame arrive; the channel starts at the front camera, which is where the switch
            // cycle begins.
            this.m_iAltitude = 0;
            this.m_iBaterie = 0;
            this.m_oVideoBrush = null;
            this.m_eVideoChannel = ZapVideoChannel.ZAP_FRONT_CAMERA;
            // The clip starts at the full 45 by 20 size, so the battery gauge shows full until the
            // first battery value replaces it.
            this.m_oClipBattery = new Rect(0, 0, 45, 20);
            // Each flag is true only for the exact string "1"; a missing key makes the indexer
            // return null and the Equals call throw.
            this.m_bEmergencyMode = ConfigurationManager.AppSettings["StartEmergency"].Equals("1");
            this.m_bVideoIntegrationEnable = ConfigurationManager.AppSettings["VideoIntegrationEnable"].Equals("1");
            // The drone flag is static, so the value read by the most recently constructed
            // instance governs every command.
            DRONE_ACTIVATED = ConfigurationManager.AppSettings["DroneEnable"].Equals("1");

            // Initialisation des actions
            this.InitializeCommands();

            // Inscription aux notifications
            DroneController.VideoStream += this.VideoStreamTick;
            // Handlers are attached whether or not the drone is enabled; with it disabled they
            // stay attached but InitDrone is not called.
            DroneController.NavigationData += this.NavigationData;

            if (DRONE_ACTIVATED)
            {
                // Initialisation des donnees
                DroneController.InitDrone();
            }
        }

        /// <summary>
        /// Altitude en mlllimetre
        /// </summary>
        public int Altitude
        {
            get
            {
                return this.m_iAltitude;
            }

            set
            {
                // Negative readings are clamped to zero, so the displayed height is never
                // negative.
                if (value < 0)
                {
                    value = 0;
                }

                // AltitudeString is derived from the same field, so both notifications are raised
                // together; an unchanged value raises neither.
                if (value != this.m_iAltitude)
                {
                    this.m_iAltitude = value;
                    this.OnPropertyChanged("Altitude");
                    this.OnPropertyChanged("AltitudeString");
                }
            }
        }

        /// <summary>
        /// Altitude
        /// </summary>
        public string AltitudeString
        {
            get
            {
                // For example 1234 millimetres gives "1 m 23 cm".
                return MilimetersToMeters(Convert.ToDouble(this.m_iAltitude));
            }
        }

        /// <summary>
        /// batterie
        /// </summary>
        public int Batterie
        {
            get
            {
                return this.m_iBaterie;
            }

            set
            {
                // Only a changed value updates the clip and raises notifications; the clip setter
                // then raises its own.
                if (value != this.m_iBaterie)
                {
                    this.m_iBaterie = value;
                    this.OnPropertyChanged("Batterie");
                    // The clip width scales 45 by the percentage: 60 gives 27, 0 gives an empty
                    // clip, and values above 100 are not clamped, so 120 gives 54.
                    this.BatteryClip = new Rect(0, 0, 45 * (Convert.ToDouble(this.m_iBaterie) / 100), 20);
                }
            }
        }

        /// <summary>
        /// Clip du rectangle pour la batterie
        /// </summary>
        public Rect BatteryClip
        {
            get
            {
                return this.m_oClipBattery;
            }

            set
            {
                // Rect compares by value, so recomputing the same width raises no notification.
                if (value != this.m_oClipBattery)
                {
                    this.m_oClipBattery = value;
                    this.OnPropertyChanged("BatteryClip");
                }
            }
        }

        /// <summary>
        /// Command du bouton Reset
        /// </summary>
        public CommandViewModel CommandReset
        {
            get
            {
                return this.m_oReset;
            }

            set
            {
                // The four command properties share this pattern: the reference is replaced and
                // the change announced only for a different instance.
                if (value != this.m_oReset)
                {
                    this.m_oReset = value;
                    this.OnPropertyChanged("CommandReset");
                }
            }
        }

        /// <summary>
        /// Command du bouton Start
        /// </summary>
        public CommandViewModel CommandStart
        {
            get
            {
                return this.m_oStart;
            }

            set
            {
                if (value != this.m_oStart)
                {
                    this.m_oStart = value;
                    this.OnPropertyChanged("CommandStart");
                }
            }
        }

        /// <summary>
        /// Command du bouton Stop
        /// </summary>
        public CommandViewModel CommandStop
        {
            get
            {
                return this.m_oStop;
            }

            set
            {
                if (value != this.m_oStop)
                {
                    this.m_oStop = value;
                    this.OnPropertyChanged("CommandStop");
                }
            }
        }

        /// <summary>
        /// Command du bouton Switch
        /// </summary>
        public CommandViewModel CommandSwitch
        {
            get
            {
                return this.m_oSwitch;
            }

            set
            {
                if (value != this.m_oSwitch)
                {
                    this.m_oSwitch = value;
                    this.OnPropertyChanged("CommandSwitch");
                }
            }
        }

        /// <summary>
        /// Fixed at construction from the VideoIntegrationEnable setting; it also selects the
        /// four-step camera cycle instead of the two-step one.
        /// </summary>
        public bool DoubleViewEnable
        {
            get
            {
                return this.m_bVideoIntegrationEnable;
            }
        }

        /// <summary>
        /// Emergency
        /// </summary>
        public bool EmergencyMode
        {
            get
            {
                return this.m_bEmergencyMode;
            }

            set
            {
                if (value != this.m_bEmergencyMode)
                {
                    this.m_bEmergencyMode = value;
                    // The three visibility properties are computed from this flag, so they are
                    // announced with it; telemetry sets the flag on every navigation update.
                    this.OnPropertyChanged("EmergencyMode");
                    this.OnPropertyChanged("VisibilityDrone");
                    this.OnPropertyChanged("VisibilityEmergency");
                    this.OnPropertyChanged("VisibilityStart");
                }
            }
        }

        /// <summary>
        /// Double de la sensibility du stick Altitude
        /// </summary>
        public double SensibilityAltitude
        {
            get
            {
                // The setting is parsed on every read with en-US rules, so it must use a dot as
                // decimal separator whatever the machine culture; a missing key or malformed text
                // throws.
                return double.Parse(
                    ConfigurationManager.AppSettings["StickSensibility.Altitude"], 
                    CultureInfo.GetCultureInfo("en-US"));
            }
        }

        /// <summary>
        /// Double de la sensibility du stick Move
        /// </summary>
        public double SensibilityMove
        {
            get
            {
                return double.Parse(
                    ConfigurationManager.AppSettings["StickSensibility.Move"], 
                    CultureInfo.GetCultureInfo("en-US"));
            }
        }

        /// <summary>
        /// Double de la sensibility du stick Rotation
        /// </summary>
        public double SensibilityRotation
        {
            get
            {
                return double.Parse(
                    ConfigurationManager.AppSettings["StickSensibility.Rotation"],
                    CultureInfo.GetCultureInfo("en-US"));
            }
        }

        /// <summary>
        /// Valeur du gaz
        /// </summary>
        public double StickAltitudeValue
        {
            get
            {
                // Gaz holds the opposite sign to the stick value, so a stick value of -0.5 is
                // stored as Gaz 0.5 and reads back as -0.5.
                return DroneController.DroneInput.Gaz * -1;
            }

            set
            {
                // The comparison is against the negated Gaz, so it works in stick units; the value
                // is narrowed to float before it is stored.
                if (value != this.StickAltitudeValue)
                {
                    DroneController.DroneInput.Gaz = Convert.ToSingle(value) * -1;
                    this.OnPropertyChanged("StickAltitudeValue");
                }
            }
        }

        /// <summary>
        /// Valeur de la rotation
        /// </summary>
        public double StickRotateValue
        {
            get
            {
                // Yaw uses the same sign inversion as Gaz.
                return DroneController.DroneInput.Yaw * -1;
            }

            set
            {
                if (value != this.StickRotateValue)
                {
                    DroneController.DroneInput.Yaw = Convert.ToSingle(value) * -1;
                    this.OnPropertyChanged("StickRotateValue");
                }
            }
        }

        /// <summary>
        /// Valeur de l'axe X
        /// </summary>
        public double StickXValue
        {
            get
            {
                // Roll and Pitch take the X and Y values with their sign unchanged, unlike Gaz and
                // Yaw.
                return DroneController.DroneInput.Roll;
            }

            set
            {
                if (value != DroneController.DroneInput.Roll)
                {
                    DroneController.DroneInput.Roll = Convert.ToSingle(value);
                    this.OnPropertyChanged("StickXValue");
                }
            }
        }

        /// <summary>
        /// Valeur de l'axe Y
        /// </summary>
        public double StickYValue
        {
            get
            {
                return DroneController.DroneInput.Pitch;
            }

            set
            {
                if (value != DroneController.DroneInput.Pitch)
                {
                    DroneController.DroneInput.Pitch = Convert.ToSingle(value);
                    this.OnPropertyChanged("StickYValue");
                }
            }
        }

        /// <summary>
        /// brush de video
        /// </summary>
        public Brush VideoBrush
        {
            get
            {
                return m_oVideoBrush;
            }

            set
            {
                // Each decoded frame arrives as a new brush, so this raises a notification for
                // every frame.
                if (value != this.m_oVideoBrush)
                {
                    this.m_oVideoBrush = value;
                    this.OnPropertyChanged("VideoBrush");
                }
            }
        }

        /// <summary>
        /// VisibilityDrone and VisibilityStart are Visible only outside emergency mode and
        /// VisibilityEmergency only inside it, so the two groups never show at once.
        /// </summary>
        public Visibility VisibilityDrone
        {
            get
            {
                return this.EmergencyMode ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility VisibilityEmergency
        {
            get
            {
                return this.EmergencyMode ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility VisibilityStart
        {
            get
            {
                return this.EmergencyMode ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Ferme le drone
        /// </summary>
        public void Shutdown()
        {
            // The handlers are detached before the controller is shut down, so no later stream or
            // telemetry callback reaches this view model through them.
            DroneController.VideoStream -= this.VideoStreamTick;
            DroneController.NavigationData -= this.NavigationData;
            DroneController.Shutdown();
        }

        /// <summary>
        /// Initialisation des command
        /// </summary>
        private void InitializeCommands()
        {
             // Initialisation de la commande
            this.m_oReset = new CommandViewModel { ExecuteAction = this.ResetDrone };

            // Initialisation de la commande
            this.m_oStart = new CommandViewModel { ExecuteAction = this.StartDrone };

            // Initialisation de la commande
            this.m_oStop = new CommandViewModel { ExecuteAction = this.StopDrone };

            // Initialisation de la commande
            this.m_oSwitch = new CommandViewModel { ExecuteAction = this.SwitchCamera };
        }

        /// <summary>
        /// Floors whole metres, then floors the remaining millimetres divided by ten, dropping the
        /// millimetre remainder: 2059 gives 2 m and 5 cm.
        /// </summary>
        private string MilimetersToMeters(double p_dAltitude)
        {
            double valeurMetres = Math.Floor(p_dAltitude / 1000);
            double valeurCentimetres = Math.Floor((p_dAltitude - (valeurMetres * 1000)) / 10);
            return string.Format("{0} m {1} cm", valeurMetres, valeurCentimetres);
        }

        /// <summary>
        /// Traite les donnees de navigation
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Data de navigation</param>
        private void NavigationData(object sender, NavDataArgs e)
        {
            // BeginInvoke queues the work on the application dispatcher, so the event returns at
            // once and the setters run later on the UI thread, where their notifications are
            // raised.
            Application.Current.Dispatcher.BeginInvoke(
                new Action(
                    (delegate
                     {
                       // All three values are assigned each time; the setters drop unchanged ones,
                       // so only real changes reach the bindings.
                       this.Altitude = e.NavData.altitude;
                       this.Batterie = Convert.ToInt32(e.NavData.vbat_flying_percentage);
                       // Emergency mode is on only when the status equals "CTRL_DEFAULT" exactly;
                       // any other status switches it off.
                       this.EmergencyMode = "CTRL_DEFAULT" == e.Status;
                     })));
        }

        /// <summary>
        /// Reset du drone
        /// </summary>
        private void ResetDrone(object p_oParam)
        {
            // Reset, Start and Stop ignore their parameter and do nothing when the drone is
            // disabled; Reset maps to the controller's Emergency call.
            if (DRONE_ACTIVATED)
            {
                DroneController.Emergency();
            }
        }

        /// <summary>
        /// Demarre le drone
        /// </summary>
        private void StartDrone(object p_oParam)
        {
            if (DRONE_ACTIVATED)
            {
                DroneController.Launch();
            }
        }

        /// <summary>
        /// Arrete le drone
        /// </summary>
        private void StopDrone(object p_oParam)
        {
            if (DRONE_ACTIVATED)
            {
                DroneController.Land();
            }
        }

        /// <summary>
        /// Bouge la camera
        /// </summary>
        /// <param name="p_oParam"></param>
        private void SwitchCamera(object p_oParam)
        {
            // Returns before touching the tracked channel, so with the drone disabled it stays at
            // the front camera.
            if (!DRONE_ACTIVATED)
            {
                return;
            }

            // With integration enabled the channel cycles ZAP_FRONT_CAMERA, ZAP_HORI_ONLY,
            // ZAP_VERT_ONLY, ZAP_HORI_VERT, then back; any value outside that list also returns to
            // ZAP_FRONT_CAMERA.
            if (m_bVideoIntegrationEnable)
            {
                 // Switch camera
                if (m_eVideoChannel == ZapVideoChannel.ZAP_FRONT_CAMERA)
                {
                    DroneController.SwitchVideo(ZapVideoChannel.ZAP_HORI_ONLY);
                    // The tracked channel is updated after the switch call, so if that call throws
                    // the next press retries the same target.
                    m_eVideoChannel = ZapVideoChannel.ZAP_HORI_ONLY;
                }
                else if (m_eVideoChannel == ZapVideoChannel.ZAP_HORI_ONLY)
                {
                    DroneController.SwitchVideo(ZapVideoChannel.ZAP_VERT_ONLY);
                    m_eVideoChannel = ZapVideoChannel.ZAP_VERT_ONLY;
                }
                else if (m_eVideoChannel == ZapVideoChannel.ZAP_VERT_ONLY)
                {
                    DroneController.SwitchVideo(ZapVideoChannel.ZAP_HORI_VERT);
                    m_eVideoChannel = ZapVideoChannel.ZAP_HORI_VERT;
                }
                else
                {
                    DroneController.SwitchVideo(ZapVideoChannel.ZAP_FRONT_CAMERA);
                    m_eVideoChannel = ZapVideoChannel.ZAP_FRONT_CAMERA;
                }
            }
            else
            {
                // Switch camera
                if (m_eVideoChannel == ZapVideoChannel.ZAP_FRONT_CAMERA)
                {
                    // Without integration only ZAP_FRONT_CAMERA and ZAP_HORI_ONLY alternate; any
                    // other tracked value goes to the front camera.
                    DroneController.SwitchVideo(ZapVideoChannel.ZAP_HORI_ONLY);
                    m_eVideoChannel = ZapVideoChannel.ZAP_HORI_ONLY;
                }
                else
                {
                    DroneController.SwitchVideo(ZapVideoChannel.ZAP_FRONT_CAMERA);
                    m_eVideoChannel = ZapVideoChannel.ZAP_FRONT_CAMERA;
                }
            }
        }

        /// <summary>
        /// Affiche la video
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Video de navigation</param>
        private void VideoStreamTick(object sender, VideoStreamArgs e)
        {
            // e.Image is read inside the queued delegate, so it is used when the dispatcher runs
            // it, not when the event fires.
            Application.Current.Dispatcher.BeginInvoke(
                new Action(
                    (delegate
                    {
                        MemoryStream memoryStream = new MemoryStream();
                        // The System.Drawing image is encoded as BMP into memory because the WPF
                        // BitmapImage below reads from a stream.
                        e.Image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                        // Saving leaves the position at the end; rewinding to zero lets the
                        // BitmapImage read the frame from its first byte.
                        memoryStream.Position = 0;
                        var bitmapImage = new BitmapImage();
                        // StreamSource has to be set between BeginInit and EndInit for the image
                        // to use it.
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = memoryStream;
                        bitmapImage.EndInit();
                        VideoBrush = new ImageBrush(bitmapImage);
                    })));
        }
    }
}
