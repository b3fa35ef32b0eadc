/*
 * A FrameworkElement that draws a ruler of tick lines across its width: one large tick at the
 * left, then groups of small ticks each closed by a large tick, all evenly spaced and drawn in
 * TickBrush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Mascot_TX
{
    // Implementing Snap Dots (RulerTick) for MagicBar.
    public class RulerTick : FrameworkElement
    {
        public RulerTick()
        {
            this.Margin = new Thickness(0);
        }

        #region Edit Dependency Property

        /// <summary>
        /// None of these properties is registered with AffectsRender, so changing a count, height
        /// or brush does not by itself redraw the ticks. The counts and heights default to 0 and
        /// TickBrush to null.
        /// </summary>
        public static DependencyProperty SmallTickCountProperty =
           DependencyProperty.Register("SmallTickCount", typeof(int), typeof(RulerTick));

        /// <summary>
        /// 小灑點的數量
        /// </summary>
        public int SmallTickCount
        {
            get { return (int)GetValue(SmallTickCountProperty); }
            set { SetValue(SmallTickCountProperty, value); }
        }

        public static DependencyProperty LargeTickCountProperty =
           DependencyProperty.Register("LargeTickCount", typeof(int), typeof(RulerTick));

        /// <summary>
        /// 大灑點的數量
        /// </summary>
        public int LargeTickCount
        {
            get { return (int)GetValue(LargeTickCountProperty); }
            set { SetValue(LargeTickCountProperty, value); }
        }

        public static DependencyProperty LargeTickHeightProperty =
          DependencyProperty.Register("LargeTickHeight", typeof(int), typeof(RulerTick));

        /// <summary>
        /// 大灑點的高度
        /// </summary>
        public int LargeTickHeight
        {
            get { return (int)GetValue(LargeTickHeightProperty); }
            set { SetValue(LargeTickHeightProperty, value); }
        }

        public static DependencyProperty SmallTickHeightProperty =
          DependencyProperty.Register("SmallTickHeight", typeof(int), typeof(RulerTick));

        /// <summary>
        /// 小灑點的高度
        /// </summary>
        public int SmallTickHeight
        {
            get { return (int)GetValue(SmallTickHeightProperty); }
            set { SetValue(SmallTickHeightProperty, value); }
        }

        public static DependencyProperty TickBrushProperty =
            DependencyProperty.Register("TickBrush", typeof(Brush), typeof(RulerTick));

        /// <summary>
        /// 灑點的顏色筆刷
        /// </summary>
        public Brush TickBrush
        {
            get { return (Brush)GetValue(TickBrushProperty); }
            set { SetValue(TickBrushProperty, value); }
        }


        #endregion
        #region UserControl Life cycle
        /// <summary>
        /// Every gap equals span = (ActualWidth − 1) / (LargeTickCount × (SmallTickCount + 1)).
        /// With ActualWidth 101, 4 large and 4 small ticks, span is 5: small ticks at 5, 10, 15,
        /// 20, a large tick at 25, and so on to a large tick at 100, for 21 lines counting the
        /// first one at x = 1.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                Pen pen = new Pen(this.TickBrush, 1);
                double markBarWidth = this.ActualWidth - 1;

                // Tick
                drawingContext.DrawLine(pen, new Point(1, 0), new Point(1, this.LargeTickHeight));

                // With LargeTickCount 0 this double division gives infinity rather than an
                // exception, the loop body never runs, and only the leading tick is drawn.
                double span = markBarWidth / (this.LargeTickCount * (this.SmallTickCount + 1));
                double x = span;
                for (int i = 0; i < this.LargeTickCount; i++)
                {
                    for (int j = 0; j < this.SmallTickCount; j++)
                    {
                        drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, this.SmallTickHeight));
                        x += span;
                    }
                    drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, this.LargeTickHeight));
                    x += span;
                }
            }catch(Exception ex)
            {
                // An error while drawing is logged, and the ticks after it are not drawn.
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        #endregion
    }
}
