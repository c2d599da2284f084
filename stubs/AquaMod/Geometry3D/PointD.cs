// Stand-in for the host application: a plain 2D point.
namespace Velroren.Welnenex.Geometry3D
{
    public struct PointD
    {
        public PointD(double x, double y)
            : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
    }
}
