// The app's tasks, driven as the app and the user drive them: messages and input into the
// example's scene, the servers of stubs/Server on MariaDB behind it.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void LoginLoadsTheCurrentFigureAndItsThings()
    {
        int hat = 0;
        // The hat row is created in the setup callback, so its generated id is captured here and
        // used in the figure's things list and in the asserted figureLoadEnd payload.
        FigureScene scene = World.NewScene(false, () => hat = World.Thing("hat", "hat.zip"));
        // Both faces get their data before login. The asserts below pair face1 and its second
        // argument 1 with "sex":1 and the male root.
        World.Fac("face1", 1);
        World.Fac("face2", 0);
        World.Bundle("hat.zip", "hat");
        int user = World.User(0);
        // The current figure wears the hat: its things column is the hat id as text. The second
        // figure wears nothing.
        World.Figure(user, "face1", hat.ToString());
        World.Figure(user, "face2");

        // The login names figureId 99, which matches no figure. The asserts check that the app
        // falls back to the first of the user's two figures and stores that id.
        scene.App.msg_login_net3d(World.UserJson(user, 99));
        Assert.True(World.Settle(scene));

        // Traced here: 99 does not exist, so figureId is rewritten to 1, the first figure's id in
        // the fresh database.
        Assert.Equal(1, World.Scalar("SELECT figureId FROM user WHERE id = @p0", user));
        Mesh head = FigureScene.Head(scene.MaleDNA).sharedMesh;
        // The downloaded face is applied by shifting the head's vertices by World.FaceOffset.
        // Vertex 4 of the result is expected at HeadVertices[0] plus that offset.
        Assert.Equal(FigureScene.HeadVertices[0] + World.FaceOffset, head.vertices[4]);
        Assert.Equal(new Vector2(0.5f, 0.25f), head.uv[0]);
        Assert.True(scene.MaleRoot.GetComponent<SkinnedMeshRenderer>().enabled);
        // The things array lists the hat id in the first slot and 0 in the second, which is empty.
        Assert.Contains("figureLoadEnd {\"sex\":1,\"things\":[" + hat + ",0]}", World.Calls);
        Assert.Contains("updateCheckFigure 1/2", World.Calls);
        Assert.Equal("1/2", scene.FigureCount.text);
        // Only the hat is instantiated under the Things object, so there is exactly one child.
        Assert.Equal(1, GameObject.Find("Things").transform.childCount);
    }
}

public class FigureTests
{
    [Fact]
    public void LoginWithoutFiguresAsksForANewOneOrRepairsFigureId()
    {
        FigureScene scene = World.NewScene();
        int user = World.User(7);
        // The user's stored figureId is 7 but the user has no figures. The login resets it to 0
        // and asks for a new figure.
        scene.App.msg_login_net3d(World.UserJson(user, 7));
        Assert.True(World.Settle(scene));
        Assert.Equal(0, World.Scalar("SELECT figureId FROM user WHERE id = @p0", user));
        Assert.Contains("changeAddNewPeopleCamera", World.Calls);

        scene = World.NewScene();
        // The second case starts from figureId 0. It also goes to the main style room and shows an
        // empty counter.
        user = World.User(0);
        scene.App.msg_login_net3d(World.UserJson(user, 0));
        Assert.True(World.Settle(scene));
        Assert.Contains("changeAddNewPeopleCamera", World.Calls);
        Assert.Contains("styleRoomGoMain", World.Calls);
        Assert.Equal("0/0", scene.FigureCount.text);

        // A face that can't be downloaded ends the login with the loading hidden and touch back on.
        scene = World.NewScene();
        user = World.User(0);
        // "nowhere" has no face data (no World.Fac call), so downloading the face fails.
        World.Figure(user, "nowhere");
        scene.App.msg_login_net3d(World.UserJson(user, 0));
        Assert.True(World.Settle(scene));
        // The last outside call must be hiding the loading, tagged with the message that started
        // it. Nothing else may follow the failed load.
        Assert.Equal("u3dShowLoading False msg_login_net3d", World.Calls.Last());
        Assert.True(UISystem.AllowSingleClick);
    }

