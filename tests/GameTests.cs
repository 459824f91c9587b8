/*
 * Drives the game headlessly through Program.Begin and Program.Play, then checks its state through
 * tag lookups, component fields and what it prints. The constructor swaps Console.Out for a
 * StringWriter and Dispose puts it back, so each test reads its own Debug.Log and TMP_Text output
 * from printed. Engine objects, Time, Input and Random are static and survive from test to test,
 * so parallel runs are disabled and times are measured from Time.time at a test's start. Until is
 * the common wait: it plays empty frames and fails if its condition does not hold within its cap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter printed = new StringWriter();

    public GameTests()
    {
        Console.SetOut(printed);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    static GameObject Tagged(string tag) => GameObject.FindGameObjectWithTag(tag);

    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>Plays empty frames until done holds, and gives the game time then.</summary>
    static float Until(Func<bool> done)
    {
        // 5000 frames of 0.02 s cap every wait at 100 s of game time.
        for (int frame = 0; frame < 5000 && !done(); frame++)
        {
            Program.Play("");
        }
        Assert.True(done());
        return Time.time;
    }

    /// <summary>
    /// Splitting on line yields one piece more than its occurrences: "aXbX" split on "X" gives
    /// three pieces, so the count is 2.
    /// </summary>
    static int Count(string text, string line) => text.Split(line).Length - 1;

    /// <summary>Plays the round until Seek has begun, and the frame in which the detective starts.</summary>
    static DetectiveAgent Seek()
    {
        GameManager manager = Tagged("GameController").GetComponent<GameManager>();
        Until(() => manager.currentGameState == GameManager.GameState.Seek);
        Program.Play("");
        return Tagged("Detective").GetComponent<DetectiveAgent>();
    }

    [Fact]
    public void SwapSceneClicksBetweenTitleAndGameAndEscapeQuits()
    {
        Program.Begin(0);
        // Begin leaves every button up, so the first frame's left is a press. The scene change
        // shows at once because LoadPending runs at the end of that frame.
        Program.Play("left");
        Assert.Equal("Game", Scene);
        Program.Begin(3);
        Program.Play("");
        Program.Play("left");
        Assert.Equal("TitleCard", Scene);
        // The stub's GetKeyUp fires in the frame after Escape is held and then released, so the
        // game still plays after the esc line and quits after the empty one.
        Program.Play("esc");
        Assert.True(Application.isPlaying);
        Program.Play("");
        Assert.False(Application.isPlaying);
    }

    [Fact]
    public void PlayerThrustsWhereTheDollyTurnsUpToMaximumVelocityAndTiltsTheCamera()
    {
        Program.Begin(1);
        GameObject player = Tagged("Player");
        Rigidbody body = player.GetComponent<Rigidbody>();
        // With zero drag only thrust changes the speed. 200 frames are 4 s, and the speed must
        // settle near 20, almost wholly along x after the x=90 turn.
        body.drag = 0;
        Program.Play("x=90");
        Program.Play("right *200");
        Assert.InRange(body.velocity.magnitude, 20f, 20.2f);
        Assert.InRange(body.velocity.x, 19.9f, 20.2f);

        Animator camera = player.transform.Find("CameraDolly/CameraPivot/CharacterCamera").GetComponent<Animator>();
        Program.Play("y=100");
        Assert.Equal(1f, camera.GetFloat("angle"));
        // A single frame of y=100 must read 1 and three frames of -30 must read -1, so the angle
        // is expected to stay between -1 and 1.
        Program.Play("y=-30 *3");
        Assert.Equal(-1f, camera.GetFloat("angle"));

        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Program.Play("middle");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // Each line makes a new held array, so two middle lines in a row read as one hold. The
        // empty line releases the button, so the second middle is a new press.
        Program.Play("");
        Program.Play("middle");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void LeftButtonCarriesTheCorpseBleedingAndThrowsItAlongTheCamera()
    {
        Program.Begin(1);
        GameObject player = Tagged("Player");
        GameObject corpse = Tagged("Corpse");
        Rigidbody corpseBody = corpse.GetComponent<Rigidbody>();
        // A bleed chance of 100 makes every carried frame drop blood, so 61 is one frame for x=90
        // plus the 60 of "*60".
        player.GetComponent<CharacterMovement>().bleedChance = 100;
        Program.Play("");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Evidence"));

        Program.Play("left");
        Transform package = player.transform.Find("Package");
        Assert.True(corpseBody.isKinematic);
        Assert.False(corpse.GetComponent<Collider>().enabled);
        Assert.True(corpse.transform.position == package.position);
        Assert.True(player.transform.Find("CameraDolly/DonPenguin").GetComponent<Animator>().GetBool("hasPackage"));

        Program.Play("x=90");
        Program.Play("*60");
        int drops = GameObject.FindGameObjectsWithTag("Evidence").Length;
        Assert.Equal(61, drops);
        Assert.True(corpse.transform.position == package.position);

        Program.Play("left");
        Vector3 look = player.transform.Find("CameraDolly/CameraPivot/CharacterCamera").forward;
        Assert.False(corpseBody.isKinematic);
        Assert.True(corpse.GetComponent<Collider>().enabled);
        Assert.Null(corpse.transform.parent);
        Assert.True(corpseBody.velocity == look);
        Assert.InRange(player.GetComponent<CharacterMovement>().actionCooldown, 4.9f, 5f);

        // 100 frames are 2 s, well inside the roughly 5 s cooldown checked above, and the test
        // expects the corpse not to be picked up again.
        Program.Play("left *100");
        Assert.False(corpseBody.isKinematic);
        Assert.Equal(drops + 1, GameObject.FindGameObjectsWithTag("Evidence").Length);
    }

    [Fact]
    public void CadaverBurnsUnburnsChopsAndBoxes()
    {
        Program.Begin(1);
        Program.Play("");
        GameObject corpse = Tagged("Corpse");
        Cadaver cadaver = corpse.GetComponent<Cadaver>();
        Material material = corpse.GetComponent<Renderer>().material;
        Animator states = corpse.GetComponent<Animator>();
        // Color has no Equals of its own, so these compare all four floats exactly.
        Assert.Equal(Color.white, material.GetColor("_Color"));
        cadaver.Burn();
        Assert.Equal(new Color(0.4f, 0.16f, 0.05f), material.GetColor("_Color"));
        cadaver.Unburn();
        Assert.Equal(Color.white, material.GetColor("_Color"));
        cadaver.Chop();
        cadaver.Box();
        Assert.True(states.GetBool("Chopped"));
        Assert.True(states.GetBool("Boxed"));
    }

    [Fact]
    public void NpcAnimationsKeepOneStateOn()
    {
        Program.Begin(1);
        Program.Play("");
        GameObject npc = Tagged("NPC");
        Animator states = npc.GetComponent<Animator>();
        string[] bools = { "isIdling", "isWalking", "isWorking", "isInspecting", "isShoked" };
        string[] methods = { "Idle", "Walk", "Work", "Inspect", "Shock" };
        for (int i = 0; i < methods.Length; i++)
        {
            // Idle is not invoked: the first pass checks the state the NPC is in after one frame,
            // with no call.
            if (i > 0)
            {
                // The methods are non-public, so they are called through reflection.
                typeof(NPC_Animations).GetMethod(methods[i], BindingFlags.Instance | BindingFlags.NonPublic).Invoke(npc.GetComponent<NPC_Animations>(), null);
            }
            for (int j = 0; j < bools.Length; j++)
            {
                Assert.Equal(i == j, states.GetBool(bools[j]));
            }
        }
    }

    [Fact]
    public void BounceScalesWithTime()
    {
        Program.Begin(0);
        Program.Play("*40");
        // Time.now advances after Update, so the last of the 40 frames ran at Time.time -
        // deltaTime. Starting from 0, Update saw 0.78 while Time.time reads 0.8.
        float scale = 1f + Mathf.Sin(Time.time - Time.deltaTime) * 0.1f;
        Assert.True(Tagged("Title").transform.localScale == new Vector3(scale, scale, scale));
        Assert.NotEqual(1f, scale);
    }

    [Fact]
    public void RoundRunsFromSetupThroughHideAndIntermissionToSeekAndTheEscape()
    {
        Program.Begin(1);
        // Time keeps running across tests, so every timing is taken relative to start.
        float start = Time.time;
        GameManager manager = Tagged("GameController").GetComponent<GameManager>();
        // A disabled collider is left out of every raycast and contact check in the engine, so
        // nothing can touch or see the corpse.
        Tagged("Corpse").GetComponent<Collider>().enabled = false;
        // Setup lasts 5 s; with hideTimer 10 the "coming" message falls at 15 s and Seek at 18 s,
        // and with seekTimer 20 the escape falls at 38 s.
        Assert.InRange(Until(() => manager.currentGameState == GameManager.GameState.Hide) - start, 4.95f, 5.05f);
        Assert.True(manager.playerCanControl);
        Program.Play("");
        Assert.Equal("10", manager.timerText.text);
        Assert.InRange(Until(() => manager.infoText.text == "The detective is coming...") - start, 14.95f, 15.1f);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Detective"));
        Assert.InRange(Until(() => manager.currentGameState == GameManager.GameState.Seek) - start, 17.95f, 18.15f);
        GameObject detective = Assert.Single(GameObject.FindGameObjectsWithTag("Detective"));
        Assert.True(detective.transform.position == Tagged("PoliceSpawn").transform.position);
        Assert.InRange(Until(() => Scene != "Game") - start, 37.9f, 38.2f);
        Assert.Equal("Escaped", Scene);
    }

    [Fact]
    public void DetectiveFoundBodyLosesOnlyDuringSeek()
    {
        Program.Begin(1);
        Program.Play("");
        GameManager manager = Tagged("GameController").GetComponent<GameManager>();
        // Outside Seek the call leaves the scene unchanged; in Seek, Caught loads at the end of
        // the next frame.
        manager.DetectiveFoundBody();
        Program.Play("");
        Assert.Equal("Game", Scene);
        manager.currentGameState = GameManager.GameState.Seek;
        manager.DetectiveFoundBody();
        Program.Play("");
        Assert.Equal("Caught", Scene);
    }

    [Fact]
    public void DetectivePatrolsWithinSearchRadiusAndInspectsAVisibleHidingSpot()
    {
        Program.Begin(1);
        // Seeding after Begin fixes the random patrol targets for this test.
        UnityEngine.Random.InitState(1);
        Tagged("Corpse").GetComponent<Collider>().enabled = false;
        DetectiveAgent detective = Seek();
        List<Vector3> targets = new List<Vector3>();
        Until(() =>
        {
            if (!targets.Contains(detective.walkTarget))
            {
                targets.Add(detective.walkTarget);
            }
            // Waits for at least three distinct walk targets and for the end of one inspection.
            return targets.Count > 2 && printed.ToString().Contains("Nothing there this time");
        });
        Assert.All(targets, t => Assert.True(Vector3.Distance(t, detective.searchTargetLocation) <= detective.searchRadius));
        string log = printed.ToString();
        int curious = log.IndexOf("Hmm, curious...");
        // IndexOf started at curious finds the first Bonk after it, which must come before the
        // first "Nothing there this time".
        Assert.InRange(log.IndexOf("Bonk", curious), curious, log.IndexOf("Nothing there this time"));
        Assert.Equal(1, detective.AIState);
    }

    [Fact]
    public void EachNewPieceOfEvidenceHalvesTheSearchRadiusOnce()
    {
        Program.Begin(1);
        Tagged("Corpse").GetComponent<Collider>().enabled = false;
        DetectiveAgent detective = Seek();
        GameObject blood = Tagged("Player").GetComponent<CharacterMovement>().blood;
        foreach (float radius in new[] { 6f, 3f })
        {
            // A copy of the blood prefab enters the scene on top of the detective. Each new piece
            // halves the radius, from 12 to 6 and then to 3.
            UnityEngine.Object.Instantiate(blood).transform.position = detective.transform.position;
            Program.Play("*3");
            Assert.Equal(radius, detective.searchRadius);
        }
        // Evidence tagged without an EvidenceScript leaves the radius at 3 and is reported in the
        // log instead.
        GameObject stain = new GameObject("Stain") { tag = "Evidence" };
        stain.AddComponent<Collider>().isTrigger = true;
        stain.transform.position = detective.transform.position;
        Program.Play("*3");
        Assert.Equal(3f, detective.searchRadius);
        Assert.Contains("GameObject Stain needs EvidenceScript to be discovered by detective!", printed.ToString());
    }

    [Fact]
    public void DetectiveFindsACorpseInTheOpenOnce()
    {
        Program.Begin(1);
        // Moves the player away so that the corpse is left alone where it starts.
        Tagged("Player").transform.position = new Vector3(6, 0, 0);
        Until(() => Scene != "Game");
        Assert.Equal("Caught", Scene);
        Assert.Equal(1, Count(printed.ToString(), "THERE'S A BODY! AAAAAA!"));

        printed.GetStringBuilder().Clear();
        Program.Begin(1);
        Tagged("Player").transform.position = new Vector3(6, 0, 0);
        GameManager manager = Tagged("GameController").GetComponent<GameManager>();
        Until(() => manager.currentGameState == GameManager.GameState.Seek);
        // Forcing End after Seek checks that over 50 more frames the body is still reported only
        // once.
        manager.currentGameState = GameManager.GameState.End;
        Program.Play("*50");
        Assert.Equal(5, Tagged("Detective").GetComponent<DetectiveAgent>().AIState);
        Assert.Equal(1, Count(printed.ToString(), "THERE'S A BODY! AAAAAA!"));
    }

    [Fact]
    public void CorpseThrownIntoAHidingSpotIsFoundWhenTheDetectiveInspectsIt()
    {
        Program.Begin(1);
        UnityEngine.Random.InitState(4);
        // Index 0 is the Dumpster because FindGameObjectsWithTag keeps creation order.
        HidingSpotScript dumpster = GameObject.FindGameObjectsWithTag("HidingSpot")[0].GetComponent<HidingSpotScript>();
        // The empty line before the second left releases the button, so that left counts as a new
        // press.
        foreach (string line in new[] { "left", "right *55", "*150", "", "left", "*20", "x=180", "right *60" })
        {
            Program.Play(line);
        }
        Assert.True(dumpster.hasBody);
        Until(() => Scene != "Game");
        Assert.Equal("Caught", Scene);
        // The body message must follow Bonk directly in the log.
        Assert.Contains("Bonk\nTHERE'S A BODY! AAAAAA!\n", printed.ToString());
        Assert.Equal(1, Count(printed.ToString(), "THERE'S A BODY! AAAAAA!"));
    }
}
