/*
 * String helpers: a test of whether a value appears in a separator-joined list, and a shorthand
 * for string.Format.
 */
namespace System
{
    public static class StringExtensions
    {
        /// <summary>
        /// 值是否在以分隔符连接的列表中，如 "id, figureId, "；各项去掉空白后比较
        /// </summary>
        public static bool IsMatchStringArray(this string value, string list, char separator)
        {
            if (string.IsNullOrEmpty(list))
            {
                return false;
            }
            // Only the list items are trimmed, never the value: "id" matches "id, figureId, " but
            // " id" does not. The trailing separator leaves an item that trims to an empty string.
            foreach (string item in list.Split(separator))
            {
                if (item.Trim() == value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// string.Format 的扩展写法
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