    [Fact]
    public void CreateRunsTheBirthEffectAndStoresTheFigure()
    {
        FigureScene scene = World.NewScene();
        int user = World.Login(scene);
        World.Fac("born", 1);
        // The face name is the file name without ".jpg"; the stored facInfo is checked as 'born'
        // below.
        scene.App.msg_create_3d("ok born.jpg");
        // The skip button is shown only while the birth effect runs. It is hidden again once the
        // effect ends.
        Assert.True(scene.SkipButton.activeInHierarchy);
        // World.Run steps frames until the camera control turns off, which happens while the
        // effect plays.
        Assert.True(World.Run(() => !scene.Camera.GetComponent<CameraMove>().enabled));
        Assert.True(World.Settle(scene, 60));

        Material head = FigureScene.Head(scene.MaleDNA).sharedMaterial;
        // After the effect the head material is on the VertexLit shader and the temporary maleLine
        // object is gone.
        Assert.Equal("VertexLit", head.shader.name);
        Assert.Null(GameObject.Find("maleLine"));
        Assert.True(scene.Camera.GetComponent<CameraMove>().enabled);
        Assert.False(scene.SkipButton.activeInHierarchy);
        // The new figure's id must become the user's current figureId.
        int id = (int)World.Scalar("SELECT id FROM you_figure_info WHERE userId = @p0 AND facInfo = 'born'", user);
        Assert.Equal(id, World.Scalar("SELECT figureId FROM user WHERE id = @p0", user));
        Assert.Contains("figureLoadEnd {\"sex\":1,\"things\":[0,0]}", World.Calls);
        Assert.Equal("1/1", scene.FigureCount.text);

        // A face that can't be downloaded stores no figure and shows the current one again.
        scene.App.msg_create_3d("ok nowhere.jpg");
        Assert.True(World.Settle(scene));
        // A failed create leaves no row, the counter stays at 1/1 and touch is allowed again.
        Assert.Equal(0L, World.Scalar("SELECT COUNT(*) FROM you_figure_info WHERE facInfo = 'nowhere'"));
        Assert.True(scene.MaleRoot.GetComponent<SkinnedMeshRenderer>().enabled);
        Assert.False(scene.SkipButton.activeInHierarchy);
        Assert.True(UISystem.AllowSingleClick);
        Assert.Equal("1/1", scene.FigureCount.text);
    }

    [Fact]
    public void SkipCutsTheBirthEffectShort()
    {
        FigureScene scene = World.NewScene();
        World.Login(scene);
        // The second argument 0 pairs with the female root that is checked as enabled after
        // skipping.
        World.Fac("born", 0);
        scene.App.msg_create_3d("ok born.jpg");
        Assert.True(World.Run(() => !scene.Camera.GetComponent<CameraMove>().enabled));
        // The button's OnClick handler is reached through SendMessage, as the UI would call it.
        scene.SkipButton.SendMessage("OnClick");
        // The frame count is taken at the click so the remaining effect can be measured. It must
        // finish in under 100 frames.
        int frames = Time.frameCount;
        Assert.True(World.Settle(scene));
        Assert.True(Time.frameCount - frames < 100);
        Assert.True(scene.Camera.GetComponent<CameraMove>().enabled);
        Assert.True(scene.FemaleRoot.GetComponent<SkinnedMeshRenderer>().enabled);
    }

