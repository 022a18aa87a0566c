// Stand-in for csDelaunay.Rectf (csDelaunay Voronoi library): the float rectangle that bounds a Voronoi diagram.
namespace csDelaunay
{
    public struct Rectf
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rectf(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }
    }
}
