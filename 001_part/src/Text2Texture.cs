/*
 * Renders strings into RenderTextures using a hidden GUIText and Camera on the same GameObject,
 * and can splice inline icons into the text. The second RenderString splits on '#'. It renders
 * each text piece to its own texture through RenderToTexture and takes each icon piece from one of
 * two icon arrays. It then lays all pieces side by side on pooled quads in front of the camera and
 * renders them again into one combined texture through RenderCameraToTexture. The camera and
 * GUIText are shared by every call, so Awake must run first to fetch and disable them.
 */
using UnityEngine;
using System.Collections.Generic;
using Resources = UnityEngine.Resources;


public class Text2Texture : MonoBehaviour
{
    /// <summary>
    /// A piece of text between '#' marks is treated as an icon only when it exactly matches one of
    /// these names. The matching value indexes both icon arrays, and MaxNum sets their length.
    /// </summary>
    enum Icons
    {
        USE = 0,
        CRO = 1,
        JMP = 2,
        DIL = 3,
        DIR = 4,
        SNK = 5,
        AIM = 6,
        GSU = 7,
        GSD = 8,
        GSR = 9,
        GSL = 10,
        GS1 = 11,
        GS2 = 12,
        RUN = 13,
        THR = 14,
        HAL = 15,
        OK = 16,
        SSP = 17,
        BCK = 18,
        DEL = 19,
        CRH = 20,
        GP1 = 21,
        GP2 = 22,
        INT = 23,
        JUM = 24,
        JUL = 25,
        JUR = 26,
        SNE = 27,
        CHT = 28,
        GPA = 29,
        GPB = 30,
        GPC = 31,
        GPD = 32,
        AME = 33,
        MaxNum = 34
    };

    /// <summary>
    /// Chooses which icon array GetIcon reads: LedScreen reads m_acIcons, and any other value reads
    /// m_acIconsNormal.
    /// </summary>
    public enum eIconSet
    {
        LedScreen,
        Normal
    };

    private GUIText cGUIText;
    private Camera cCamera;

    /// <summary>
    /// Extra pixels added to the width of a text piece that ends in a space, or that is the last
    /// text piece of an icon string.
    /// </summary>
    public int m_nTerminatorPixels = 10;

    public Texture[] m_acIcons = new Texture[(int)Icons.MaxNum];
    public Texture[] m_acIconsNormal = new Texture[(int)Icons.MaxNum];

    /// <summary>
    /// Pooled quads used to composite icon strings. Piece i of a split string is drawn on quad i,
    /// so the list must hold at least as many quads as the string has pieces.
    /// </summary>
    public List<GameObject> m_lstQuads = new List<GameObject>();

    private Texture GetIcon(eIconSet set, int idx)
    {
        if (set == eIconSet.LedScreen)
            return m_acIcons[idx];
        else
            return m_acIconsNormal[idx];
    }

    /// <summary>
    /// Both components must be on this GameObject. They are disabled so that nothing draws except
    /// through the explicit Render calls below, and the quads stay hidden until a composite needs
    /// them.
    /// </summary>
    void Awake()
    {
        cGUIText = GetComponent<GUIText>();
        cCamera = GetComponent<Camera>();

        cCamera.enabled = false;
        cGUIText.enabled = false;

        for (int i = 0; i < m_lstQuads.Count; i++)
        {
            m_lstQuads[i].SetActive(false);
        }
    }

    public RenderTexture CreateTexture(int width, int height)
    {
        RenderTexture cTexture = new RenderTexture(width, height, 0);
        cTexture.Create();

        return cTexture;
    }

    private string[] SplitString(string strText, char[] achDelimiters)
    {
        string[] astrSplit = strText.Split(achDelimiters);
        return astrSplit;
    }