    [Fact]
    public void SwitchMovesBetweenFiguresAndStopsAtTheEnds()
    {
        FigureScene scene = World.NewScene();
        // The user gets two figures, "first" and "second", and starts on the first.
        int user = World.Login(scene, "first", "second");
        // Argument "1" steps back. At the first figure it stays at 1/2 instead of wrapping.
        scene.App.msg_switch_role_3d("1");
        Assert.Equal("1/2", scene.FigureCount.text);

        // Argument "0" steps forward to the second figure. The counter, the enabled female root
        // and the stored figureId 2 all follow.
        scene.App.msg_switch_role_3d("0");
        Assert.True(World.Settle(scene));
        Assert.Equal("2/2", scene.FigureCount.text);
        Assert.True(scene.FemaleRoot.GetComponent<SkinnedMeshRenderer>().enabled);
        Assert.False(scene.MaleRoot.GetComponent<SkinnedMeshRenderer>().enabled);
        Assert.Equal(2, World.Scalar("SELECT figureId FROM user WHERE id = @p0", user));

        // At the last figure a forward step changes nothing, so the counter stays at 2/2.
        scene.App.msg_switch_role_3d("0");
        Assert.Equal("2/2", scene.FigureCount.text);
        scene.App.msg_switch_role_3d("1");
        Assert.True(World.Settle(scene));
        Assert.Equal("1/2", scene.FigureCount.text);
        Assert.Equal(1, World.Scalar("SELECT figureId FROM user WHERE id = @p0", user));

        // A figure whose face can't be downloaded ends the switch with the loading hidden.
        World.Figure(user, "nowhere");
        scene.App.msg_quit_and_login_3d(World.UserJson(user, 1));
        Assert.True(World.Settle(scene));
        // Two forward steps reach figure 3. Its failed face load must end with the loading hidden,
        // while the counter still reads 3/3.
        scene.App.msg_switch_role_3d("0");
        scene.App.msg_switch_role_3d("0");
        Assert.Equal("u3dShowLoading False msg_switch_role_3d", World.Calls.Last());
        Assert.Equal("3/3", scene.FigureCount.text);
    }

    [Fact]
    public void DeleteLoadsTheNeighbourThenClearsTheScene()
    {
        FigureScene scene = World.NewScene();
        int user = World.Login(scene, "first", "second");
        // The current figure (the first) is deleted. The neighbour "second" is loaded and becomes
        // the stored figureId.
        scene.App.msg_delete_3d("delete");
        Assert.True(World.Settle(scene));
        Assert.Equal("1/1", scene.FigureCount.text);
        Assert.Equal(2, World.Scalar("SELECT figureId FROM user WHERE id = @p0", user));
        Assert.Equal(1L, World.Scalar("SELECT COUNT(*) FROM you_figure_info"));
        Assert.True(scene.FemaleRoot.GetComponent<SkinnedMeshRenderer>().enabled);

        // Deleting the only figure left empties the table, resets figureId to 0, hides the model
        // and asks for a new figure.
        scene.App.msg_delete_3d("delete");
        Assert.True(World.Settle(scene));
        Assert.Equal("0/0", scene.FigureCount.text);
        Assert.Equal(0, World.Scalar("SELECT figureId FROM user WHERE id = @p0", user));
        Assert.Equal(0L, World.Scalar("SELECT COUNT(*) FROM you_figure_info"));
        Assert.False(scene.FemaleRoot.GetComponent<SkinnedMeshRenderer>().enabled);
        Assert.Contains("changeAddNewPeopleCamera", World.Calls);
    }
}

