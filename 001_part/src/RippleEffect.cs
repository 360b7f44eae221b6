/*
 * Replaces the live frame with a frozen camera capture, then distorts that capture with a ripple
 * shader while an Animator ripple state plays. Callers run GrabScreenShot, then EnableEffect to
 * switch the component on and set the ripple center, then PlayEffect to start the state on
 * Animator layer 5. Update watches that layer, and when the state ends, Kill frees the material
 * and the capture.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RippleEffect : MonoBehaviour {

    public Vector2 mCenter = Vector2.zero;
    public float scale = 1.0f;
    public float freq = 0.03f;
    public float time = 0.0f;
    public float size = 1.0f;
    public float blend = 0.0f;

    public RenderTexture screenshot;
    public Shader shader;
    public RuntimeAnimatorController rippleController;

    private Material m_Material;

    private Animator cAnimator;
    private int rippleHash;
    private int rippleendHash;
    private int animationHash;
    /// <summary>
    /// Reports true from EnableEffect onward, covering the frames before the Animator reaches the
    /// ripple state.
    /// </summary>
    public bool isPlaying { get { return isplaying || bEffectEnabled; } }

    private bool isplaying = false;
    private bool bEffectEnabled = false;

    void OnRenderImage(RenderTexture source, RenderTexture destination) {
        if (this.screenshot == null || this.screenshot.IsCreated() == false) {
            Graphics.Blit(source, destination);
            return;
        }

        // Without a capture, the frame passes through unchanged.
        material.SetTexture("_RippleTex", this.screenshot);

        if (isplaying) {
            // A blend this close to zero skips the shader and shows the live frame.
            if (blend < 0.001f) {
                Graphics.Blit(source, destination);
            }
            else {
                material.SetVector("_Center", new Vector4(mCenter.x, mCenter.y, blend, 0.0f));
                material.SetVector("_Params", new Vector4(freq, time, scale, size));

                Graphics.Blit(source, destination, material);
            }
        }
        else {
            // Before the ripple state starts, only the capture is drawn, so the scene looks
            // frozen.
            Graphics.Blit(this.screenshot, destination);
        }
    }

    void Awake() {
        cAnimator = GetComponent<Animator>();
        rippleHash = Animator.StringToHash("Effects.ripple");
        rippleendHash = Animator.StringToHash("Effects.rippleend");
        bEffectEnabled = false;
    }

    void Start() {
        // Starts off so nothing is drawn until EnableEffect runs.
        enabled = false;
    }

    private Material material {
        get {
            if (m_Material == null) {
                m_Material = new Material(shader);
                m_Material.name = "RippleEffect";
                m_Material.hideFlags = HideFlags.DontSave;
            }
            return m_Material;
        }
    }

    void Kill() {
        if (m_Material) {
            Destroy(m_Material);
        }
        if (this.screenshot) {
            this.screenshot.Release();
            Destroy(this.screenshot);
        }
        enabled = false;
    }

    void Update() {
        // Kill runs only on the first frame after the ripple state is left.
        if (cAnimator.GetCurrentAnimatorStateInfo(5).nameHash == rippleHash) {
            isplaying = true;
        }
        else {
            if (isplaying) {
                bEffectEnabled = false;
                isplaying = false;
                Kill();
            }
        }
    }

    public void EnableEffect(Vector2 center) {
        bEffectEnabled = true;
        scale = freq = time = size = 0.0f;
        blend = 3.0f;
        // Mirrors the center about 0.5 on each axis, so 0.2 becomes 0.3.
        mCenter.x = -center.x + 0.5f;
        mCenter.y = -center.y + 0.5f;
        isplaying = false;
        enabled = true;
    }

    public void PlayEffect() {
        cAnimator.CrossFade(rippleHash, 0.0f, 5, 0.0f);
    }

    public void GrabScreenShot() {
        // Screen-sized capture with no depth buffer; Kill releases and destroys it.
        RenderTexture renderer = new RenderTexture(Screen.width, Screen.height, 0);
        renderer.generateMips = false;
        renderer.Create();

        RenderTexture.active = renderer;
        Camera cam = App.camera.camera;

        cam.targetTexture = renderer;
        cam.Render();
        cam.targetTexture = null;
        RenderTexture.active = null;

        this.screenshot = renderer;
    }
}
