/*
 * Code-behind for a control that holds two SystemStatusUIData objects, first and second, as
 * dependency properties for its XAML to bind against.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Mascot_TX
{
    /// <summary>
    /// SystemStatusDoubleDataUserControl.xaml 的互動邏輯
    /// </summary>
    public partial class SystemStatusDoubleDataUserControl : UserControl
    {
        public SystemStatusDoubleDataUserControl()
        {
            InitializeComponent();
        }

        #region Attribute (DependencyProperty u, ControlData, ...)

        /// <summary>
        /// Registered as "SystemStatusData_First", which bindings must use since the field name
        /// differs. No metadata, so it is null until set.
        /// </summary>
        public static DependencyProperty SystemStatusDataProperty_First =
           DependencyProperty.Register("SystemStatusData_First", typeof(SystemStatusUIData), typeof(SystemStatusDoubleDataUserControl));

        /// <summary>
        /// 系統狀態資料_First
        /// </summary>
        public SystemStatusUIData SystemStatusData_First
        {
            get { return (SystemStatusUIData)GetValue(SystemStatusDataProperty_First); }
            set { SetValue(SystemStatusDataProperty_First, value); }
        }

        /// <summary>
        /// Registered as "SystemStatusData_Second" and likewise null until set. Replacing either
        /// object raises the property change; edits inside it rely on the object's own
        /// PropertyChanged.
        /// </summary>
        public static DependencyProperty SystemStatusDataProperty_Second =
          DependencyProperty.Register("SystemStatusData_Second", typeof(SystemStatusUIData), typeof(SystemStatusDoubleDataUserControl));

        /// <summary>
        /// 系統狀態資料_Second
        /// </summary>
        public SystemStatusUIData SystemStatusData_Second
        {
            get { return (SystemStatusUIData)GetValue(SystemStatusDataProperty_Second); }
            set { SetValue(SystemStatusDataProperty_Second, value); }
        }
        #endregion
    }
}
