// The host's part, on the engine's stand-in in stubs/: it lists the build's scenes, joins the game scene
// from the components of src/ as a level would, and plays one frame a line of standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// The index of each word is its slot in the array passed to Input.Set: slots 0 to 2 are what
    /// Input.GetMouseButton reads, and slot 3 is the one the stub's Input.GetKeyUp reads for
    /// Escape.
    /// </summary>
    static readonly string[] Buttons = { "left", "right", "middle", "esc" };

    public static void Main()
    {
        Begin(0);
        string line;
        // Stops at the end of input, or as soon as Application.Quit has cleared isPlaying during a
        // frame.
        while (Application.isPlaying && (line = Console.ReadLine()) != null)
        {
            Play(line);
        }
    }

    /// <summary>Lists the build's scenes and loads one of them.</summary>
    public static void Begin(int scene)
    {
        // Positions in this list are the build indices that SceneManager.LoadScene takes: 0 is the
        // title, 1 the game, 2 Caught and 3 Escaped, and both end scenes hold only a SwapScene
        // card.
        Engine.scenes = new List<(string, Action)>
        {
            ("TitleCard", TitleCard),
            ("Game", Game),
            ("Caught", () => Make("Card", 0, 0, 0).AddComponent<SwapScene>()),
            ("Escaped", () => Make("Card", 0, 0, 0).AddComponent<SwapScene>()),
        };
        Application.isPlaying = true;
        // Releases every button and zeroes the mouse axes. The previous frame's buttons move into
        // the before slot, so an Escape held just before Begin reads as released in the first
        // frame.
        Input.Set(new bool[4], 0, 0);
        // LoadScene only records the index. LoadPending builds the scene now, so its objects exist
        // before the first frame, while their Start runs inside that first Engine.Frame.
        SceneManager.LoadScene(scene);
        Engine.LoadPending();
    }

    /// <summary>One line: the buttons held (left, right, middle, esc), x=N and y=N for the mouse, *N for N frames.</summary>
    public static void Play(string line)
    {
        bool[] held = new bool[4];
        float x = 0, y = 0;
        int frames = 1;
        foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // *N sets the frame count, so "left x=5 *3" holds left with Mouse X at 5 for three
            // frames. A later *N on the same line overrides an earlier one.
            if (word.StartsWith("*"))
            {
                frames = int.Parse(word.Substring(1));
            }
            else if (word.StartsWith("x=") || word.StartsWith("y="))
            {
                float value = float.Parse(word.Substring(2), CultureInfo.InvariantCulture);
                // Any axis not named on the line stays 0, so mouse movement lasts only for the
                // frames of its own line.
                x = word[0] == 'x' ? value : x;
                y = word[0] == 'y' ? value : y;
            }
            else
            {
                // A word that is not in Buttons gives index -1, which throws
                // IndexOutOfRangeException.
                held[Array.IndexOf(Buttons, word)] = true;
            }
        }
        // The same held array is passed every frame, so after the first Input.Set the before and
        // held slots share it. For "left *3", GetMouseButtonDown is true only in frame one, and a
        // fresh click needs a line without left in between.
        for (int i = 0; i < frames && Application.isPlaying; i++)
        {
            Input.Set(held, x, y);
            Engine.Frame();
        }
    }

    /// <summary>
    /// Places the object at x, y, z in world space: the parent is set first, then the position is
    /// converted into the parent's space. For example, CharacterCamera at world (0, 1.5, -4) under
    /// a pivot at (0, 1.5, 0) gets local (0, 0, -4).
    /// </summary>
    static GameObject Make(string name, float x, float y, float z, string tag = "Untagged", Transform parent = null)
    {
        GameObject made = new GameObject(name) { tag = tag };
        made.transform.SetParent(parent);
        made.transform.position = new Vector3(x, y, z);
        return made;
    }

    static Collider Sphere(GameObject owner, float radius, bool trigger = false)
    {
        Collider sphere = owner.AddComponent<Collider>();
        sphere.radius = radius;
        sphere.isTrigger = trigger;
        return sphere;
    }

    static Rigidbody Body(GameObject owner, float drag)
    {
        Rigidbody body = owner.AddComponent<Rigidbody>();
        body.drag = drag;
        return body;
    }

    static void TitleCard()
    {
        Make("Title", 0, 0, 0, "Title").AddComponent<Bounce>();
        Make("Card", 0, 0, 0).AddComponent<SwapScene>();
    }

    static void Game()
    {
        Make("PoliceSpawn", 0, 0, -15, "PoliceSpawn");

        GameObject blood = Make("Blood", 0, 0, 0, "Evidence");
        blood.AddComponent<EvidenceScript>();
        Sphere(blood, 0.3f, true);
        // Prefab takes the blood out of the scene's object list, so no tag search finds it. It
        // stays on as the template that CharacterMovement.blood refers to.
        Engine.Prefab(blood);

        GameObject detective = Make("Detective", 0, 0, 0, "Detective");
        detective.AddComponent<DetectiveAgent>().searchRadius = 12;
        detective.AddComponent<NavMeshAgent>();
        Sphere(detective, 0.5f, true);
        // The detective is kept out of the scene in the same way, so no Detective tag search
        // succeeds until a copy is made.
        Engine.Prefab(detective);

        GameObject player = Make("Player", 0, 0, 0, "Player");
        player.AddComponent<CharacterMovement>().blood = blood;
        Body(player, 1);
        Sphere(player, 0.5f);
        // The player gets a solid sphere and a larger trigger sphere. Both sit on one object, so
        // the engine never pairs them with each other.
        Sphere(player, 1.5f, true);
        Transform dolly = Make("CameraDolly", 0, 0, 0, parent: player.transform).transform;
        Make("DonPenguin", 0, 0, 0, parent: dolly).AddComponent<Animator>();
        Transform pivot = Make("CameraPivot", 0, 1.5f, 0, parent: dolly).transform;
        Make("CharacterCamera", 0, 1.5f, -4, parent: pivot).AddComponent<Animator>();
        // Package and Tool children are fixed points beside the player. They share names with the
        // loose items below, but Transform.Find searches only children, so
        // player.transform.Find("Package") gets this one.
        Make("Package", 0, 1, 0.8f, parent: player.transform);
        Make("Tool", 0.5f, 1, 0.5f, parent: player.transform);

        GameObject corpse = Make("Corpse", 0, 0, 1.5f, "Corpse");
        corpse.AddComponent<Cadaver>();
        corpse.AddComponent<Renderer>();
        corpse.AddComponent<Animator>();
        Body(corpse, 2);
        Sphere(corpse, 0.5f);

        // Each loose item is tagged with its own name.
        foreach ((string name, float x) in new[] { ("Package", -3f), ("Tool", 3f) })
        {
            GameObject item = Make(name, x, 0, 1, name);
            Body(item, 2);
            Sphere(item, 0.3f);
        }

        // FindGameObjectsWithTag returns objects in creation order, so the Dumpster is the first
        // HidingSpot.
        foreach ((string name, float x, float z) in new[] { ("Dumpster", 0f, 10f), ("Bush", -8f, 4f), ("Shed", 8f, 12f) })
        {
            GameObject spot = Make(name, x, 0, z, "HidingSpot");
            spot.AddComponent<HidingSpotScript>();
            Sphere(spot, 1.5f, true);
        }

        GameObject npc = Make("Clerk", 5, 0, -5, "NPC");
        npc.AddComponent<Animator>();
        npc.AddComponent<NPC_Animations>();

        // The manager is made last, so the detective prefab and the corpse already exist and can
        // be set on it directly.
        GameManager manager = Make("GameManager", 0, 0, 0, "GameController").AddComponent<GameManager>();
        manager.hideTimer = 10;
        manager.seekTimer = 20;
        manager.infoText = Make("InfoText", 0, 0, 0).AddComponent<TMP_Text>();
        manager.timerText = Make("TimerText", 0, 0, 0).AddComponent<TMP_Text>();
        manager.detective = detective;
        manager.corpse = corpse;
    }
}