public class ThingsAndInterfaceTests
{
    /// <summary>
    /// Builds the you_things JSON that msg_add_things_3d takes. Version 1 and sex 1 are fixed;
    /// againstBodyInfo is null unless it is given.
    /// </summary>
    private static string Json(int id, string type, string name, string againstBodyInfo = null)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(new pelnero.you_things()
        {
            id = id, thingsType = type, thingsName = name, thingsPreview = "", againstBodyInfo = againstBodyInfo, thingsSex = 1, thingsVersion = 1
        });
    }

    /// <summary>
    /// The "Things" object is looked up on each use, so it always reflects the current scene.
    /// </summary>
    private static Transform Things { get { return GameObject.Find("Things").transform; } }

    [Fact]
    public void WearFitsTheItemToTheFaceChangesRemovesAndSaves()
    {
        FigureScene scene = World.NewScene();
        int user = World.Login(scene, "face");
        World.Bundle("shirt.zip", "shirt");
        World.Bundle("coat.zip", "coat");

        // The shirt has againstBodyInfo "body". Its mesh is shifted by the face offset like the
        // head, and its id is saved as the figure's things.
        scene.App.msg_add_things_3d(Json(11, "cloth", "shirt.zip", "body"));
        Assert.True(World.Settle(scene));
        Mesh item = Things.GetChild(0).GetComponent<SkinnedMeshRenderer>().sharedMesh;
        Assert.Equal(World.ItemVertex + World.FaceOffset, item.vertices[0]);
        // head 5 + legs 3 + item 2: the body is left out.
        Assert.Equal(10, scene.MaleRoot.GetComponent<SkinnedMeshRenderer>().sharedMesh.vertexCount);
        Assert.Equal("11", World.Scalar("SELECT things FROM you_figure_info WHERE userId = @p0", user));

        // The coat is also of type cloth, so it replaces the shirt instead of being added next to
        // it.
        scene.App.msg_add_things_3d(Json(12, "cloth", "coat.zip"));
        Assert.True(World.Settle(scene));
        Assert.Equal(1, Things.childCount);
        Assert.Equal("coat(Clone)", Things.GetChild(0).name);
        Assert.Equal(13, scene.MaleRoot.GetComponent<SkinnedMeshRenderer>().sharedMesh.vertexCount);

        // The cached bundle serves the same id again, which takes the item off.
        File.Delete(Path.Combine(World.Data, "model_libXX", "Android", "coat.zip"));
        scene.App.msg_add_things_3d(Json(12, "cloth", "coat.zip"));
        Assert.True(World.Settle(scene));
        Assert.Equal(0, Things.childCount);
        Assert.Equal("", World.Scalar("SELECT things FROM you_figure_info WHERE userId = @p0", user));
    }

    [Fact]
    public void WearRefusesANameLeavingItsFolderAndEndsOnAMissingBundle()
    {
        FigureScene scene = World.NewScene();
        World.Login(scene, "face");
        // A name with ".." is logged as invalid. Loading must not start, and no file may be
        // written outside THDIR.
        string log = World.Log(() => scene.App.msg_add_things_3d(Json(13, "hat", "../../escape.zip")));
        Assert.Contains("invalid things name", log);
        Assert.False(scene.App.isLoading);
        Assert.False(File.Exists(Path.Combine(ThingsDispatcher.THDIR, "escape.zip")));

        scene.App.msg_add_things_3d(Json(14, "hat", "missing.zip"));
        Assert.True(World.Settle(scene));
        Assert.Equal(0, Things.childCount);
        // A missing bundle writes nothing under THDIR/id/version/name (14/1 here) and ends with
        // the loading hidden.
        Assert.False(File.Exists(Path.Combine(ThingsDispatcher.THDIR, "14", "1", "missing.zip")));
        Assert.Equal("u3dShowLoading False msg_add_things_3d", World.Calls.Last());
    }

    [Fact]
    public void SaveWritesAJpegOfTheScreenAndSharesIt()
    {
        FigureScene scene = World.NewScene();
        World.Login(scene, "face");
        string folder = Path.Combine(Application.persistentDataPath, "shots");
        Directory.CreateDirectory(folder);
        // The argument is the target folder. The shot file name starts with the current figure's
        // face name, "face_".
        scene.App.msg_save_3d(folder);
        Assert.True(World.Settle(scene));
        string shot = Directory.GetFiles(folder).Single();
        Assert.StartsWith("face_", Path.GetFileName(shot));
        StbImageSharp.ImageInfo info = StbImageSharp.ImageInfo.FromStream(File.OpenRead(shot)).Value;
        // The JPEG must have the full screen's width and height, and its path is passed to
        // shareImage.
        Assert.Equal(Screen.width, info.Width);
        Assert.Equal(Screen.height, info.Height);
        Assert.Contains("shareImage " + shot, World.Calls);

        // The argument "ios" writes a fixed ios_preview.jpg in persistentDataPath instead.
        scene.App.msg_save_3d("ios");
        Assert.True(World.Settle(scene));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "ios_preview.jpg")));
    }

    [Fact]
    public void QuitClearsTheUserAndQuitAndLoginSwitchesUsers()
    {
        FigureScene scene = World.NewScene();
        World.Login(scene, "face");
        // Quitting clears the logged-in state and hides the model without loading another user.
        scene.App.msg_quit_3d("ok");
        Assert.False(scene.App.isLogined);
        Assert.False(scene.MaleRoot.GetComponent<SkinnedMeshRenderer>().enabled);

        int other = World.User(0);
        World.Fac("other", 0);
        World.Figure(other, "other");
        // The other user's figure has face data whose second argument is 0, so the female root is
        // shown after the switch.
        scene.App.msg_quit_and_login_3d(World.UserJson(other, 0));
        Assert.True(World.Settle(scene));
        Assert.True(scene.App.isLogined);
        Assert.True(scene.FemaleRoot.GetComponent<SkinnedMeshRenderer>().enabled);

        // The flag is set false first so that msg_hide_title_end is seen to set it back to true.
        UISystem.CanAndroidHidePanel = false;
        string log = World.Log(() =>
        {
            scene.App.msg_hide_title_end("end");
            scene.App.msg_voice_start("v1");
            scene.App.msg_voice_ready("v2");
            scene.App.msg_voice_end("v3");
            scene.App.msg_switch_room_3d("room");
        });
        Assert.True(UISystem.CanAndroidHidePanel);
        foreach (string word in new[] { "android only:end", "v1", "v2", "v3", "room" }) Assert.Contains(word, log);
    }

    [Fact]
    public void CatalogueHoldsTheItemsNotDeleted()
    {
        int kept = 0;
        // The second thing passes 1 as a fourth argument. Only the first one must reach the
        // catalogue, which then reports initialReady.
        World.NewScene(false, () =>
        {
            kept = World.Thing("hat", "hat.zip");
            World.Thing("hat", "old.zip", null, 1);
        });
        Assert.Equal(kept, ThingsDispatcher.Things.Single().id);
        Assert.Contains("initialReady", World.Calls);
    }

    [Fact]
    public void TouchReportsSingleDoubleAndDragOnlyWhileAllowed()
    {
        FigureScene scene = World.NewScene();
        System.Collections.Generic.List<UIEvent> events = new System.Collections.Generic.List<UIEvent>();
        // Every UI event goes into a list so the order can be checked. The handler is cleared at
        // the end.
        UISystem.UISystemEvent = e => events.Add(e);
        // With touch not yet active, neither the click nor the drag is reported.
        scene.Background.SendMessage("OnClick");
        scene.Background.SendMessage("OnDrag", Vector2.zero);
        Assert.True(World.Settle(scene));
        Assert.Empty(events);

        UISystem.TouchEventActived = true;
        scene.Background.SendMessage("OnClick");
        // Settling after a lone click lets it be reported as a single click before the next two
        // clicks arrive.
        Assert.True(World.Settle(scene));
        scene.Background.SendMessage("OnClick");
        scene.Background.SendMessage("OnClick");
        scene.Background.SendMessage("OnDrag", Vector2.zero);
        Assert.True(World.Settle(scene));
        // The two quick clicks form one double click, and it is reported after the drag that was
        // sent later.
        Assert.Equal(new[] { UIEvent.SingleClick, UIEvent.Drag, UIEvent.DoubleClick }, events);
        UISystem.UISystemEvent = null;
    }

    [Fact]
    public void LoadTexSetsTheImageOrReportsFailure()
    {
        FigureScene scene = World.NewScene();
        Directory.CreateDirectory(Path.Combine(World.Data, "images"));
        // A 4 by 2 PNG is served under images. A missing second image checks the failure callback.
        File.WriteAllBytes(Path.Combine(World.Data, "images", "p.png"), World.Png(4, 2));
        UITexture tex = scene.Panel.gameObject.AddComponent<UITexture>();
        bool? ok = null, missing = null;
        // Both loads run at once. The callbacks receive true or false, and World.Run waits until
        // both have answered.
        scene.App.StartCoroutine(UISystem.LoadTex(RCVU3D.SERVE + "/public/picprocess/images/p.png", tex, p => ok = p));
        scene.App.StartCoroutine(UISystem.LoadTex(RCVU3D.SERVE + "/public/picprocess/images/none.png", tex, p => missing = p));
        Assert.True(World.Run(() => ok != null && missing != null));
        Assert.True(ok);
        Assert.False(missing);
        Assert.Equal(4, tex.mainTexture.width);
    }
}

