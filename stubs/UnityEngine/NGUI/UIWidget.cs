// Stand-in for NGUI's widgets (UIWidget, UISprite, UILabel, UITexture) and UIAtlas: plain state, nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int depth;
    public int OriginDepth;     // the project's saved base depth (CUIManager)
    public int width = 100;
    public int height = 100;
    public Color color = Color.white;

    // Whole-pixel position at scale one; sizes come from the art, which is not here.
    public void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
        transform.localScale = Vector3.one;
    }

    // Nothing is drawn, so there is no geometry to rebuild; a size below the smallest a widget may have (2) is raised.
    public void MarkAsChanged()
    {
        width = Mathf.Max(width, 2);
        height = Mathf.Max(height, 2);
    }
}

public class UISprite : UIWidget
{
    public string spriteName = "";

    public UIAtlas atlas { get; set; }     // a property, so a view's binder leaves it alone
}

public class UILabel : UIWidget
{
    public string text = "";
    public int maxLineCount;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour
{
}