    /// <summary>
    /// Draws into a texture the caller already has. The y offset equal to texture.height places the
    /// text from the top edge. When clrbkd is false, the text is drawn over the existing contents
    /// instead of clearing them first. The camera's previous clear flags are restored afterwards.
    /// </summary>
    public void RenderString(eIconSet set, RenderTexture texture, bool clrbkd, Vector2 offset, Font font, int fontSize, Color color, Color backgroundColor, string Text)
    {
        cGUIText.enabled = true;
        cGUIText.text = Text;
        cGUIText.font = font;
        cGUIText.fontSize = fontSize;
        cGUIText.color = color;

        cGUIText.pixelOffset = offset + new Vector2(0, texture.height);
        cCamera.targetTexture = texture;
        cCamera.backgroundColor = backgroundColor;
        CameraClearFlags ePrevClearFlags = cCamera.clearFlags;
        cCamera.clearFlags = clrbkd ? CameraClearFlags.SolidColor : CameraClearFlags.Nothing;

        cCamera.Render();
        cCamera.targetTexture = null;
        cCamera.clearFlags = ePrevClearFlags;
        cGUIText.enabled = false;
    }

    public RenderTexture RenderString(
        eIconSet set,
        Vector2 offset,
        Vector2 extra,
        Font font,
        int fontSize,
        Color color,
        Color backgroundColor,
        string Text,
        TextAnchor anchor = TextAnchor.UpperLeft,
        int minWidth = 0,
        int? nWidthRatio = default(int?),
        bool bApplyTerminators = false,
        bool bMaintainFont = false,
        bool bTutorialPopup = false)
    {
        // Unless bMaintainFont is set, Japanese and Russian replace the caller's font with the
        // app's language font.
        if (!bMaintainFont)
        {
            if (LanguageManager.CurrentLanguage == Language.Japanese)
            {
                font = App.getInstance().m_cJapaneseFont;
            }
            else if (LanguageManager.CurrentLanguage == Language.Russian)
            {
                font = App.getInstance().m_cRussianFont;
            }
        }

        // For example, "Press #USE# now" splits into "Press ", "USE" and " now". A leading or
        // doubled '#' produces empty pieces, which are skipped and leave a null texture slot.
        string[] astrSplit = SplitString(Text, new char[] { '#' });

        // Text with no '#' takes the else branch, which renders a single texture with no
        // terminator padding.
        if (astrSplit.Length > 1)
        {
            bool[] astrText = new bool[astrSplit.Length];
            Texture[] acTextures = new Texture[astrSplit.Length];

            for (int nCurrentSplit = 0; nCurrentSplit < astrSplit.Length; nCurrentSplit++)
            {
                if (astrSplit[nCurrentSplit] != string.Empty)
                {
                    if (System.Enum.IsDefined(typeof(Icons), astrSplit[nCurrentSplit]))
                    {
                        Icons icon = (Icons)System.Enum.Parse(typeof(Icons), astrSplit[nCurrentSplit]);
                        acTextures[nCurrentSplit] = GetIcon(set, (int)icon);
                        astrText[nCurrentSplit] = false;
                    }
                    else
                    {
                        astrText[nCurrentSplit] = true;

                        if (nCurrentSplit != (astrSplit.Length - 1))
                        {
                            acTextures[nCurrentSplit] = RenderToTexture(astrSplit[nCurrentSplit], font, fontSize, color, backgroundColor, anchor, offset, extra, minWidth, bApplyTerminators);
                        }
                        else
                        {   // final text texture always gets a terminator, hence forceterminator = true
                            acTextures[nCurrentSplit] = RenderToTexture(astrSplit[nCurrentSplit], font, fontSize, color, backgroundColor, anchor, offset, extra, minWidth, bApplyTerminators, true); 
                        }
                    }
                }
            }

            // The total width and the tallest height come from the non-null pieces only.
            int nTextureWidth = 0;
            int nTextureHeight = 0;
            CalculateTotalTextureWidth(acTextures, out nTextureWidth, out nTextureHeight);

            // When bTutorialPopup is set, the composite height is fixed at 45 instead of the
            // tallest piece, and icons below skip their height factor.
            nTextureHeight = bTutorialPopup ? 45 : nTextureHeight;

            GameObject[] acIconTextures = new GameObject[acTextures.Length];
                
            for (int i = 0; i < acIconTextures.Length; i++)
            {
                if (acTextures[i] != null)
                {
                    acIconTextures[i] = m_lstQuads[i];
                    acIconTextures[i].SetActive(true);

                    // A text quad is one unit tall and as wide as its pixel width divided by the
                    // composite height. For example, 100 pixels over a height of 64 gives 1.5625.
                    if (astrText[i])
                    {
                        acIconTextures[i].transform.localScale = new Vector3((float)acTextures[i].width / (float)nTextureHeight, 1.0f, 1.0f);
                    }
                    else
                    {
                        // An icon is scaled by fontSize over the composite height and kept at its
                        // own aspect ratio. For example, a 64x64 icon with fontSize 32 and height
                        // 64 gives 0.5 by 0.5. A 128-tall icon doubles the vertical factor through
                        // ratiod.
                        float ratio = (float)fontSize / (float)nTextureHeight;
                        float ratiod = bTutorialPopup ? 1.0f : acTextures[i].height / 64.0f;
                        float ratio2 = (float)acTextures[i].width / (float)acTextures[i].height;
                        acIconTextures[i].transform.localScale = new Vector3(ratio * ratio2, ratio * ratiod, 1.0f);
                    }

                    acIconTextures[i].renderer.material.SetTexture("_MainTex",acTextures[i]);

                    acIconTextures[i].transform.position = cCamera.transform.position;
                    acIconTextures[i].transform.position += cCamera.transform.forward;
                }
            }

            // The first pass lines the quads up from x = 0, each centred on its own slot. x ends
            // as the total width in quad units.
            float x = 0;
            for (int i = 0; i < acIconTextures.Length; i++)
            {
                if (acIconTextures[i] != null)
                {
                    acIconTextures[i].transform.position = new Vector3((x + (acIconTextures[i].transform.localScale.x * 0.5f)), acIconTextures[i].transform.position.y, acIconTextures[i].transform.position.z);
                    x += acIconTextures[i].transform.localScale.x;
                }
            }

            // The second pass shifts every quad left by half the total, so the row is centred on
            // zero.
            for (int i = 0; i < acIconTextures.Length; i++)
            {
                if (acIconTextures[i] != null)
                {
                    acIconTextures[i].transform.position = new Vector3(acIconTextures[i].transform.position.x - (x / 2), acIconTextures[i].transform.position.y, acIconTextures[i].transform.position.z);
                }
            }

            // The viewport width is the summed quad width, with a height of 1.
            RenderTexture cCombinedTexture = RenderCameraToTexture(nTextureWidth, nTextureHeight, x, 1.0f);

            for (int i = 0; i < acIconTextures.Length; i++)
            {
                if (acIconTextures[i] != null)
                {
                    acIconTextures[i].renderer.material.SetTexture("_MainTex", null);
                    acIconTextures[i].transform.localScale = Vector3.one;
                    acIconTextures[i].SetActive(false);

                    // Only RenderTexture pieces are freed; texture assets from the icon arrays are
                    // left untouched. The combined texture is returned unreleased, so the caller
                    // owns it.
                    if (acTextures[i] is RenderTexture)
                    {
                        (acTextures[i] as RenderTexture).Release();
                        Destroy(acTextures[i]);
                    }
                }
            }

            return cCombinedTexture;
        }
        else
        {
            return RenderToTexture(astrSplit[0], font, fontSize, color, backgroundColor, anchor, offset, extra, minWidth);
        }
    }

