/*
 * Stage catalogue asset: build indices of the fixed scenes with their assets, casual stages with
 * an order array, and arcade stages with their own order, time limit and challenge arrays.
 */
using UnityEngine;

[System.Serializable]
public class CStage
{
    public string name;
    public Sprite thumbnail;
    public int stage;

    public Object sceneAsset;
}

public class CStageList : ScriptableObject
{
    public Object mainMenuSceneAsset;
    public int mainMenuScene = 0;
    public Object podiumSceneAsset;
    public int podiumScene = 1;
    public Object gameSceneAsset;
    public int gameScene = 2;
    public Object inputConfigSceneAsset;
    public int inputConfigScene = 3;

    //Casual stages
    public CStage[] stages;
    public int[] order;

    //Arcade stages
    public CStage[] arcadeStages = new CStage[0];
    /// <summary>
    /// These start empty, so missing arcade data reads as zero-length arrays, not null.
    /// </summary>
    public int[] arcadeOrder = new int[0];
    public float[] arcadeTimeLimits = new float[0];
    public CProgress.Challenge[] arcadeChallenges = new CProgress.Challenge[0];
}
