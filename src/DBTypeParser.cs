/*
 * Maps a MySQL column type name to the C# type name used for it, choosing a nullable form when the
 * column allows NULL. A static constructor fills a shared lookup table once, and MysqlTypeToCType
 * only reads it.
 */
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
	
	private static Dictionary<string, CType> typeBook;

	static DBTypeParser()
	{
		typeBook = new Dictionary<string, CType>();
		addContent();
	}

	private static void addContent()
	{
		typeBook["int"] = new CType
		{
			Type = "int",
			TypeNULL = "Nullable<int>"
		};

		typeBook["tinyint"] = new CType
		{
			Type = "sbyte",
			TypeNULL = "Nullable<sbyte>"
		};

		typeBook["smallint"] = new CType
		{
			Type = "short",
			TypeNULL = "Nullable<short>"
		};

		typeBook["mediumint"] = new CType
		{
			Type = "int",
			TypeNULL = "Nullable<int>"
		};

		typeBook["bigint"] = new CType
		{
			Type = "long",
			TypeNULL = "Nullable<long>"
		};

		typeBook["double"] = new CType
		{
			Type = "double",
			TypeNULL = "Nullable<double>"
		};

		typeBook["float"] = new CType
		{
			Type = "float",
			TypeNULL = "Nullable<float>"
		};

		typeBook["decimal"] = new CType
		{
			Type = "decimal",
			TypeNULL = "Nullable<decimal>"
		};

		// Both forms are "string" because string is a reference type and already holds null.
		typeBook["varchar"] = new CType
		{
			Type = "string",
			TypeNULL = "string"
		};
		typeBook["datetime"] = new CType
		{
			Type = "DateTime",
			TypeNULL = "Nullable<DateTime>"
		};

		typeBook["text"] = new CType
		{
			Type = "string",
			TypeNULL = "string"
		};
	}

	public static string MysqlTypeToCType(string mysqlType, string nullable)
	{
		CType cType = null;
		// Keys use the default case-sensitive comparer, so "INT" or "varchar(20)" is not found and
		// throws.
		if (!typeBook.TryGetValue(mysqlType, out cType))
		{
			throw new ArgumentException("Error: not define mysql type in type book!");
		}
		// Only the exact string "YES" picks the nullable form: ("int", "YES") gives
		// "Nullable<int>", while ("int", "yes") gives "int".
		return nullable == "YES" ? cType.TypeNULL : cType.Type;
	}
}
