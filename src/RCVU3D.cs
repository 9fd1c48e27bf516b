/*
 * Drives a Unity scene that shows a logged-in user's saved 3D figures and lets the host app
 * create, switch, dress, delete and screenshot them. The host sends string messages to the public
 * msg_* methods; these set state, start coroutines that read and write records through the static
 * DB context, fetch .fac face files and thing bundles into local caches, and report back through
 * SDK calls. The figures list, currentFigure and currentUser are shared across the handlers, and
 * login must come first because creation, navigation and deletion read currentUser. Async download
 * completions only set flags, which Update polls to continue the work or to recover from an error.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using Newtonsoft.Json;
using pelnero;

public class RCVU3D : MonoBehaviour
{
    private user currentUser;
    private you_figure_info currentFigure;
    private you_things currentThing; 
    /// <summary>
    /// Loaded figures for the current user; their order sets what the left and right navigation
    /// reaches and the "n/total" count label.
    /// </summary>
    List<you_figure_info> figures = new List<you_figure_info>();

    /// <summary>
    /// Local cache path of the bundle being added; wc_DownloadFileCompleted reads it to delete a
    /// partial file when a download fails.
    /// </summary>
    private string current_thing_assetbundle;
    /// <summary>
    /// Path of the last screenshot, handed to the share call once Update sees isSaved.
    /// </summary>
    private string tmp_preview;
    public static PelneRoDataContext DB = new PelneRoDataContext();
    public static string SERVE = "http://figures.example:8080";

    public static string FAC_URL { get { return SERVE + "/public/picprocess/face_data"; } }
    /// <summary>
    /// NET_REQUIRE_PHP and PREVIEW_PHP strip the port text from SERVE, while the other URLs keep
    /// it.
    /// </summary>
    public static string NET_REQUIRE_PHP { get { return SERVE.Replace(":8080", string.Empty) + "/public/picprocess/find.php"; } }
    public static string UPLOAD_PHP { get { return SERVE + "/public/picprocess/uploadtest.php"; } }
    public static string PREVIEW_PHP { get { return SERVE.Replace(":8080", string.Empty) + "/public/picprocess/preview_upload/Bilbo_Baggins.php"; } }
    public static string PREVIEW_URL { get { return SERVE + "/public/picprocess/preview_upload/"; } }

    private string picUrl = string.Empty;
    public effect ef;
    public UILabel figureCount;
    public UIButton lbtn;
    public UIButton rbtn;
    /// <summary>
    /// The is* flags are re-entry guards and hand-offs between callbacks and Update, each set and
    /// cleared by the handlers below.
    /// </summary>
    public bool isLogined;
    public bool isCreating;
    public bool isLoading;
    public bool isSaving;
    public bool isSaved;
    
    /// <summary>
    /// Shared client for .fac downloads; its completion handler is attached once in Awake, and
    /// msg_create_3d refuses to start while it is busy.
    /// </summary>
    private WebClient wcfc;

    /// <summary>
    /// Set by wc_DownloadFileCompleted and consumed by Update, so thing loading resumes from Update
    /// rather than inside the completion handler.
    /// </summary>
    private bool is_things_load_error;
    private bool is_things_download_finish;
    /// <summary>
    /// Reset before each async face download and set, with any error, by
    /// wcfc_DownloadFileCompleted; onCreate waits on it.
    /// </summary>
    private bool is_fac_download_finish;
    private Exception fac_download_error;

    void Awake()
    {
        // Subscribing here rather than per call keeps a single completion handler on the shared
        // client.
        wcfc = new WebClient();
        wcfc.DownloadFileCompleted += wcfc_DownloadFileCompleted;

        if (!Application.isEditor)
        {
            // Outside the editor the figure count label and arrow buttons are hidden, leaving
            // navigation to msg_switch_role_3d.
            figureCount.gameObject.SetActive(false);
            lbtn.gameObject.SetActive(false);
            rbtn.gameObject.SetActive(false);
        }          
    }

    void Start()
    {

    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android && !UISystem.CanAndroidHidePanel)
        {
            // Re-enables panel hiding when the counter's remainder by 300 is 299, as at 299 or
            // 599.
            if (UISystem.AndroidHidePanelStick % 300 == 299)
            {
                UISystem.CanAndroidHidePanel = true;
            }
        }

        if (isSaved)
        {
            isSaving = false;

            Debug.Log("unity save pic end!");

            // Once the screenshot callback has set isSaved, the save spinner is closed and the
            // preview path is passed to the share call; isSaved is then cleared so this runs once
            // per save.
            SDK.U3dShowLoading(false, "msg_save_3d");
            
            if (!isSaving)
            {
                SDK.ActivateShareImage(tmp_preview);
            }

            isSaved = false;
        }

        if (is_things_download_finish) {
            // Clearing the flag after starting the coroutine makes each completed download load
            // its thing once.
            StartCoroutine(do_add_things(currentThing));
            is_things_download_finish = false;
        }

        // A failed thing download releases the isLoading guard and closes the spinner so another
        // thing can be requested.
        if (is_things_load_error) {
            is_things_download_finish = false;
            is_things_load_error = false;
            isLoading = false;
            SDK.U3dShowLoading(false, "msg_add_things_3d");
        }
    }


    #region log

    bool isHide, isMale;
    /// <summary>
    /// Editor-only debug panel; each button runs the same path the host app would trigger with a
    /// message.
    /// </summary>
    void OnGUI()
    {
        if (Application.isEditor)
        {
            GUI.color = Color.green;

            isHide = GUILayout.Toggle(isHide, "隐藏");

            if (isHide) return;

            if (GUILayout.Button("登录"))
            {
                StartCoroutine(doLogin());
            }

            picUrl = GUILayout.TextArea(picUrl);

            isMale = GUILayout.Toggle(isMale, "男");

            if (GUILayout.Button("生成") && !string.IsNullOrEmpty(picUrl))
            {
                StartCoroutine(doCreate(picUrl));
            }

            if (GUILayout.Button("删除"))
            {
                msg_delete_3d("delete");
            }

            if (GUILayout.Button("穿衣服"))
            {
                StartCoroutine(doAddThing());
            }

            if (GUILayout.Button("带头发"))
            {
                // Passing "ios" makes msg_save_3d write to the fixed ios_preview.jpg in
                // persistentDataPath.
                msg_save_3d("ios");
            }
        }
    }
    #endregion

    /// <summary>
    /// Editor helper: loads matching records, takes the first one and feeds its JSON to
    /// msg_add_things_3d as if the host had sent it; an empty result makes thingsDB[0] throw.
    /// </summary>
    IEnumerator doAddThing()
    {
        List<you_things> thingsDB = new List<you_things>();

        yield return StartCoroutine(DB.you_things.GetData(thingsDB, p => p.thingsType == "cloth" && p.thingsSex == 1));

        you_things currentThing = thingsDB[0];

        string jsonS = JsonConvert.SerializeObject(currentThing);

        //自动加载
        msg_add_things_3d(jsonS);
    }

    /// <summary>
    /// Same as doAddThing but queries hair records; it is not started anywhere in this class.
    /// </summary>
    IEnumerator doAddHair()
    {
        List<you_things> thingsDB = new List<you_things>();

        yield return StartCoroutine(DB.you_things.GetData(thingsDB, p => p.thingsType == "hair" && p.thingsSex ==1));

        you_things currentThing = thingsDB[0];

        string jsonS = JsonConvert.SerializeObject(currentThing);

        //自动加载
        msg_add_things_3d(jsonS);
    }

    
    #region cs_call_sdk

    /// <summary>
    /// Editor helper that loads the user record with the fixed id and logs in with its JSON,
    /// exactly as the host would.
    /// </summary>
    IEnumerator doLogin()
    {
        List<user> list = new List<user>();

        yield return StartCoroutine(DB.user.GetData(list, p => p.id == 4));

        string jsonS = JsonConvert.SerializeObject(list[0]);

        msg_login_net3d(jsonS);
    } 
    #endregion
    #region public method

    /// <summary>
    /// Needs a logged-in currentUser for the file name. The image at url is downloaded and uploaded
    /// with blocking WebClient calls, so the frame stalls until both finish.
    /// </summary>
    IEnumerator doCreate(string url)
    {
        #region picNetRequire
        // Name is user id, an underscore, a yyyy_MM_dd_HH_mm_ss timestamp and ".jpg", so repeated
        // creations by one user get distinct names down to the second.
        string pendingPicName = currentUser.id.ToString() + "_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".jpg";

        string pendingPic = System.IO.Path.Combine(Application.persistentDataPath, pendingPicName);

        wcfc.DownloadFile(url, pendingPic);

        wcfc.UploadFile(UPLOAD_PHP, pendingPic);

        // The local copy is only needed for the upload and is removed straight after.
        if (File.Exists(pendingPic)) File.Delete(pendingPic);

        //拼装协议pic sex devType devId

        string netRequire = pendingPicName + " " + (isMale ? "male" : "female") + " mmdevid " +"2581919";
        #endregion

        WWWForm form = new WWWForm();
        form.AddField("param", netRequire);

        WWW www = new WWW(NET_REQUIRE_PHP, form);

        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            string answer = www.text;

            // Any answer containing "error" is treated as a failed face match; any other text is
            // passed on to msg_create_3d as its message.
            if (answer.Contains("error"))
            {
                //面部匹配失败

                Debug.Log("server parse end error");
            }
            else
            {
                msg_create_3d(answer);
            } 
        }
    }
    #endregion 


    #region NETCB

    public void msg_login_net3d(string rcv)
    {
        Debug.Log("u3d rcv:" + rcv);

        // Ignored while already logged in, so msg_quit_3d must run first to switch users, as
        // msg_quit_and_login_3d does.
        if (isLogined) return;

        if (string.IsNullOrEmpty(rcv)) return;

        currentUser = JsonConvert.DeserializeObject<user>(rcv);
        // ModifiedFields is emptied right after deserialization, before any UpdateOnSubmit on this
        // user.
        currentUser.ModifiedFields = string.Empty;

        isLogined = true;

        StartCoroutine(OnNetLogin());
    }

    /// <summary>
    /// Loads the user's figures, picks the selected one, ensures its .fac file is cached locally,
    /// rebuilds it and its things, and finally restores touch input and closes the spinner.
    /// </summary>
    IEnumerator OnNetLogin()
    {
        CameraMove.ResetCamera();

        UISystem.TouchEventActived = false;

        SDK.U3dShowLoading(true, "msg_login_net3d");

        //隐藏全部
        DNA.HideAll();
        
        // Copied to a local so the query lambda compares against a plain int.
        int uid = currentUser.id;

        yield return StartCoroutine(DB.you_figure_info.GetData(figures, p => p.userId == uid));

        Debug.Log ("current figure count:" + figures.Count);

        if (figures.Count > 0)
        {
            // The figure is chosen by the user's stored figureId; if none matches, the first
            // figure is selected and the choice is written back, so figureId points to an existing
            // figure after login.
            currentFigure = figures.Find(p=>p.id == currentUser.figureId);

            if (currentFigure == null) { 
                currentFigure = figures[0];
                currentUser.figureId = currentFigure.id;

                DB.user.UpdateOnSubmit(currentUser);
                yield return StartCoroutine(DB.SubmitChanges());            
            }

            string onLine = Path.Combine(FAC_URL, currentFigure.facInfo + ".fac");
            
            string persistent = Path.Combine(Application.persistentDataPath, currentFigure.facInfo + ".fac");
            
            // The .fac file is cached in persistentDataPath under its facInfo name and fetched
            // with a blocking download only when missing.
            if (!File.Exists(persistent))
            {
                try
                {
                    wcfc.DownloadFile(onLine, persistent);
                }
                catch (Exception e)
                {
                    // A failed download leaves the scene empty but still refreshes the label,
                    // re-enables touch and closes the spinner before leaving.
                    Debug.Log(e.Message);
                    UpdateFigureCountLabel();
                    UISystem.TouchEventActived = true;
                    SDK.U3dShowLoading(false, "msg_login_net3d");
                    yield break;
                }
            }

            //加载 住用户fac
            DNA.Revert(persistent, null, () =>
                {
                    U3dMsg sendMsg = new U3dMsg()
                    {
                        sex = (int)DNA.CurrentSex,
                        things = FindThingsId(currentFigure.things)
                    };

                    string sender = JsonConvert.SerializeObject(sendMsg);

                    SDK.FigureLoadEnd(sender);
                });

            yield return StartCoroutine(ThingsDispatcher.LoadThingsString(this, currentFigure.things, DNA.CurrentGo));

        }
        else
        {
            // A user with no figures but a stale figureId is reset to 0 before the camera and main
            // navigation are shown for creating one.
            if (currentUser.figureId != 0)
            {
                currentUser.figureId = 0;
                DB.user.UpdateOnSubmit(currentUser);
                yield return StartCoroutine(DB.SubmitChanges());
            }

            SDK.ActivateShowCam();

            SDK.MainNav();
        }
        
        UpdateFigureCountLabel();

        UISystem.TouchEventActived = true;

        SDK.U3dShowLoading(false, "msg_login_net3d");

    }

    public void msg_switch_room_3d(string rcv)
    {
        Debug.Log(rcv);
    }

    /// <summary>
    /// Expects a space-separated answer whose second token is a file name with an extension, such
    /// as "x 12_face.jpg", which gives faceInfo "12_face"; fewer tokens or no dot make it throw.
    /// </summary>
    public void msg_create_3d(string rcv)
    {
        Debug.Log("u3d rcv:" + rcv);

        // Creation is refused while a previous one runs or the shared client is still downloading.
        if (isCreating || wcfc.IsBusy)
        {
            Debug.Log("system is busy!");
            return;
        }

        isCreating = true;

        //隐藏默认人物显示
        DNA.HideAll();

        CameraMove.ResetCamera();

        UISystem.TouchEventActived = false;

        SDK.U3dShowLoading(true, "msg_create_3d");

        UISystem.MainPanelFade(true);

        //删除配置
        ThingsDispatcher.RemoveAll();

        UISystem.SkipButtonVisiable = true;
        
        //创建fac
        string[] msg = rcv.Split(' ');

        string faceInfo = msg[1].Remove(msg[1].LastIndexOf('.'));

        string onLine = Path.Combine(FAC_URL, faceInfo + ".fac");

        string persistent = Path.Combine(Application.persistentDataPath, faceInfo + ".fac");

        // Reset before starting so onCreate waits for this download's completion, not an earlier
        // one.
        is_fac_download_finish = false;

        wcfc.DownloadFileAsync(new Uri(onLine), persistent);

        StartCoroutine(onCreate(faceInfo));

    }

    /// <summary>
    /// Polls each frame until the face download has completed and the client is idle, then builds
    /// the figure or rolls back.
    /// </summary>
    IEnumerator onCreate(string faceInfo)
    {
        while (wcfc.IsBusy || !is_fac_download_finish) {
            yield return null;
        }

        SDK.U3dShowLoading(false, "msg_create_3d");

        string facLocal = Path.Combine(Application.persistentDataPath, faceInfo + ".fac");

        //下载失败：不存储，恢复场景
        if (fac_download_error != null)
        {
            Debug.Log(fac_download_error.Message);
            // On failure the partial file is removed so a later login does not treat it as cached,
            // the UI is restored and the previous figure, if any, is shown again.
            if (File.Exists(facLocal)) File.Delete(facLocal);
            UISystem.SkipButtonVisiable = false;
            UISystem.MainPanelFade(false);
            UISystem.TouchEventActived = true;
            if (currentFigure != null) LoadYouFigure(currentFigure);
            isCreating = false;
            yield break;
        }

        //加载fac到场景
        DNA.Revert(facLocal, null, () => DNA.CurrentGo.GetComponent<Animator>().SetLayerWeight(1,0));

        //等待换装完毕～
        yield return StartCoroutine(ef.Play(DNA.CurrentSex, DNA.CurrentTex));

        UISystem.SkipButtonVisiable = false;

        //发送：prc ok <3dsex,3dthings>
        U3dMsg sendMsg = new U3dMsg()
        {
            sex = (int)DNA.CurrentSex,
            things = FindThingsId(string.Empty)
        };

        string sender = JsonConvert.SerializeObject(sendMsg);

        SDK.FigureLoadEnd(sender);

        SDK.U3dShowLoading(true, "msg_create_3d");

        //存储 figureinfo
        you_figure_info FI = new you_figure_info()
        {
            userId = currentUser.id,
            facInfo = faceInfo,
            things = string.Empty
        };

        // Added to figures before saving so the count and navigation include it.
        figures.Add(FI);

        DB.you_figure_info.InsertOnSubmit(FI);

        yield return StartCoroutine(DB.SubmitChanges());

        //更新用户选中状态
        currentUser.figureId = FI.id;

        DB.user.UpdateOnSubmit(currentUser);

        yield return StartCoroutine(DB.SubmitChanges());

        currentFigure = FI;

        UISystem.MainPanelFade(false);

        UISystem.TouchEventActived = true;

        UpdateFigureCountLabel();

        SDK.U3dShowLoading(false, "msg_create_3d");

        isCreating = false;

    }

    /// <summary>
    /// Clears all per-user state and the shown figure, and drops isLogined so a later
    /// msg_login_net3d is accepted.
    /// </summary>
    public void msg_quit_3d(string rcv)
    {
        Debug.Log("u3d rcv:" + rcv);

        currentUser = null;
        currentFigure = null;
        currentThing = null;

        current_thing_assetbundle = string.Empty;
        tmp_preview = string.Empty;

        //显示默认的隐藏
        DNA.HideAll();
        DNA.CurrentGo = null;
        ThingsDispatcher.RemoveAll();

        System.GC.Collect();

        figures.Clear();

        isLogined = false;
    }

    /// <summary>
    /// Shows the neighbour chosen by moveNext, removes the current figure locally and queues its
    /// deletion, then points the user at the neighbour, or at 0 with the creation UI when none is
    /// left. The delete and the user update are both queued before the single SubmitChanges at the
    /// end.
    /// </summary>
    public void msg_delete_3d(string rcv)
    {
        if (figures.Count == 0)
        {
            UnityEngine.Debug.Log("no figure");
            
            return;
        }

        //先遍历上一个～ 只会是0 或者1(滑倒了第一个\移除最后一个)
        you_figure_info next = moveNext(currentFigure);

        //接替显示 或为null
        if (next != null) {
            // LoadYouFigure runs while currentFigure is still the removed one; the label is
            // refreshed again below after the list and currentFigure change.
            LoadYouFigure(next);
        }

        figures.Remove(currentFigure);

        DB.you_figure_info.DeleteOnSubmit(currentFigure);

        currentFigure = next;

        if (currentFigure != null)
        {
            currentUser.figureId = currentFigure.id;
        }else{
            SDK.ActivateShowCam();

            SDK.MainNav();

            //显示默认的隐藏
            DNA.HideAll();
            DNA.CurrentGo = null;
            ThingsDispatcher.RemoveAll();

            currentUser.figureId = 0;
        }

        UpdateFigureCountLabel();

        DB.user.UpdateOnSubmit(currentUser);

        StartCoroutine(DB.SubmitChanges());

    }
    /// <summary>
    /// Matches by facInfo and returns the previous figure, or the second one when current is first:
    /// for [A, B, C], B gives A and A gives B. With fewer than two figures, or no match, it returns
    /// null.
    /// </summary>
    you_figure_info moveNext(you_figure_info current)
    {
        if (figures.Count < 2) return null;

        you_figure_info result = figures.Find(p => p.facInfo == current.facInfo);

        if (result != null)
        {
            int index = figures.IndexOf(result);

            if (index > 0)
            {
                return figures[index - 1];
            }
            else if (index ==0)
            {
                return figures[index + 1];
            }
        }

        return null;
    }

    public void msg_quit_and_login_3d(string rcv)
    {
        // Quitting first clears isLogined, otherwise the login below would be ignored.
        msg_quit_3d("ok");

        msg_login_net3d(rcv);
    }

    public void msg_voice_start(string rcv)
    {
        Debug.Log(rcv);
    }

    public void msg_voice_ready(string rcv)
    {
        Debug.Log(rcv);
    }

    public void msg_voice_end(string rcv)
    {
        Debug.Log(rcv);
    }

    public void msg_hide_title_end(string rcv)
    {
        Debug.Log("android only:" + rcv);
        // Lets Update stop waiting on the Android panel counter as soon as the host reports the
        // title is hidden.
        UISystem.CanAndroidHidePanel = true;
    }

    /// <summary>
    /// isLoading blocks a second thing until this one finishes; it is cleared by do_add_things, by
    /// Update on a download error, or by the invalid-name exit below.
    /// </summary>
    public void msg_add_things_3d(string rcv)
    {
        Debug.Log("u3d rcv:" + rcv);

        if (isLoading) return;

        isLoading = true;

        SDK.U3dShowLoading(true, "msg_add_things_3d");

        currentThing = JsonConvert.DeserializeObject<you_things>(rcv);

        //每次都构造 目录结构
        string thingPath = Path.Combine(ThingsDispatcher.THDIR, currentThing.id.ToString());

        if (!Directory.Exists(thingPath)) Directory.CreateDirectory(thingPath);

        string thingVersion = Path.Combine(thingPath, currentThing.thingsVersion.ToString());

        if (!Directory.Exists(thingVersion)) Directory.CreateDirectory(thingVersion);

        //id\version\

        //从服务器下载
        string remote = Path.Combine(ThingsDispatcher.BUNDLE_URL, currentThing.thingsName);
        
        current_thing_assetbundle = Path.Combine(thingVersion, currentThing.thingsName);

        // The combined path is resolved and must stay under the version folder; a thingsName
        // containing ".." or a rooted path resolves elsewhere and is rejected before anything is
        // written.
        if (!IsInsideFolder(thingVersion, current_thing_assetbundle))
        {
            Debug.Log("invalid things name: " + currentThing.thingsName);

            current_thing_assetbundle = string.Empty;
            isLoading = false;
            SDK.U3dShowLoading(false, "msg_add_things_3d");
            return;
        }

        // A cached bundle is loaded at once; otherwise the download completion sets a flag and
        // Update starts do_add_things.
        if (!File.Exists(current_thing_assetbundle))
        {
            WebClient wc = null;

            try
            {
                wc = new WebClient();

                wc.DownloadFileCompleted += wc_DownloadFileCompleted;

                wc.DownloadFileAsync(new Uri(remote), current_thing_assetbundle);
            }
            finally
            {
                if (wc != null) wc.Dispose();
            }
        }
        else
        {
            //匹配成功
            StartCoroutine(do_add_things(currentThing));
        }       
    }

    private static bool IsInsideFolder(string folder, string path)
    {
        // The trailing separator stops a sibling folder with the same prefix from matching: for
        // folder ".../5/3", the path ".../5/3x/a" does not start with ".../5/3/".
        string baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string target = Path.GetFullPath(path);
        return target.StartsWith(baseDir, StringComparison.Ordinal);
    }

    void wcfc_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        // The error is stored before the finish flag, so onCreate sees both once the flag is set.
        fac_download_error = e.Error;
        is_fac_download_finish = true;
    }

    void wc_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        if (e.Error != null)
        {
            Debug.Log(e.Error);

            // A failed download may leave a partial file at the cache path, which would otherwise
            // be taken as a cached bundle next time.
            if (File.Exists(current_thing_assetbundle)) File.Delete(current_thing_assetbundle);

            is_things_load_error = true;
        }
        else { 
            is_things_download_finish = true;
        }
    }

    /// <summary>
    /// Loads the thing onto the current figure, runs the configuration check from the load
    /// callback, then saves the figure's resulting thing list and releases isLoading.
    /// </summary>
    IEnumerator do_add_things(you_things thing) {
        yield return StartCoroutine(ThingsDispatcher.LoadThingsEx(thing,DNA.CurrentGo,
            p => {
                StartCoroutine(ThingsDispatcher.InspectConfigurationEx());
            }
            
            ));

        // The figure stores ThingsDispatcher.CurrentThings after the load, which is the string
        // FindThingsId later splits.
        currentFigure.things = ThingsDispatcher.CurrentThings;

        DB.you_figure_info.UpdateOnSubmit(currentFigure);
        StartCoroutine(DB.SubmitChanges());


        isLoading = false;
        SDK.U3dShowLoading(false, "msg_add_things_3d");
    }   

    /// <summary>
    /// Needs a shown figure. "ios" writes to a fixed file in persistentDataPath that each save
    /// overwrites; any other value is used as a folder and gets a facInfo and timestamp name.
    /// </summary>
    public void msg_save_3d(string rcv)
    {
        Debug.Log("u3d rcv:" + rcv);

        if (isSaving) return;

        if (DNA.CurrentGo == null) return;

        if (currentFigure == null) return;

        isSaving = true;

        tmp_preview = string.Empty;
        string name = string.Empty;

        if (string.Equals(rcv, "ios"))
        {
            name = "ios_preview.jpg";
            tmp_preview = Path.Combine(Application.persistentDataPath, name);
        }
        else {
            name = currentFigure.facInfo + "_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + "_preview.jpg";
            tmp_preview = Path.Combine(rcv, name);
        }
                
        // The first callback only sets isSaved, and Update then closes the spinner and shares the
        // image; the second opens the save spinner.
        StartCoroutine(UISystem.ScreenShot(tmp_preview, p => { isSaved = true; }, delegate
            {
                SDK.U3dShowLoading(true, "msg_save_3d");
            }, 75));
    }

    public void msg_switch_role_3d(string rcv)
    {
        //此处左右滑动 效果
        if (rcv == "1")
        {
            OnClickForwardBtn();
        }
        else
        {
            OnClickBackwardBtn();
        }
    }
    #endregion

    /// <summary>
    /// Shows the one-based position of currentFigure and the total: with three figures and
    /// currentFigure at index 1 it shows "2/3". A figure missing from the list gives "0/3", and any
    /// exception falls back to "0/0".
    /// </summary>
    public void UpdateFigureCountLabel()
    {
        try
        {
            string count = "0/0";

            if (figures.Count > 0)
            {
                int current = figures.IndexOf(currentFigure);

                count = string.Format("{0}/{1}", (current + 1).ToString(), figures.Count.ToString());
            }

            figureCount.text = count;

            SDK.UpdateCheckFigure(count);
        }
        catch (Exception e)
        {
            Debug.Log("figure count number error with : " + e.Message);

            figureCount.text = "0/0";

            SDK.UpdateCheckFigure("0/0");
        }
    }

    /// <summary>
    /// Moves to the figure before the current one, stopping at the first, shows it and saves it as
    /// the user's selection.
    /// </summary>
    public void OnClickForwardBtn()
    {

        if (!isLogined) return;

        if (figures.Count == 0) return;

        int current = figures.FindIndex(p => p.id == currentFigure.id);

        if (current == 0) return;

        currentFigure = figures[current - 1];

        LoadYouFigure(currentFigure);

        currentUser.figureId = currentFigure.id;

        DB.user.UpdateOnSubmit(currentUser);
        StartCoroutine(DB.SubmitChanges());

    }

    /// <summary>
    /// Moves to the figure after the current one, stopping at the last, shows it and saves it as
    /// the user's selection.
    /// </summary>
    public void OnClickBackwardBtn()
    {

        if (!isLogined) return;

        if (figures.Count == 0) return;

        int current = figures.FindIndex(p => p.id == currentFigure.id);

        if (current == figures.Count - 1) return;

        currentFigure = figures[current + 1];

        LoadYouFigure(currentFigure);

        currentUser.figureId = currentFigure.id;

        DB.user.UpdateOnSubmit(currentUser);

        StartCoroutine(DB.SubmitChanges());

    }

    /// <summary>
    /// Rebuilds the given figure and its things; it does not change currentFigure, so callers set
    /// that themselves before or after.
    /// </summary>
    void LoadYouFigure(you_figure_info figure)
    {
        SDK.U3dShowLoading(true, "msg_switch_role_3d");

        DNA.HideAll();
        
        ThingsDispatcher.RemoveAll();

        string onLine = Path.Combine(FAC_URL, figure.facInfo + ".fac");

        string persistent = Path.Combine(Application.persistentDataPath, figure.facInfo + ".fac");

        // Same cache rule as login: the .fac file is downloaded with a blocking call only when
        // missing, and a failure leaves the scene cleared and returns.
        if (!File.Exists(persistent))
        {
            WebClient wc = null;

            try
            {
                wc = new WebClient();
                wc.DownloadFile(onLine, persistent);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                UpdateFigureCountLabel();
                SDK.U3dShowLoading(false, "msg_switch_role_3d");
                return;
            }
            finally
            {
                if (wc != null) wc.Dispose();
            }
        }

        DNA.Revert(persistent, null, () =>
        {
            U3dMsg sendMsg = new U3dMsg()
            {
                sex = (int)DNA.CurrentSex,
                things = FindThingsId(figure.things)
            };

            string sender = JsonConvert.SerializeObject(sendMsg);

            SDK.FigureLoadEnd(sender);            
        });

        StartCoroutine(ThingsDispatcher.LoadThingsString(this, figure.things, DNA.CurrentGo));

        UpdateFigureCountLabel();

        SDK.U3dShowLoading(false, "msg_switch_role_3d");
    }

    /// <summary>
    /// Splits the '|' list into a fixed two-slot id list: "12|7" gives [12, 7], an empty or null
    /// value gives [0, 0], and "12|x" gives [12, 0] because the parse error stops the loop after
    /// the earlier slots are filled. A third entry throws out of range and is caught, leaving the
    /// first two.
    /// </summary>
    private List<int> FindThingsId(string figureThings)
    {
        if (string.IsNullOrEmpty(figureThings))
        {
            return new List<int>() { 0, 0 };
        }

        string[] thingsArr = figureThings.Split('|');

        List<int> things = new List<int>() { 0, 0 };

        try
        {
            for (int i = 0; i < thingsArr.Length; i++)
            {
                things[i] = Int32.Parse(thingsArr[i]);
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e.Message);
        }

        return things;
    }

    #region IPhone

    /// <summary>
    /// JSON payload for FigureLoadEnd; Newtonsoft writes the property names as they stand, so the
    /// keys are "sex" and "things".
    /// </summary>
    private class U3dMsg
    {
        public int sex { get; set; }
        public List<int> things { get; set; } 
    }

    #endregion
}
