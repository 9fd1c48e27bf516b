/*
 * Keeps a list of item records read from the database at startup, and on request adds or removes
 * item models on a character. A request whose id is already shown removes that item, and one whose
 * thingsType is already shown replaces it; any other request adds it. Each model comes from an
 * asset bundle cached under a per-id, per-version folder in persistent data. It is loaded once
 * into a template cache, then instantiated, deformed through DNA.ModifyVertices and parented under
 * the scene object "Things". LoadThingsString runs several loads in order and then
 * InspectConfigurationEx, which merges the shown items with DNA.CurrentDNA into the character's
 * renderer.
 */
using System.Net;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pelnero;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

public class ThingsDispatcher : MonoBehaviour
{
	/// <summary>
	/// Result passed to LoadThingsEx's callback; Error covers every early exit and any exception
	/// while parenting.
	/// </summary>
	public enum ThingsOperateEnum
	{
		Remove,
		Change,
		Add,
		Error
	}
	
	public delegate void OnThingsLoadedDelegate(ThingsOperateEnum thingsOperate);
	public delegate void OnAllThingsLoadedDelegate();

	/// <summary>
	/// Raised by LoadThingsString after all listed items are loaded and merged, and only when its
	/// input string is non-empty.
	/// </summary>
	public static      OnAllThingsLoadedDelegate 				OnAllThingsLoaded;

	/// <summary>
	/// Cache entry holding the bundle's template and, only if the bundle has a "bin" asset, its
	/// deformation records; otherwise Vertices stays null.
	/// </summary>
	public class ModifyObject
	{
		public GameObject 				gameObject;
		public List<ModifyVertex>		Vertices;
	}

	/// <summary>
	/// True from Start until initialThings finishes the database read.
	/// </summary>
	public static  bool				IsLoading { get; set; }
	private static List<you_things> things= new List<you_things>();
	public static List<you_things>  Things
	{
		get
		{
			return things;
		}
	}
	
	/// <summary>
	/// Template cache, filled once per key and not cleared in this class, so later loads of the
	/// same item skip both the download and the parsing.
	/// </summary>
	private static Dictionary<you_things,ModifyObject> loadedElements = new Dictionary<you_things, ModifyObject>();
	/// <summary>
	/// Items currently shown, mapped to their instances; QueryId and QueryType scan it in order,
	/// and RemoveAll empties it.
	/// </summary>
	private static Dictionary<you_things,GameObject> currentConfiguration = new Dictionary<you_things, GameObject>();
	public static string THDIR
	{
		get
		{
			return Path.Combine(Application.persistentDataPath, "THINGS");
		}
	}

	public static string BUNDLE_URL
	{
		get
		{
			if(Application.isEditor) 
			{
				return RCVU3D.SERVE+"/public/picprocess/model_libXX/Window/";
			}
			else if(Application.platform == RuntimePlatform.Android)
			{
				return RCVU3D.SERVE+"/public/picprocess/model_libXX/Android/";
			}
			else
			{
				return RCVU3D.SERVE+"/public/picprocess/model_libXX/IOS/";
			}
		}
	}

	void Awake()
	{

	}

	void Start()
	{
		// On Android the main panel is hidden while SDK.InitialReady runs and shown again after it
		// returns.
		if(Application.platform == RuntimePlatform.Android)
		{
			Debug.Log("android start ui hide!");
			UISystem.MainPanelVisiable = false;
			Debug.Log("android start initial ready!");
			SDK.InitialReady();
			Debug.Log("android start ui show!");

			UISystem.MainPanelVisiable = true;
		}
		IsLoading = true;

		if(!Directory.Exists(THDIR))
		{
			Directory.CreateDirectory(THDIR);
		}
	

		StartCoroutine(initialThings());
	}
	
	void Update()
	{

	}

	IEnumerator initialThings()
	{

		// Fills the shared things list with records whose isDel is 0; LoadThingsString looks ids
		// up in this list, so it finds nothing before IsLoading turns false.
		yield return StartCoroutine(RCVU3D.DB.you_things.GetData(things,p=>p.isDel==0));
		IsLoading = false;
	}

