/*
 * Checks the data files shipped beside the app by reading them from the test output folder the way
 * the app does. One test takes every folder under Action, requires its name to be an
 * AnimationTag_Action, parses its Config.json through LoadAction and checks the size, the frame
 * count and the image files; it also requires every action in PlayedActions to be shipped. The
 * other test parses the three language dialog files as plain JSON and checks their event names,
 * entries, actions and texts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mascot_TX;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MascotTX.Tests
{
    /// <summary>
    /// The data files shipped beside the app (copied to this output folder through the app's
    /// project reference), read as the app reads them. The folder is the app assembly's own, which
    /// is what AppInfo.BaseDir resolves to.
    /// </summary>
    public class DataFilesTests
    {
        private static readonly string BaseDir = Path.GetDirectoryName(typeof(JsonHelper).Assembly.Location);

        /// <summary>
        /// Actions the code plays by name, with the frame count their speech-bubble ranges in
        /// Parameter.cs reach (last frame index + 1; 1 where no range applies).
        /// </summary>
        private static readonly Dictionary<AnimationTag_Action, int> PlayedActions = new Dictionary<AnimationTag_Action, int>
        {
            { AnimationTag_Action.Appear, 38 }, { AnimationTag_Action.Disappear, 1 }, { AnimationTag_Action.Stand, 1 },
            { AnimationTag_Action.Sit, 1 }, { AnimationTag_Action.Walk_Left, 1 }, { AnimationTag_Action.Walk_Right, 1 },
            { AnimationTag_Action.HitTheWall_Left, 27 }, { AnimationTag_Action.HitTheWall_Right, 27 },
            { AnimationTag_Action.Alarm, 14 }, { AnimationTag_Action.Charging, 51 }, { AnimationTag_Action.FullPower, 63 },
            { AnimationTag_Action.LowPower, 55 }, { AnimationTag_Action.Hot, 25 }, { AnimationTag_Action.Play, 42 },
            { AnimationTag_Action.Ramen, 51 }, { AnimationTag_Action.Bow, 1 }, { AnimationTag_Action.Cute, 1 },
            { AnimationTag_Action.Sit_Interactive, 45 }, { AnimationTag_Action.OClock, 1 },
            { AnimationTag_Action.Read, 1 }, { AnimationTag_Action.Tea, 1 }, { AnimationTag_Action.Dance, 1 },
            { AnimationTag_Action.Stepping_Left, 1 }, { AnimationTag_Action.Stepping_Right, 1 },
            { AnimationTag_Action.LaborDay_NoTitle, 1 }, { AnimationTag_Action.ChildrensDay_NoTitle, 1 },
        };

        private static Animation_Data_Json LoadAction(AnimationTag_Action action, out string folder)
        {
            // The folder comes from the app's own path logic for the Character layer and image
            // type, so a change there changes where these tests look.
            folder = AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, action), ImageType.image, BaseDir);
            // A missing Config.json or malformed JSON throws here, which fails the calling test.
            return JsonConvert.DeserializeObject<Animation_Data_Json>(File.ReadAllText(Path.Combine(folder, "Config.json")));
        }

        [Fact]
        public void EveryActionConfigParsesWithItsFramesAndImages()
        {
            string[] shipped = Directory.GetDirectories(Path.Combine(BaseDir, "Action")).Select(Path.GetFileName).ToArray();
            // Checked before parsing, so an unknown folder name fails this assertion rather than
            // throwing from Enum.Parse on the next line.
            Assert.DoesNotContain(shipped, name => !Enum.IsDefined(typeof(AnimationTag_Action), name));
            foreach (AnimationTag_Action action in shipped.Select(name => (AnimationTag_Action)Enum.Parse(typeof(AnimationTag_Action), name)))
            {
                Animation_Data_Json data = LoadAction(action, out string folder);
                Assert.True(data.MaxSize_W > 0 && data.MaxSize_H > 0, action + ": MaxSize");
                // Actions not listed in PlayedActions need at least one frame; for example, Appear
                // needs 38, so a config with 37 frames fails.
                Assert.True(data.Frames.Count >= (PlayedActions.TryGetValue(action, out int min) ? min : 1), action + ": frame count");
                // Image names are relative to the action's own folder.
                Assert.All(data.Frames, f => Assert.True(File.Exists(Path.Combine(folder, f.Image)), action + ": " + f.Image));
            }
            // This is the reverse check: removing a played action's folder, such as Tea, fails
            // here even though the loop above passes.
            Assert.All(PlayedActions.Keys, a => Assert.Contains(a.ToString(), shipped));
        }

        /// <summary>
        /// LoadDialogContentConfig cannot run under Mono (ContentItem.TextSetting holds WPF types),
        /// so the dialog files are read as JSON against the app's enums.
        /// </summary>
        [Fact]
        public void DialogConfigsLoadNonEmpty()
        {
            foreach (string lang in new[] { "en", "zh-tw", "zh-cn" })
            {
                // Each language is read from its own file under Data, for example
                // DialogContentConfig_zh-tw.json.
                var dictionary = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(BaseDir, "Data", "DialogContentConfig_" + lang + ".json")))["DialogContent_Dictionary"];
                Assert.NotEmpty(dictionary.Properties());
                foreach (JProperty list in dictionary.Properties())
                {
                    // Enum.Parse throws for an unknown event name, and None is rejected
                    // explicitly.
                    Assert.NotEqual(EventType.None, (EventType)Enum.Parse(typeof(EventType), list.Name));
                    Assert.NotEmpty(list.Value);
                    foreach (JToken item in list.Value)
                    {
                        // The result is discarded: the call only proves that the entry's action
                        // has a readable Config.json.
                        LoadAction((AnimationTag_Action)Enum.Parse(typeof(AnimationTag_Action), (string)item["Action"]), out _);
                        Assert.All(item["ContentList"], c => Assert.False(string.IsNullOrWhiteSpace((string)c["Content"])));
                        // Assert.All above passes on an empty list, so this check catches an entry
                        // with no content.
                        Assert.NotEmpty(item["ContentList"]);
                    }
                }
            }
        }
    }
}
