/*
 * A non-generic name for command view models whose parameter is object.
 */
namespace SurfaceARDrone.SurfaceClient.Core
{
    public class CommandViewModel : CommandViewModel<object>
    { 
    }
}