	/// <summary>
	/// Loads the things.
	/// </summary>
	/// <returns>The things.</returns>
	/// <param name="thing">Thing.</param>
	/// <param name="root">Root.</param>
	public static IEnumerator LoadThingsEx(you_things thing, GameObject root, OnThingsLoadedDelegate thingsLoaded=null)
	{
		GameObject existId;
		you_things existThingForId;

		// An id that is already shown makes this call a toggle: the instance is destroyed, its
		// entry dropped and Remove reported, with nothing loaded.
		if(QueryId(thing,out existId,out existThingForId))
		{
			Destroy(existId);
			currentConfiguration.Remove(existThingForId);

			if(thingsLoaded!=null)
			{
				thingsLoaded(ThingsOperateEnum.Remove);
			}
			yield break;
		}

		

		bool isChange = false;
		GameObject existType;
		you_things  existThing;
		// Only one item per thingsType is shown at a time; the old one is destroyed first, and the
		// final report becomes Change instead of Add.
		if(QueryType(thing,out existType,out existThing))
		{
			Destroy(existType);
			
			currentConfiguration.Remove(existThing);
			isChange = true;
		}

		// loadedElements caches the loaded template and its vertex data per item, so each bundle
		// is downloaded and parsed once per session.
		if(!loadedElements.ContainsKey(thing))
		{
			// Cache path is THDIR/id/thingsVersion/thingsName, e.g. id 7, version 2 and name "hat"
			// give THINGS/7/2/hat, so a new version downloads into a fresh folder.
			string current_thing_dir = Path.Combine(THDIR,thing.id+"");
			if(!Directory.Exists(current_thing_dir))
			{
				Directory.CreateDirectory(current_thing_dir);
			}

			string current_thing_version_dir = Path.Combine(current_thing_dir,thing.thingsVersion+"");
			if(!Directory.Exists(current_thing_version_dir))
			{
				Directory.CreateDirectory(current_thing_version_dir);
			}

			string thingUrl = Path.Combine(BUNDLE_URL,thing.thingsName);
			string current_thing_assetbundle = Path.Combine(current_thing_version_dir,thing.thingsName);
			// Rejects a thingsName that resolves outside the version folder, such as one
			// containing "../", before any file is written.
			if(!IsInsideFolder(current_thing_version_dir,current_thing_assetbundle))
			{
				Debug.Log("load things error!");
				if(thingsLoaded!=null)
				{
					thingsLoaded(ThingsOperateEnum.Error);
				}
				yield break;
			}
			// A file already on disk is reused as is; otherwise DownloadFile blocks until the
			// whole file is written.
			if(!File.Exists(current_thing_assetbundle))
			{
				using(WebClient wc = new WebClient())
				{
					wc.DownloadFile(thingUrl,current_thing_assetbundle);
				}
			}

			// An empty file is deleted so that the next call downloads it again instead of reusing
			// it.
			if((new FileInfo(current_thing_assetbundle)).Length==0)
			{
				Debug.Log("load things error!");
				File.Delete(current_thing_assetbundle);
				if(thingsLoaded!=null)
				{
					thingsLoaded(ThingsOperateEnum.Error);
				}
				yield break;
			}

			string currentUrl = "file:///" + current_thing_assetbundle;
			WWW www = new WWW(currentUrl);
			yield return www;

			if(!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("load things error!");
				if(thingsLoaded!=null)
				{
					thingsLoaded(ThingsOperateEnum.Error);
				}
				yield break;
			}

			AssetBundle bundle = www.assetBundle;
			// The first GameObject found in the bundle becomes the template.
			UnityEngine.Object[] objs = bundle.LoadAll(typeof(GameObject));
			if(objs.Length==0)
			{
				Debug.Log("load things error!");
				bundle.Unload(false);
				if(thingsLoaded!=null)
				{
					thingsLoaded(ThingsOperateEnum.Error);
				}
				yield break;
			}

			GameObject template = objs[0] as GameObject;
			loadedElements[thing] = new ModifyObject(){gameObject = template};
		
			// Each record is: int Index, three floats Position, float Intensity, int AtFace, an
			// int count with that many int mesh indices, then an int count with that many weights
			// of three floats RefPosition and a float Weight; records repeat until the stream
			// ends.
			TextAsset bin = bundle.Load("bin", typeof(TextAsset)) as TextAsset;
			if(bin!=null)
			{
				List<ModifyVertex> Vertices = new List<ModifyVertex>();
				using (MemoryStream ms = new MemoryStream(bin.bytes))
				{
					using (BinaryReader br = new BinaryReader(ms))
					{
						while (br.BaseStream.Position < br.BaseStream.Length)
						{
							ModifyVertex aModifyVertex = new ModifyVertex();
							aModifyVertex.Index = br.ReadInt32();
							aModifyVertex.Position.x = br.ReadSingle();
							aModifyVertex.Position.y = br.ReadSingle();
							aModifyVertex.Position.z = br.ReadSingle();
							aModifyVertex.Intensity = br.ReadSingle();
							aModifyVertex.AtFace = br.ReadInt32();
							
							int indexCount = br.ReadInt32();
							for(int i=0;i<indexCount;i++)
							{
								aModifyVertex.Indices.Add(br.ReadInt32());
							}
							
							int weightCount = br.ReadInt32();
							for(int i=0;i<weightCount;i++)
							{
								ModifyWeight mw = new ModifyWeight();
								mw.RefPosition.x = br.ReadSingle();
								mw.RefPosition.y = br.ReadSingle();
								mw.RefPosition.z = br.ReadSingle();
								mw.Weight = br.ReadSingle();
								
								aModifyVertex.Weights.Add(mw);
							}
							
							Vertices.Add(aModifyVertex);
						}
					}
				}
				loadedElements[thing].Vertices = Vertices;
			}
			// Unload(false) frees the bundle but keeps the template it loaded, so later
			// Instantiate calls still work.
			bundle.Unload(false);
		}

		GameObject current = Instantiate(loadedElements[thing].gameObject) as GameObject;

		SkinnedMeshRenderer currentRender = current.GetComponentInChildren<SkinnedMeshRenderer>();
		currentRender.enabled = false;
		if(loadedElements[thing].Vertices!=null)
		{
			SkinnedMeshRenderer sm = current.GetComponentInChildren<SkinnedMeshRenderer>();
			// sharedMesh is the template's mesh asset, so writing to it changes every instance
			// that uses it.
			Mesh sharedMesh = sm.sharedMesh;

			Dictionary<Vector3,Vector3> modifies = DNA.ModifyVertices;
			Vector3[] tmp = sharedMesh.vertices;
			loadedElements[thing].Vertices.ForEach(p=>
			{
				if(p.Weights.Count!=0)
				{
					// Each reference point's offset is its DNA.ModifyVertices entry minus the
					// point itself. Only the first three weights are used, e.g. an offset of
					// (0,1,0) with weight 0.5 contributes (0,0.5,0). Every RefPosition must be a
					// key in the dictionary.
					Vector3 w1 = modifies[p.Weights[0].RefPosition]-p.Weights[0].RefPosition;
					Vector3 w2 = modifies[p.Weights[1].RefPosition]-p.Weights[1].RefPosition;
					Vector3 w3 = modifies[p.Weights[2].RefPosition]-p.Weights[2].RefPosition;
					
					Vector3 d1 = w1*p.Weights[0].Weight;
					Vector3 d2 = w2*p.Weights[1].Weight;
					Vector3 d3 = w3*p.Weights[2].Weight;
					
					Face3 face3 = new Face3(
						modifies[p.Weights[0].RefPosition],
						modifies[p.Weights[1].RefPosition],
						modifies[p.Weights[2].RefPosition]);
					p.Indices.ForEach(v=>
					{
						// Every mesh index listed in the record gets the base Position plus the
						// summed offsets scaled by Intensity.
						tmp[v]=p.Position+(d1+d2+d3)*p.Intensity;
						if(p.AtFace==1)
						{
							// With AtFace 1 the point is projected onto the triangle formed by the
							// three moved reference points.
							tmp[v] = face3.ProjectFromPoint(tmp[v]);
						}
						else
						{
							// Tests whether the base Position and the moved point lie on opposite
							// sides of the triangle's plane, using the sign of the product of
							// their dot products with Normal.
							Vector3 from = (p.Position-face3.Center).normalized;
							Vector3 to = (tmp[v]-face3.Center).normalized;
							
							float fromSide = Vector3.Dot(from,face3.Normal);
							float toSide = Vector3.Dot(to,face3.Normal);
							float side = fromSide*toSide;
							if(side < 0)
							{
								tmp[v]= p.Position+(d1+d2+d3)*p.Intensity;
							}
						}
					});
				}
			});
			// All deformed positions are written back in one assignment, because the vertices
			// property returns a copy.
			sharedMesh.vertices=tmp;
		}

		try
		{
			// The instance is parented under the scene object named "Things", and only after that
			// is it recorded as shown.
			GameObject thingGroup = GameObject.Find("Things");
			current.transform.parent = thingGroup.transform;

			currentConfiguration[thing] = current;
			//jump to breath
			Play(DNA.CurrentGo,"action_breath");

			if(thingsLoaded!=null)
			{
				if(isChange)
				{
					thingsLoaded(ThingsOperateEnum.Change);
				}
				else
				{
					thingsLoaded(ThingsOperateEnum.Add);
				}
			}
		}
		catch(Exception error)
		{
			Debug.Log("load things error:"+error.Message);
			if(thingsLoaded!=null)
			{
				thingsLoaded(ThingsOperateEnum.Error);
			}
		}
	}

