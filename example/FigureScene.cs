// The host's scene, built in code as the Unity scene would hold it: every object the scripts find by
// name and every inspector field they use, with blank placeholder art. The start and the tests use it.
using UnityEngine;

/// <summary>
/// Build fills these fields, so the host and the tests can reach the built objects afterwards; a
/// plain new FigureScene leaves them all null.
/// </summary>
public class FigureScene
{
    /// <summary>The placeholder head: a quad whose first and last vertex share a position (a seam).</summary>
    public static readonly Vector3[] HeadVertices =
    {
        new Vector3(0, 1.5f, 0), new Vector3(0.1f, 1.5f, 0), new Vector3(0.1f, 1.6f, 0), new Vector3(0, 1.6f, 0), new Vector3(0, 1.5f, 0),
    };

    public GameObject Root;
    public RCVU3D App;
    public GameObject Background;
    public GameObject SkipButton;
    public GameObject Camera;
    public UILabel FigureCount;
    public UIButton LeftButton;
    public UIButton RightButton;
    public UIWidget Panel;
    public GameObject MaleDNA, FemaleDNA, MaleRoot, FemaleRoot;

    /// <summary>Builds the scene inactive, sets the fields, then activates it so every Awake sees them.</summary>
    public static FigureScene Build()
    {
        FigureScene s = new FigureScene();
        s.Root = new GameObject("Scene");
        // The root stays inactive until the end of Build. Activating it any earlier would run each
        // component's Awake as it is added, before its fields below are set.
        s.Root.SetActive(false);

        Shader vertexlit = Shader.Find("VertexLit"), dissolve = Shader.Find("Dissolve"), glow = Shader.Find("Glow");

        // Each figure gets its own head material and its own body material. Within one figure,
        // body and legs share the body material.
        s.MaleDNA = Figure(s.Root, "maleDNA", new Material(vertexlit), new Material(vertexlit));
        s.FemaleDNA = Figure(s.Root, "femaleDNA", new Material(vertexlit), new Material(vertexlit));
        // The role objects carry the Animators that effect takes at male_ani and female_ani below.
        s.MaleRoot = Role(s.Root, "maleRoot");
        s.FemaleRoot = Role(s.Root, "femaleRoot");
        // These objects have no components; they exist only so they can be found by name.
        Child(s.Root, "maleLine");
        Child(s.Root, "femaleLine");
        Child(s.Root, "Things");

        s.Camera = Child(s.Root, "Camera");
        // The position is set while the root is inactive, so CameraMove's Awake records (0, 1,
        // -10) as the start position that ResetCamera returns to.
        s.Camera.transform.position = new Vector3(0, 1, -10);
        Animator cameraAni = s.Camera.AddComponent<Animator>();
        s.Camera.AddComponent<CameraMove>();

        // 2D interface
        GameObject uiRoot = Child(s.Root, "UI Root");
        uiRoot.AddComponent<UIRoot>();
        s.Panel = Child(uiRoot, "Panel").AddComponent<UIWidget>();
        // The tween fades the same Panel widget that UISystem gets as mPanel below.
        uiRoot.AddComponent<UIPlayTween>().tweenTarget = s.Panel.gameObject;
        s.Background = Child(uiRoot, "Background");
        s.SkipButton = Child(uiRoot, "Skip");
        s.SkipButton.AddComponent<UIButton>();
        // The skip button starts inactive; the host's skip input clicks it only once it is active
        // in the hierarchy.
        s.SkipButton.SetActive(false);
        s.FigureCount = Child(uiRoot, "FigureCount").AddComponent<UILabel>();
        s.LeftButton = Child(uiRoot, "Left").AddComponent<UIButton>();
        s.RightButton = Child(uiRoot, "Right").AddComponent<UIButton>();
        UISystem ui = Child(s.Root, "UISystem").AddComponent<UISystem>();
        ui.background = s.Background;
        ui.mPanel = s.Panel;
        ui.skipButton = s.SkipButton;

        DNA dna = Child(s.Root, "DNA").AddComponent<DNA>();
        dna.maleDNA = s.MaleDNA;
        dna.femaleDNA = s.FemaleDNA;
        dna.maleRoot = s.MaleRoot;
        dna.femaleRoot = s.FemaleRoot;

        effect ef = Child(s.Root, "effect").AddComponent<effect>();
        ef.Vertexlit = vertexlit;
        ef.Dissolce = dissolve;
        ef.Glow = glow;
        // These are the very material objects on the figures' head and body renderers, so changes
        // effect makes to them show on the figures. The four L materials made below are separate
        // new materials.
        ef.mat_mHead = Head(s.MaleDNA).sharedMaterial;
        ef.mat_mBody = s.MaleDNA.transform.FindChild("body").GetComponent<SkinnedMeshRenderer>().sharedMaterial;
        ef.mat_fHead = Head(s.FemaleDNA).sharedMaterial;
        ef.mat_fBody = s.FemaleDNA.transform.FindChild("body").GetComponent<SkinnedMeshRenderer>().sharedMaterial;
        ef.mat_mHeadL = new Material(vertexlit);
        ef.mat_mBodyL = new Material(vertexlit);
        ef.mat_fHeadL = new Material(vertexlit);
        ef.mat_fBodyL = new Material(vertexlit);
        // Chained assignment: all six male texture fields share one 1x1 texture, and all six
        // female fields share another.
        ef.tex_mHead = ef.tex_mHeadL = ef.tex_mHeadWB = ef.tex_mBody = ef.tex_mBodyL = ef.tex_mBodyWB = new Texture2D(1, 1);
        ef.tex_fHead = ef.tex_fHeadL = ef.tex_fHeadWB = ef.tex_fBody = ef.tex_fBodyL = ef.tex_fBodyWB = new Texture2D(1, 1);
        ef.barrier = Child(s.Root, "barrier");
        ef.male_ani = new Animator[] { s.MaleRoot.GetComponent<Animator>() };
        ef.female_ani = new Animator[] { s.FemaleRoot.GetComponent<Animator>() };
        ef.camera_ani = cameraAni;

        GameObject main = Child(s.Root, "RCVU3D");
        Child(s.Root, "ThingsDispatcher").AddComponent<ThingsDispatcher>();
        s.App = main.AddComponent<RCVU3D>();
        s.App.ef = ef;
        s.App.figureCount = s.FigureCount;
        s.App.lbtn = s.LeftButton;
        s.App.rbtn = s.RightButton;
        // EventDelegate looks the method up by name when the button is clicked. If the name
        // matches no method, GetMethod gives null and the click throws. The left button is wired
        // to the forward handler and the right button to the backward one.
        s.LeftButton.onClick.Add(new EventDelegate(s.App, "OnClickForwardBtn"));
        s.RightButton.onClick.Add(new EventDelegate(s.App, "OnClickBackwardBtn"));

        // Activation runs the Awake calls that were held back, now with every field set.
        s.Root.SetActive(true);
        return s;
    }

