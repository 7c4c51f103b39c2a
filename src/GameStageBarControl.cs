/*
 * Draws a progress bar of stage markers for the selected chapter and moves a highlight along it.
 * Init sizes and places one marker per normal stage from GameManager.StageType. Move tweens the
 * highlight to the current stage's marker or to the boss icon, and stage 1 rebuilds the bar
 * through Reset. The bar hides itself in raids, in test mode and from chapter 21 on.
 */
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameStageBarControl : MonoBehaviour
{
    public GameObject p_sp_stage;
    /// <summary>
    /// Markers created by Create in stage order; Move reads index Stage - 2.
    /// </summary>
    List<UISprite> stageOn = new List<UISprite>();
    public UISprite sp_firstOn;
    public UISprite sp_On;
    public UISprite sp_bossOn;
    public UIWidget panel;

    public void Init()
    {
        if (RaidData.RaidBattle || GameManager.instance.GetComponent<TestMode>().enabled)
        {
            gameObject.SetActive(false);
            return;
        }

        stageOn.Clear();
        sp_bossOn.enabled = false;
        sp_On.enabled = false;
        sp_On.transform.localPosition = sp_firstOn.transform.localPosition;
        sp_firstOn.enabled = true;

        int count = 0;
        int chapter = GameManager.SelectChapter;
        if (chapter > 20)
        {
            this.gameObject.SetActive(false);
            return;
        }
        // Counts entries from index 1 up to and including the first containing "b"; e.g. five
        // entries ending at the boss give count 5, of which count - 2 = 3 get markers spread over
        // the panel width.
        for (int i = 1; i < GameManager.StageType[chapter - 1].Length; i++)
        {
            count++;
            if (GameManager.StageType[chapter - 1][i].Contains("b"))
            {
                break;
            }
        }

        float width = panel.localSize.x / (count - 2);
        Create(width, count);
    }
    void Create(float width, int count)
    {
        stageOn.Clear();
        for (int i = 0; i < count - 2; i++)
        {
            UISprite marker = NGUITools.AddChild(panel.gameObject, p_sp_stage).GetComponent<UISprite>();
            stageOn.Add(marker);
        }
        StartCoroutine(PlaceStages(width));
    }
    IEnumerator PlaceStages(float width)
    {
        for (int i = 0; i < stageOn.Count; i++)
        {
            // Centres each marker in its slot: a panel 300 wide with 3 markers gives x = 50, 150,
            // 250.
            stageOn[i].transform.localPosition = new Vector3(width * i + (width * 0.5f), 0, 0);
        }
        yield return null;
    }
    public void Move()
    {
        if (GameManager.SelectChapter > 20)
        {
            return;
        }

        MonsterData.StageType type = MonsterData.stageType;

        int stage = GameManager.instance.Stage;

        if (stage == 1)
        {
            Reset();
        }
        else
        {
            // Pulsing scale tween tagged "scale", stopped by OnScaleTweenStop or OnTweenComplete.
            DG.Tweening.DOTween.To(() => Vector3.one, (value) => { sp_On.transform.localScale = value; }, Vector3.one*1.7f, .3f).SetEase(DG.Tweening.Ease.Linear).SetLoops(-1, DG.Tweening.LoopType.Yoyo).SetId( "scale").Play();

            if (type == MonsterData.StageType.Normal || type == MonsterData.StageType.Random)
            {
                // Stage 2 goes to marker 0; a stage past the last marker throws from the list
                // indexer, and the catch sends the highlight to the boss instead.
                try
                {
                    // Because sp_On is parented to the marker here, Reset must move it back before
                    // destroying markers.
                    sp_On.transform.parent = stageOn[stage - 2].transform;
                    sp_On.enabled = true;

                    DG.Tweening.DOTween.To(() => sp_On.transform.position, value => sp_On.transform.position = value, stageOn[stage - 2].transform.position, 2).SetEase(DG.Tweening.Ease.Linear).OnComplete(OnScaleTweenStop).Play();
                    sp_firstOn.enabled = false;
                }
                catch
                {
                    BossOn();
                }
            }
            else if (type == MonsterData.StageType.Boss)
            {
                BossOn();
            }

        }
    }
    void BossOn()
    {
        // Starts another "scale" tween even when Move already started one; Kill("scale") stops
        // both.
        DG.Tweening.DOTween.To(() => Vector3.one, (value) => { sp_On.transform.localScale = value; }, Vector3.one * 1.7f, .3f).SetEase(DG.Tweening.Ease.Linear).SetLoops(-1, DG.Tweening.LoopType.Yoyo).SetId( "scale").Play();
        DG.Tweening.DOTween.To(() => sp_On.transform.position, value => sp_On.transform.position = value, sp_bossOn.transform.position, 2).SetEase(DG.Tweening.Ease.Linear).OnComplete(OnTweenComplete).Play();
        sp_firstOn.enabled = false;
    }
    void OnScaleTweenStop()
    {
        DG.Tweening.DOTween.Kill("scale");
        sp_On.transform.localScale = Vector3.one;
    }
    void OnTweenComplete()
    {
        DG.Tweening.DOTween.Kill("scale");
        sp_On.enabled = false;
        sp_bossOn.enabled = true;
    }
    void Reset()
    {
        // sp_On may be a child of a marker, so it is moved back first or Destroy would remove it
        // too.
        sp_On.transform.parent = transform;
        sp_On.transform.localPosition = sp_firstOn.transform.localPosition;
        
        for (int i = stageOn.Count-1; i >= 0; i--)
        {
            Destroy(stageOn[i].gameObject);
        }
        // Init clears the list and builds a new set of markers; the old ones are removed at frame
        // end by Destroy.
        Init();
    }
}
