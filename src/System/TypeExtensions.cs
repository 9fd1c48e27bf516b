/*
 * Converts values between types through Convert.ChangeType, mapping Nullable<T> targets to their
 * underlying type, and reads or writes properties through compiled expression-tree delegates.
 * ParseTo swallows conversion failures for non-generic targets. ConvertSimpleType first maps the
 * sentinel strings VALUENIL and VALUESTREMPTY to null and to an empty string, and lets conversion
 * failures propagate. FastSetValue and FastGetValue each build and compile a fresh delegate on
 * every call and then invoke it once.
 */
using UnityEngine;

namespace System
{
    public static class TypeExtensions
    {

        #region public static T ParseTo<T>(this IConvertible convertibleValue)

        public static T ParseTo<T>(this IConvertible convertibleValue)
        {
            if (convertibleValue == null)
            {
                return default(T);
            }
            // For non-generic targets any conversion failure yields default(T), so
            // "abc".ParseTo<int>() gives 0 while "42".ParseTo<int>() gives 42.
            if (!typeof(T).IsGenericType)
            {
                try
                {
                    return (T)Convert.ChangeType(convertibleValue, typeof(T));
                }
                catch
                {

                    return default(T);
                }
                
            }
            else
            {
                Type genericTypeDefinition = typeof(T).GetGenericTypeDefinition();
                if (genericTypeDefinition == typeof(Nullable<>))
                {
                    // Nullable targets convert to the underlying type with no catch, so
                    // "abc".ParseTo<int?>() throws FormatException rather than returning null.
                    return (T)Convert.ChangeType(convertibleValue, Nullable.GetUnderlyingType(typeof(T)));
                }
            }
            // Reached only for generic targets other than Nullable<>, such as List<int>.
            throw new InvalidCastException(string.Format("Invalid cast from type \"{0}\" to type \"{1}\".", convertibleValue.GetType().FullName, typeof(T).FullName));
        }
        #endregion
        public static object ConvertSimpleType(this string value, Type destinationType)
        {
            if (value == "VALUENIL")
            {
                return null;
            }
            else
            {
                // The token becomes "", which converts to string but makes numeric targets throw
                // FormatException.
                value = value == "VALUESTREMPTY" ? string.Empty : value;

                if (!destinationType.IsGenericType)
                {
                    return Convert.ChangeType(value, destinationType);
                }
                else
                {
                    Type genericTypeDefinition = destinationType.GetGenericTypeDefinition();
                    if (genericTypeDefinition == typeof(Nullable<>))
                    {
                        return Convert.ChangeType(value, Nullable.GetUnderlyingType(destinationType));
                    }
                }
            }
            // As in ParseTo, only generic destinations other than Nullable<> get here.
            throw new InvalidCastException("Invalid cast from type error!");
        }

        public static void FastSetValue<T>(this System.Reflection.PropertyInfo property, T t, object value)
        {
            var set = property.GetSetMethod();
            // The property must have a public setter; otherwise set is null and building the call
            // expression throws.
            var del = GetSetDelegate<T>(set, property.PropertyType);
            del(t, set, value);
        }
        public static  object FastGetValue<T>(this System.Reflection.PropertyInfo property, T t)
        {
            var get = property.GetGetMethod();
            var del = GetGetDelegate<T>(get, property.PropertyType);
            return del(t, get);


        }

        private static Func<T, System.Reflection.MethodInfo, object, object> GetSetDelegate<T>(System.Reflection.MethodInfo m, Type type)
        {
            // T must be the property's declaring type or derive from it, because the setter is
            // called on a parameter of type T.
            System.Linq.Expressions.ParameterExpression entity = System.Linq.Expressions.Expression.Parameter(typeof(T), "obj");
            System.Linq.Expressions.ParameterExpression value = System.Linq.Expressions.Expression.Parameter(typeof(object), "val");
            System.Linq.Expressions.ParameterExpression methodParameter = System.Linq.Expressions.Expression.Parameter(typeof(System.Reflection.MethodInfo), "m");

            // Unboxes or casts the object argument to the property type; a value of the wrong type
            // throws InvalidCastException when the delegate runs.
            System.Linq.Expressions.UnaryExpression convertValue = System.Linq.Expressions.Expression.Convert(value, type);

            System.Linq.Expressions.MethodCallExpression mtdCall = System.Linq.Expressions.Expression.Call(entity, m, new System.Linq.Expressions.Expression[] { convertValue });
            Action<T, System.Reflection.MethodInfo, object> set = System.Linq.Expressions.Expression.Lambda<Action<T, System.Reflection.MethodInfo, object>>(mtdCall, new System.Linq.Expressions.ParameterExpression[] { entity, methodParameter, value }).Compile();

            // Wraps the Action in a Func that returns null, matching the delegate shape that
            // FastSetValue calls.
            return new Func<T, System.Reflection.MethodInfo, object, object>((T instance, System.Reflection.MethodInfo method, object v) =>
            {
                set(instance, method, v);
                return null;
            });

        }

        private static Func<T, System.Reflection.MethodInfo, object> GetGetDelegate<T>(System.Reflection.MethodInfo m, Type type)
        {
            System.Linq.Expressions.ParameterExpression entity = System.Linq.Expressions.Expression.Parameter(typeof(T), "obj");
            System.Linq.Expressions.ParameterExpression methodParameter = System.Linq.Expressions.Expression.Parameter(typeof(System.Reflection.MethodInfo), "m");
            System.Linq.Expressions.MethodCallExpression mtdCall = System.Linq.Expressions.Expression.Call(entity, m);
            // Boxes value-type results so that every getter fits a Func returning object.
            System.Linq.Expressions.UnaryExpression convert = System.Linq.Expressions.Expression.Convert(mtdCall, typeof(object));

            Func<T, System.Reflection.MethodInfo, object> get = System.Linq.Expressions.Expression.Lambda<Func<T, System.Reflection.MethodInfo, object>>(convert, new System.Linq.Expressions.ParameterExpression[] { entity, methodParameter }).Compile();

            return new Func<T, System.Reflection.MethodInfo, object>((T instance, System.Reflection.MethodInfo method) =>
            {

                return get(instance, method);
            });
        }
    }
}
