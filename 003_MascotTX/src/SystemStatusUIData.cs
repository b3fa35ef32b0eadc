/*
 * A bindable model for one status entry: a name, a display string, a 0 to 100 percentage and a
 * flag for showing the percentage bar. Each setter stores the value and raises PropertyChanged
 * with the property's name only when the value differs.
 */
using System;
using System.ComponentModel;

namespace Mascot_TX
{
    public class SystemStatusUIData : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so other code can raise PropertyChanged for any name.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Attribute

        private string _DataName;
        /// <summary>
        /// 資料名稱
        /// </summary>
        public string DataName
        {
            get
            {
                return _DataName;
            }
            set
            {
                // Strings compare by content, so assigning an equal string raises nothing.
                if (this._DataName != value)
                {
                    this._DataName = value;
                    this.NotifyPropertyChanged("DataName");
                }
            }
        }

        private string _InfoValue;
        /// <summary>
        /// 顯示的數據的數值
        /// </summary>
        public string InfoValue
        {
            get
            {
                return _InfoValue;
            }
            set
            {
                if (this._InfoValue != value)
                {
                    this._InfoValue = value;
                    this.NotifyPropertyChanged("InfoValue");
                }
            }
        }

        private double _PercentageBarValue;
        /// <summary>
        /// 百分比數值(供魔術棒使用) : 0~100
        /// </summary>
        public double PercentageBarValue
        {
            get
            {
                return _PercentageBarValue;
            }
            set
            {
                // Values outside 0 to 100 are stored as given, since nothing here clamps them. NaN
                // never equals itself, so assigning NaN notifies every time.
                if (this._PercentageBarValue != value)
                {
                    this._PercentageBarValue = value;
                    this.NotifyPropertyChanged("PercentageBarValue");
                }
            }
        }

        /// <summary>
        /// Starts true, so the bar is shown unless a caller turns it off.
        /// </summary>
        private Boolean _IsShowPercentageBar = true;
        /// <summary>
        /// 設定是否要顯示 Percentage Bar
        /// </summary>
        public Boolean IsShowPercentageBar
        {
            get
            {
                return _IsShowPercentageBar;
            }
            set
            {
                if (this._IsShowPercentageBar != value)
                {
                    this._IsShowPercentageBar = value;
                    this.NotifyPropertyChanged("IsShowPercentageBar");
                }
            }
        }

        #endregion
    }
}
