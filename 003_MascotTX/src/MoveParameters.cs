/*
 * Describes one walking move of the mascot: a per-step offset in Left and Top, timing values, a
 * repeat count, and the walk animation that matches the direction. The values come from the
 * caller, from random ranges, or from a randomly chosen entry in
 * Parameter.WalkAround_MoveParametersList for one direction. Except for the constructor that takes
 * a direction, each constructor derives MoveDirection from the signs of Left and Top through
 * GetAnimation, so the offsets must be set before that call.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Mascot_TX
{
    public class MoveParameters
    {
        /// <summary>
        /// 每次移動的距離增量
        /// </summary>
        public int Left;

        public int Top;

        /// <summary>
        /// 每幀的延遲時間
        /// </summary>
        public int FrameDelay;

        /// <summary>
        /// 每步的延遲時間
        /// </summary>
        public int MoveDelay;

        /// <summary>
        /// 重複次數
        /// </summary>
        public int RepeatTimes;

        public AnimationTag_Action MoveDirection;

        public Point TargetPoint;
        public Point SourcePoint;

        public double Distance_X = 0;

        public double Distance_Y = 0;

        /// <summary>
        /// Random.Next treats the upper bound as exclusive, so each pair below yields values from
        /// lower to upper minus one. Where both bounds are equal, Next returns that value.
        /// </summary>
        private const int Left_Upper = -4;
        private const int Left_Lower = -4;

        private const int Right_Upper = 4;
        private const int Right_Lower = 4;

        private const int UP_Upper = -4;
        private const int Up_Lower = -4;

        private const int Down_Upper = 4;
        private const int Down_Lower = 4;

        private const int FrameDelayUpper = 84;
        private const int FrameDelayLower = 84;

        private const int MoveDelayUpper = 20;
        private const int MoveDelayLower = 20;

        private const int RepeatTimesUpper = 7;
        private const int RepeatTimesLower = 3;

        public MoveParameters()
        {
            GenParameters();
            MoveDirection = GetAnimation();
        }
        public MoveParameters(int left, int top, int frameDelay, int moveDelay, int repeatTimes)
        {
            this.Left = left;
            this.Top = top;
            this.FrameDelay = frameDelay;
            this.MoveDelay = moveDelay;
            this.RepeatTimes = repeatTimes;
            MoveDirection = GetAnimation();
        }
        /// <summary>
        /// RepeatTimes is drawn with Next(3, 7), which gives 3 to 6.
        /// </summary>
        public MoveParameters(int left, int top, int frameDelay, int moveDelay)
        {
            Random rnd = new Random();
            this.Left = left;
            this.Top = top;
            this.FrameDelay = frameDelay;
            this.MoveDelay = moveDelay;
            this.RepeatTimes = rnd.Next(RepeatTimesLower, RepeatTimesUpper);
            MoveDirection = GetAnimation();
        }
        /// <summary>
        /// For Right or Left, a stored move for that direction is copied. MoveDirection is then
        /// recomputed from the copied offsets, not taken from the direction that was asked for.
        /// </summary>
        public MoveParameters(WindowHelper.WindowPosition windowPosition)
        {
            if (windowPosition == WindowHelper.WindowPosition.Right)
            {
                GenParameters(AnimationTag_Action.WalkAround_Right);
            }
            else if (windowPosition == WindowHelper.WindowPosition.Left)
            {
                GenParameters(AnimationTag_Action.WalkAround_Left);
            }
            else
            {
                GenParameters();
            }

            MoveDirection = GetAnimation();
        }

        /// <summary>
        /// MoveDirection is kept exactly as passed, whatever offsets the stored entry holds. If the
        /// direction has no stored list, only an error is logged and Left, Top and the delays stay
        /// 0.
        /// </summary>
        public MoveParameters(AnimationTag_Action directionAnimtion)
        {
            MoveDirection = directionAnimtion;
            GenParameters(directionAnimtion);
        }

        /// <summary>
        /// 根據參數生成預設的值。
        /// </summary>
        private void GenParameters()
        {
            try
            {
                Random rnd = new Random();
                // Left uses Left_Lower to Right_Upper and Top uses Up_Lower to Down_Upper, so both
                // fall in -4 to 3. FrameDelay is always 84 and MoveDelay always 20, because their
                // bounds are equal. Both offsets can come out 0, and GetAnimation handles that
                // case.
                Left = rnd.Next(Left_Lower, Right_Upper);
                Top = rnd.Next(Up_Lower, Down_Upper);
                FrameDelay = rnd.Next(FrameDelayLower, FrameDelayUpper);
                MoveDelay = rnd.Next(MoveDelayLower, MoveDelayUpper);
                RepeatTimes = rnd.Next(RepeatTimesLower, RepeatTimesUpper);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 根據參數生成預設的值。
        /// </summary>
        private void GenParameters(AnimationTag_Action directionAnimtion)
        {
            try
            {
                Random rnd = new Random();
                if (Parameter.WalkAround_MoveParametersList.ContainsKey(directionAnimtion))
                {
                    List<MoveParameters> moveParameters = Parameter.WalkAround_MoveParametersList[directionAnimtion];
                    // Next(0, Count) can pick any index of the list. For an empty list it returns
                    // 0, indexing then throws, and the catch logs it while the fields keep their
                    // values.
                    int rndIndex = rnd.Next(0, moveParameters.Count);
                    MoveParameters data = moveParameters[rndIndex];
                    Left = data.Left;
                    Top = data.Top;
                    FrameDelay = data.FrameDelay;
                    MoveDelay = data.MoveDelay;
                    // Only the offsets and delays are copied. The repeat count is drawn fresh,
                    // from 3 to 6.
                    RepeatTimes = rnd.Next(RepeatTimesLower, RepeatTimesUpper);
                }
                else
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Wrong AnimationTag_Action : {0}", directionAnimtion.ToString());
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private AnimationTag_Action GetAnimation()
        {
            // With zero offset on both axes nothing would move, so Left is forced to 4 and the
            // move becomes a walk to the right.
            if (this.Left == 0 && this.Top == 0)
            {
                //應該不會有這個狀況
                Left = 4;
                return AnimationTag_Action.WalkAround_Right;
            }

            // Purely vertical and purely horizontal moves are checked first; a diagonal is chosen
            // only when both offsets are nonzero. Example: Left = -2 and Top = 3 fall through to
            // WalkAround_LD.
            if (this.Left == 0)
            {
                if (this.Top > 0) { return AnimationTag_Action.WalkAround_Down; }
                else { return AnimationTag_Action.WalkAround_Up; }
            }
                
            if (this.Top == 0)
            {
                if (this.Left > 0) { return AnimationTag_Action.WalkAround_Right; }
                else { return AnimationTag_Action.WalkAround_Left; }
            }

            if (Left > 0) 
            {
                if (Top > 0) { return AnimationTag_Action.WalkAround_RD; }
                else { return AnimationTag_Action.WalkAround_RU; }
            }

            if (Top > 0) { return AnimationTag_Action.WalkAround_LD; }
            else { return AnimationTag_Action.WalkAround_LU; }
        }
    }
}
