/*
 * Runs a character reveal: the head and body materials dissolve in from a line-model outline while
 * a camera clip plays, then switch back to a plain vertex-lit shader. Play picks the male or
 * female material and texture set through ResetEffect and starts the camera clip, then waits.
 * Meanwhile Update drives Dissolve each frame while the start flag is set. Skip, registered as
 * UISystem.OnSkip in Start, pushes the dissolve to its finishing step and jumps the camera to its
 * default state. The mat_head, mat_body and lineModel fields are chosen per call by ResetEffect
 * and read later by Dissolve.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class effect : MonoBehaviour
{
    public Material mat_mHead;
    public Material mat_mBody;
    public Material mat_fHead;
    public Material mat_fBody;
    public Material mat_mHeadL;
    public Material mat_mBodyL;
    public Material mat_fHeadL;
    public Material mat_fBodyL;
    Material mat_head = null;
    Material mat_body = null;
    Material mat_headL = null;
    Material mat_bodyL = null;

    /// <summary>
    /// Set by ResetEffect and cleared by Dissolve once the fade ends; Update animates only while it
    /// is true.
    /// </summary>
    bool start = false;
    /// <summary>
    /// Dissolve progress: starts at 1 and counts as finished at 0.050 or below. It is also written
    /// to each material's _Amount every frame.
    /// </summary>
    float m_fTime;
    float a_fTime;

    public Shader Vertexlit;
    public Shader Dissolce;
    public Shader Glow;

    GameObject linemModel;
    GameObject linefModel;
    GameObject lineModel;

    public Texture tex_mHead;
    public Texture tex_mHeadL;
    public Texture tex_mHeadWB;
    public Texture tex_mBody;
    public Texture tex_mBodyL;
    public Texture tex_mBodyWB;
    public Texture tex_fHead;
    public Texture tex_fHeadL;
    public Texture tex_fHeadWB;
    public Texture tex_fBody;
    public Texture tex_fBodyL;
    public Texture tex_fBodyWB;
    Texture tex_Head;
    Texture tex_Body;
    Texture tex_HeadL;
    Texture tex_BodyL;
    Texture tex_HeadWB;
    Texture tex_BodyWB;

    public GameObject barrier;

    public Animator[] female_ani;
    public Animator[] male_ani;
    public Animator camera_ani;

    bool isSkip;

    void Start()
    {
        linemModel = GameObject.Find("maleLine");
        linefModel = GameObject.Find("femaleLine");
        // Both outlines start hidden; ResetEffect shows only the one for the chosen sex.
        linemModel.SetActive(false);
        linefModel.SetActive(false);
        barrier.SetActive(false);

        UISystem.OnSkip = new UISystem.SkipDelegate(Skip);
    }
    void Update()
    {
        if (start)
        {
            Dissolve();
        }
    }


    void Dissolve()
    {
        if (m_fTime > 0.050f)
        {
            // At 0.09 per second, falling from 1 to 0.05 takes about 0.95 / 0.09 ≈ 10.6 seconds.
            m_fTime -= Time.deltaTime * 0.09f;
        }
        else
        {
            start = false;
            // Finishing step: switch back to the plain shader, hand it the texture under its
            // _Texture name, and hide the outline.
            mat_head.shader = Vertexlit;
            mat_body.shader = Vertexlit;
            mat_head.SetTexture("_Texture", tex_Head);
            mat_body.SetTexture("_Texture", tex_Body);
            lineModel.SetActive(false);
        }
        // Also runs on the finishing frame, so _Amount ends at the last value of m_fTime, which is
        // 0 after Skip.
        mat_head.SetFloat("_Amount", m_fTime);
        mat_body.SetFloat("_Amount", m_fTime);
    }

    void ResetEffect(float sex, Texture headTex)
    {
        tex_Head = headTex;
        // Only exactly 1 selects the male set; any other value, such as 0 or 2, selects the female
        // set.
        if (sex == 1)
        {
            mat_head = mat_mHead;
            mat_body = mat_mBody;
            mat_headL = mat_mHeadL;
            mat_bodyL = mat_mBodyL;
            tex_HeadL = tex_mHeadL;
            tex_HeadWB = tex_mHeadWB;
            tex_Body = tex_mBody;
            tex_BodyL = tex_mBodyL;
            tex_BodyWB = tex_mBodyWB;
            lineModel = linemModel;
        }
        else
        {
            mat_head = mat_fHead;
            mat_body = mat_fBody;
            mat_headL = mat_fHeadL;
            mat_bodyL = mat_fBodyL;
            tex_HeadL = tex_fHeadL;
            tex_HeadWB = tex_fHeadWB;
            tex_Body = tex_fBody;
            tex_BodyL = tex_fBodyL;
            tex_BodyWB = tex_fBodyWB;
            lineModel = linefModel;
        }

        barrier.SetActive(false);
        lineModel.SetActive(true);
        mat_head.shader = Dissolce;
        mat_body.shader = Dissolce;
        // The shader starts at 1.5, but the first Dissolve frame overwrites it with m_fTime, which
        // is reset to 1 below.
        mat_head.SetFloat("_Amount", 1.5f);
        mat_body.SetFloat("_Amount", 1.5f);
        mat_head.SetColor("_Color", new Color(0.82f, 0.80f, 0.80f, 1.0f));
        mat_body.SetColor("_Color", new Color(0.82f, 0.80f, 0.80f, 1.0f));
        mat_head.SetTexture("_MainTex", tex_Head);
        mat_body.SetTexture("_MainTex", tex_Body);
        mat_head.SetTexture("_DissolveSrc", tex_HeadWB);
        mat_body.SetTexture("_DissolveSrc", tex_BodyWB);
        m_fTime = 1f;

        mat_headL.shader = Glow;
        mat_bodyL.shader = Glow;
        mat_headL.SetTexture("_Texture", tex_HeadL);
        mat_bodyL.SetTexture("_Texture", tex_BodyL);
        start = true;

        PlayBirthAnimator(sex);
        
    }

    void PlayBirthAnimator(float sex)
    {
        // CameraMove is turned off while the clip plays; Play or Skip turns it back on.
        camera_ani.GetComponent<CameraMove>().enabled = false;

        camera_ani.Play("Base Layer.cameraAni", 0, 0);
    }

    public IEnumerator Play(float sex, Texture tex)
    {
        ResetEffect(sex, tex);

        isSkip = false;
        // Keeps waiting until both the dissolve is done and the camera clip has reached its end,
        // or until Skip sets isSkip.
        while ((m_fTime > 0.050f || camera_ani.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) && !isSkip)
            yield return null;

        camera_ani.GetComponent<CameraMove>().enabled = true;
    }

    public void Skip()
    {
        // Zeroing the timer makes the next Dissolve call take its finishing branch.
        m_fTime = 0;
        isSkip = true;
        camera_ani.Play("Base Layer.default", 0, 0);
        camera_ani.GetComponent<CameraMove>().enabled = true;
        UISystem.SkipButtonVisiable = false;
    }
}
