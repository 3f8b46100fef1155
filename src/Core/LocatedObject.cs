/*
 * Gives subclasses a PlanarPosition, created empty, which SimObject may replace.
 */
namespace Core
{
    public class LocatedObject
    {
        //flight data
        public PlanarPosition Position = new PlanarPosition();
    }
}
