/*
 * Serializable theme data: each Theme bundles a title, an index, its art and five colors with
 * defaults, and a ThemePack asset holds a titled list of them.
 */
using UnityEngine;
using System.Collections.Generic;
	
[System.Serializable]
public class Theme 
{
	public string title;
	public int index;

	public Texture2D texture;
	public Sprite illustration;
	public Sprite background;
	public Color stageColor = new Color(0.69411767f,0.8666667f,0.99607843f);
	public Color backgroundColor1 = new Color(0.69411767f,0.8666667f,0.99607843f);
	public Color backgroundColor2 = new Color(0.69411767f,0.8666667f,0.99607843f);
	public Color lightColor = new Color(0.99607843f,0.9843137f,0.8862745f);
	public Color frameColor = new Color(0.45490196f,0.32156864f,0.19215687f);



}
	
[System.Serializable]
public class ThemePack : ScriptableObject 
{
	public string title;
	public List<Theme> themeList = new List<Theme>();
}
