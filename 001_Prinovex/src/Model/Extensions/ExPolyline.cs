/*
 * Extension methods for WPF Polyline: one computes the axis-aligned bounding box of its points,
 * the other re-expresses those points in another element's coordinate space. Neither method
 * changes the polyline.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Prinovex.Model.Extensions
{
    public static class ExPolyline
    {
        /// <summary>
        /// Polylineの境界線を計算
        /// </summary>
        /// <param name="polyline"></param>
        /// <returns></returns>
        public static DoubleRect boundingRect(this Polyline polyline)
        {
            // Seeding with the first point means an empty Points collection throws. For the points
            // (2,5), (7,1) and (4,9), the result is Left 2, Top 1, Width 5, Height 8.
            double left = polyline.Points[0].X;
            double right = polyline.Points[0].X;
            double top = polyline.Points[0].Y;
            double bottom = polyline.Points[0].Y;

            foreach (Point p in polyline.Points)
            {
                left = Math.Min(left, p.X);
                top = Math.Min(top, p.Y);
                right = Math.Max(right, p.X);
                bottom = Math.Max(bottom, p.Y);
            }
            return new DoubleRect()
            {
                Left = left,
                Top = top,
                Width = right - left,
                Height = bottom - top,
            };
        }

        /// <summary>
        /// ポリラインのポイントコレクションをコンテナより相対取得
        /// </summary>
        /// <param name="polyline"></param>
        /// <param name="children"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static PointCollection toPointCollection(this Polyline polyline, UIElement children, UIElement parent)
        {
            var ret_points = new PointCollection();
            foreach (Point point in polyline.Points)
            {
                // TranslatePoint maps each point from the children element's coordinates into the
                // parent's. The result is a new collection, and the polyline's own points stay in
                // their original space.
                ret_points.Add(children.TranslatePoint(point, parent));
            }
            return ret_points;
        }
    }
}
