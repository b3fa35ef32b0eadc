using System;
using System.IO;
using System.Linq;
using Mascot_TX;
using Xunit;

namespace MascotTX.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// The loaders read fixed paths beside "TX Mascot.exe". The app is copied to a temp folder
        /// and run in its own AppDomain there, so the test's files are read and the data files
        /// shipped beside the real exe are neither read nor touched.
        /// </summary>
        [Fact]
        public void JsonHelperLoadsPlainJsonConfigs()
        {
            string binDir = Path.GetDirectoryName(new Uri(typeof(HelperTests).Assembly.CodeBase).LocalPath);
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "Data"));
            foreach (string file in Directory.GetFiles(binDir, "*.dll").Concat(Directory.GetFiles(binDir, "*.exe")))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            File.WriteAllText(Path.Combine(dir, "CustomizeConfig.json"),
                "[{\"CustomizePackageEventType\":\"Random_Sit\",\"CustomizePackageTimeType\":\"SpecifiedDate\",\"StartTime\":\"2024-02-01T00:00:00\"," +
                "\"CustomizeAnimationList\":[{\"Action\":\"Stand\",\"ActionPar\":\"wav\",\"Weights\":5,\"Repeat_Count_Max\":3,\"Repeat_Count_min\":1}]}]");
            // No ContentList: a ContentItem carries WPF font types, which Mono cannot load. Every
            // language's file is written, so the result does not depend on the culture.
            foreach (string name in new[] { "DialogContentConfig.json", "DialogContentConfig_en.json", "DialogContentConfig_zh-tw.json", "DialogContentConfig_zh-cn.json" })
            {
                File.WriteAllText(Path.Combine(dir, "Data", name),
                    "{\"DialogContent_Dictionary\":{\"Random_Stand\":[{\"Action\":\"Stand\",\"Repeat_Count_Max\":3,\"Weights\":5}]}}");
            }

            AppDomain domain = AppDomain.CreateDomain("JsonHelperTest", null, new AppDomainSetup { ApplicationBase = dir });
            try
            {
                ConfigLoader loader = (ConfigLoader)domain.CreateInstanceAndUnwrap(typeof(ConfigLoader).Assembly.FullName, typeof(ConfigLoader).FullName);
                Assert.Equal("Random_Sit SpecifiedDate 2024-02-01 Stand wav 5 3 1", loader.LoadCustomizeConfig());
                Assert.Equal("Random_Stand Stand 3 5", loader.LoadDialogContentConfig());
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Runs inside the AppDomain the test creates and returns the loaded values as text.
        /// </summary>
        public class ConfigLoader : MarshalByRefObject
        {
            public string LoadCustomizeConfig()
            {
                CustomizeAnimationPackage package = JsonHelper.LoadCustomizeConfig().Single();
                CustomizeAnimationItem item = package.CustomizeAnimationList.Single();
                return string.Join(" ", package.CustomizePackageEventType, package.CustomizePackageTimeType, package.StartTime.ToString("yyyy-MM-dd"),
                    item.Action, item.ActionPar, item.Weights, item.Repeat_Count_Max, item.Repeat_Count_min);
            }

            public string LoadDialogContentConfig()
            {
                return string.Join(" ", JsonHelper.LoadDialogContentConfig().DialogContent_Dictionary
                    .Where(pair => pair.Value != null)
                    .SelectMany(pair => pair.Value.Select(item => string.Join(" ", pair.Key, item.Action, item.Repeat_Count_Max, item.Weights))));
            }
        }
    }
}