    /// <summary>
    /// Throws if the figure has no child named head, because FindChild then gives null.
    /// </summary>
    public static SkinnedMeshRenderer Head(GameObject figure)
    {
        return figure.transform.FindChild("head").GetComponent<SkinnedMeshRenderer>();
    }

    /// <summary>
    /// Children of the root stay inactive in the hierarchy until the root is activated.
    /// </summary>
    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>A figure's parts: the head (with uv) and body parts beside it.</summary>
    private static GameObject Figure(GameObject parent, string name, Material head, Material body)
    {
        GameObject figure = Child(parent, name);
        Part(figure, "head", head, HeadVertices);
        Part(figure, "body", body, new[] { new Vector3(0, 0.8f, 0), new Vector3(0.3f, 0.8f, 0), new Vector3(0.3f, 1.4f, 0) });
        Part(figure, "legs", body, new[] { new Vector3(0, 0, 0), new Vector3(0.3f, 0, 0), new Vector3(0.3f, 0.8f, 0) });
        return figure;
    }

    private static void Part(GameObject figure, string name, Material material, Vector3[] vertices)
    {
        // Every part gets the single triangle 0, 1, 2, so a part needs at least three vertices;
        // the body and legs have exactly three.
        Mesh mesh = new Mesh() { name = name, vertices = vertices, uv = new Vector2[vertices.Length], triangles = new[] { 0, 1, 2 } };
        SkinnedMeshRenderer smr = Child(figure, name).AddComponent<SkinnedMeshRenderer>();
        smr.sharedMesh = mesh;
        smr.sharedMaterial = material;
    }

    private static GameObject Role(GameObject parent, string name)
    {
        GameObject role = Child(parent, name);
        // The role's renderer has no mesh and is disabled; SkinnedMeshCombiner skips renderers
        // whose sharedMesh is null.
        role.AddComponent<SkinnedMeshRenderer>().enabled = false;
        role.AddComponent<Animator>();
        return role;
    }
}
