/*
 * Contract with one method that sets the orientation to a given Orientation value.
 */
using RallyTripmeter.Models;
namespace RallyTripmeter.Services
{
    public interface IOrientationService
    {
        void SetOrientation(Orientation orientation);
    }
}
