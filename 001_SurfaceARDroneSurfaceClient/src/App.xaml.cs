/*
 * WPF application class; its empty constructor adds nothing to Application's setup.
 */
using System.Windows;

namespace SurfaceARDrone.SurfaceClient
{
    public partial class App : Application
    {
        public App()
        {
        }
    }
}
