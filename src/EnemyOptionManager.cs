using System.Collections.Generic;
using System;
using UnityEngine;

public class EnemyOptionManager
{
    [ReadOnly] public float maxHealth = 0;
    [ReadOnly] public float maxAttack = 0;
    [ReadOnly] public float maxRange = 0;
    [ReadOnly] public float maxSpeed = 0;
	[ReadOnly] public Dictionary<string, EnemyOption> dictionary = new Dictionary<string, EnemyOption>();

	public EnemyOptionManager(GridDataSet gridDataSet)
	{
		CreateEnemyOptionFromString("crawler", gridDataSet.Get("crawler"));
		CreateEnemyOptionFromString("hatcher", gridDataSet.Get("hatcher"));
		CreateEnemyOptionFromString("grunt", gridDataSet.Get("grunt"));
		CreateEnemyOptionFromString("centurion", gridDataSet.Get("centurion"));
	}

	public void CreateEnemyOptionFromString(string type, string info)
	{
        info = string.IsNullOrEmpty(info) ? "1|0|" + System.DateTime.UtcNow.ToString("O") + "|0" : info;

		string[] incomingValues = info.Split('|');
		int incomingLevel = Int32.Parse(incomingValues[0]);
		int incomingAmountQueued = Int32.Parse(incomingValues[1]);
		DateTime incomingTimeCompleted = Convert.ToDateTime(incomingValues[2]).ToUniversalTime();
		int incomingAmountActuallyLoaded = Int32.Parse(incomingValues[3]);



		int[] zbRequirements = null;
		int[] costs = null;
		int[] loadTimes = null;
		float[] speeds = null;
		float[] fireRates = null;
		float[] ranges = null;
		float[] damages = null;
		float[] healths = null;
		switch (type)
		{
			// values per level, index 0 discarded
			case "grunt":
				zbRequirements /*						index 0 is trash*/	   = new int[] {  0,  2,  5,  5,  5,  5 };
				costs /*								index 0 is trash*/	   = new int[] {  0, 25, 24, 28, 32, 36 };
				loadTimes /*							index 0 is trash*/	   = new int[] {  0, 25, 60, 60, 60, 60 };
				speeds /*								index 0 is trash*/	   = new float[] {0.0f, 0.4f, 2f, 2f, 2f, 2f};
				fireRates /*							index 0 is trash*/	   = new float[] { 0.0f, 1.0f, 1f, 1f, 1f, 1f };
				ranges /*								index 0 is trash*/	   = new float[] { 0.0f, 0.05f, 5f, 5f, 5f, 5f };
				damages /*								index 0 is trash*/	   = new float[] {0.0f, 45f, 22f, 25f, 30f, 35f };
				healths /*								index 0 is trash*/	   = new float[] { 0.0f, 275f, 55f, 60f, 65f, 70f };
				break;
			case "centurion":
				zbRequirements /*						index 0 is trash*/ 	   = new int[] {  0,  2,  5,  5,  5,  5 };
				costs /*								index 0 is trash*/ 	   = new int[] {  0, 35, 24, 28, 32, 36 };
				loadTimes /*							index 0 is trash*/ 	   = new int[] {  0, 30, 60, 60, 60, 60 };
				speeds /*								index 0 is trash*/ 	   = new float[] { 0.0f, 0.3f, 2f, 2f, 2f, 2f };
				fireRates /*							index 0 is trash*/ 	   = new float[] { 0.0f, 1.75f, 1f, 1f, 1f, 1f };
				ranges /*								index 0 is trash*/ 	   = new float[] { 0.0f, 2.4f, 5f, 5f, 5f, 5f };
				damages /*								index 0 is trash*/ 	   = new float[] { 0.0f, 75f, 22f, 25f, 30f, 35f };
				healths /*								index 0 is trash*/ 	   = new float[] { 0.0f, 255f, 55f, 60f, 65f, 70f };
				break;
			case "crawler":
				zbRequirements /*						index 0 is trash*/ 	   = new int[] { 0, 1, 1, 1, 1, 1 };
				costs /*								index 0 is trash*/ 	   = new int[] { 0, 10, 6, 7, 8, 9 };
				loadTimes /*							index 0 is trash*/ 	   = new int[] { 0, 15, 20, 20, 20, 20 };
				speeds /*								index 0 is trash*/ 	   = new float[] {0.0f, 0.8f, 5f, 5f, 5f, 5f };
				fireRates /*							index 0 is trash*/ 	   = new float[] { 0.0f, 1.0f, 1f, 1f, 1f, 1f };
				ranges /*								index 0 is trash*/ 	   = new float[] { 0.0f, 0.05f, 0.1f, 0.1f, 0.1f, 0.1f };
				damages /*								index 0 is trash*/ 	   = new float[] { 0.0f, 25f, 6f, 7f, 8f, 9f };
				healths /*								index 0 is trash*/ 	   = new float[] { 0.0f, 100f, 55f, 60f, 65f, 70f };
				break;
			case "hatcher":
				zbRequirements /*						index 0 is trash*/ 	   = new int[] { 0, 4, 5, 5, 5, 5 };
				costs /*								index 0 is trash*/ 	   = new int[] { 0, 95, 24, 28, 32, 36 };
				loadTimes /*							index 0 is trash*/ 	   = new int[] { 0, 60, 60, 60, 60, 60 };
				speeds /*								index 0 is trash*/ 	   = new float[] { 0.0f, 0.25f, 2f, 2f, 2f, 2f };
				fireRates /*							index 0 is trash*/ 	   = new float[] { 0.0f, 1.0f, 1f, 1f, 1f, 1f };
				ranges /*								index 0 is trash*/ 	   = new float[] { 0.0f, 0.1f, 5f, 5f, 5f, 5f };
				damages /*								index 0 is trash*/ 	   = new float[] {0.0f, 95f, 22f, 25f, 30f, 35f };
				healths /*								index 0 is trash*/ 	   = new float[] { 0.0f, 450f, 55f, 60f, 65f, 70f };
				break;
		}

		EnemyOption eo = new EnemyOption(type, incomingLevel, zbRequirements, costs, loadTimes, incomingTimeCompleted, incomingAmountQueued, incomingAmountActuallyLoaded, speeds, fireRates, ranges, damages, healths);

		if(dictionary.ContainsKey(type))
		{
			Debug.LogWarning("already has key");
		}
		else
		{
			dictionary.Add(type, eo);
            if (this.maxSpeed < speeds[1]) this.maxSpeed = speeds[1];
            if (this.maxAttack < damages[1]) this.maxAttack = damages[1];
            if (this.maxHealth < healths[1]) this.maxHealth = healths[1];
            if (this.maxRange < ranges[1]) this.maxRange = ranges[1];
		}
        try
        {
            GameObject o = GameObject.Find("Load Panel " + type);
            if (o == null)
            {
                Debug.LogError("GO NUll for " + type);
            }
            EnemyLoadPanel elp = o.GetComponent<EnemyLoadPanel>();
            elp.InitEnemyLoadPanel(eo);
        }
        catch(Exception)
        {
            Debug.LogError("failed to load enemy: " + type);
        }
    }
}
