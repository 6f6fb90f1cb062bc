// Replacement for the AiForms.Layouts package (not served by NuGet here): WrapLayout lays its children out in rows.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace AiForms.Layouts
{
    public class WrapLayout : Layout<View>
    {
        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create("Spacing", typeof(double), typeof(WrapLayout), 0d, propertyChanged: Invalidate);

        public static readonly BindableProperty UniformColumnsProperty =
            BindableProperty.Create("UniformColumns", typeof(int), typeof(WrapLayout), 0, propertyChanged: Invalidate);

        public static readonly BindableProperty IsSquareProperty =
            BindableProperty.Create("IsSquare", typeof(bool), typeof(WrapLayout), false, propertyChanged: Invalidate);

        static void Invalidate(BindableObject bindable, object oldValue, object newValue)
        {
            ((WrapLayout)bindable).InvalidateLayout();
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var cells = Arrange(widthConstraint);
            return new SizeRequest(new Size(cells.Select(c => c.Item2.Right).DefaultIfEmpty(0).Max(),
                cells.Select(c => c.Item2.Bottom).DefaultIfEmpty(0).Max()));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var (child, cell) in Arrange(width))
            {
                LayoutChildIntoBoundingRegion(child, cell.Offset(x, y));
            }
        }

        List<(View, Rectangle)> Arrange(double width)
        {
            var spacing = (double)GetValue(SpacingProperty);
            var columns = (int)GetValue(UniformColumnsProperty);
            var square = (bool)GetValue(IsSquareProperty);
            var cellWidth = columns > 0 ? Math.Max(0, (width - spacing * (columns - 1)) / columns) : 0;
            var cells = new List<(View, Rectangle)>();
            double left = 0, top = 0, rowHeight = 0;
            var column = 0;
            foreach (var child in Children.Where(c => c.IsVisible))
            {
                var request = child.Measure(columns > 0 ? cellWidth : width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                var w = columns > 0 ? cellWidth : Math.Min(request.Width, width);
                var h = square ? w : request.Height;
                if (columns > 0 ? column == columns : left > 0 && left + w > width)
                {
                    left = 0;
                    top += rowHeight + spacing;
                    rowHeight = 0;
                    column = 0;
                }
                cells.Add((child, new Rectangle(left, top, w, h)));
                left += w + spacing;
                rowHeight = Math.Max(rowHeight, h);
                column++;
            }
            return cells;
        }
    }
}