    /// <summary>
    /// Example: widths 100, 64 and 80 with heights 32, 64 and 32 give a width of 244 and a height
    /// of 64.
    /// </summary>
    private void CalculateTotalTextureWidth(Texture[] acTextures, out int nWidth, out int nHeight)
    {
        nWidth = 0;
        nHeight = 0;

        for (int i = 0; i < acTextures.Length; i++)
        {
            if (acTextures[i] != null)
            {
                nWidth += acTextures[i].width;
                
                if (nHeight < acTextures[i].height)
                {
                    nHeight = acTextures[i].height;
                }
            }
        }
    }

    /// <summary>
    /// Measures with whatever font, size and anchor the GUIText was last given. It does not enable
    /// the component.
    /// </summary>
    public float GetTextureWidth(string strText)
    {
        cGUIText.text = strText;
        Rect sRect = cGUIText.GetScreenRect();
        return sRect.width;
    }

    private RenderTexture RenderToTexture(string strText, Font cFont, int nFontSize, Color cColor, Color cBackgroundColor, TextAnchor eTextAnchor, Vector2 vec2Offset, Vector2 vec2Extra, int nMinWidth, bool bApplyTerminators = false, bool bForceTerminator = false)
    {
        cGUIText.enabled = true;

        bool bTerminator = false;

        // A single trailing space is removed before measuring and marks the piece for terminator
        // padding. A one-character string is left as it is.
        if ((strText.Length > 1) && (strText[strText.Length - 1] == ' '))
        {
            strText = strText.Remove(strText.Length - 1, 1);
            bTerminator = true;
        }

        cGUIText.text = strText;
        cGUIText.font = cFont;
        cGUIText.fontSize = nFontSize;
        cGUIText.color = cColor;
        cGUIText.anchor = eTextAnchor;

        Rect sRect = cGUIText.GetScreenRect();

        // Example: a rect width of 120 and extra.x of 4 gives 134. A minWidth of 150 raises that
        // to 150, and a terminator then makes it 160.
        int nTextureWidth = (int)(sRect.width + 10 + vec2Extra.x); // + 10 seems to be needed to get some buttons to render properly
        
        // Fix for minimum button width
        if (nTextureWidth < nMinWidth)
        {
            nTextureWidth = nMinWidth;
        }

        if (bTerminator || bForceTerminator)
        {
            nTextureWidth += m_nTerminatorPixels;
        }

        // The texture height is the measured text height plus extra.y.
        RenderTexture cTexture = new RenderTexture(nTextureWidth, (int)(sRect.height + vec2Extra.y), 0);
        cTexture.Create();

        // Right-aligned anchors place the text origin at the texture's right edge. All other
        // anchors start it at 1 pixel in.
        float fAnchorOffset = 1.0f;

        switch(eTextAnchor)
        {
            case TextAnchor.UpperRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.LowerRight:
                fAnchorOffset = nTextureWidth;
                break;
                    
            default:
                break;
        }

        // The y component equal to the texture height starts the text at the top edge.
        cGUIText.pixelOffset = vec2Offset + new Vector2(fAnchorOffset, sRect.height + vec2Extra.y);
        cCamera.targetTexture = cTexture;
        cCamera.backgroundColor = cBackgroundColor;

        // not sure why this camera renders true width with blurred edges on first render pass and scales back to fixed width after the final render pass
        cCamera.Render();
        cCamera.Render();
        cCamera.targetTexture = null;
        cGUIText.enabled = false;

        return cTexture;
    }

    /// <summary>
    /// The texture gets 2 more pixels of width than requested. It is cleared to transparent so that
    /// the gaps around the quads stay see-through. Afterwards the viewport is reset to full size,
    /// but the clear flags stay SolidColor and the background colour stays clear for later renders.
    /// </summary>
    private RenderTexture RenderCameraToTexture(int nWidth, int nHeight, float fViewportWidth, float fViewportHeight)
    {
        RenderTexture cCombinedTexture = new RenderTexture(nWidth + 2, nHeight, 0);
        cCombinedTexture.Create();

        RenderTexture.active = cCombinedTexture;
        cCamera.targetTexture = cCombinedTexture;

        cCamera.rect = new Rect(0, 0, fViewportWidth, fViewportHeight);
        cCamera.clearFlags = CameraClearFlags.SolidColor;
        cCamera.backgroundColor = Color.clear;

        cCamera.Render();

        cCamera.targetTexture = null;
        cCamera.rect = new Rect(0, 0, 1.0f, 1.0f);
        RenderTexture.active = null;

        return cCombinedTexture;
    }
}
