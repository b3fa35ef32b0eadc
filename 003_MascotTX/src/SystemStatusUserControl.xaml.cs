/*
 * Code-behind for a control that shows one SystemStatusUIData object supplied through its
 * SystemStatusData dependency property.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Mascot_TX
{
    /// <summary>
    /// SystemStatusUserControl.xaml 的互動邏輯
    /// </summary>
    public partial class SystemStatusUserControl : UserControl
    {
        public SystemStatusUserControl()
        {
            InitializeComponent();
        }

        #region Attribute (DependencyProperty u, ControlData, ...)

        /// <summary>
        /// No metadata, so the value is null until bound; replacing the object raises the property
        /// change, while edits within it rely on its own PropertyChanged.
        /// </summary>
        public static DependencyProperty SystemStatusDataProperty =
           DependencyProperty.Register("SystemStatusData", typeof(SystemStatusUIData), typeof(SystemStatusUserControl));

        /// <summary>
        /// 系統狀態資料
        /// </summary>
        public SystemStatusUIData SystemStatusData
        {
            get { return (SystemStatusUIData)GetValue(SystemStatusDataProperty); }
            set { SetValue(SystemStatusDataProperty, value); }
        }
        #endregion
    }
}
