/*
 * Data classes for mascot animations. AnimationFrame holds one frame's image, position, layer and
 * delay, and raises change notifications so bound views refresh; assigning a new image path also
 * reloads the bitmap. Animation_Data and Animation_CombinedData group frames with an
 * AnimationParameter, and the combined form also carries the EventParameter and DialogContentItem
 * that produced them. EventParameter can be built from a DialogContentItem, which sets its expiry
 * time and a repeat count. The Clone methods copy objects with AutoMapper self-maps, and
 * Animation_Data_Json and AnimationFrame_Json_New give the serialised frame layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace Mascot_TX
{
    /// <summary>
    /// Each setter compares the new value with the stored one and raises PropertyChanged only when
    /// they differ, so assigning an equal value causes no notification.
    /// </summary>
    public class AnimationFrame : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Passing the default empty name in a PropertyChangedEventArgs is the WPF convention for
        /// "all properties changed"; the setters here always pass an explicit name instead.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Property


        /// <summary>
        /// フレーム画像のパスやURL
        /// </summary>
        private string _ImagePath = string.Empty;
        public string ImagePath
        {
            get { return _ImagePath; }
            set
            {
                if (_ImagePath != value)
                {
                    _ImagePath = value;
                    NotifyPropertyChanged("ImagePath");
                    // The path is stored and announced before loading is tried, so if loading
                    // throws, ImagePath holds the new path while ImageSource keeps its previous
                    // bitmap.
                    try
                    {
                        if (System.IO.File.Exists(_ImagePath))
                        {
                            ImageSource = ImageHelper.OpenBitmapImage(_ImagePath);
                        }
                        else
                        {
                            // A path that is missing on disk, or a URL, fails File.Exists and
                            // yields an empty BitmapImage rather than null, so bindings still get
                            // a non-null source.
                            ImageSource = new BitmapImage();
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger.log_error("Error : " + exc.ToString(), 0, MethodBase.GetCurrentMethod());
                    }
                }
            }
        }
        private BitmapSource _ImageSource;
        /// <summary>
        /// フレーム画像情報
        /// </summary>
        public BitmapSource ImageSource
        {
            get { return _ImageSource; }
            set
            {
                if (_ImageSource != value)
                {
                    _ImageSource = value;
                    NotifyPropertyChanged("ImageSource");
                }

            }
        }


        private double _Image_X;
        /// <summary>
        /// フレーム画像のX座標
        /// </summary>
        public double Image_X
        {
            get { return _Image_X; }
            set
            {
                // Because NaN != NaN is true, assigning double.NaN raises a notification every
                // time, even when the stored value is already NaN.
                if (_Image_X != value)
                {
                    _Image_X = value;
                    NotifyPropertyChanged("Image_X");
                }
            }
        }


        private double _Image_Y;
        /// <summary>
        /// フレーム画像のY座標
        /// </summary>
        public double Image_Y
        {
            get { return _Image_Y; }
            set
            {
                if (_Image_Y != value)
                {
                    _Image_Y = value;
                    NotifyPropertyChanged("Image_Y");
                }
            }
        }

        private int _Image_Z;
        /// <summary>
        /// フレーム画像のZ座標
        /// </summary>
        public int Image_Z
        {
            get { return _Image_Z; }
            set
            {
                if (_Image_Z != value)
                {
                    _Image_Z = value;
                    NotifyPropertyChanged("Image_Z");
                }
            }
        }




        private int _Delay;
        /// <summary>
        /// フレーム表示時間
        /// </summary>
        public int Delay
        {
            get { return _Delay; }
            set
            {
                if (_Delay != value)
                {
                    _Delay = value;
                    NotifyPropertyChanged("Delay");
                }
            }
        }




        private double _Window_X;
        /// <summary>
        /// フレーム表示ウィンドウのX座標
        /// </summary>
        public double Window_X
        {
            get { return _Window_X; }
            set
            {
                if (_Window_X != value)
                {
                    _Window_X = value;
                    NotifyPropertyChanged("Window_X");
                }
            }
        }


        private double _Window_Y;
        /// <summary>
        /// フレーム表示ウィンドウのY座標
        /// </summary>
        public double Window_Y
        {
            get { return _Window_Y; }
            set
            {
                if (_Window_Y != value)
                {
                    _Window_Y = value;
                    NotifyPropertyChanged("Window_Y");
                }
            }
        }

        #endregion
    }


    /// <summary>
    /// Public fields rather than properties, so there is no change notification; a new instance
    /// starts with every size, offset and layer at 0.
    /// </summary>
    public class AnimationParameter
    {
        public int MaxSize_H;
        public int MaxSize_W;
        public int Repeat_Offset_X;
        public int Repeat_Offset_Y;
        public int Layer;

        /// <summary>
        /// Each call builds a new MapperConfiguration and mapper for the same-type map, then maps
        /// this instance onto a freshly constructed one and returns it as object, so callers must
        /// cast.
        /// </summary>
        public object Clone()
        {
            var config = new AutoMapper.MapperConfiguration(cfg => {
                cfg.CreateMap<AnimationParameter, AnimationParameter>();
            });
            var mapper = config.CreateMapper();
            var dest = new AnimationParameter();

            return mapper.Map(this, dest);
        }
        public AnimationParameter()
        {

        }



    }

    /// <summary>
    /// View表示用データクラス
    /// </summary>
    public class Animation_Data
    {
        public ObservableCollection<AnimationFrame> Frames { get; set; }
        public AnimationParameter Animation_Parameter;
        /// <summary>
        /// Both members are created here, so a new instance has an empty, non-null frame collection
        /// and a zeroed parameter set.
        /// </summary>
        public Animation_Data()
        {
            Frames = new ObservableCollection<AnimationFrame>();
            this.Animation_Parameter = new AnimationParameter();
        }
    }

    /// <summary>
    /// Client抽象化を目的として新設　イベント情報データクラス
    /// </summary>
    public class EventParameter
    {
        /// <summary>
        /// A TimeOut of -1 means no expiry; ExpireTime is only set when TimeOut is greater than 0
        /// and otherwise stays at default(DateTime).
        /// </summary>
        public int TimeOut = -1;
        public string Parameter = "";
        public int Repeat_Count;
        public int Level;
        public DateTime ExpireTime;
        public int EventID;
        public AnimationGroup AnimationGroupParameter;
        public int FrameDelay;

        public EventParameter()
        {
            this.AnimationGroupParameter = new AnimationGroup();
        }

        /// <summary>
        /// Copies layer, action and time into a new AnimationGroup and the remaining fields into
        /// this object, then works out the expiry and the repeat count.
        /// </summary>
        public EventParameter(DialogContentItem dialogContentItem)
        {
            this.AnimationGroupParameter = new AnimationGroup();
            this.AnimationGroupParameter.Layer = dialogContentItem.Layer;
            this.AnimationGroupParameter.Character_Action = dialogContentItem.Action;
            this.AnimationGroupParameter.Time = dialogContentItem.Time;
            this.Parameter = dialogContentItem.ActionPar;
            this.Level = dialogContentItem.Level;
            this.TimeOut = dialogContentItem.TimeOut;
            // ExpireTime is set from the clock at construction. For example, a TimeOut of 5000
            // gives an ExpireTime five seconds after this constructor runs.
            if (this.TimeOut > 0)
            {
                this.ExpireTime = DateTime.Now.AddMilliseconds(dialogContentItem.TimeOut);
            }
            try
            {
                // A positive maximum picks a random count between the min and max values.
                // Otherwise the minimum is used as is, so min 2 with max 0 gives exactly 2.
                if (dialogContentItem.Repeat_Count_Max > 0)
                {
                    this.Repeat_Count = MathExtension.GetRandomValue(dialogContentItem.Repeat_Count_min, dialogContentItem.Repeat_Count_Max);

                }
                else
                {
                    this.Repeat_Count = dialogContentItem.Repeat_Count_min;
                }
            }
            catch (Exception e)
            {
                // If picking the count throws, the error is logged and Repeat_Count keeps its
                // default of 0 while the other fields stay assigned.
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// Works like AnimationParameter.Clone, building a fresh configuration on every call, but
        /// returns the typed EventParameter.
        /// </summary>
        public EventParameter Clone()
        {
            var config = new AutoMapper.MapperConfiguration(cfg => {
                cfg.CreateMap<EventParameter, EventParameter>();
            });
            var mapper = config.CreateMapper();
            var dest = new EventParameter();

            return mapper.Map(this, dest);
        }


    }

    /// <summary>
    /// View表示用データクラス(イベント単位およびダイアログコンテンツリストで連結)
    /// </summary>
    public class Animation_CombinedData
    {
        /// <summary>
        /// Each list in the collection holds the frames of one animation, so several animations can
        /// be chained in one object.
        /// </summary>
        public ObservableCollection<List<AnimationFrame>> Frames { get; set; }
        public AnimationParameter Animation_Parameter;

        public EventParameter Event_Parameter;
        public DialogContentItem DialogContent;

        public Animation_CombinedData()
        {
            this.Event_Parameter = new EventParameter();
            Frames = new ObservableCollection<List<AnimationFrame>>();
            this.Animation_Parameter = new AnimationParameter();
            this.DialogContent = new DialogContentItem();
        }

        /// <summary>
        /// Stores the given EventParameter reference as passed, while frames, parameters and dialog
        /// content start new and empty.
        /// </summary>
        public Animation_CombinedData(EventParameter eventParameter)
        {
            this.Event_Parameter = eventParameter;
            Frames = new ObservableCollection<List<AnimationFrame>>();
            this.Animation_Parameter = new AnimationParameter();
            this.DialogContent = new DialogContentItem();
        }

        /// <summary>
        /// The target is made by the parameterless constructor, so it starts with its own new
        /// members before the mapper fills it from this instance.
        /// </summary>
        public object Clone()
        {
            var config = new AutoMapper.MapperConfiguration(cfg => {
                cfg.CreateMap<Animation_CombinedData, Animation_CombinedData>();
            });
            var mapper = config.CreateMapper();
            var dest = new Animation_CombinedData();

            return mapper.Map(this, dest);
        }
    }


    public class Animation_Data_Json
    {
        public List<AnimationFrame_Json_New> Frames { get; set; }
        /// <summary>
        /// Unlike AnimationParameter, whose sizes start at 0, a deserialised animation that omits
        /// these fields gets a 300 by 300 maximum size.
        /// </summary>
        public int MaxSize_H = 300;
        public int MaxSize_W = 300;
        public int Repeat_Offset_X;
        public int Repeat_Offset_Y;
        public int Layer;

        public Animation_Data_Json()
        {
            Frames = new List<AnimationFrame_Json_New>();
        }
    }
    public class AnimationFrame_Json_New
    {
        /// <summary>
        /// Coordinates here are integers, whereas AnimationFrame stores them as doubles.
        /// </summary>
        public int Frame { get; set; }
        public string Image { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Delay { get; set; }
    }
}