	public static IEnumerator InspectConfigurationEx()
	{
		// Animator layer 1 gets full weight and starts its breath state only if some shown item
		// has a non-empty ex2; otherwise the layer is muted.
		if(CheckExExist())
		{
			DNA.CurrentGo.GetComponent<Animator>().SetLayerWeight(1,1);
			PlayEx(DNA.CurrentGo,"action_breath_ex");
		}
		else
		{
			DNA.CurrentGo.GetComponent<Animator>().SetLayerWeight(1,0);
		}

		List<string> hiddenParts = new List<string>();
		// againstBodyInfo lists part names separated by "|"; the names from all shown items are
		// pooled and deduplicated before the merge.
		foreach(you_things key in currentConfiguration.Keys)
		{
			if(!string.IsNullOrEmpty(key.againstBodyInfo))
			{
				string[] bodyParts = key.againstBodyInfo.Split('|');
				hiddenParts.AddRange(bodyParts);
			}
		}

		List<GameObject> parts = new List<GameObject>();
		// DNA.CurrentDNA goes first in the array, followed by each shown instance.
		parts.Add(DNA.CurrentDNA);
		parts.AddRange(currentConfiguration.Values);

		SkinnedMeshCombiner.CombineMeshes(DNA.CurrentGo.GetComponent<SkinnedMeshRenderer>(),hiddenParts.Distinct().ToArray(),parts.ToArray());
		yield return null;

	}

