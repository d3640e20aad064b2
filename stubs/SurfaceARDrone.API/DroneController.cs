// Stand-in for SurfaceARDrone.API, the drone and its SDK: a device that can't be had here. It
// simulates one drone from what it is told: a timer raises navigation data and a plain placeholder
// frame on each tick, from the state that Launch, Land, Emergency and the inputs leave.
using System;
using System.Drawing;
using System.Threading;

namespace SurfaceARDrone.API
{
    public enum ZapVideoChannel
    {
        ZAP_FRONT_CAMERA,
        ZAP_HORI_ONLY,
        ZAP_VERT_ONLY,
        ZAP_HORI_VERT
    }

    /// <summary>
    /// The pilot's inputs, each from -1 to 1.
    /// </summary>
    public class DroneInput
    {
        public float Pitch;
        public float Roll;
        public float Yaw;
        public float Gaz;
    }

    public class NavData
    {
        /// <summary>
        /// Altitude in millimetres.
        /// </summary>
        public int altitude;

        public float vbat_flying_percentage;
    }

    public class NavDataArgs : EventArgs
    {
        public NavDataArgs(NavData p_oNavData, string p_sStatus)
        {
            NavData = p_oNavData;
            Status = p_sStatus;
        }

        public NavData NavData { get; private set; }

        /// <summary>
        /// The name of the control state; "CTRL_DEFAULT" while in emergency.
        /// </summary>
        public string Status { get; private set; }
    }

    public class VideoStreamArgs : EventArgs
    {
        public VideoStreamArgs(Image p_oImage)
        {
            Image = p_oImage;
        }

        public Image Image { get; private set; }
    }

    public static class DroneController
    {
        private enum ControlState
        {
            CTRL_DEFAULT,
            CTRL_LANDED,
            CTRL_TAKEOFF,
            CTRL_FLYING,
            CTRL_LANDING
        }

        private const int TICK_MS = 100;
        private const int TAKEOFF_ALTITUDE_MM = 1000;
        // One metre a second for take-off, landing and a full Gaz.
        private const int CLIMB_MM_PER_TICK = 100;
        private const float DRAIN_PERCENT_PER_TICK = 0.05f;

        public static readonly DroneInput DroneInput = new DroneInput();

        private static readonly object s_oLock = new object();
        private static Timer s_oTimer;
        private static ControlState s_eState = ControlState.CTRL_LANDED;
        private static int s_iAltitude;
        private static float s_fBattery = 100;
        private static ZapVideoChannel s_eChannel = ZapVideoChannel.ZAP_FRONT_CAMERA;

        public static event EventHandler<NavDataArgs> NavigationData;
        public static event EventHandler<VideoStreamArgs> VideoStream;

        public static void InitDrone()
        {
            lock (s_oLock)
            {
                if (s_oTimer == null)
                    s_oTimer = new Timer(Tick, null, TICK_MS, TICK_MS);
            }
        }

        public static void Shutdown()
        {
            lock (s_oLock)
            {
                if (s_oTimer != null)
                {
                    s_oTimer.Dispose();
                    s_oTimer = null;
                }
            }
        }

        public static void Launch()
        {
            lock (s_oLock)
            {
                if (s_eState == ControlState.CTRL_LANDED)
                    s_eState = ControlState.CTRL_TAKEOFF;
            }
        }

        public static void Land()
        {
            lock (s_oLock)
            {
                if (s_eState == ControlState.CTRL_TAKEOFF || s_eState == ControlState.CTRL_FLYING)
                    s_eState = ControlState.CTRL_LANDING;
            }
        }

        /// <summary>
        /// Cuts the motors, so the drone falls; called again in emergency, it resets the drone.
        /// </summary>
        public static void Emergency()
        {
            lock (s_oLock)
            {
                if (s_eState == ControlState.CTRL_DEFAULT)
                {
                    s_eState = ControlState.CTRL_LANDED;
                }
                else
                {
                    s_eState = ControlState.CTRL_DEFAULT;
                    s_iAltitude = 0;
                }
            }
        }

        public static void SwitchVideo(ZapVideoChannel p_eChannel)
        {
            lock (s_oLock)
            {
                s_eChannel = p_eChannel;
            }
        }

        private static void Tick(object p_oState)
        {
            NavDataArgs l_oNavData;
            ZapVideoChannel l_eChannel;

            lock (s_oLock)
            {
                switch (s_eState)
                {
                    case ControlState.CTRL_TAKEOFF:
                        s_iAltitude = Math.Min(s_iAltitude + CLIMB_MM_PER_TICK, TAKEOFF_ALTITUDE_MM);
                        if (s_iAltitude == TAKEOFF_ALTITUDE_MM)
                            s_eState = ControlState.CTRL_FLYING;
                        break;
                    case ControlState.CTRL_FLYING:
                        s_iAltitude = Math.Max(0, s_iAltitude + (int)(DroneInput.Gaz * CLIMB_MM_PER_TICK));
                        // Flown down to the ground, the drone crashes: in emergency, with its motors cut.
                        if (s_iAltitude == 0)
                            s_eState = ControlState.CTRL_DEFAULT;
                        break;
                    case ControlState.CTRL_LANDING:
                        s_iAltitude = Math.Max(0, s_iAltitude - CLIMB_MM_PER_TICK);
                        if (s_iAltitude == 0)
                            s_eState = ControlState.CTRL_LANDED;
                        break;
                }

                if (s_eState == ControlState.CTRL_TAKEOFF || s_eState == ControlState.CTRL_FLYING || s_eState == ControlState.CTRL_LANDING)
                    s_fBattery = Math.Max(0, s_fBattery - DRAIN_PERCENT_PER_TICK);

                l_oNavData = new NavDataArgs(new NavData { altitude = s_iAltitude, vbat_flying_percentage = s_fBattery },
                                             s_eState.ToString());
                l_eChannel = s_eChannel;
            }

            EventHandler<NavDataArgs> l_oNavigationData = NavigationData;
            if (l_oNavigationData != null)
                l_oNavigationData(null, l_oNavData);

            EventHandler<VideoStreamArgs> l_oVideoStream = VideoStream;
            if (l_oVideoStream != null)
                l_oVideoStream(null, new VideoStreamArgs(PlaceholderFrame(l_eChannel)));
        }

        /// <summary>
        /// A plain frame whose colour tells the channel.
        /// </summary>
        private static Image PlaceholderFrame(ZapVideoChannel p_eChannel)
        {
            Color[] l_aColors = { Color.SteelBlue, Color.DarkOliveGreen, Color.SaddleBrown, Color.DarkSlateBlue };
            Bitmap l_oFrame = new Bitmap(320, 240);

            using (Graphics l_oGraphics = Graphics.FromImage(l_oFrame))
            {
                l_oGraphics.Clear(l_aColors[(int)p_eChannel]);
            }

            return l_oFrame;
        }
    }
}
