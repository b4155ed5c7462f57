// Stand-in for the host's Frechet distance of two curves. The host's algorithm is not known; this
// stand-in computes the discrete Frechet distance (Eiter and Mannila) of the two point lists with
// the Euclidean distance between points. Two empty curves are 0 apart; an empty curve and a
// non-empty one are infinitely far apart.
using System;
using System.Windows;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The Frechet distance of two curves given as points.
    /// </summary>
    public static class FrechetDistance
    {
        /// <summary>
        /// The discrete Frechet distance of the two curves.
        /// </summary>
        public static double Distance(Point[] curve1, Point[] curve2)
        {
            int n = curve1 == null ? 0 : curve1.Length;
            int m = curve2 == null ? 0 : curve2.Length;
            if (n == 0 || m == 0)
            {
                return n == m ? 0.0 : double.PositiveInfinity;
            }

            double[,] ca = new double[n, m];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < m; j++)
                {
                    double d = Math.Sqrt(Math.Pow(curve1[i].X - curve2[j].X, 2) + Math.Pow(curve1[i].Y - curve2[j].Y, 2));
                    if (i == 0 && j == 0)
                    {
                        ca[i, j] = d;
                    }
                    else if (i == 0)
                    {
                        ca[i, j] = Math.Max(ca[i, j - 1], d);
                    }
                    else if (j == 0)
                    {
                        ca[i, j] = Math.Max(ca[i - 1, j], d);
                    }
                    else
                    {
                        ca[i, j] = Math.Max(Math.Min(Math.Min(ca[i - 1, j], ca[i - 1, j - 1]), ca[i, j - 1]), d);
                    }
                }
            }

            return ca[n - 1, m - 1];
        }
    }
}
