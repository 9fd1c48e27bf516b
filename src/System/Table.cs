/*
 * Builds SQL text for a table named after T from the public properties that carry a
 * ColumnAttribute, and reflects those properties once per instance. Insert, update, delete and
 * truncate statements are only queued as Instruction objects; callers read them through
 * FastInstructionSets and empty the queue with ClearInstructionSet. Select statements run inside
 * Unity coroutines that POST the SQL to the configured URL and parse the JSON reply into
 * QueryResponse<T>. WHERE clauses are built from LINQ expression trees by ExpressionRouter and
 * BinaryExpressionProvider, which call each other recursively and return SQL fragments.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Globalization;

namespace System
{
    /// <summary>
    /// Pairs a reflected property with the first ColumnAttribute found on it; PropertyListMap
    /// builds one of these per mapped column.
    /// </summary>
    public class UPropertyInfo
    {
        public PropertyInfo Property { get; set; }
        public ColumnAttribute Attribute { get; set; }
    }

    /// <summary>
    /// One queued statement: its SQL text and, for inserts only, the entity it was built from;
    /// every other builder leaves entity null.
    /// </summary>
    public class Instruction
    {
        public string Sql { get; set; }
        public object entity { get; set; }
    }

    /// <summary>
    /// 请求数据库操作，可以用模型返回列表和Linq条件查询
    /// </summary>
    public class Table<T>
    {
        /// <summary>
        /// connection is the URL that GetData posts to; the instruction queue starts empty.
        /// </summary>
        public Table(string connection)
        {
            _phpUrl = connection;
            fastInstructionSets = new List<Instruction>();
        }
        string _phpUrl;
        List<Instruction> fastInstructionSets;

        /// <summary>
        /// The table name is the full type name from ToString, namespace included, so T =
        /// Game.Score gives "Game.Score"; the column attributes do not change it.
        /// </summary>
        private string TbName
        {
            get { return typeof(T).ToString(); }
        }
        List<UPropertyInfo> _propertyListMap;
        /// <summary>
        /// Built on first use and then cached for this instance. Only properties with a
        /// ColumnAttribute declared directly on them (inherit is false) are kept, so unmarked
        /// properties never reach any SQL. Column names everywhere are the property names.
        /// </summary>
        private List<UPropertyInfo> PropertyListMap
        {
            get
            {
                if (this._propertyListMap == null)
                {
                    this._propertyListMap = new List<UPropertyInfo>();
                    var pils = typeof(T).GetProperties();
                    foreach (var item in pils)
                    {
                        var attrs = item.GetCustomAttributes(typeof(ColumnAttribute), false);
                        if (attrs != null && attrs.Length > 0)
                            this._propertyListMap.Add(new UPropertyInfo()
                            {
                                Property = item,
                                Attribute = attrs[0] as ColumnAttribute
                            });
                    }
                }
                return this._propertyListMap;
            }
        }

        /// <summary>
        /// Returns the field itself, so anything the caller adds or removes changes the queue; it
        /// grows with every *OnSubmit call until ClearInstructionSet.
        /// </summary>
        public List<Instruction> FastInstructionSets
        {
            get
            {
                return this.fastInstructionSets;
            }
        }

        public void ClearInstructionSet()
        {
            this.fastInstructionSets.Clear();
        }

        #region 建立增删改命令

        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="entity">实体</param>
        public void InsertOnSubmit(T entity)
        {
            var tbName = this.TbName;
            var pils = this.PropertyListMap;
            var columns = new List<string>();
            var values = new List<string>();
            foreach (var item in pils)
            {
                // Columns marked IsDbGenerated are left out of the statement entirely.
                if (item.Attribute.IsDbGenerated)
                    continue;
                var _value = item.Property.GetValue(entity, null);
                // A null in a CanBeNull column drops that column from the statement; a null
                // anywhere else throws before anything is added, so nothing is queued for this
                // entity.
                if (_value == null)
                {
                    if (item.Attribute.CanBeNull)
                        continue;
                    else
                    {
                        string exText = string.Format("Property {0} can't be null!", item.Property.Name);
                        throw new ArgumentException(exText);
                    }
                }
                columns.Add(item.Property.Name);
                // Every value is quoted, numbers included, and DateTime is written to the second
                // with no offset. Example: Id = 5, Name = O'Neil, T = Game.Score gives insert into
                // Game.Score (Id,Name) values ('5','O''Neil').
                if (_value is DateTime)
                {
                    values.Add("'" + ((DateTime)_value).ToString("yyyy-MM-dd HH:mm:ss") + "'");
                }
                else
                {
                    values.Add("'" + SqlText(_value) + "'");
                }

            }
            // If every column was skipped, both lists are empty and the text becomes "insert into
            // X () values ()".
            var sql = string.Format("insert into {0} ({1}) values ({2})", tbName, string.Join(",", columns.ToArray()), string.Join(",", values.ToArray()));
            Debug.Log(sql);
            var instance = new Instruction() { Sql = sql, entity = entity };
            fastInstructionSets.Add(instance);
        }

        /// <summary>
        /// 删除所有数据
        /// </summary>
        public void DeleteOnSubmit()
        {
            // The statement has no WHERE clause, so it targets every row.
            var sql = string.Format("DELETE FROM {0}", TbName);
            Debug.Log(sql);
            var instance = new Instruction() { Sql = sql };
            fastInstructionSets.Add(instance);
        }

        /// <summary>
        /// 删除匹配的数据，需要在字段上设置主键
        /// </summary>
        /// <param name="entity"></param>
        public void DeleteOnSubmit(T entity)
        {
            var tbName = this.TbName;
            var pils = this.PropertyListMap;
            var sets = new List<string>();
            foreach (var item in pils)
            {
                // Only IsPrimaryKey columns form the condition, joined with AND, and a null key
                // value becomes '' through SqlText. Example: keys A = 1 and B = 2 give delete from
                // T where A = '1'  AND B = '2' .
                if (item.Attribute.IsPrimaryKey)
                {
                    var _value = item.Property.GetValue(entity, null);
                    string compare = string.Format("{0} = '{1}' ", item.Property.Name, SqlText(_value));
                    sets.Add(compare);
                }
            }
            // With no key column, nothing is queued and a plain Exception is thrown.
            if (sets.Count == 0)
                throw new Exception("没有设置主键。");
            var sql = string.Format("delete from {0} where {1}", tbName, string.Join(" AND ", sets.ToArray()));
            Debug.Log(sql);
            var instance = new Instruction() { Sql = sql };
            fastInstructionSets.Add(instance);
        }

        /// <summary>
        /// 删除匹配的数据，可以用Linq条件式
        /// </summary>
        /// <param name="func"></param>
        public void DeleteOnSubmit(Expression<Func<T, bool>> func)
        {
            var queryStr = string.Empty;
            var tbName = this.TbName;

            // A binary body such as x => x.Id == 3 becomes where (Id =3); any other body goes
            // through ExpressionRouter. If the router returns null for a body it does not handle,
            // Concat leaves a bare "where ".
            if (func.Body is BinaryExpression)
            {
                var bin = (BinaryExpression)func.Body;

                queryStr = string.Concat("where ", BinaryExpressionProvider(bin.Left, bin.Right, bin.NodeType));
            }
            else
            {
                queryStr = string.Concat("where ", ExpressionRouter(func.Body));
            }
            var sql = string.Format("delete from {0} {1}", tbName, queryStr);
            Debug.Log(sql);
            var instance = new Instruction() { Sql = sql };
            fastInstructionSets.Add(instance);
        }

        /// <summary>
        /// 清空所有数据
        /// </summary>
        public void TruncateOnSubmit()
        {
            var tbName = this.TbName;
            // Queued like the others; no condition can be attached to this statement.
            var sql = string.Format("TRUNCATE TABLE {0}", tbName);
            Debug.Log(sql);
            var instance = new Instruction() { Sql = sql };
            fastInstructionSets.Add(instance);
        }

        /// <summary>
        /// 修改数据，需要在实体模型上用ColumnAttribute属性标示主键
        /// 同时填写string ModifiedFields的属性值，该属性标示需要修改的字段名称，多个可以用逗号分割
        /// 如=> ModifiedFields="Nc,Remark"
        /// </summary>
        /// <param name="entity"></param>
        public void UpdateOnSubmit(T entity)
        {
            var tbName = this.TbName;
            var pils = this.PropertyListMap;
            var setValue = new List<string>();
            var whereSets = new List<string>();
            // T must expose a public ModifiedFields property; otherwise GetProperty returns null
            // and the GetValue call throws NullReferenceException. Its string names the properties
            // to write.
            var _pi = entity.GetType().GetProperty("ModifiedFields");
            string modifiedFields = _pi.GetValue(entity, null) as string;
            foreach (var item in pils)
            {
                var _value = item.Property.GetValue(entity, null);

                // The null check runs for every mapped column, including those not named in
                // ModifiedFields, so a null non-nullable property throws even when it is not being
                // updated.
                if (_value == null)
                {
                    if (item.Attribute.CanBeNull)
                        continue;
                    else
                    {
                        var exText = string.Format("Property {0} can't be null!", item.Property.Name);
                        throw new ArgumentException(exText);
                    }
                }

                // StringExtensions.IsMatchStringArray, with ',' as the separator, decides whether
                // a property is named. Key columns can be named too and are then also set.
                if (StringExtensions.IsMatchStringArray(item.Property.Name, modifiedFields, ','))
                {
                    var vs = string.Empty;
                    if (_value is DateTime)
                        vs = "'" + ((DateTime)_value).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                    else
                        vs = "'" + SqlText(_value) + "'";
                    setValue.Add(item.Property.Name + " = " + vs);
                }
            }
            // When nothing named matched, the call returns without queuing anything and without
            // checking for a primary key.
            if (setValue.Count == 0) return;
            // Example, assuming IsMatchStringArray matches both names: ModifiedFields =
            // "Nc,Remark", Nc = a, Remark = b and key Id = 3 give update T set Nc = 'a',Remark =
            // 'b' where Id = '3' .
            foreach (var item in pils)
            {
                if (item.Attribute.IsPrimaryKey)
                {
                    var _value = item.Property.GetValue(entity, null);
                    string compare = string.Format("{0} = '{1}' ", item.Property.Name, SqlText(_value));
                    whereSets.Add(compare);
                }
            }
            // With no key column, this throws after the SET part is built, and nothing is queued.
            if (whereSets.Count == 0)
                throw new Exception("没有设置主键。");
            var sql = string.Format("update {0} set {1} where {2}", tbName, string.Join(",", setValue.ToArray()), string.Join(" AND ", whereSets.ToArray()));
            Debug.Log(sql);
            var instance = new Instruction() { Sql = sql };
            fastInstructionSets.Add(instance);
        }

        #endregion

        #region 从数据库获得数据
        /// <summary>
        /// 从数据库获得数据
        /// </summary>
        /// <param name="results">返回数据实例</param>
        /// <returns></returns>
        public IEnumerator GetData(List<T> results)
        {
            var properties = PropertyListMap.Select(p => p.Property.Name).ToArray(); // 根据标示获得所有属性成表列
            var tableName = this.TbName; // 获得表面	
            var sql = string.Format("select {0} from {1}", string.Join(",", properties), tableName); // 生成新sql语句
            var url = this._phpUrl; // 设置Url

            // The server receives two POST fields, intent = GetEntity and sqlOrder = the select
            // text. Unlike the filtered overload, this one does not log the SQL.
            var form = new WWWForm();
            form.AddField("intent", "GetEntity");
            form.AddField("sqlOrder", sql);

            var result = new WWW(url, form); //使用配置的头部前缀
            // Yielding the WWW suspends the coroutine until the request finishes, so results is
            // filled only after that; the caller must run this with StartCoroutine and wait for it
            // to end.
            yield return result;

            // Exceptions thrown here happen inside the iterator, so they surface when the
            // coroutine is resumed, not at the call that started it. error0 marks a transport
            // failure and error1 a failure reported in the response body.
            if (!string.IsNullOrEmpty(result.error))
            {
                string dbError = string.Format("#Database error0#{0}", result.error);
                throw new ArgumentException(dbError);
            }
            var jsonResult = result.text;
            var response = JsonConvert.DeserializeObject<QueryResponse<T>>(jsonResult); // 转换为相应实体
            // Status is compared as the string "1"; any other value, including a missing one, is
            // treated as a failure and Error is reported.
            if (response.Status == "1")
            {
                // ModifiedFields is reset to empty on each loaded object, so a later
                // UpdateOnSubmit writes nothing until the caller names fields. Types without that
                // property are left alone.
                response.Results.ForEach(p =>
                {
                    var pi = p.GetType().GetProperty("ModifiedFields");
                    if (pi != null)
                        pi.SetValue(p, string.Empty, null);
                });
                response.Results.CopyTo(results); // 浅副本
            }
            else
            {
                string dbError = string.Format("#Database error1#{0}", response.Error);
                throw new ArgumentException(dbError);
            }
        }

        /// <summary>
        /// 从数据库获得数据
        /// 执行方法用 StartCoroutine(data.GetData(results, exp));
        /// </summary>
        /// <param name="results">返回数据实例</param>
        /// <param name="func">条件方法</param>
        /// <returns></returns>
        public IEnumerator GetData(List<T> results, Expression<Func<T, bool>> func)
        {
            var p = PropertyListMap.Select(v => v.Property.Name).ToArray(); // 根据标示获得所有属性成表列
            var tableName = this.TbName; // 获得表面	
            var queryStr = string.Empty;
            // The condition is built the same way as in DeleteOnSubmit(Expression). For example, x
            // => x.Age >= 18 gives select Id,Age from T where (Age>=18) when Id and Age are the
            // mapped columns.
            if (func.Body is BinaryExpression)
            {
                var bin = (BinaryExpression)func.Body;
                queryStr = string.Concat("where ", BinaryExpressionProvider(bin.Left, bin.Right, bin.NodeType));
            }
            else
            {
                queryStr = string.Concat("where ", ExpressionRouter(func.Body));
            }
            var sqlOrder = "select {0} from {1} {2}".FormatWith(string.Join(",", p), tableName, queryStr); //生成新sql语句，附带条件
            Debug.Log(sqlOrder);
            var url = this._phpUrl; // 设置Url
            var form = new WWWForm();
            form.AddField("intent", "GetEntity");
            form.AddField("sqlOrder", sqlOrder);

            var result = new WWW(url, form);//使用配置的头部前缀
            yield return result;
            // The error handling, the status check and the ModifiedFields reset below match the
            // unfiltered overload.
            if (!string.IsNullOrEmpty(result.error))
            {
                string dbError = string.Format("#Database error0#{0}", result.error);
                throw new ArgumentException(dbError);
            }
            var jsonResult = result.text;
            var response = JsonConvert.DeserializeObject<QueryResponse<T>>(jsonResult); // 转换为相应实体
            if (response.Status == "1")
            {
                response.Results.ForEach(t =>
                {
                    var pi = t.GetType().GetProperty("ModifiedFields");
                    if (pi != null)
                        pi.SetValue(t, string.Empty, null);
                });
                response.Results.CopyTo(results); // 浅副本
            }
            else
            {
                string dbError = string.Format("#Database error1#{0}", response.Error);
                throw new ArgumentException(dbError);
            }
        }
        #endregion

        /// <summary>
        /// 值在SQL字符串中的写法：数字用固定区域格式，转义反斜杠和单引号
        /// </summary>
        private static string SqlText(object value)
        {
            // Example: the value a\b'c comes back as a\\b''c, and 1.5 stays 1.5 whatever the
            // current culture is. A null value yields an empty string, and callers add the
            // surrounding quotes.
            return Convert.ToString(value, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("'", "''");
        }

        #region 表达式转换
        private string BinaryExpressionProvider(Expression left, Expression right, ExpressionType type)
        {
            // Each binary node gets its own parentheses, so the nesting follows the tree: x =>
            // x.Age > 18 && x.Name == "Bob" gives ((Age >18) AND (Name ='Bob')).
            string sb = "(";
            //先处理左边
            var leftStr = ExpressionRouter(left);
            // A null on the left is swapped to the right, so only the right side needs the null
            // test. The left operand is routed twice, once for this test and once to append it.
            if (leftStr == "null")//当左边是null时，反转表达式，如果是null == null 这种这情况就算了,不做考虑
            {
                var temp = left;
                left = right;
                right = temp;
            }
            sb += ExpressionRouter(left);
            //中间的链接符
            sb += ExpressionTypeCast(type);
            //再处理右边
            var rightStr = ExpressionRouter(right);
            // Comparisons with null become SQL null tests: == null turns " =" into " is null" and
            // != null turns "<>" into " is not null", so x => null != x.Name gives (Name is not
            // null).
            if (rightStr == "null")
            {
                if (sb.EndsWith(" ="))
                {
                    sb = sb.Substring(0, sb.Length - 2) + " is null";
                }
                else if (sb.EndsWith("<>"))
                {
                    sb = sb.Substring(0, sb.Length - 2) + " is not null";
                }
            }
            else
            {
                sb += rightStr;
            }
            sb += ")";
            return sb;

        }
        private string ExpressionRouter(Expression exp)
        {
            // Renders one expression node as SQL text and recurses into its children. Members of
            // the lambda parameter become column names, evaluated values become literals, and node
            // kinds it does not handle return null, which the callers' string concatenation treats
            // as empty.
            if (exp is BinaryExpression)
            {
                BinaryExpression bin = (BinaryExpression)exp;
                return BinaryExpressionProvider(bin.Left, bin.Right, bin.NodeType);
            }
            else if (exp is MemberExpression)
            {
                var me = exp as MemberExpression;
                // With no instance expression the member is static, and its value is computed by
                // compiling and invoking the member access.
                if (me.Expression == null)
                {
                    var value = Expression.Lambda(exp).Compile().DynamicInvoke();
                    if (value == null)
                    {
                        return "null";
                    }
                    // Value types other than DateTime become unquoted invariant text (3.5 stays
                    // 3.5, true becomes True); DateTime, strings and chars are quoted.
                    if (value is ValueType)
                    {
                        if (value is DateTime)//日期型
                        {
                            return string.Format("'{0}'", ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                        return Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                    if (value is string || value is char)
                    {
                        return string.Format("'{0}'", SqlText(value));
                    }
                    // Strings were handled above, so this catches arrays and lists: each element
                    // is routed as a constant and the results are joined, so new List<int>{1,2}
                    // gives 1,2 and {"a","b"} gives 'a','b'.
                    if (value is IEnumerable)//数组
                    {
                        return string.Join(",", (value as IEnumerable).Cast<object>().Select(v => ExpressionRouter(Expression.Constant(v))).ToArray());
                    }
                }
                // A member of the lambda parameter, such as x.Age, is a column and renders as its
                // bare name.
                if (me.Expression.NodeType.ToString() == "Parameter")//查询条件表达式
                {
                    return me.Member.Name;
                }
                else if (me.Expression is ConstantExpression)
                {
                    object value = new object();
                    if (me.Member is PropertyInfo)
                    {
                        ConstantExpression ce = me.Expression as ConstantExpression;
                        value = (me.Member as PropertyInfo).GetValue(ce.Value, null);
                    }//如果是字段   
                    else if (me.Member is FieldInfo)
                    {
                        ConstantExpression ce = me.Expression as ConstantExpression;
                        value = (me.Member as FieldInfo).GetValue(ce.Value);
                    }
                    else
                    {
                        // Any other member kind on a constant is rejected with an
                        // ArgumentException.
                        throw new ArgumentException("#expressionRouter error#can not find ConstantExpression member type with" + me.Member.Name);
                    }
                    if (value == null)
                    {
                        return "null";
                    }
                    if (value is ValueType)
                    {
                        if (value is DateTime)//日期型
                        {
                            return string.Format("'{0}'", ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
                        }

                        return Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                    if (value is string || value is char)
                    {
                        return string.Format("'{0}'", SqlText(value));
                    }
                    if (value is IEnumerable)//数组
                    {
                        return string.Join(",", (value as IEnumerable).Cast<object>().Select(v => ExpressionRouter(Expression.Constant(v))).ToArray());
                    }
                }
                else//数组或其他
                {
                    // Other member chains, such as cfg.MinAge on a captured object, are evaluated
                    // as a whole by compiling them into a parameterless lambda; the same
                    // formatting rules then apply.
                    var value = Expression.Lambda(exp).Compile().DynamicInvoke();
                    if (value == null)
                    {
                        return "null";
                    }
                    if (value is ValueType)
                    {
                        if (value is DateTime)//日期型
                        {
                            return string.Format("'{0}'", ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                        return Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                    if (value is string || value is char)
                    {
                        return string.Format("'{0}'", SqlText(value));
                    }
                    if (value is IEnumerable)//数组
                    {
                        return string.Join(",", (value as IEnumerable).Cast<object>().Select(v => ExpressionRouter(Expression.Constant(v))).ToArray());
                    }
                }
            }
            else if (exp is NewArrayExpression)
            {
                // An inline array such as new[] { 1, 2 } routes each element and drops the
                // trailing comma. An empty array leaves Length at 0, and ToString(0, -1) then
                // throws ArgumentOutOfRangeException.
                var na = (NewArrayExpression)exp;
                StringBuilder sb = new StringBuilder();
                foreach (var e in na.Expressions)
                {
                    sb.Append(ExpressionRouter(e));
                    sb.Append(",");
                }
                return sb.ToString(0, sb.Length - 1);
            }
            else if (exp is MethodCallExpression)
            {
                var mc = (MethodCallExpression)exp;
                // Methods are recognised by name alone, whatever type declares them; the first
                // argument is the column side and the second the pattern or value list. With Like
                // called as an extension on x.Name, x.Name.Like("%a%") gives (Name like '%a%').
                // Any other method name falls through to null.
                if (mc.Method.Name == "Like")
                {
                    return string.Format("({0} like {1})", this.ExpressionRouter(mc.Arguments[0]), this.ExpressionRouter(mc.Arguments[1]));
                }
                else if (mc.Method.Name == "NotLike")
                {
                    return string.Format("({0} Not like {1})", this.ExpressionRouter(mc.Arguments[0]), this.ExpressionRouter(mc.Arguments[1]));
                }
                else if (mc.Method.Name == "In")
                {
                    return string.Format("{0} In ({1})", ExpressionRouter(mc.Arguments[0]), ExpressionRouter(mc.Arguments[1]));
                }
                else if (mc.Method.Name == "NotIn")
                {
                    return string.Format("{0} Not In ({1})", ExpressionRouter(mc.Arguments[0]), ExpressionRouter(mc.Arguments[1]));
                }
            }
            else if (exp is ConstantExpression)
            {
                var ce = (ConstantExpression)exp;
                // Constants follow the same null, value-type and string rules; other reference
                // constants fall through to null.
                if (ce.Value == null)
                {
                    return "null";
                }
                if (ce.Value is ValueType)
                {
                    if (ce.Value is DateTime)//日期型
                    {
                        return string.Format("'{0}'", ((DateTime)ce.Value).ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                    return Convert.ToString(ce.Value, CultureInfo.InvariantCulture);
                }
                if (ce.Value is string || ce.Value is char)
                {
                    return string.Format("'{0}'", SqlText(ce.Value));
                }
            }
            else if (exp is UnaryExpression)
            {
                var ue = (UnaryExpression)exp;
                // ! becomes (not ...). Every other unary node, such as a conversion the compiler
                // inserts to a nullable type, is unwrapped and only its operand is rendered.
                if (ue.NodeType == ExpressionType.Not)
                {
                    return string.Format("(not {0})", ExpressionRouter(ue.Operand));
                }
                return ExpressionRouter(ue.Operand);
            }
            return null;
        }

        private string ExpressionTypeCast(ExpressionType type)
        {
            // BinaryExpressionProvider looks for the leading space on " =" and the exact "<>" when
            // it rewrites null tests. Bitwise And/Or also map to AND/Or, because & and | on bools
            // produce those node types. Unlisted node types, such as Modulo, return null and add
            // nothing.
            switch (type)
            {
                case ExpressionType.And:
                    return " AND ";
                case ExpressionType.AndAlso:
                    return " AND ";
                case ExpressionType.Equal:
                    return " =";
                case ExpressionType.GreaterThan:
                    return " >";
                case ExpressionType.GreaterThanOrEqual:
                    return ">=";
                case ExpressionType.LessThan:
                    return "<";
                case ExpressionType.LessThanOrEqual:
                    return "<=";
                case ExpressionType.NotEqual:
                    return "<>";
                case ExpressionType.Or:
                    return " Or ";
                case ExpressionType.OrElse:
                    return " Or ";
                case ExpressionType.Add:
                    return "+";
                case ExpressionType.AddChecked:
                    return "+";
                case ExpressionType.Subtract:
                    return "-";
                case ExpressionType.SubtractChecked:
                    return "-";
                case ExpressionType.Divide:
                    return "/";
                case ExpressionType.Multiply:
                    return "*";
                case ExpressionType.MultiplyChecked:
                    return "*";
            }
            return null;
        }
        #endregion
    }
}
