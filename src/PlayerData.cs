/*
 * Keeps the player's score, level, hint-solution count and no-ads flag in fields mirrored to
 * PlayerPrefs; the constructor loads them through Init, and each mutator sets the field and then
 * writes the same key.
 */
using UnityEngine;

public class PlayerData{

	public int level_id;
	public int score;
	public int solutions;
	public bool no_ads;

	public PlayerData()
	{
		Init();
	}

	public void Init()
	{
		score = PlayerPrefs.GetInt("score", 0);
		level_id = PlayerPrefs.GetInt("level_id", GameGlobals.first_level_id);
		solutions = PlayerPrefs.GetInt("solutions", GameGlobals.solutionsFromStart);
		// PlayerPrefs has no bool type, so the flag is stored as 0 or 1, and only 1 reads as true.
		no_ads = PlayerPrefs.GetInt("no_ads", 0)==1?true:false;
	}

	public void LevelSolved()
	{
		score += 1;
		PlayerPrefs.SetInt("score", score);
	}

	public void SetScore(int score)
	{
		this.score = score;
		PlayerPrefs.SetInt("score", score);
	}

	public void ResetScoreAndClearPrefs()
	{
		// This wipes every key, including ShowFPS read by OptimizeFPS; Init then reloads the
		// fields with their defaults.
		PlayerPrefs.DeleteAll();
		Init();
	}

	public void AddSolutions(int amount)
	{
		solutions += amount;
		PlayerPrefs.SetInt("solutions", solutions);
	}

	public void SetSolutions(int total)
	{
		solutions = total;
		PlayerPrefs.SetInt("solutions", solutions);
	}

	public void DidPurchaseNoAds()
	{
		no_ads = true;
		PlayerPrefs.SetInt("no_ads", 1);
	}

	public void EnterNewLevel(int level_id)
	{
		this.level_id = level_id;
		PlayerPrefs.SetInt("level_id", level_id);
	}

}
