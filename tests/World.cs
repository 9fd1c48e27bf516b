// The tests' host: the servers of stubs/Server started in-process on MariaDB, the example's scene,
// frames stepped until a result, and the data (rows, .fac files, bundles) the scripts read.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using MySqlConnector;
using StbImageWriteSharp;
using UnityEngine;

public static class World
{
    public const int Port = 18765;
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "rcvu3d-tests-" + Environment.ProcessId);
    public static readonly string Connection = Environment.GetEnvironmentVariable("PELNERO_DB")
        ?? "Server=127.0.0.1;Port=3306;User ID=pelnero;Password=pelnero;Database=pelnero";

    static World()
    {
        // As the start does: the data host first, since RCVU3D creates its context when first touched.
        PelneRoDataContext.HOST = "127.0.0.1:" + Port;
        RCVU3D.SERVE = "http://127.0.0.1:" + Port;
        Directory.CreateDirectory(Path.Combine(Data, "face_data"));
        Directory.CreateDirectory(Path.Combine(Data, "model_libXX", "Android"));
        new Server.HttpServer(Port, Data, Connection).Start();
    }

    /// <summary>Empty tables, a new app folder and a new scene, on Android unless editor.</summary>
    public static FigureScene NewScene(bool editor = false, Action seed = null)
    {
        Engine.Reset();
        ThingsDispatcher.RemoveAll();
        ThingsDispatcher.Things.Clear();
        Sql("TRUNCATE TABLE user");
        Sql("TRUNCATE TABLE you_figure_info");
        Sql("TRUNCATE TABLE you_things");
        if (seed != null) seed();
        Application.persistentDataPath = Path.Combine(Data, "app-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        Application.isEditor = editor;
        Application.platform = editor ? RuntimePlatform.WindowsEditor : RuntimePlatform.Android;
        FigureScene scene = FigureScene.Build();
        Engine.Step();
        Run(() => !ThingsDispatcher.IsLoading);
        return scene;
    }

    /// <summary>Steps frames until the condition holds, at most the given seconds of clock time.</summary>
    public static bool Run(Func<bool> done, double seconds = 20)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!done())
        {
            if (DateTime.Now > end) return false;
            Engine.Step();
            Thread.Sleep(1);
        }
        return true;
    }

    /// <summary>Steps frames until no coroutine or Invoke is left and the app is not busy.</summary>
    public static bool Settle(FigureScene scene, double seconds = 20)
    {
        return Run(() => Engine.Running == 0 && !scene.App.isLoading && !scene.App.isCreating && !scene.App.isSaving, seconds);
    }

    public static List<string> Calls { get { return AndroidJavaObject.Calls; } }

    /// <summary>What the action wrote to the console (the scripts' Debug.Log).</summary>
    public static string Log(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter w = new StringWriter();
        Console.SetOut(w);
        try { action(); } finally { Console.SetOut(old); }
        return w.ToString();
    }

    /// <summary>A logged-in user with the given figures (facInfo names whose .fac files exist), male first.</summary>
    public static int Login(FigureScene scene, params string[] faces)
    {
        int user = User(0);
        for (int i = 0; i < faces.Length; i++)
        {
            Fac(faces[i], i == 0 ? 1 : 0);
            Figure(user, faces[i]);
        }
        scene.App.msg_login_net3d(UserJson(user, 0));
        Settle(scene);
        return user;
    }

    /// <summary>Runs SQL on pelnero with @p0, @p1 … bound to the values; returns the last insert id.</summary>
    public static int Sql(string sql, params object[] values)
    {
        return Command(sql, values, cmd => { cmd.ExecuteNonQuery(); return (int)cmd.LastInsertedId; });
    }

    public static object Scalar(string sql, params object[] values)
    {
        return Command(sql, values, cmd => cmd.ExecuteScalar());
    }

    private static T Command<T>(string sql, object[] values, Func<MySqlCommand, T> run)
    {
        using (MySqlConnection c = new MySqlConnection(Connection))
        {
            c.Open();
            MySqlCommand cmd = new MySqlCommand(sql, c);
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return run(cmd);
        }
    }

    public static int User(int figureId) { return Sql("INSERT INTO user (figureId) VALUES (@p0)", figureId); }

    public static int Figure(int userId, string facInfo, string things = "")
    {
        return Sql("INSERT INTO you_figure_info (userId, facInfo, things, isDel) VALUES (@p0, @p1, @p2, 0)", userId, facInfo, things);
    }

    public static int Thing(string type, string name, string againstBodyInfo = null, int isDel = 0)
    {
        return Sql("INSERT INTO you_things (thingsType, thingsName, thingsPreview, againstBodyInfo, thingsSex, thingsVersion, thingsCount, isDel) VALUES (@p0, @p1, '', @p2, 1, 1, 0, @p3)",
            type, name, againstBodyInfo, isDel);
    }

    public static string UserJson(int id, int figureId) { return "{\"id\":" + id + ",\"figureId\":" + figureId + "}"; }

    /// <summary>The offset a .fac made by Fac moves every head vertex by.</summary>
    public static readonly Vector3 FaceOffset = new Vector3(0, 0, 0.05f);

    /// <summary>Writes face_data/NAME.fac: one record that moves every head vertex by FaceOffset, sets uv (0.5, 0.25), with a 4x2 PNG.</summary>
    public static void Fac(string name, float sex)
    {
        MemoryStream ms = new MemoryStream();
        using (BinaryWriter w = new BinaryWriter(ms))
        {
            w.Write(sex);
            w.Write((float)FigureScene.HeadVertices.Length);
            foreach (Vector3 v in FigureScene.HeadVertices)
            {
                Vector3 end = v + FaceOffset;
                foreach (float f in new[] { v.x, v.y, v.z, end.x, end.y, end.z, 1f, 0.5f, 0.25f }) w.Write(f);
            }
            byte[] png = Png(4, 2);
            w.Write((float)png.Length);
            w.Write(png);
        }
        File.WriteAllBytes(Path.Combine(Data, "face_data", name + ".fac"), ms.ToArray());
    }

    public static byte[] Png(int width, int height)
    {
        MemoryStream ms = new MemoryStream();
        new ImageWriter().WritePng(new byte[width * height * 3], width, height, ColorComponents.RedGreenBlue, ms);
        return ms.ToArray();
    }

    /// <summary>
    /// Writes model_libXX/Android/NAME: an item mesh MESH whose vertex 0 follows the first three head
    /// positions (weights 1/3 each, intensity 1) through its bin.
    /// </summary>
    public static void Bundle(string name, string mesh)
    {
        MemoryStream bin = new MemoryStream();
        using (BinaryWriter w = new BinaryWriter(bin))
        {
            w.Write(0);
            foreach (float f in new[] { ItemVertex.x, ItemVertex.y, ItemVertex.z, 1f }) w.Write(f);
            w.Write(0);
            w.Write(1);
            w.Write(0);
            w.Write(3);
            for (int i = 0; i < 3; i++)
            {
                Vector3 r = FigureScene.HeadVertices[i];
                foreach (float f in new[] { r.x, r.y, r.z, 1f / 3 }) w.Write(f);
            }
        }
        using (FileStream fs = File.Create(Path.Combine(Data, "model_libXX", "Android", name)))
        using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
        {
            using (BinaryWriter w = new BinaryWriter(zip.CreateEntry(mesh + ".mesh").Open()))
            {
                foreach (Vector3 v in new[] { ItemVertex, new Vector3(0.2f, 1.2f, 0) })
                {
                    w.Write(v.x); w.Write(v.y); w.Write(v.z);
                }
            }
            using (Stream s = zip.CreateEntry("bin").Open()) s.Write(bin.ToArray());
        }
    }

    public static readonly Vector3 ItemVertex = new Vector3(0.05f, 1.55f, 0.01f);
}
