/*
 * Code-behind for a percentage bar control: it exposes the TickValue dependency property and,
 * whenever the grip path is resized, rebuilds that path's geometry to fit its new size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Mascot_TX
{
    /// <summary>
    /// PercentageBar.xaml 的互動邏輯
    /// </summary>
    public partial class PercentageBar : UserControl
    {
        public PercentageBar()
        {
            InitializeComponent();
        }

        #region Dependency Attribute

        /// <summary>
        /// Registered without metadata, so TickValue is 0.0 until bound.
        /// </summary>
        public static DependencyProperty TickValueProperty =
           DependencyProperty.Register("TickValue", typeof(double), typeof(PercentageBar));
        /// <summary>
        /// 顯示百分比刻度
        /// </summary>
        public double TickValue
        {
            get { return (double)GetValue(TickValueProperty); }
            set { SetValue(TickValueProperty, value); }
        }

        #endregion


        /// <summary>
        /// Draws a closed trapezoid whose top edge spans the full width and whose bottom edge is
        /// inset 8 units on each side. For a 100 by 20 path the corners are (0,0), (100,0), (92,20)
        /// and (8,20). Below a width of 16 the bottom corners pass each other and the outline
        /// crosses itself.
        /// </summary>
        private void GripPath_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                Path tmpPath = (Path)sender;
                double PathActualWidth = tmpPath.ActualWidth;
                double PathActualHeight = tmpPath.ActualHeight;


                // FillRule="Nonzero"  
                PathGeometry _path = new PathGeometry();
                double thickness = 8;
                PathFigure bottomFigure = new PathFigure();
                {
                    bottomFigure.IsClosed = true;
                    bottomFigure.StartPoint = new Point(0, 0);
                    bottomFigure.Segments.Add(new LineSegment(new Point(PathActualWidth, 0), true));
                    bottomFigure.Segments.Add(new LineSegment(new Point(PathActualWidth-thickness, PathActualHeight), true));
                    bottomFigure.Segments.Add(new LineSegment(new Point(thickness, PathActualHeight), true));
                }
                _path.Figures.Add(bottomFigure);
                this.GripPath.Data = _path;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            
        }
    }
}
