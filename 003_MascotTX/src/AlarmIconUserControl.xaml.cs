/*
 * Code-behind for a user control that exposes three dependency properties for its XAML to bind
 * against: the animation data to show, a flag for whether an alarm is set, and an icon scale.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Mascot_TX
{
    /// <summary>
    /// AlarmIconUserControl.xaml 的互動邏輯
    /// </summary>
    public partial class AlarmIconUserControl : UserControl
    {
        public AlarmIconUserControl()
        {
            InitializeComponent();
        }

        #region DependencyProperty Setting

        /// <summary>
        /// Registered as "AnimationType" without metadata, so it stays null until bound; bindings
        /// must use that registered name, not the field name.
        /// </summary>
        public static DependencyProperty AnimationTypeValueProperty =
             DependencyProperty.Register("AnimationType", typeof(Animation_CombinedData), typeof(AlarmIconUserControl));

        /// <summary>
        /// AnimationType，和Animation UserControl繫結的參數
        /// </summary>
        public Animation_CombinedData AnimationType
        {
            get { return (Animation_CombinedData)GetValue(AnimationTypeValueProperty); }
            set { SetValue(AnimationTypeValueProperty, value); }
        }

        /// <summary>
        /// No metadata, so it defaults to false and an unbound control reports no alarm set.
        /// </summary>
        public static DependencyProperty isSetAlarmValueProperty =
            DependencyProperty.Register("isSetAlarm", typeof(Boolean), typeof(AlarmIconUserControl));
        /// <summary>
        /// Value of is set alarm
        /// </summary>
        public Boolean isSetAlarm
        {
            get { return (Boolean)GetValue(isSetAlarmValueProperty); }
            set { SetValue(isSetAlarmValueProperty, value); }
        }

        /// <summary>
        /// No metadata, so the scale is 0.0 until a value is bound or set.
        /// </summary>
        public static DependencyProperty Scale_AlarmValueProperty =
            DependencyProperty.Register("Scale_Alarm", typeof(double), typeof(AlarmIconUserControl));
        /// <summary>
        /// 設定Icon大小
        /// </summary>
        public double Scale_Alarm
        {
            get { return (double)GetValue(Scale_AlarmValueProperty); }
            set { SetValue(Scale_AlarmValueProperty, value); }
        }

        #endregion
    }
}