	private static bool IsInsideFolder(string baseDir, string path)
	{
		// The root ends in exactly one separator, so a base of "/a/b" does not match a sibling
		// path such as "/a/bc".
		string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string full = Path.GetFullPath(path);
		return full.StartsWith(root, StringComparison.Ordinal);
	}

	/// <summary>
	/// Checks the ex exist.
	/// </summary>
	/// <returns><c>true</c>, if ex exist was checked, <c>false</c> otherwise.</returns>
	private static bool CheckExExist()
	{
		foreach(you_things thing in currentConfiguration.Keys)
		{
			if(!string.IsNullOrEmpty(thing.ex2))
			{
				return true;
			}
		}
		return false;
	}

	public static void Play(GameObject root,string actionName)
	{
		// Plays the state on layer 0 from normalized time 0; the name needs the "Base Layer."
		// prefix.
		string stateName ="Base Layer."+actionName;
		root.GetComponent<Animator>().Play(stateName,0,0);
	}

	public static void PlayEx(GameObject root,string actionName)
	{
		string stateName ="Extern."+actionName;
		// Same as Play, but on layer 1, whose states carry the "Extern." prefix.
		root.GetComponent<Animator>().Play(stateName,1,0);
	}

	/// <summary>
	/// Returns the first shown item with the same thingsType; with no match, both outputs are null.
	/// </summary>
	private static bool QueryType(you_things typeIn,out GameObject result,out you_things typeOut)			
	{
		foreach(you_things key in currentConfiguration.Keys)
		{
			if(key.thingsType == typeIn.thingsType)
			{
				result = currentConfiguration[key];
				typeOut = key;
				return true;
			}
		}
		result = null;
		typeOut = null;
		return false;
	}

	private static bool QueryId(you_things IdIn,out GameObject result,out you_things IdOut)
	{
		foreach(you_things key in currentConfiguration.Keys)
		{
			if(key.id == IdIn.id)
			{
				result = currentConfiguration[key];
				IdOut = key;
				return true;
			}
		}
		result = null;
		IdOut = null;
		return false;
	}

	/// <summary>
	/// Ids of the shown items joined by "|", e.g. ids 3 and 9 give "3|9"; empty when nothing is
	/// shown. LoadThingsString accepts the same format.
	/// </summary>
	public static string CurrentThings
	{
		get
		{
			string currentThings = string.Empty;
			if(currentConfiguration.Count==0)
			{
				return currentThings;
			}
			else
			{
				var ids = currentConfiguration.Keys.Select(p=>p.id+"");
				currentThings = string.Join("|",ids.ToArray());
				return currentThings;
			}
		}
	}

	/// <summary>
	/// Destroys every shown instance and clears the configuration; the cached templates in
	/// loadedElements remain.
	/// </summary>
	public static void RemoveAll()
	{
		foreach(GameObject go in currentConfiguration.Values)
		{
			Destroy(go);
		}
		currentConfiguration.Clear();
	}

	public static IEnumerator LoadThingsString(MonoBehaviour target,string inStr,GameObject root)
	{
		if(!string.IsNullOrEmpty(inStr))
		{
			string[] sArr = inStr.Split('|');
			foreach(string s in sArr)
			{
				// Each token must parse as an int or int.Parse throws; ids not found in things are
				// skipped.
				you_things thingsOut = things.Find(p=>p.id==int.Parse(s));
				if(thingsOut!=null)
				{
					// Loads run one after another on target. Because LoadThingsEx toggles, an id
					// that is already shown gets removed rather than reloaded.
					yield return target.StartCoroutine(ThingsDispatcher.LoadThingsEx(thingsOut,root));
				}
			}
			// The merge runs once, after every load has finished, so it sees the final
			// configuration.
			yield return target.StartCoroutine(ThingsDispatcher.InspectConfigurationEx());
			if(ThingsDispatcher.OnAllThingsLoaded!=null)
			{
				ThingsDispatcher.OnAllThingsLoaded();
			}
		}

	}
}
