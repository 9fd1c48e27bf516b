// One short test a job of the app, driven as the app and the user drive it: messages and input into the
// example's scene, the servers of stubs/Server on MariaDB behind it.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void LoginLoadsTheCurrentFigureAndItsThings()
    {
        FigureScene scene = World.NewScene();
        World.Fac("face1", 1);
        World.Fac("face2", 0);
        World.Bundle("hat.zip", "hat");
        int hat = World.Thing("hat", "hat.zip");
        int user = World.User(0);
        World.Figure(user, "face1", hat.ToString());
        World.Figure(user, "face2");

        scene.App.msg_login_net3d(World.UserJson(user, 99));
        Assert.True(World.Settle(scene));

        Assert.Equal(1, World.Scalar("SELECT figureId FROM user WHERE id = @p0", user));
        Mesh head = FigureScene.Head(scene.MaleDNA).sharedMesh;
        Assert.Equal(FigureScene.HeadVertices[0] + World.FaceOffset, head.vertices[4]);
        Assert.Equal(new Vector2(0.5f, 0.25f), head.uv[0]);
        Assert.True(scene.MaleRoot.GetComponent<SkinnedMeshRenderer>().enabled);
        Assert.Contains("figureLoadEnd {\"sex\":1,\"things\":[" + hat + ",0]}", World.Calls);
        Assert.Contains("updateCheckFigure 1/2", World.Calls);
        Assert.Equal("1/2", scene.FigureCount.text);
        Assert.Equal(1, GameObject.Find("Things").transform.childCount);
    }
}
