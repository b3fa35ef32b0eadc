using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Mascot_TX
{
    /// <summary>
    /// AlarmNumberUserControl : UserControl
    /// 用於顯示Alarm數字的使用者介面
    /// </summary>
    public partial class AlarmNumberUserControl : UserControl
    {
        public AlarmNumberUserControl()
        {
            InitializeComponent();
        }
        #region Edit Dependency Setting
        /// <summary>
        /// Registered without metadata, so the value is TimeSpan.Zero (shown as 00:00) until it is
        /// bound. Bindings use the registered name "AlarmNumberValue".
        /// </summary>
        public static DependencyProperty AlarmNumberValueProperty =
            DependencyProperty.Register("AlarmNumberValue", typeof(TimeSpan), typeof(AlarmNumberUserControl));
        /// <summary>
        /// Value of HH:MM
        /// </summary>
        public TimeSpan AlarmNumberValue
        {
            get { return (TimeSpan)GetValue(AlarmNumberValueProperty); }
            set { SetValue(AlarmNumberValueProperty, value); }
        }


        #endregion
    }
}