public class EditorPanelTests
{
    /// <summary>
    /// Types the optional text into the panel's field, clicks the labelled button and steps one
    /// frame. It then waits for the app to settle.
    /// </summary>
    private static void Click(FigureScene scene, string label, string text = null)
    {
        if (text != null) GUILayout.Type(text);
        GUILayout.Click(label);
        Engine.Step();
        Assert.True(World.Settle(scene, 60));
    }

    [Fact]
    public void PanelLogsInCreatesWearsSavesDeletesAndHides()
    {
        FigureScene scene = World.NewScene(true, () =>
        {
            // User 4 is inserted directly with figureId 0. The setup also gives it a figure and a
            // cloth item for the legs.
            World.Sql("INSERT INTO user (id, figureId) VALUES (@p0, 0)", 4);
            World.Figure(4, "face");
            World.Thing("cloth", "shirt.zip", "legs");
        });
        World.Fac("face", 1);
        World.Fac("female", 0);
        Directory.CreateDirectory(Path.Combine(World.Data, "model_libXX", "Window"));
        World.Bundle("shirt.zip", "shirt");
        // The shirt bundle is copied into the Window folder as well as Android, so the panel's
        // wear step can find it.
        File.Copy(Path.Combine(World.Data, "model_libXX", "Android", "shirt.zip"), Path.Combine(World.Data, "model_libXX", "Window", "shirt.zip"), true);
        Directory.CreateDirectory(Path.Combine(World.Data, "photos"));
        File.WriteAllBytes(Path.Combine(World.Data, "photos", "me.jpg"), World.Png(2, 2));
        // The photo is a 2 by 2 PNG served from the stub's photos folder and typed into the create
        // field.
        string photo = RCVU3D.SERVE + "/public/picprocess/photos/me.jpg";

        Click(scene, "登录");
        Assert.Equal("1/1", scene.FigureCount.text);

        Click(scene, "生成", photo);
        Assert.Equal("2/2", scene.FigureCount.text);
        // The created face name starts with the user id and an underscore. The underscore is
        // escaped in LIKE so it matches literally.
        Assert.Equal(4, World.Scalar("SELECT userId FROM you_figure_info WHERE facInfo LIKE '4\\_%'"));
        Assert.True(scene.FemaleRoot.GetComponent<SkinnedMeshRenderer>().enabled);

        Click(scene, "穿衣服");
        Assert.Equal(1, GameObject.Find("Things").transform.childCount);

        Click(scene, "带头发");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "ios_preview.jpg")));

        Click(scene, "删除");
        Assert.Equal("1/1", scene.FigureCount.text);
        Assert.Equal(1L, World.Scalar("SELECT COUNT(*) FROM you_figure_info"));

        // With female.fac removed, the next create cannot parse the server's face data and logs
        // the error.
        File.Delete(Path.Combine(World.Data, "face_data", "female.fac"));
        string log = World.Log(() => Click(scene, "生成", photo));
        Assert.Contains("server parse end error", log);

        // After the panel is hidden, the delete click has no effect, so the one figure remains.
        Click(scene, "隐藏");
        Click(scene, "删除");
        Assert.Equal(1L, World.Scalar("SELECT COUNT(*) FROM you_figure_info"));
    }
}
