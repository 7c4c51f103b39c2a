using UnityEngine;
using System.Collections;

public class DefenselessTutoControl : MonoBehaviour {

    /// <summary>
    /// Counts accepted touches; the first and second touch each take a different branch in OnTouch.
    /// </summary>
    public int tutoCount;

    public bool touchOn = false;
    public BoxCollider touchcollider;
    public GameObject sp_touch;
    Vector3 touch_pos;

    public UILabel t_text;
    public DragonDefenselessControl pb;
    public GameObject fevertime;
    public UILabel t_count;
    /// <summary>
    /// Countdown start; Timer shows 3, 2, 1, 0 and ends the tutorial once this reaches -1.
    /// </summary>
    int timer = 3;

    // Use this for initialization
    void Start () {
        TutoControl.tuto = true;
        touchcollider.enabled = true;
        t_count.gameObject.SetActive(false);

        // The touch prompt appears one second after start, and touches are ignored until then.
        Invoke("TutoStart", 1);

    }

    void TutoStart()
    {
        touchOn = true;
        sp_touch.gameObject.SetActive(true);
    }

    public void OnTouch()
    {
        if(touchOn)
        {
            touchOn = false;
            sp_touch.gameObject.SetActive(false);
            tutoCount++;
            if (tutoCount == 1)
            {
                // Re-arms the touch prompt three seconds after the first touch.
                Invoke("TutoStart", 3);

                pb.tuto = false;
                StartCoroutine(Attack());
            }
            else if (tutoCount == 2)
            {
                t_count.gameObject.SetActive(true);
                t_text.transform.parent.gameObject.SetActive(false);
                Destroy(fevertime.gameObject);
                InvokeRepeating("Timer", 0.5f, 1);
                touchOn = false;
                touchcollider.enabled = false;
                return;
            }
            // Only the first touch gets here, since the second returns early, so the key is
            // "defenselesstuto1".
            t_text.text = Localization.Get("defenselesstuto" + tutoCount) ;
        }
    }

    IEnumerator Attack()
    {
        // Nine attacks 0.2 seconds apart, about 1.8 seconds, which ends before the prompt returns.
        for (int i = 0; i < 9; ++i)
        {
          
                GameManager.instance.character.Attack();

          

            yield return new WaitForSeconds(0.2f);
        }
       
    }

    void Timer()
    {
        t_count.text = timer.ToString();
        timer--;

        

        // Shown at 0.5, 1.5, 2.5 and 3.5 seconds; after showing 0 the value is -1.
        if (timer == -1)
        {
            TutoControl.tuto = false; 
            UserData.BreathTuto = true;
            CancelInvoke("Timer");

            GameManager.instance.raidData.GetComponent<FireBreathEvent>().Success();
            Destroy(gameObject);
        }
    }
}
