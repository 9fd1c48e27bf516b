using System;
using System.Collections.Generic;

public class DBTypeParser
{
	internal class CType
	{
		public string Type { get; set; }

		public string TypeNULL { get; set; }
	}

	public DBTypeParser()
	{

	}
	
	/// <summary>
	/// Keys are matched case-sensitively, so "INT" is not found.
	/// </summary>
	private static Dictionary<string, DBTypeParser.CType> typeBook;

	/// <summary>
	/// Filled once, before the class is first used.
	/// </summary>
	static DBTypeParser()
	{
		DBTypeParser.typeBook = new Dictionary<string, DBTypeParser.CType>();
		DBTypeParser.addContent();
	}

	private static void addContent()
	{
		DBTypeParser.typeBook["int"] = new DBTypeParser.CType
		{
			Type = "int",
			TypeNULL = "Nullable<int>"
		};

		DBTypeParser.typeBook["tinyint"] = new DBTypeParser.CType
		{
			Type = "sbyte",
			TypeNULL = "Nullable<sbyte>"
		};

		DBTypeParser.typeBook["smallint"] = new DBTypeParser.CType
		{
			Type = "short",
			TypeNULL = "Nullable<short>"
		};

		DBTypeParser.typeBook["mediumint"] = new DBTypeParser.CType
		{
			Type = "int",
			TypeNULL = "Nullable<int>"
		};

		DBTypeParser.typeBook["bigint"] = new DBTypeParser.CType
		{
			Type = "long",
			TypeNULL = "Nullable<long>"
		};

		DBTypeParser.typeBook["double"] = new DBTypeParser.CType
		{
			Type = "double",
			TypeNULL = "Nullable<double>"
		};

		DBTypeParser.typeBook["float"] = new DBTypeParser.CType
		{
			Type = "float",
			TypeNULL = "Nullable<float>"
		};

		DBTypeParser.typeBook["decimal"] = new DBTypeParser.CType
		{
			Type = "decimal",
			TypeNULL = "Nullable<decimal>"
		};

		// String types give string in both cases, since a string can already hold null.
		DBTypeParser.typeBook["varchar"] = new DBTypeParser.CType
		{
			Type = "string",
			TypeNULL = "string"
		};
		DBTypeParser.typeBook["datetime"] = new DBTypeParser.CType
		{
			Type = "DateTime",
			TypeNULL = "Nullable<DateTime>"
		};

		DBTypeParser.typeBook["text"] = new DBTypeParser.CType
		{
			Type = "string",
			TypeNULL = "string"
		};
	}

	public static string MysqlTypeToCType(string mysqlType, string nullable)
	{
		DBTypeParser.CType cType = null;
		// An unknown or differently cased name throws ArgumentException instead of returning null.
		if (!DBTypeParser.typeBook.TryGetValue(mysqlType, out cType))
		{
			throw new ArgumentException("Error: not define mysql type in type book!");
		}
		// Only the exact string "YES" picks the nullable name: ("int", "YES") gives
		// "Nullable<int>", while ("int", "NO") or a null flag gives "int".
		return ((nullable == "YES") ? cType.TypeNULL : cType.Type);
	}
}
