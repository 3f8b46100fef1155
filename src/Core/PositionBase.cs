/*
 * Gives every derived type a GeoPoint that is created on construction.
 */
namespace Core
{
    public class PositionBase
    {
        public GeoPoint Position = new GeoPoint();

        public PositionBase()
        {
        }
    }
}
