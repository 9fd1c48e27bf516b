/*
 * Helper extensions for dictionaries, lists and single values; each is static and acts only on its
 * arguments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace System
{
    public static class ListExtensions
    {
        #region Dictionary
        public static Dictionary<TKey, TValue> TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
        {
            // An existing key keeps its old value, and the dictionary itself is returned so calls
            // can be chained.
            if (!dict.ContainsKey(key))
            {
                dict.Add(key, value);
            }
            return dict;
        }

        /// <summary>
        /// 添加或替换
        /// </summary>
        public static Dictionary<TKey, TValue> AddOrReplace<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
        {
            dict[key] = value;
            return dict;
        }

        /// <summary>
        /// 查询一个元素
        /// </summary>
        public static TKey Query<TKey, TValue>(this Dictionary<TKey, TValue> dict, Expression<Func<TKey, bool>> expr)
        {
            // The expression is compiled on every call and then tested against the keys in the
            // dictionary's enumeration order; the first match is returned.
            var func = expr.Compile();
            foreach (var key in dict.Keys)
            {
                if (func(key))
                {
                    return key;
                }
            }
            // With no match the result is default(TKey), which a caller cannot tell apart from a
            // matching key equal to that default.
            return default(TKey);
        }
        #endregion
        #region String And Object Extention
        /// <summary>
        /// 对象是否存在指定的集合中
        /// </summary>
        public static bool In<T>(this T t, params T[] c)
        {
            return c.Any(i => i.Equals(t));
        }
        /// <summary>
        /// 对象不为空
        /// </summary>
        public static bool NotNull(this object obj)
        {
            // DBNull counts as absent as well as a null reference.
            if (obj is DBNull || obj == null)
            {
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// 集合复制
        /// </summary>
        public static void CopyTo<T>(this List<T> sources, List<T> results)
        {
            // Items are appended to results without clearing it first.
            if (sources == null || sources.Count == 0)
            {
                return;
            }
            foreach (var t in sources)
            {
                results.Add(t);
            }
        }
    }
}
