using System;
using System.Reflection;

namespace Mascot_TX
{
    /// <summary>
    /// Copies member values between objects of related classes by name, e.g. a
    /// CustomizeAnimationItem into a new DialogContentItem.
    /// </summary>
    public static class ClassDeepCopy
    {
        /// <summary>
        /// Copies every public instance property of src that dst has under the same name, writable
        /// and of an assignable type. The members come from the runtime type of src, so a
        /// DialogContentItem passed as its base class still brings its own members.
        /// </summary>
        public static void SynchronizationProperties(object src, object dst)
        {
            try
            {
                Type dstType = dst.GetType();
                foreach (PropertyInfo srcProperty in src.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    PropertyInfo dstProperty = dstType.GetProperty(srcProperty.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (srcProperty.CanRead && srcProperty.GetIndexParameters().Length == 0
                        && dstProperty != null && dstProperty.CanWrite && dstProperty.GetIndexParameters().Length == 0
                        && dstProperty.PropertyType.IsAssignableFrom(srcProperty.PropertyType))
                    {
                        dstProperty.SetValue(dst, srcProperty.GetValue(src, null), null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Copies every public instance field of src to the field of dst with the same name, when
        /// that field is writable and of an assignable type. Reference values are shared, not
        /// cloned.
        /// </summary>
        public static void SynchronizationFields(object src, object dst)
        {
            try
            {
                Type dstType = dst.GetType();
                foreach (FieldInfo srcField in src.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    FieldInfo dstField = dstType.GetField(srcField.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (dstField != null && !dstField.IsInitOnly && dstField.FieldType.IsAssignableFrom(srcField.FieldType))
                    {
                        dstField.SetValue(dst, srcField.GetValue(src));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }
    }
}
