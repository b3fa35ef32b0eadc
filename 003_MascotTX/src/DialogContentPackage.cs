/*
 * Holds dialog content: a package maps each EventType to a list of dialog items. Each dialog item
 * is a custom animation item that also carries text entries placed by frame. Dialog items can be
 * built directly, copied from a plain CustomizeAnimationItem, filled from an EventParameter, or
 * duplicated with Clone. ContentItem pairs a text with an optional text setting and a start and
 * end frame.
 */
using AutoMapper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Mascot_TX
{
    /// <summary>
    /// 對話自定義動畫包
    /// </summary>
    public class DialogContentPackage
    {
        /// <summary>
        /// Holds one list per event type. Both the JSON constructor and Add go through
        /// Dictionary.Add, which throws ArgumentException if the event type is already present.
        /// </summary>
        public Dictionary<EventType, List<DialogContentItem>> DialogContent_Dictionary = new Dictionary<EventType, List<DialogContentItem>>();

        [JsonConstructor()]
        public DialogContentPackage(EventType eventType, List<DialogContentItem> dialogContentItem)
        {
            DialogContent_Dictionary.Add(eventType, dialogContentItem);
        }

        public DialogContentPackage()
        {
        }
        public void Add(EventType eventType, List<DialogContentItem> dialogContentItem)
        {
            DialogContent_Dictionary.Add(eventType, dialogContentItem);
        }
    }

    /// <summary>
    /// 對話自定義動畫項目
    /// </summary>
    public class DialogContentItem : CustomizeAnimationItem
    {
        /// <summary>
        /// Order 9 places the text list after the inherited Action, ActionPar, Weights and repeat
        /// bounds in the written JSON.
        /// </summary>
        [JsonProperty(Order = 9)]
        public List<ContentItem> ContentList = new List<ContentItem>();

        /// <summary>
        /// Not serialized. Among the constructors here, only the EventParameter one sets it.
        /// </summary>
        [JsonIgnore]
        public int Time;

        /// <summary>
        /// Unlike the base defaults of 4 and 2, omitted repeat bounds become 0 here. Weights keeps
        /// the base default of 10, because the base parameterless constructor runs first.
        /// </summary>
        [JsonConstructor()]
        public DialogContentItem(AnimationTag_Action tag_Action, List<ContentItem> contentList, int repeat_Count_Max = 0, int repeat_Count_min = 0)
        {
            Action = tag_Action;
            ContentList = contentList;
            Repeat_Count_Max = repeat_Count_Max;
            Repeat_Count_min = repeat_Count_min;
        }

        /// <summary>
        /// Takes min before Max, the reverse of the base constructors. ContentList stays an empty
        /// list.
        /// </summary>
        public DialogContentItem(AnimationTag_Action tag_Action, AnimationLayer layer, int repeat_Count_min, int repeat_Count_Max)
        {
            Action = tag_Action;
            Layer = layer;
            Repeat_Count_Max = repeat_Count_Max;
            Repeat_Count_min = repeat_Count_min;
        }

        public DialogContentItem()
        {
        }

        public DialogContentItem(AnimationTag_Action tag_Action) : base(tag_Action)
        {
        }

        public DialogContentItem(AnimationTag_Action tag_Action, int weights) : base(tag_Action, weights)
        {
        }

        /// <summary>
        /// Copies item's property values and then its field values onto this instance through
        /// ClassDeepCopy.
        /// </summary>
        public DialogContentItem(CustomizeAnimationItem item)
        {
            ClassDeepCopy.SynchronizationProperties(item, this);
            ClassDeepCopy.SynchronizationFields(item, this);
        }

        /// <summary>
        /// Both repeat bounds get the same Repeat_Count, so the range collapses to one value: for
        /// example, Repeat_Count 3 gives min 3 and max 3.
        /// </summary>
        public DialogContentItem(EventParameter eventParameter)
        {
            Repeat_Count_Max = eventParameter.Repeat_Count;
            Repeat_Count_min = eventParameter.Repeat_Count;
            Level = eventParameter.Level;
            TimeOut = eventParameter.TimeOut;
            Action = eventParameter.AnimationGroupParameter.Character_Action;
            ActionPar = eventParameter.Parameter;
            Time = eventParameter.AnimationGroupParameter.Time;
        }

        /// <summary>
        /// Builds a fresh AutoMapper configuration on every call. It then maps this object's
        /// members onto a new instance made by the parameterless constructor.
        /// </summary>
        public DialogContentItem Clone()
        {
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<DialogContentItem, DialogContentItem>();
            });
            var mapper = config.CreateMapper();

            DialogContentItem item = new DialogContentItem();
            mapper.Map(this, item);

            return item;
        }
    }

    public class ContentItem
    {
        public string Content = string.Empty;

        public DialogContentTextSetting TextSetting = null;

        public int StartFrame = 0;

        /// <summary>
        /// Stays -1 in every constructor except the four-argument one.
        /// </summary>
        public int EndFrame = -1;

        /// <summary>
        /// EndFrame is not a parameter here, so it starts at -1.
        /// </summary>
        [JsonConstructor()]
        public ContentItem(string content, DialogContentTextSetting textSetting, int startFrame)
        {
            Content = content;
            TextSetting = textSetting;
            StartFrame = startFrame;
        }

        public ContentItem(string content, DialogContentTextSetting textSetting, int startFrame, int endFrame)
        {
            Content = content;
            TextSetting = textSetting;
            StartFrame = startFrame;
            EndFrame = endFrame;
        }

        /// <summary>
        /// Text only: TextSetting stays null and the frame range stays 0 to -1.
        /// </summary>
        public ContentItem(string content)
        {
            Content = content;
        }
    }
}
