/*
 * Drives a mesh renderer's two-color gradient from the game manager's current theme, and keeps the
 * object scaled to a rect transform's size every frame.
 */
using UnityEngine;

public class GradientSprite : MonoBehaviour {
    public static GradientSprite instance;

    public MeshRenderer canvasRenderer;

    public RectTransform rectTransform;
    public Color topColor;
    public Color bottomColor;

    MaterialPropertyBlock block;


    void Awake()
    {
        instance = this;
        canvasRenderer = transform.GetComponent<MeshRenderer>();
    }

    public void UpdateGradient()
    {
        // A fresh property block sets the colors on this renderer alone; the colors change only
        // when this method is called again.
        block = new MaterialPropertyBlock();
        block.SetColor("_TopColor",DigIt.GameManager.instance.theme.backgroundColor1);
        block.SetColor("_BottomColor", DigIt.GameManager.instance.theme.backgroundColor2);
        canvasRenderer.SetPropertyBlock(block);
    }

    // Update is called once per frame
    void Update () {
        Vector3 s = Vector3.one;
        // Scale is a fifth of the rect size, e.g. a 500 by 1000 rect gives scale 100 by 200 with z
        // left at 1.
        s.x = rectTransform.rect.width * .2f;
        s.y = rectTransform.rect.height * .2f;
        transform.localScale = s;	
	}
}
