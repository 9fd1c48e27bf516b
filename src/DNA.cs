/*
 * Loads a binary face file and applies it to one of two prepared character models. Each record
 * picks the male or female model by a sex value, moves head vertices and can replace their UVs,
 * swaps in a new head texture, merges the head into the model root's skinned renderer, then shows
 * that root and hides the other. One instance registers itself in Awake and every static member
 * goes through it, so Awake must run before Revert or any accessor. Revert wraps parsing with
 * begin and end callbacks, cache clearing and hiding both models.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;

public class DNA : MonoBehaviour {
    private enum Role {
        Female,
        Male,
        None
    };
    /// <summary>
    /// Set in Awake; every static member dereferences it, so calling one before Awake throws a
    /// NullReferenceException.
    /// </summary>
    private static DNA scope = null;

    public GameObject maleDNA;
    public GameObject femaleDNA;
    public GameObject maleRoot;
    public GameObject femaleRoot;
    /// <summary>
    /// Sex value of the last record read; it is also cast to Role to choose which root is shown.
    /// </summary>
    private float currentSex;
    private Texture2D currentTex;
    private GameObject currentGo;
    private GameObject currentDNA;
    /// <summary>
    /// Maps each start position read from the file to its end position, across all records of one
    /// file; cleared at the start of each parse and exposed through ModifyVertices.
    /// </summary>
    private Dictionary<Vector3, Vector3> modifyVertices = new Dictionary<Vector3, Vector3>();
    /// <summary>
    /// Position-to-index tables for each model's head mesh. Each stays empty until the first record
    /// of that sex, then is reused, so its keys stay the positions the mesh had when first indexed.
    /// </summary>
    private Dictionary<Vector3, List<int>> MaleVertices = new Dictionary<Vector3, List<int>>();
    private Dictionary<Vector3, List<int>> FemaleVertices = new Dictionary<Vector3, List<int>>();

    public delegate void OnRevertBeginDelegate();
    public delegate void OnRevertEndDelegate();

	void Awake () {
        scope = this;
	}

	void Start () {
	    
	}

    void Update () {
	    
	}
    
    void revert(string facFile, OnRevertBeginDelegate OnBegin, OnRevertEndDelegate OnEnd)
    {
        if (OnBegin != null)
        {
            OnBegin();
        }

        clearCache();//clear cache
        // Both models are hidden first, so a file that fails before its first record shows neither.
        displayRole(Role.None);//hide 
        // Any exception from parsing, such as a missing file or head, is only logged. OnEnd still
        // runs, so the callbacks alone don't tell success from failure.
        try
        {
            parseFac(facFile);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }

        if (OnEnd != null)
        {
            OnEnd();
        }
    }

    /// <summary>
    /// Reads records until the end of the stream. Each record is a float sex, a float entry count,
    /// that many entries of nine floats (start xyz, end xyz, UV flag, U, V), a float image byte
    /// length and the image bytes. Counts are floats truncated to int, so a count of 2 is followed
    /// by 72 bytes of entries.
    /// </summary>
    void parseFac(string facFile)
    {
        if (!File.Exists(facFile))
        {
            throw new ArgumentException("can't find fac with path:" + facFile);
        }

        modifyVertices.Clear();

        using (FileStream fs = new FileStream(facFile, FileMode.Open))
        {
            using (BinaryReader fsr = new BinaryReader(fs))
            {
                //start
                while (fsr.BaseStream.Position < fsr.BaseStream.Length)
                {
                    //gain part components
                    currentSex = fsr.ReadSingle();

                    Mesh mesh;
                    Material mat;
                    Dictionary<Vector3, List<int>> VertexesBuf;
                    // Exact float comparison: only a stored 1 picks the male model, any other
                    // value the female one.
                    if (currentSex == 1)
                    {
                        // The table is built only while empty, so later records of this sex use
                        // the overload that skips the full vertex scan.
                        if (MaleVertices.Count == 0)
                        {
                            gainPart(maleDNA, out mesh, out mat, out MaleVertices);
                        }
                        else
                        {
                            gainPart(maleDNA, out mesh, out mat);
                        }
                        currentGo = maleRoot;
                        currentDNA = maleDNA;
                        VertexesBuf = MaleVertices;
                    }
                    else
                    {
                        if (FemaleVertices.Count == 0)
                        {
                            gainPart(femaleDNA, out mesh, out mat, out FemaleVertices);
                        }
                        else
                        {
                            gainPart(femaleDNA, out mesh, out mat);
                        }
                        currentGo = femaleRoot;
                        currentDNA = femaleDNA;
                        VertexesBuf = FemaleVertices;
                    }

                    // Copies are edited and then assigned back whole, since changing elements of
                    // the returned arrays alone does not change the mesh.
                    Vector3[] vertices_tmp = mesh.vertices;
                    Vector2[] uv_tmp = mesh.uv;
                    byte[] imgBuf = null;

                    //modify head vertices
                    float vertexCnt = fsr.ReadSingle();
                    for (int i = 0; i < (int)vertexCnt; ++i)
                    {
                        Vector3 tmpStart, tmpEnd;
                        tmpStart.x = fsr.ReadSingle();
                        tmpStart.y = fsr.ReadSingle();
                        tmpStart.z = fsr.ReadSingle();
                        tmpEnd.x = fsr.ReadSingle();
                        tmpEnd.y = fsr.ReadSingle();
                        tmpEnd.z = fsr.ReadSingle();

                        // A later entry with the same start position overwrites the earlier end
                        // position.
                        modifyVertices[tmpStart] = tmpEnd;

                        float uvflag = fsr.ReadSingle();
                        float uvU = fsr.ReadSingle();
                        float uvV = fsr.ReadSingle();

                        List<int> indexBuf;
                        // Start positions must equal a table key exactly. A start with no match is
                        // still recorded above but moves nothing. Where the mesh repeats a
                        // position, all its indices move together.
                        if (VertexesBuf.TryGetValue(tmpStart, out indexBuf))
                        {
                            indexBuf.ForEach(p => {
                                vertices_tmp[p] = tmpEnd;
                                // Only a flag of exactly 1 replaces the UV; U and V are read
                                // either way to keep the stream aligned.
                                if (uvflag == 1)
                                {
                                    uv_tmp[p] = new Vector2(uvU, uvV);
                                }
                            });
                        }
                    }

                    //gain image
                    float imgLen = fsr.ReadSingle();
                    imgBuf = fsr.ReadBytes((int)imgLen);

                    // These writes go to the shared mesh and material, so every renderer using
                    // them sees the change.
                    mesh.vertices = vertices_tmp;
                    mesh.uv = uv_tmp;

                    // LoadImage resizes the 1x1 placeholder to the decoded image's size.
                    Texture2D tex = new Texture2D(1, 1);
                    tex.LoadImage(imgBuf);
                    mat.SetTexture("_Texture", tex);

                    // Kept for CurrentTex; the edited head is then combined into the root's
                    // renderer and that root shown.
                    currentTex = tex;

                    //Combine
                    SkinnedMeshCombiner.CombineMeshes(currentGo.GetComponent<SkinnedMeshRenderer>(), null, new GameObject[] { currentDNA });

                    //display
                    displayRole((Role)currentSex);
                }
            }
        }
    }

    //clear garbage and cache
    void clearCache()
    {
        // Requests collection and the unloading of assets nothing refers to, such as textures from
        // an earlier load.
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    //return the parts that will be changed
    void gainPart(GameObject role, out Mesh mesh, out Material mat)
    {
        // Only direct children named head, then tou, are searched; the found child must carry a
        // SkinnedMeshRenderer.
        Transform child = role.transform.FindChild("head");
        child = child != null ? child : role.transform.FindChild("tou");
        if (null == child)
        {
            throw new ArgumentException("Can't find head with " + role.name + " ,please rename the head with \"head\" or \"tou\"!");
        }
        mesh = child.GetComponent<SkinnedMeshRenderer>().sharedMesh;
        mat = child.GetComponent<SkinnedMeshRenderer>().sharedMaterial;
    }

    ///<summary>
    ///return the parts that will be changed, and make the index of vertex  on the mesh for search quickly.
    ///</summary>
    private void gainPart(GameObject role, out Mesh mesh, out Material mat, out Dictionary<Vector3, List<int>> Vertices)
    {
        Transform child = role.transform.FindChild("head");
        child = child != null ? child : role.transform.FindChild("tou");
        if (null == child)
        {
            throw new ArgumentException("Can't find head with " + role.name + " ,please rename the head with \"head\" or \"tou\"!");
        }
        mesh = child.GetComponent<SkinnedMeshRenderer>().sharedMesh;
        mat = child.GetComponent<SkinnedMeshRenderer>().sharedMaterial;

        // Each distinct position maps to every vertex index holding it, in index order; positions
        // [p, q, p] give p to [0, 2] and q to [1].
        Vertices = new Dictionary<Vector3, List<int>>();

        for (int i = 0; i < mesh.vertexCount; i++)
        {
            Vector3 vertex = mesh.vertices[i];
            if (!Vertices.ContainsKey(vertex))
            {
                Vertices[vertex] = new List<int>();
            }
            Vertices[vertex].Add(i);
        }
    }

    //display the role
    void displayRole(Role role)
    {
        // Sex is cast from float, so 0 shows the female root, 1 the male root, 2 hides both and
        // other values change nothing.
        switch (role)
        {
            case Role.Male:
                skinShow(maleRoot, true);
                skinShow(femaleRoot, false);
                break;
            case Role.Female:
                skinShow(femaleRoot, true);
                skinShow(maleRoot, false);
                break;
            case Role.None:
                skinShow(maleRoot, false);
                skinShow(femaleRoot, false);
                break;
            default:
                break;
        }
    }

    void skinShow(GameObject go, bool show)
    {
        // Only the root's renderer is toggled; the GameObject stays active.
        SkinnedMeshRenderer skin = go.GetComponent<SkinnedMeshRenderer>();
        skin.enabled = show;
    }

    public static void HideAll()
    {
        scope.displayRole(Role.None);
    }

    public static float CurrentSex
    {
        get { return scope.currentSex; }
    }

    public static Texture2D CurrentTex
    {
        get { return scope.currentTex; }
    }

    /// <summary>
    /// Settable from outside, but the next parsed record overwrites it.
    /// </summary>
    public static GameObject CurrentGo
    {
        get { return scope.currentGo; }
        set { scope.currentGo = value; }
    }

    public static GameObject CurrentDNA
    {
        get { return scope.currentDNA; }
    }

    /// <summary>
    /// Returns the live dictionary, which the next parse clears.
    /// </summary>
    public static Dictionary<Vector3, Vector3> ModifyVertices
    {
        get { return scope.modifyVertices; }
    }

    public static void Revert(string facFile, OnRevertBeginDelegate OnBegin = null, OnRevertEndDelegate OnEnd = null)
    {
        scope.revert(facFile, OnBegin, OnEnd);
    }
}
