/*
 * Exercises library helpers without loading a scene: MySQL type names mapped to C# type names,
 * value conversion and reflection setters, enum helpers, and dictionary and list extensions. XML
 * serialization, Face3 triangle geometry, entity change tracking and the JSON and BSON samples are
 * also covered. Each test calls the helper directly and checks its result or the exception it
 * throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json.Linq;
using pelnero;
using RenleRa.Json.Examples;
using UnityEngine;
using Xunit;

/// <summary>
/// Green and Lime share the value 2, and Green has a Description, to test duplicates and
/// description text.
/// </summary>
public enum Shade { Red = 1, [Description("Greenish")] Green = 2, Lime = 2, Blue = 3 }

public class XmlBox { public int Id; public string Name; }
/// <summary>
/// The subclass serialized through an XmlBox reference checks that serialization uses the static
/// type.
/// </summary>
public class XmlBoxChild : XmlBox { }

public class LibraryTests
{
    [Fact]
    public void MysqlTypeToCType_PicksNullableNameOnlyForYes()
    {
        Assert.Equal("Nullable<int>", DBTypeParser.MysqlTypeToCType("int", "YES"));
        // Only "YES" in upper case gives a nullable name: "yes" and null both give the plain type.
        Assert.Equal("int", DBTypeParser.MysqlTypeToCType("int", "yes"));
        Assert.Equal("sbyte", DBTypeParser.MysqlTypeToCType("tinyint", null));
        Assert.Equal("string", DBTypeParser.MysqlTypeToCType("varchar", "YES"));
        Assert.Equal("string", DBTypeParser.MysqlTypeToCType("text", "NO"));
        Assert.Equal("int", DBTypeParser.MysqlTypeToCType("mediumint", "NO"));
        Assert.Equal("Nullable<DateTime>", DBTypeParser.MysqlTypeToCType("datetime", "YES"));
        // Type names are case sensitive, so "INT" fails like the unsupported "blob".
        Assert.Throws<ArgumentException>(() => DBTypeParser.MysqlTypeToCType("INT", "NO"));
        Assert.Throws<ArgumentException>(() => DBTypeParser.MysqlTypeToCType("blob", "NO"));
    }

    [Fact]
    public void ParseTo_DefaultsOnNullAndFailedPlainConversion_ThrowsForOtherGenerics()
    {
        Assert.Equal(0, ((IConvertible)null).ParseTo<int>());
        // A failed plain conversion returns the default, 0, but a nullable target throws
        // FormatException.
        Assert.Equal(0, "abc".ParseTo<int>());
        Assert.Equal(5, "5".ParseTo<int?>());
        Assert.Throws<FormatException>(() => "abc".ParseTo<int?>());
        Assert.Throws<InvalidCastException>(() => "5".ParseTo<List<int>>());
    }

    [Fact]
    public void ConvertSimpleType_HandlesMarkersAndNullableTargets()
    {
        // The marker strings stand for null and the empty string.
        Assert.Null("VALUENIL".ConvertSimpleType(typeof(string)));
        Assert.Equal("", "VALUESTREMPTY".ConvertSimpleType(typeof(string)));
        Assert.Equal(12, "12".ConvertSimpleType(typeof(int)));
        Assert.Equal(12, "12".ConvertSimpleType(typeof(int?)));
        Assert.Throws<InvalidCastException>(() => "12".ConvertSimpleType(typeof(List<int>)));
    }

    [Fact]
    public void FastSetAndGetValue_GoThroughTheProperty()
    {
        var u = new user();
        var pi = typeof(user).GetProperty("figureId");
        pi.FastSetValue(u, 9);
        Assert.Equal(9, u.figureId);
        // Setting through the property marks the field in ModifiedFields, which uses a "name, "
        // format.
        Assert.Equal("figureId, ", u.ModifiedFields);
        Assert.Equal(9, pi.FastGetValue(u));
        // A long is not converted to the int property and throws.
        Assert.Throws<InvalidCastException>(() => pi.FastSetValue(u, 9L));
    }

    [Fact]
    public void EnumHelpers_UseDescriptionAndKeepDuplicates()
    {
        var map = typeof(Shade).EnumMap();
        // Green appears under its description "Greenish", and Lime is kept even though it shares
        // the value 2.
        Assert.Equal(new Dictionary<string, int> { { "Red", 1 }, { "Greenish", 2 }, { "Lime", 2 }, { "Blue", 3 } }, map);
        var list = typeof(Shade).EnumList();
        Assert.Equal(new[] { "Red", "Greenish", "Lime", "Blue" }, list.ConvertAll(e => e.Text));
        Assert.Equal(new[] { 1, 2, 2, 3 }, list.ConvertAll(e => e.Value));
        // For the shared value 2 the lookup returns Lime, not Green. An unknown value gives null.
        Assert.Equal("Lime", typeof(Shade).GetEnumObject(2).Text);
        Assert.Null(typeof(Shade).GetEnumObject(9));
    }

    [Fact]
    public void ListExtensions_DictionaryAndObjectHelpers()
    {
        // Dictionary's own TryAdd (returning bool) hides the extension, so call it by name.
        var d = ListExtensions.TryAdd(ListExtensions.TryAdd(new Dictionary<string, int>(), "a", 1), "a", 2);
        // TryAdd keeps the first value for an existing key. AddOrReplace overwrites it.
        ListExtensions.TryAdd(d, "bb", 3);
        Assert.Equal(1, d["a"]);
        d.AddOrReplace("a", 5);
        Assert.Equal(5, d["a"]);
        // Query returns the first key that matches the condition, or null when none matches.
        Assert.Equal("bb", d.Query(k => k.Length == 2));
        Assert.Null(d.Query(k => k == "zz"));

        Assert.True(3.In(1, 2, 3));
        Assert.False("x".In("a", "b"));
        Assert.True(0.NotNull());
        Assert.False(((object)null).NotNull());
        // NotNull treats DBNull like null but counts 0 as a value.
        Assert.False(DBNull.Value.NotNull());

        var results = new List<int> { 9 };
        new List<int> { 1, 2 }.CopyTo(results);
        Assert.Equal(new[] { 9, 1, 2 }, results);
        ((List<int>)null).CopyTo(results);
        new List<int>().CopyTo(results);
        Assert.Equal(new[] { 9, 1, 2 }, results);
    }

    [Fact]
    public void XmlSerialize_RoundTripsAsStaticType()
    {
        string xml = new XmlBox { Id = 7, Name = "a<b 中" }.XmlSerialize();
        Assert.Contains("<Id>7</Id>", xml);
        Assert.Contains("<Name>a&lt;b 中</Name>", xml);
        var back = xml.XmlDeserialize<XmlBox>();
        Assert.Equal(7, back.Id);
        Assert.Equal("a<b 中", back.Name);
        // The runtime type differs from the serializer's type, so serialization throws.
        Assert.Throws<InvalidOperationException>(() => ((XmlBox)new XmlBoxChild()).XmlSerialize());
    }

    [Fact]
    public void Face3_Geometry()
    {
        var f = new Face3(new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0));
        var flat = new Face3(new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0));
        // The centre is the average of the three corners: (1/3, 1/3, 0).
        Assert.True(f.Center == new Vector3(1 / 3f, 1 / 3f, 0));
        Assert.True(f.Normal == new Vector3(0, 0, 1));
        // Swapping two corners flips the normal. Three points on one line give a zero normal.
        Assert.True(new Face3(f.A, f.C, f.B).Normal == new Vector3(0, 0, -1));
        Assert.True(flat.Normal == Vector3.zero);

        var inside = new Vector3(0.25f, 0.25f, 0);
        var edge = new Vector3(0.5f, 0, 0);
        var outside = new Vector3(1, 1, 0);
        Assert.True(f.ContainsPoint(inside));
        // ContainsPoint rejects points on an edge, while ContainsPointBySides accepts the same
        // edge point.
        Assert.False(f.ContainsPoint(edge));
        Assert.False(f.ContainsPoint(new Vector3(0, 0.5f, 0)));
        Assert.False(f.ContainsPoint(outside));
        Assert.False(flat.ContainsPoint(new Vector3(1, 0, 0)));

        Assert.True(f.ContainsPointBySides(inside));
        Assert.True(f.ContainsPointBySides(edge));
        Assert.False(f.ContainsPointBySides(outside));

        // The angle test accepts a corner itself but rejects a point lifted off the plane, at z =
        // 5.
        Assert.True(f.ContainsPointByAngles(f.B));
        Assert.True(f.ContainsPointByAngles(inside));
        Assert.False(f.ContainsPointByAngles(outside));
        Assert.False(f.ContainsPointByAngles(new Vector3(0.25f, 0.25f, 5)));

        // From (0.2, 0.2, 1) the result is (0.2, 0.2, 0.2). The point 2 above the centre is at
        // distance 2, to 4 decimals.
        Assert.True(f.ProjectFromPoint(new Vector3(0.2f, 0.2f, 1)) == new Vector3(0.2f, 0.2f, 0.2f));
        Assert.Equal(2f, f.CenterToPoint(new Vector3(1 / 3f, 1 / 3f, 2)), 4);
    }

    [Fact]
    public void Entities_TrackEachModifiedFieldOnceAndRaiseEvents()
    {
        var f = new you_figure_info();
        var changed = new List<string>();
        int changing = 0;
        f.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
        f.PropertyChanging += (s, e) => changing++;
        // Setting userId to 5 twice raises one change. Each field is listed once, in the order
        // first changed.
        f.userId = 4;
        f.userId = 5;
        f.userId = 5;
        f.id = 1;
        f.facInfo = "x";
        Assert.Equal("userId, id, facInfo, ", f.ModifiedFields);
        Assert.Equal(new[] { "userId", "userId", "id", "facInfo" }, changed);
        // PropertyChanging fired four times, matching the four PropertyChanged events.
        Assert.Equal(4, changing);

        var t = new you_things();
        t.thingsName = "a";
        t.thingsName = "b";
        // Setting thingsCount to 0 does not mark it as modified.
        t.thingsCount = 0;
        Assert.Equal("thingsName, ", t.ModifiedFields);

        // Matching is by whole name after splitting on commas, so "figure" does not match
        // "figureId". Null or empty lists match nothing.
        Assert.True(StringExtensions.IsMatchStringArray("figureId", "id, figureId, ", ','));
        Assert.False(StringExtensions.IsMatchStringArray("figure", "id, figureId, ", ','));
        Assert.False(StringExtensions.IsMatchStringArray("id", null, ','));
        Assert.False(StringExtensions.IsMatchStringArray("id", "", ','));
        Assert.Equal("a1b2", "a{0}b{1}".FormatWith(1, 2));
    }

    static string[] Logged(Action run)
    {
        // Each logged line becomes one entry, with empty lines dropped.
        return World.Log(run).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void JsonAndBsonSamples_LogTheRoundTrippedValues()
    {
        Assert.Equal(new[] { "4" }, Logged(() => new JNSimpleObjectSample().Sample()));

        var lines = Logged(() => new JNBsonSample().Sample());
        // The BSON sample logs its bytes as base64 followed by the string value. The bytes are
        // read back to check every field.
        Assert.Equal(2, lines.Length);
        Assert.Equal("Simple Object", lines[1]);
        using (var reader = new Newtonsoft.Json.Bson.BsonReader(new MemoryStream(Convert.FromBase64String(lines[0]))))
        {
            var o = JObject.Load(reader);
            Assert.Equal(5, (int)o["IntValue"]);
            Assert.Equal("Simple Object", (string)o["StringValue"]);
            Assert.Equal(new[] { 4, 7, 25, 34 }, o["IntList"].ToObject<int[]>());
        }
    }
}
