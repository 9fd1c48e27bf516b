// The data layer as the scripts drive it: a PelneRoDataContext's tables run as coroutines on the app,
// through the gateway stand-in (stubs/Server) on MariaDB.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using pelnero;
using Xunit;

public class DataTests
{
    /// <summary>Runs the work as a coroutine on the app, as the scripts do, and steps frames until it ends.</summary>
    static void Go(FigureScene scene, IEnumerator work)
    {
        bool done = false;
        // Wrap signals completion, and World.Run steps frames until done is set.
        scene.App.StartCoroutine(Wrap(scene, work, () => done = true));
        Assert.True(World.Run(() => done));
    }

    static IEnumerator Wrap(FigureScene scene, IEnumerator work, Action end)
    {
        // Yielding on the nested coroutine makes end() run only after the work has finished.
        yield return scene.App.StartCoroutine(work);
        end();
    }

    static long Count(string table, string where = "1", params object[] values)
    {
        return Convert.ToInt64(World.Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + where, values));
    }

    [Fact]
    public void GetDataFillsTheListWithTheMatchingRows()
    {
        FigureScene scene = World.NewScene();
        PelneRoDataContext db = new PelneRoDataContext();
        // World.User's argument becomes the user's figureId: user 8 is read back with figureId 8.
        int uid = World.User(7), other = World.User(8);
        int f1 = World.Figure(uid, "face1", "1,2"), f2 = World.Figure(uid, "face2"), f3 = World.Figure(other, "face3");
        // ex1 on the second figure gets a value with a single quote, so reading and filtering on
        // it test quoting.
        World.Sql("UPDATE you_figure_info SET ex1 = @p0 WHERE id = @p1", "it's", f2);

        List<you_figure_info> all = new List<you_figure_info>();
        Go(scene, db.you_figure_info.GetData(all));
        Assert.Equal(new[] { f1, f2, f3 }, all.Select(p => p.id).OrderBy(p => p));

        List<you_figure_info> mine = new List<you_figure_info>();
        // The lambda filter keeps only rows of uid: f1 and f2, not the other user's f3.
        Go(scene, db.you_figure_info.GetData(mine, p => p.userId == uid));
        Assert.Equal(new[] { f1, f2 }, mine.Select(p => p.id).OrderBy(p => p));
        you_figure_info a = mine.Single(p => p.id == f1), b = mine.Single(p => p.id == f2);
        Assert.Equal((uid, "face1", "1,2"), (a.userId, a.facInfo, a.things));
        Assert.Null(a.ex1);
        Assert.Equal("it's", b.ex1);

        string s = "it's";
        List<you_figure_info> quoted = new List<you_figure_info>();
        // Filtering by a captured string with a quote must still match f2 exactly.
        Go(scene, db.you_figure_info.GetData(quoted, p => p.ex1 == s));
        Assert.Equal(f2, quoted.Single().id);

        List<you_figure_info> some = new List<you_figure_info>();
        // In() on the id selects the listed rows, here f1 and f3.
        Go(scene, db.you_figure_info.GetData(some, p => p.id.In(f1, f3)));
        Assert.Equal(new[] { f1, f3 }, some.Select(p => p.id).OrderBy(p => p));

        List<user> users = new List<user>();
        Go(scene, db.user.GetData(users, p => p.id == other));
        Assert.Equal(8, users.Single().figureId);

        // Rows filled by GetData carry no modified fields.
        Assert.All(all.Concat(mine).Concat(quoted), p => Assert.Equal("", p.ModifiedFields));
        Assert.Equal("", users[0].ModifiedFields);
    }

    [Fact]
    public void InsertWritesTheGeneratedIdsBackIntoTheEntities()
    {
        FigureScene scene = World.NewScene();
        PelneRoDataContext db = new PelneRoDataContext();
        World.User(1);
        you_figure_info x = new you_figure_info { userId = 5, facInfo = "fx", things = "", isDel = 0 };
        you_figure_info y = new you_figure_info { userId = 6, facInfo = "f'y\\", things = "3", ex1 = "e", isDel = 1 };
        user u = new user { figureId = 2 };
        // Three inserts are queued across two tables and sent in one SubmitChanges.
        db.you_figure_info.InsertOnSubmit(x);
        db.you_figure_info.InsertOnSubmit(y);
        db.user.InsertOnSubmit(u);
        Go(scene, db.SubmitChanges());

        Assert.NotEqual(0, x.id);
        Assert.NotEqual(x.id, y.id);
        // User 1 already exists, so the inserted user gets id 2 written back.
        Assert.Equal(2, u.id);
        Assert.Equal(5, Convert.ToInt32(World.Scalar("SELECT userId FROM you_figure_info WHERE id = @p0", x.id)));
        // The quote and backslash in facInfo round-trip unchanged, along with every other column
        // of y.
        Assert.Equal("f'y\\", World.Scalar("SELECT facInfo FROM you_figure_info WHERE id = @p0 AND userId = 6 AND things = '3' AND ex1 = 'e' AND isDel = 1", y.id));
        Assert.Equal(2, Convert.ToInt32(World.Scalar("SELECT figureId FROM user WHERE id = @p0", u.id)));
        Assert.Equal(2, Count("you_figure_info"));
        // A successful submit empties each table's queue.
        Assert.Empty(db.you_figure_info.FastInstructionSets);
        Assert.Empty(db.user.FastInstructionSets);
    }

    [Fact]
    public void QueuedUpdateDeleteAndTruncateAllTakeEffectInOneSubmit()
    {
        FigureScene scene = World.NewScene();
        PelneRoDataContext db = new PelneRoDataContext();
        int u1 = World.User(1), u2 = World.User(2), u3 = World.User(3);
        int keep = World.Figure(u1, "keep"), gone = World.Figure(u1, "gone"), f3 = World.Figure(u2, "u2a"), f4 = World.Figure(u2, "u2b");
        World.Thing("hat", "hat.zip");
        World.Thing("hair", "hair.zip");

        List<user> users = new List<user>();
        List<you_figure_info> figures = new List<you_figure_info>();
        Go(scene, db.user.GetData(users, p => p.id == u1));
        Go(scene, db.you_figure_info.GetData(figures, p => p.userId == u1));
        // The update goes through loaded entities: figureId 42 for u1 and a quoted facInfo plus
        // isDel 1 for keep.
        users[0].figureId = 42;
        you_figure_info k = figures.Single(p => p.id == keep);
        k.facInfo = "it's new";
        k.isDel = 1;
        db.user.UpdateOnSubmit(users[0]);
        db.you_figure_info.UpdateOnSubmit(k);
        // Deletes are queued both as an entity (gone) and as a predicate (every figure of u2),
        // along with a truncate of you_things.
        db.you_figure_info.DeleteOnSubmit(figures.Single(p => p.id == gone));
        int victim = u2;
        db.you_figure_info.DeleteOnSubmit(p => p.userId == victim);
        db.user.DeleteOnSubmit(p => p.id == u3);
        db.you_things.TruncateOnSubmit();

        string log = World.Log(() => Go(scene, db.SubmitChanges()));
        Assert.DoesNotContain("Error", log);
        Assert.DoesNotContain("#Database", log);
        Assert.DoesNotContain("Possiably lose data!", log);
        Assert.Equal(42, Convert.ToInt32(World.Scalar("SELECT figureId FROM user WHERE id = @p0", u1)));
        // u2 keeps its figureId 2, because only its figures were deleted. u3's row is removed.
        Assert.Equal(2, Convert.ToInt32(World.Scalar("SELECT figureId FROM user WHERE id = @p0", u2)));
        Assert.Equal(0, Count("user", "id = @p0", u3));
        Assert.Equal("it's new", World.Scalar("SELECT facInfo FROM you_figure_info WHERE id = @p0 AND isDel = 1", keep));
        // Of the four figures only keep remains.
        Assert.Equal(1, Count("you_figure_info"));
        Assert.Equal(0, Count("you_figure_info", "id IN (@p0, @p1, @p2)", gone, f3, f4));
        Assert.Equal(0, Count("you_things"));
        Assert.Empty(db.you_figure_info.FastInstructionSets.Concat(db.user.FastInstructionSets).Concat(db.you_things.FastInstructionSets));
    }

    [Fact]
    public void DatabaseErrorsAreLoggedBySubmitAndThrownByGetData()
    {
        FigureScene scene = World.NewScene();
        PelneRoDataContext db = new PelneRoDataContext();
        int u = World.User(1);
        db.user.DeleteOnSubmit(p => p.id == u);
        // Strict mode: a value longer than varchar(255) is refused.
        db.you_things.InsertOnSubmit(new you_things { thingsType = "hat", thingsName = new string('n', 300), thingsPreview = "" });
        string log = World.Log(() => Go(scene, db.SubmitChanges()));
        Assert.Contains("#Database error2# executeFastSql error!", log);
        Assert.DoesNotContain("Exception", log); // logged by SubmitChanges, not thrown out of it
        // The queues are emptied even though the submit failed, and no thing was stored.
        Assert.Empty(db.user.FastInstructionSets);
        Assert.Empty(db.you_things.FastInstructionSets);
        Assert.Equal(0, Count("you_things"));

        // The queues are empty: the next submit sends only what is queued after.
        db.user.InsertOnSubmit(new user { figureId = 9 });
        log = World.Log(() => Go(scene, db.SubmitChanges()));
        Assert.DoesNotContain("#Database", log);
        Assert.Equal(1, Count("user", "figureId = 9"));

        // A submit that can't reach the gateway keeps its changes for the next one.
        PelneRoDataContext.HOST = "127.0.0.1:1";
        PelneRoDataContext unreachable = new PelneRoDataContext();
        PelneRoDataContext.HOST = "127.0.0.1:" + World.Port;
        unreachable.user.InsertOnSubmit(new user { figureId = 10 });
        log = World.Log(() => Go(scene, unreachable.SubmitChanges()));
        Assert.Contains("#Database error0#", log);
        // On error0 the queued insert stays for a later submit.
        Assert.Single(unreachable.user.FastInstructionSets);

        World.Thing("hat", "hat.zip");
        List<you_things> things = new List<you_things>();
        // The column is renamed so mapping the rows fails. The finally block restores it for the
        // other tests.
        World.Sql("ALTER TABLE you_things CHANGE thingsTitle thingsTitle_gone varchar(255)");
        try { log = World.Log(() => Go(scene, db.you_things.GetData(things, p => p.isDel == 0))); }
        finally { World.Sql("ALTER TABLE you_things CHANGE thingsTitle_gone thingsTitle varchar(255)"); }
        // The ArgumentException named error1 comes from GetData and is logged with the missing
        // column's name. The list stays empty.
        Assert.Contains("System.ArgumentException: #Database error1#", log);
        Assert.Contains("thingsTitle", log);
        Assert.Empty(things);
    }
}
