/*
 * Sequences a round. After a 5-second Setup wait, the Hide phase gives the player hideTimer
 * seconds. A 3-second intermission then spawns the detective at PoliceSpawn, and the Seek phase
 * counts down seekTimer. Update drives both countdowns through timeRemaining and the timer text,
 * and the round ends when Seek runs out or when the detective reports the body during Seek.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public enum GameState
    {
        Setup,
        Hide,
        Intermission,
        Seek,
        Score,
        End,
    }

    public GameState currentGameState;

    public bool playerCanControl;

    public float hideTimer;
    public float seekTimer;

    public float timeRemaining;

    public Transform PoliceSpawn;

    public GameObject detective;

    public TMP_Text infoText;
    public TMP_Text timerText;

    public GameObject corpse;

    // Start is called before the first frame update
    void Start()
    {
        PoliceSpawn = GameObject.FindGameObjectWithTag("PoliceSpawn").transform;
        StartCoroutine(SetupPhaseCountdown());
    }

    public IEnumerator SetupPhaseCountdown()
    {
        yield return new WaitForSeconds(5);
        SetGameState(GameState.Hide);
        playerCanControl = true;
        timeRemaining = hideTimer;
    }

    public void DetectiveFoundBody()
    {
        // Only a report during Seek has any effect; in every other state the call does nothing.
        switch (currentGameState)
        {
            case GameState.Seek:
                timeRemaining = 888f;
                SceneManager.LoadScene(2);
                break;
        }
    }

    public void Win()
    {
        SceneManager.LoadScene(3);
    }

    public IEnumerator IntermissionCountdown()
    {
        // The state stays Hide through these 3 seconds, with its countdown frozen because
        // playerCanControl is already false.
        infoText.text = "The detective is coming...";
        yield return new WaitForSeconds(3);

        timeRemaining = seekTimer;
        SetGameState(GameState.Seek);

        GameObject npc;
        npc = Instantiate(detective);
        npc.GetComponent<DetectiveAgent>().searchTargetLocation = corpse.transform.position;
        npc.GetComponent<DetectiveAgent>().GM = this;

        npc.transform.position = PoliceSpawn.transform.position;
    }

    void SetGameState(GameState newGameState)
    {
        currentGameState = newGameState;
    }

    /// <summary>
    /// Returns the reduced value instead of changing a field, so callers must assign it back.
    /// </summary>
    float Countdown(float time)
    {
        time -= Time.deltaTime;

        return time;
    }

    // Update is called once per frame
    void Update()
    {
        switch (currentGameState)
        {
            case GameState.Setup:
                break;
            case GameState.Hide:
                if (playerCanControl)
                {
                    timeRemaining = Countdown(timeRemaining);
                    // The "##" format shows rounded whole seconds with no leading zeros: 12.6
                    // shows as 13, and values below 0.5 show as an empty string.
                    timerText.text = timeRemaining.ToString("##");
                    if (timeRemaining <= 0)
                    {
                        // Clearing playerCanControl stops the Hide countdown, so the intermission
                        // coroutine starts only once.
                        playerCanControl = false;
                        StartCoroutine(IntermissionCountdown());
                    }
                }
                break;
            case GameState.Seek:
                // Seek counts down without checking playerCanControl, and it calls Win when time
                // reaches zero.
                timeRemaining = Countdown(timeRemaining);
                timerText.text = timeRemaining.ToString("##");
                if (timeRemaining <= 0)
                {
                    playerCanControl = false;
                    Win();
                }
                break;
            default:
                break;
        }
    }
}
