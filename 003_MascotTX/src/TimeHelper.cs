/*
 * Tells whether the current local time of day lies strictly between two times within a single day.
 */
using System;
using System.Reflection;

namespace Mascot_TX
{
    public class TimeHelper
    {
        /// <summary>
        /// 判斷是否在指定區間時間內
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="End"></param>
        /// <returns></returns>
        public static bool isWithinTheTime(TimeSpan Start, TimeSpan End)
        {
            try
            {
                TimeSpan now = DateTime.Now.TimeOfDay;

                // Both ends are excluded and there is no midnight wrap: Start 22:00 with End 06:00
                // never matches.
                if (now > Start && now < End)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
                return false;
            }
        }

    }
}
