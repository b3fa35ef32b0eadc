/*
 * Defines the data that Newtonsoft.Json reads and writes for custom animation sets. A package ties
 * one EventType and TimeType to a list of items and a start and end time. Each item names an
 * animation action with a weight and a repeat range, plus a Layer, Level and TimeOut that take
 * their defaults here. Layer is excluded from JSON by JsonIgnore. The constructor marked
 * JsonConstructor in each class is the one the deserializer calls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Mascot_TX
{
    /// <summary>
    /// 自定義動畫包
    /// </summary>
    public class CustomizeAnimationPackage
    {
        public EventType CustomizePackageEventType;
        public TimeType CustomizePackageTimeType;
        public List<CustomizeAnimationItem> CustomizeAnimationList = new List<CustomizeAnimationItem>();

        /// <summary>
        /// 動畫開始時間
        /// </summary>
        public DateTime StartTime;

        /// <summary>
        /// 動畫結束時間
        /// </summary>
        public DateTime EndTime;

        /// <summary>
        /// Newtonsoft.Json calls this constructor when deserializing. Every field is assigned
        /// straight from the arguments, so a null list argument replaces the empty list that the
        /// field initializer created.
        /// </summary>
        [JsonConstructor()]
        public CustomizeAnimationPackage(EventType eventType, TimeType timeType, List<CustomizeAnimationItem> customizeAnimationItems, DateTime startTime, DateTime endTime)
        {
            CustomizePackageEventType = eventType;
            CustomizePackageTimeType = timeType;
            CustomizeAnimationList = customizeAnimationItems;
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// Leaves CustomizePackageTimeType at its enum default and StartTime and EndTime at
        /// default(DateTime), which is DateTime.MinValue. The list reference is stored as given,
        /// not copied.
        /// </summary>
        public CustomizeAnimationPackage(EventType eventType, List<CustomizeAnimationItem> customizeAnimationItems)
        {
            CustomizePackageEventType = eventType;
            CustomizeAnimationList = customizeAnimationItems;
        }
    }

    /// <summary>
    /// 自定義動畫項目
    /// </summary>
    public class CustomizeAnimationItem
    {
        /// <summary>
        /// 動畫類別
        /// </summary>
        [JsonProperty(Order = 1)]
        public AnimationTag_Action Action;

        /// <summary>
        /// 動畫層級
        /// </summary>
        [JsonIgnore]
        public AnimationLayer Layer = AnimationLayer.Character;

        /// <summary>
        /// 動畫額外參數，主要為音樂副檔名用
        /// </summary>
        [JsonProperty(Order = 3)]
        public string ActionPar = string.Empty;

        /// <summary>
        /// 權重
        /// </summary>
        [JsonProperty(Order = 4)]
        public int Weights = 10;

        /// <summary>
        /// 動畫循環上限
        /// </summary>
        [JsonProperty(Order = 5)]
        public int Repeat_Count_Max = 4;

        /// <summary>
        /// 動畫循環下限
        /// </summary>
        [JsonProperty(Order = 6)]
        public int Repeat_Count_min = 2;

        /// <summary>
        /// 優先等級，數字越小 = 優先度越高
        /// </summary>
        [JsonIgnore]
        [JsonProperty(Order = 7)]
        public int Level = 0;

        /// <summary>
        /// 動畫控制時間，Time 毫秒後自動結束動畫
        /// </summary>
        [JsonIgnore]
        [JsonProperty(Order = 8)]
        public int TimeOut = -1;

        /// <summary>
        /// Newtonsoft.Json uses this constructor for items. ActionPar keeps its empty default, and
        /// Layer, which JSON never carries, stays Character. Note the argument order: Max comes
        /// before min.
        /// </summary>
        [JsonConstructor()]
        public CustomizeAnimationItem(AnimationTag_Action tag_Action, int weights, int Max, int min)
        {
            Action = tag_Action;
            Weights = weights;
            Repeat_Count_Max = Max;
            Repeat_Count_min = min;
        }

        /// <summary>
        /// Same as the deserializing constructor, but it also sets ActionPar.
        /// </summary>
        public CustomizeAnimationItem(AnimationTag_Action tag_Action, string par, int weights, int Max, int min)
        {
            Action = tag_Action;
            ActionPar = par;
            Weights = weights;
            Repeat_Count_Max = Max;
            Repeat_Count_min = min;
        }

        /// <summary>
        /// Only Action is set, so the item keeps Weights 10, a repeat range of 2 to 4 and an empty
        /// ActionPar.
        /// </summary>
        public CustomizeAnimationItem(AnimationTag_Action tag_Action)
        {
            Action = tag_Action;
        }

        /// <summary>
        /// Keeps the default repeat range of 2 to 4.
        /// </summary>
        public CustomizeAnimationItem(AnimationTag_Action tag_Action, int weights)
        {
            Action = tag_Action;
            Weights = weights;
        }

        /// <summary>
        /// Leaves Action at its enum default; every other member keeps its initializer.
        /// </summary>
        public CustomizeAnimationItem()
        {
        }
    }
}
