/*
 * Batches pending SQL instructions from three Table objects into one HTTP form post to a server
 * script, then writes the results back into the entities. The constructor builds each table
 * against the same connection URL. Callers queue changes through the user, you_figure_info and
 * you_things tables, and the SubmitChanges coroutine sends them together. The reply is split by
 * '&' in the order the instructions were gathered, so reply segment i belongs to instruction i,
 * and database-generated ids are copied into the matching entities by reflection. Instruction sets
 * are emptied after every attempt that ended without a transport error.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections;
using UnityEngine;

public class PelneRoDataContext
{
    private Table<pelnero.user> _user;
    private Table<pelnero.you_figure_info> _you_figure_info;
    private Table<pelnero.you_things> _you_things;
    /// <summary>
    /// Read only when a context is built, through the connection field initializer; changing HOST
    /// afterwards does not alter the URL of contexts that already exist.
    /// </summary>
    public static string HOST = "dataserver.example:8080";
    /// <summary>
    /// Field initializers run before the constructor body, so OnCreated already sees this URL; all
    /// three tables and SubmitChanges post to it.
    /// </summary>
    string connection = string.Format("http://{0}/public/picprocess/ulinqserver/map_sql_ex.php", HOST);

    public PelneRoDataContext()
    {
        this.OnCreated();
    }

    private void OnCreated()
    {
        _user = new Table<pelnero.user>(connection);
        _you_figure_info = new Table<pelnero.you_figure_info>(connection);
        _you_things = new Table<pelnero.you_things>(connection);
    }

    public Table<pelnero.user> user
    {
        get
        {
            return this._user;
        }
    }

    public Table<pelnero.you_figure_info> you_figure_info
    {
        get
        {
            return this._you_figure_info;
        }
    }

    public Table<pelnero.you_things> you_things
    {
        get
        {
            return this._you_things;
        }
    }

    /// <summary>
    /// Must be run as a Unity coroutine. Instructions are gathered in a fixed order (user,
    /// you_figure_info, you_things), and that order is what pairs each reply segment with its
    /// entity further down.
    /// </summary>
    public IEnumerator SubmitChanges()
    {
        // 构建指令集
        List<Instruction> InstructionGroup = new List<Instruction>();
        InstructionGroup.AddRange(_user.FastInstructionSets);
        InstructionGroup.AddRange(_you_figure_info.FastInstructionSets);
        InstructionGroup.AddRange(_you_things.FastInstructionSets);
        if (InstructionGroup.Count == 0)
        {
            Debug.Log("none sql instruction!");
            yield break;
        }

        // 转换成单条以&连接的形式
        var sqlArr = InstructionGroup.Select(p => p.Sql);
        // For example, three queued statements s1, s2 and s3 become "s1&s2&s3" in the single
        // sqlOrder field.
        string sql = string.Join("&", sqlArr.ToArray());

        // 发送指令到服务器
        WWWForm form = new WWWForm();
        form.AddField("intent", "ExecuteFastSql");
        form.AddField("sqlOrder", sql);
        WWW www = new WWW(connection, form);
        // Suspends the coroutine until the request has finished, whether it succeeded or failed.
        yield return www;

        // 接受服务端返回
        try
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                string dbError = string.Format("#Database error0#{0}", www.error);
                throw new System.ArgumentException(dbError);
            }

            if (string.IsNullOrEmpty(www.text))
            {
                throw new System.ArgumentException("#Database error1# executeFastSql return null!");
            }
            else if (www.text.Contains("Error"))
            {
                // A reply containing the text "Error" anywhere rejects the whole batch, not just
                // one statement.
                throw new System.ArgumentException("#Database error2# executeFastSql error!");
            }

            // 同步数据库自增id到本地
            string s_result = www.text.TrimEnd('&');
            var arr_result = s_result.Split('&');
            if (arr_result.Length != InstructionGroup.Count)
            {
                throw new System.ArgumentException("Possiably lose data!");
            }

            for (int i = 0; i < InstructionGroup.Count; i++)
            {
                string _res = arr_result[i];
                // Only segments containing "TRUE" update their entity; any other segment is passed
                // over without a message.
                if (_res.Contains("TRUE"))
                {
                    object _entity = InstructionGroup[i].entity;

                    // 更新完成后,置空ModifiedFields
                    if (_entity != null)
                    {
                        PropertyInfo modifyProperty = _entity.GetType().GetProperty("ModifiedFields");
                        // Cleared before the id is written back, so the id setter, when the value
                        // actually changes, records "id" in ModifiedFields again.
                        modifyProperty.SetValue(_entity, string.Empty, null);

                        // 获取插入数据库的id
                        string value = _res.Substring(_res.LastIndexOf(".") + 1);
                        PropertyInfo[] properties = _entity.GetType().GetProperties();
                        foreach (PropertyInfo p in properties)
                        {
                            object[] objs = p.GetCustomAttributes(typeof(ColumnAttribute), false);
                            if (objs == null || objs.Length == 0)
                            {
                                continue;
                            }

                            foreach (ColumnAttribute obj in objs)
                            {
                                if (obj.IsDbGenerated == false)
                                {
                                    continue;
                                }

                                p.SetValue(_entity, System.TypeExtensions.ConvertSimpleType(value, p.PropertyType), null);
                                // The break leaves only this property's attribute list; the outer
                                // loop continues, so every database-generated column receives the
                                // same value.
                                break;
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception error)
        {
            // Failures are only logged, and the coroutine still ends normally.
            Debug.Log(error.Message);
        }
        finally
        {
            // 请求未到达服务器时保留指令，随下次提交一起发送
            if (string.IsNullOrEmpty(www.error))
            {
                _user.ClearInstructionSet();
                _you_figure_info.ClearInstructionSet();
                _you_things.ClearInstructionSet();
            }
        }
    }
}
