/*
 * Reflects over an enum type's fields to pair each member's display text with its int value. The
 * pairs come back as a dictionary, as a list of EnumObject, or as the single EnumObject for one
 * value. The display text is the first DescriptionAttribute's Description if there is one, and
 * otherwise the member name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using System.ComponentModel;

namespace System
{
    public static class EnumExtensions
    {
        /// <summary>
        /// 获取枚举的Description
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        /// <returns>Key/Value</returns>
        public static Dictionary<string, int> EnumMap(this Type enumType)
        {
            Dictionary<string, int> map = new Dictionary<string, int>();
            enumType.GetFields().ToList().ForEach(p =>
            {
                // GetFields on an enum also returns the instance field that holds the underlying
                // value, and that field's type is not the enum, so this test keeps only the
                // declared members.
                if (p.FieldType.IsEnum)
                {
                    object[] infos = p.GetCustomAttributes(typeof(DescriptionAttribute), true);
                    // Dictionary.Add throws ArgumentException if two members share a Description,
                    // or if a description equals another member's name.
                    map.Add(infos.Length > 0 ? (infos[0] as DescriptionAttribute).Description : p.Name,
                         (int)enumType.InvokeMember(p.Name, BindingFlags.GetField, null, null, null));
                }
            });
            return map;
        }


        public static List<EnumObject> EnumList(this Type enumType)
        {
            List<EnumObject> results = new List<EnumObject>();
            enumType.GetFields().ToList().ForEach(p =>
            {
                if (p.FieldType.IsEnum)
                {
                    object[] infos = p.GetCustomAttributes(typeof(DescriptionAttribute), true);
                    EnumObject obj = new EnumObject();
                    obj.Text = infos.Length > 0 ? (infos[0] as DescriptionAttribute).Description : p.Name;
                    // InvokeMember reads the static field and returns the boxed member; unboxing
                    // it to int requires an int underlying type.
                    obj.Value = (int)enumType.InvokeMember(p.Name, BindingFlags.GetField, null, null, null);
                    results.Add(obj);
                }
            });
            return results;
        }

        public static EnumObject GetEnumObject(this Type enumType, int Value)
        {
            EnumObject result = null;
            enumType.GetFields().ToList().ForEach(p =>
            {
                if (p.FieldType.IsEnum)
                {
                    object[] infos = p.GetCustomAttributes(typeof(DescriptionAttribute), true);
                    var obj = new EnumObject();
                    obj.Text = infos.Length > 0 ? (infos[0] as DescriptionAttribute).Description : p.Name;
                    obj.Value = (int)enumType.InvokeMember(p.Name, BindingFlags.GetField, null, null, null);

                    // The loop never stops early, so when several members share Value the last one
                    // wins; if none matches, result stays null.
                    if (obj.Value==Value)
                    {
                        result = obj;
                    }
                }
            });
            return result;
        }
    }

    public class EnumObject
    {
        public int Value { get; set; }
        public string Text { get; set; }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
