namespace Dalrivex.DesignAtoms.Model.Math
{
    /// <summary>
    /// An integer point of the design model.
    /// </summary>
    public class Point
    {
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }
}
