using UnityEngine;
using System.Runtime.InteropServices;

public class SDK
{      
	[DllImport("__Internal")]
	private static extern void _PressButton0 ();

	[DllImport("__Internal")]
	private static extern void _PressButton1 ();

	[DllImport("__Internal")]
	private static extern void _PressButton2 (int ix);

	[DllImport("__Internal")]
	private static extern void _PressButton3 (string content);

	[DllImport("__Internal")]
	private static extern void _PressButton4 ();
	
	[DllImport("__Internal")]
	private static extern void _PressButton5 (string content);

	[DllImport("__Internal")]
	private static extern void _PressButton6 ();

	[DllImport("__Internal")]
	private static extern void _EnableNavBar (int enable);

	[DllImport("__Internal")]
	private static extern void _PressButton8 (string info);

	[DllImport("__Internal")]
	private static extern void _show_voiceBtn (int info);

	[DllImport("__Internal")]
	private static extern int _get_title_status ();

	[DllImport("__Internal")]
	private static extern void _MainNav ();

	[DllImport("__Internal")]
	private static extern int _com_get_shop_cnt (int hair_id);

	[DllImport("__Internal")]
	private static extern void _com_go_hair (int hair_id);

	[DllImport("__Internal")]
	private static extern void _CallMask ();

	[DllImport("__Internal")]
	private static extern void _CallMaskHair ();

	[DllImport("__Internal")]
	private static extern void _CallMaskCloth ();

	[DllImport("__Internal")]
	private static extern void _figureLoadEnd (string info);

	[DllImport("__Internal")]
	private static extern void _u3dShowLoading (bool status, string msg);

	[DllImport("__Internal")]
	private static extern void _updateCheckFigure (string msg);

	public static void ActivateButton0 ()
	{
	}

	public static void ActivateButton1 ()
	{
	}

	public static void ActivateHideTitle (int ix)
	{
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "hideOrShowTitleBar", ix );
#endif
	}
	
	public static void ActivateShareImage (string content)
	{
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "shareImage", content );
#endif
	}
	
	public static void ActivateShowCam ()
	{
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "changeAddNewPeopleCamera" );
#endif
	}

	public static void ActivateReTitle (string titleName)
	{
	}

	public static void ActivateYouAlert ()
	{
	}

	public static void EnableNavBar (int enable)
	{
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "deletePeoplebtnClick", enable );
#endif
	}

	public static void ShowFeedbackStatus(string info)
	{
	}

	public static void ShowVoiceBtn(int info)
	{
	}

	public static int GetTitleStatus()
	{
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		return activity.Call<int>("getTitleStatus");
#else
		return 0;
#endif
	}

	public static void MainNav ()
	{
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "styleRoomGoMain" );
#endif
	}

	public static int GetShopCnt (int hair_id)
	{
		return 0;
	}

	public static void GoToShop(int hair_id)
	{
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "goBusinessList", hair_id );
#endif
	}


	public static void CallMask(){
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "maskMain" );
#endif
	}

	public static void CallMaskHair(){
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "maskHair" );
#endif
	}

	public static void CallMaskCloth(){
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "maskCloth" );
#endif
	}

	public static void InitialReady(){
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "initialReady" );
#endif
	}

	public static void FigureLoadEnd(string info){
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "figureLoadEnd", info );
#endif
	}

	public static void U3dShowLoading(bool status,string msg){
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "u3dShowLoading", status, msg );
#endif
	}

	public static void UpdateCheckFigure(string msg){
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
		activity.Call( "updateCheckFigure", msg );
#endif
	}
}
