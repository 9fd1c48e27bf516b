/*
 * Builds Table<T> instructions and checks the SQL text queued in FastInstructionSets for insert,
 * update, delete, truncate and clear, as well as where clauses built from key columns and from
 * lambda expressions. The Url is never called, because the tests only read the queue and never
 * submit it. Del and Figure are the shared setups: Del returns the single delete a predicate
 * produces, and Figure returns an entity whose modified-field list is empty.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using pelnero;
using Xunit;

/// <summary>A model with a text key and a second key.</summary>
public class KeyPair
{
    /// <summary>
    /// Two primary-key columns, so key conditions are joined with AND; a text key is quoted with
    /// its apostrophes and backslashes doubled.
    /// </summary>
    [Column(IsPrimaryKey = true)] public string name { get; set; }
    [Column(IsPrimaryKey = true)] public int n { get; set; }
    [Column] public string note { get; set; }
    /// <summary>
    /// Not a column: UpdateOnSubmit takes its SET list from this value, as the test that sets it to
    /// "note" shows.
    /// </summary>
    public string ModifiedFields { get; set; }
}

public class TableSqlTests
{
    const string Url = "http://127.0.0.1:1/x";
    /// <summary>
    /// This is an instance property read through the captured this, and the test expects it
    /// resolved to 9.
    /// </summary>
    int Limit { get { return 9; } }
    static readonly int[] Ids = { 1, 2 };

    /// <summary>
    /// Uses a fresh table for each call so the single queued instruction is the delete from this
    /// predicate, and fails if there is not exactly one.
    /// </summary>
    static string Del<T>(Expression<Func<T, bool>> e)
    {
        var t = new Table<T>(Url);
        t.DeleteOnSubmit(e);
        Assert.Single(t.FastInstructionSets);
        return t.FastInstructionSets[0].Sql;
    }

    static you_figure_info Figure()
    {
        var f = new you_figure_info { id = 7, userId = 4, facInfo = "it's", things = "t", ex2 = "e", isDel = 1 };
        // Clears the changes recorded by the initializer, so UpdateOnSubmit treats the entity as
        // unchanged and queues nothing.
        f.ModifiedFields = string.Empty;
        return f;
    }

    [Fact]
    public void InsertOnSubmit_SkipsGeneratedAndNullableNulls_QuotesValues()
    {
        var t = new Table<you_figure_info>(Url);
        var f = Figure();
        t.InsertOnSubmit(f);
        // The key id and the unset nullable ex1 are left out; every value is quoted, even numbers,
        // and it's becomes it''s.
        Assert.Equal("insert into pelnero.you_figure_info (userId,facInfo,things,ex2,isDel) values ('4','it''s','t','e','1')",
            t.FastInstructionSets[0].Sql);
        Assert.Same(f, t.FastInstructionSets[0].entity);

        f.facInfo = null;
        // A null facInfo is rejected with the column name in the message, and nothing is queued.
        var ex = Assert.Throws<ArgumentException>(() => t.InsertOnSubmit(f));
        Assert.Contains("facInfo", ex.Message);
        Assert.Single(t.FastInstructionSets);
    }

    [Fact]
    public void UpdateOnSubmit_SetsOnlyModifiedFields_WhereByKey()
    {
        var t = new Table<you_figure_info>(Url);
        var f = Figure();
        t.UpdateOnSubmit(f);
        Assert.Empty(t.FastInstructionSets);

        f.ex2 = "o'k";
        f.userId = 5;
        Assert.Equal("ex2, userId, ", f.ModifiedFields);
        t.UpdateOnSubmit(f);
        // The SET list has userId before ex2, unlike the order of assignment recorded in
        // ModifiedFields.
        Assert.Equal("update pelnero.you_figure_info set userId = '5',ex2 = 'o''k' where id = '7' ", t.FastInstructionSets[0].Sql);
    }

    [Fact]
    public void Delete_Truncate_Clear()
    {
        var t = new Table<user>(Url);
        t.DeleteOnSubmit(new user { id = 7, figureId = 2 });
        t.DeleteOnSubmit(p => p.figureId == 2);
        t.DeleteOnSubmit();
        t.TruncateOnSubmit();
        // The four forms delete by key, delete by predicate, delete everything with no where
        // clause, and truncate, in queue order.
        Assert.Equal(new[] {
            "delete from pelnero.user where id = '7' ",
            "delete from pelnero.user where (figureId =2)",
            "DELETE FROM pelnero.user",
            "TRUNCATE TABLE pelnero.user" }, t.FastInstructionSets.ConvertAll(i => i.Sql));
        t.ClearInstructionSet();
        Assert.Empty(t.FastInstructionSets);
    }

    [Fact]
    public void KeyConditions_QuoteTextKeysAndJoinWithAnd()
    {
        var t = new Table<KeyPair>(Url);
        var k = new KeyPair { name = "a' OR '1'='1\\", n = 2, note = "x\\", ModifiedFields = "note" };
        t.DeleteOnSubmit(k);
        t.UpdateOnSubmit(k);
        Assert.Equal(new[] {
            "delete from KeyPair where name = 'a'' OR ''1''=''1\\\\'  AND n = '2' ",
            "update KeyPair set note = 'x\\\\' where name = 'a'' OR ''1''=''1\\\\'  AND n = '2' " }, t.FastInstructionSets.ConvertAll(i => i.Sql));
    }

    [Fact]
    public void Condition_ComparisonsAndLogic()
    {
        Assert.Equal("delete from pelnero.you_figure_info where (userId =4)", Del<you_figure_info>(p => p.userId == 4));
        // && binds tighter than ||, so the AND pair is grouped inside the Or.
        Assert.Equal("delete from pelnero.you_figure_info where (((userId<>4) AND (userId<5)) Or (userId<=6))",
            Del<you_figure_info>(p => p.userId != 4 && p.userId < 5 || p.userId <= 6));
        Assert.Equal("delete from pelnero.you_figure_info where ((userId >4) AND (isDel>=0))",
            Del<you_figure_info>(p => p.userId > 4 && p.isDel >= 0));
    }

    [Fact]
    public void Condition_CapturedValuesNullsAndIn()
    {
        int uid = 4;
        string s = "it's";
        string none = null;
        Assert.Equal("delete from pelnero.you_figure_info where ((userId =4) AND (facInfo ='it''s'))",
            Del<you_figure_info>(p => p.userId == uid && p.facInfo == s));
        Assert.Equal("delete from pelnero.you_figure_info where (userId =9)", Del<you_figure_info>(p => p.userId == Limit));
        Assert.Equal("delete from pelnero.you_figure_info where ((things is null) Or (things is not null))",
            Del<you_figure_info>(p => p.things == null || p.things != null));
        // A null literal on the left and a captured null variable both become is null.
        Assert.Equal("delete from pelnero.you_figure_info where ((ex1 is null) AND (ex2 is null))",
            Del<you_figure_info>(p => null == p.ex1 && p.ex2 == none));
        Assert.Equal("delete from pelnero.user where (id In (1,2,3) AND (figureId =2))",
            Del<user>(p => p.id.In(1, 2, 3) && p.figureId == 2));
    }

    [Fact]
    public void Condition_MethodBodyArraysNegationAndCulture()
    {
        int[] local = { 3 };
        Assert.Equal("delete from pelnero.user where id In (1,2)", Del<user>(p => p.id.In(Ids)));
        Assert.Equal("delete from pelnero.user where ((figureId =2) AND (not id In (3)))", Del<user>(p => p.figureId == 2 && !p.id.In(local)));
        Assert.Equal("delete from pelnero.user where (not (id =1))", Del<user>(p => !(p.id == 1)));
        CultureInfo old = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // The decimal separator in de-DE is a comma, yet 1.5 is expected, so the number is written
        // without the current culture; the finally block restores the culture for the tests that
        // follow.
        try { Assert.Equal("delete from pelnero.user where (id >1.5)", Del<user>(p => p.id > 1.5)); }
        finally { CultureInfo.CurrentCulture = old; }
    }
}
