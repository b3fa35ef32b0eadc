/*
 * Describes one animation entry by its layer, the tag chosen for that layer and a time value, and
 * turns it into a file path under a base folder. GetAnimationPath derives a tag string from the
 * layer. It then builds either a .dll path, falling back to an unconverted name when the converted
 * file is missing, or an image path with an optional suffix. Equals and GetHashCode both use all
 * five fields, so two groups built from the same values count as the same key.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Windows.Threading;

namespace Mascot_TX
{
    public class AnimationGroup
    {
        public AnimationLayer Layer;
        public AnimationTag_Background Background;
        public AnimationTag_Action Character_Action;
        public AnimationTag_Foreground Foreground;
        /// <summary>
        /// Time stays 0 unless the action constructor receives a value. It takes part in equality
        /// and hashing, so groups that differ only in Time are distinct.
        /// </summary>
        public int Time;

        public AnimationGroup()
        {

        }
        public AnimationGroup(AnimationLayer layer)
        {
            this.Layer = layer;
        }
        public AnimationGroup(AnimationLayer layer, AnimationTag_Background animationTag_Background)
        {
            this.Layer = layer;
            this.Background = animationTag_Background;
        }

        /// <summary>
        /// Only the layer, action and time are set here. Background and Foreground keep their enum
        /// defaults, and those defaults still count in Equals.
        /// </summary>
        public AnimationGroup(AnimationLayer layer, AnimationTag_Action animationTag_Action, int time = 0)
        {
            this.Layer = layer;
            this.Character_Action = animationTag_Action;
            this.Time = time;
        }


        /// <summary>
        /// The layer picks the tag. Character uses the action name, and Background appends
        /// "_Background" to the background name. Any other layer leaves both tag and type empty, so
        /// the resulting path is built from basePath with empty parts.
        /// </summary>
        public static string GetAnimationPath(AnimationGroup animationGroup, ImageType imageType, string basePath, string Parameter = "")
        {
            string animationTag = "";
            string animationType = "";
            switch (animationGroup.Layer)
            {
                case AnimationLayer.Character:
                    animationType = "Action";
                    animationTag = animationGroup.Character_Action.ToString();
                    break;
                case AnimationLayer.Background:
                    animationType = "Action";
                    animationTag = animationGroup.Background.ToString() + "_Background";
                    break;
            }

            switch (imageType)
            {
                case ImageType.dll:
                    {
                        // A blank Parameter falls through to conversion. A non-blank one becomes
                        // the file name inside Image_Dll; if it is rooted, it becomes the whole
                        // path, because Path.Combine drops earlier parts before a rooted argument.
                        if (animationGroup.Character_Action == AnimationTag_Action.CustomizedPath && !string.IsNullOrWhiteSpace(Parameter))
                            return Path.Combine(basePath, animationType, "Image_Dll", Parameter);

                        string finalPath = Path.Combine(basePath, animationType, "Image_Dll", FilePathHelper.ConvertActionPath(animationGroup, Parameter));
                        if (File.Exists(finalPath))
                            return finalPath;
                        else
                        {
                            // This is the fallback when the converted file is missing. For a
                            // background value B it gives
                            // basePath\Action\Image_Dll\B_Background.dll.
                            string defaultPath = Path.Combine(basePath, animationType, "Image_Dll", animationTag) + ".dll";
                            Logger.WriteLog(LogType.WARNING_LOG, "Use the origin path, dll not exist : {0}. Return unconverted path : {1}", finalPath, defaultPath);
                            return defaultPath;
                        }
                    }
                case ImageType.image:
                    {
                        // For a tag T and a Parameter of 2 the result is basePath\Action\T_2; an
                        // empty Parameter gives basePath\Action\T.
                        if (Parameter == "")
                            return Path.Combine(basePath, animationType, animationTag);
                        else
                            return Path.Combine(basePath, animationType, string.Format("{0}_{1}", animationTag, Parameter));
                    }
                default:
                    {
                        Logger.log_error("Error ImageType : " + imageType.ToString(), viewNum: 0, MethodBase: System.Reflection.MethodInfo.GetCurrentMethod());
                        // Unknown image types log an error and return the bare tag, not a path.
                        return animationTag;
                    }
            }
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap on overflow instead of throwing. Each field
            // is folded in by a multiply and then an XOR, so the order of the fields changes the
            // result.
            unchecked
            {
                int hash = (int)2166136261;
                hash = (hash * 16777619) ^ Layer.GetHashCode();
                hash = (hash * 16777619) ^ Background.GetHashCode();
                hash = (hash * 16777619) ^ Character_Action.GetHashCode();
                hash = (hash * 16777619) ^ Foreground.GetHashCode();
                hash = (hash * 16777619) ^ Time.GetHashCode();
                // Return the resulting value of hashcode
                return hash;
            }
        }
        /// <summary>
        /// A null or non-AnimationGroup argument yields false. The fields compared are the same
        /// ones hashed, which keeps equal groups at equal hash codes.
        /// </summary>
        public override bool Equals(object obj)
        {
            var anotherGroup = obj as AnimationGroup;
            return anotherGroup != null &&
                anotherGroup.Layer == this.Layer &&
                anotherGroup.Background == this.Background &&
                anotherGroup.Character_Action == this.Character_Action &&
                anotherGroup.Foreground == this.Foreground &&
                anotherGroup.Time == this.Time;
        }
    }
}
