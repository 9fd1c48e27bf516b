using System;

/// <summary>
/// 表结构绑定类,数据库表格名字
/// </summary>
[AttributeUsage(AttributeTargets.Class,AllowMultiple=false,Inherited=false)]
public class TableAttribute : System.Attribute
{
    #region 构造函数
	/// <summary>
	/// 无参数构造函数 默认为Null
	/// </summary>
	public TableAttribute ()
	{
		
	}
    #endregion

    /// <summary>
    /// 表名字
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// 结构模式 一般为dbo
    /// </summary>
    public string Schema { get; set; }
}
