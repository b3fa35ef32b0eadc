/*
 * Chooses which reaction to play when the character layer is left-clicked, based on the current
 * posture and where the click landed. One static counter, shared across all calls, tracks repeated
 * clicks in the same posture. Update_MouseLeftInteractiveCounter either advances that counter or
 * starts a new count. MouseLeftInteractive_GetAnimation compares the count with the counter's own
 * threshold to pick a plain reaction or one with dialog, and resets the counter after a dialog.
 * The reactions come from lists and items held on Parameter.
 */
using System;
using System.Linq;
using System.Windows;

namespace Mascot_TX
{
    public class InteractiveHelper
    {
        /// <summary>
        /// Counts clicks for one posture since StartCalculateTime. A new instance replaces it
        /// whenever the count has to start over.
        /// </summary>
        private class MouseLeftInteractiveCounter
        {
            /// <summary>
            /// Leaves Counter at 0, and serves as the reset after a dialog, so the next click
            /// counts as 1.
            /// </summary>
            public MouseLeftInteractiveCounter(AnimationTag_CurrentPosture currentAnimationType)
            {
                StartCalculateTime = DateTime.Now;
                CurrentAnimationType = currentAnimationType;
            }

            public MouseLeftInteractiveCounter(AnimationTag_CurrentPosture currentAnimationType, int counter)
            {
                StartCalculateTime = DateTime.Now;
                CurrentAnimationType = currentAnimationType;
                Counter = counter;
            }

            public AnimationTag_CurrentPosture CurrentAnimationType;
            public DateTime StartCalculateTime;
            public int Counter;
            /// <summary>
            /// With the default of 2, the second click counted inside the window brings up the
            /// dialog variant.
            /// </summary>
            public int Dialog_Threshold = 2;
        }

        private static MouseLeftInteractiveCounter mouseLeftInteractiveCounter = new MouseLeftInteractiveCounter(AnimationTag_CurrentPosture.Stand);
        /// <summary>
        /// Length of the counting window in minutes, measured from when the current counter was
        /// created, not from the latest click.
        /// </summary>
        private static int Counter_Threshold = 1;

        private static void Update_MouseLeftInteractiveCounter(AnimationTag_CurrentPosture CurrentAnimationType)
        {
            try
            {
                // A change of posture always starts a new count of 1, whatever time has passed.
                if (mouseLeftInteractiveCounter.CurrentAnimationType != CurrentAnimationType)
                {
                    mouseLeftInteractiveCounter = new MouseLeftInteractiveCounter(CurrentAnimationType, 1);
                }
                else if ((DateTime.Now - mouseLeftInteractiveCounter.StartCalculateTime).TotalMinutes < Counter_Threshold)
                {
                    mouseLeftInteractiveCounter.Counter += 1;
                }
                else
                {
                    mouseLeftInteractiveCounter = new MouseLeftInteractiveCounter(CurrentAnimationType, 1);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Returns null when the layer is not the character, when the posture is neither Stand nor
        /// Sit, or when an exception is logged. Threshold_Scaled is compared with the click's Y
        /// value, so both must be in the same coordinates.
        /// </summary>
        public static DialogContentItem MouseLeftInteractive_GetAnimation(AnimationLayer LayerKey, AnimationTag_CurrentPosture CurrentAnimationType, double Threshold_Scaled, Point ClikedPoint)
        {
            DialogContentItem dialogContentItem = null;
            try
            {
                if (LayerKey == AnimationLayer.Character)
                {
                    if (CurrentAnimationType == AnimationTag_CurrentPosture.Stand)
                    {
                        // Clicks above the threshold line, with a smaller Y, pick a random item
                        // from the cute list and leave the counter untouched.
                        if (ClikedPoint.Y < Threshold_Scaled)
                        {
                            // The index is drawn by GetRandomValue between 0 and the list's last
                            // index.
                            dialogContentItem = Parameter.EventAnimation_MouseLeftInteractive_Stand_Cute_List[MathExtension.GetRandomValue(0, Parameter.EventAnimation_MouseLeftInteractive_Stand_Cute_List.Count() - 1)];
                        }
                        else
                        {
                            Update_MouseLeftInteractiveCounter(CurrentAnimationType);

                            if (mouseLeftInteractiveCounter.Counter >= mouseLeftInteractiveCounter.Dialog_Threshold)
                            {
                                // Resetting to a zero count with a new start time means the next
                                // click gives the plain bow, and another dialog needs two more
                                // clicks inside the window.
                                mouseLeftInteractiveCounter = new MouseLeftInteractiveCounter(CurrentAnimationType);
                                dialogContentItem = Parameter.EventAnimation_MouseLeftInteractive_Stand_Bow_Dialog;
                            }
                            else
                            {
                                dialogContentItem = Parameter.EventAnimation_MouseLeftInteractive_Stand_Bow;
                            }
                        }
                    }
                    else if (CurrentAnimationType == AnimationTag_CurrentPosture.Sit)
                    {
                        // In Sit the click position is ignored and every click goes through the
                        // counter.
                        Update_MouseLeftInteractiveCounter(CurrentAnimationType);

                        if (mouseLeftInteractiveCounter.Counter >= mouseLeftInteractiveCounter.Dialog_Threshold)
                        {
                            mouseLeftInteractiveCounter = new MouseLeftInteractiveCounter(CurrentAnimationType);
                            dialogContentItem = Parameter.EventAnimation_MouseLeftInteractive_Sit_Dialog;
                        }
                        else
                        {
                            dialogContentItem = Parameter.EventAnimation_MouseLeftInteractive_Sit;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return dialogContentItem;
        }
    }
}
