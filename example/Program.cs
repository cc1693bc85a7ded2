// The start: builds one level as its scene would and plays the engine's part, frames from standard input.
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

// Level 1 unless the first argument gives another number.
var level = new Level(args.Length > 0 ? int.Parse(args[0]) : 1);
string line;
// One status line per input line, until ReadLine returns null at the end of input.
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine(level.Play(line));
}

public class Level
{
    public readonly Player player;
    public readonly Platform platform;
    private int frame;

    public Level(int level_number)
    {
        // Invariant culture keeps a dot as the decimal point in the F2 output and in float.Parse
        // of mouse coordinates.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Clears the engine's objects, coroutines, frame count and scene index, so each new Level,
        // as the tests build, starts blank.
        Engine.Reset();
        // Ground tops lie at y = -0.5; the boxes span x -6 to 0 and 2 to 8, leaving a gap between
        // them.
        Box(new Vector3(-3, -1, 0), new Vector2(6, 1));
        Box(new Vector3(5, -1, 0), new Vector2(6, 1));
        platform = Box(new Vector3(-4.5f, 0.4f, 0), new Vector2(1.5f, 0.2f)).AddComponent<Platform>();
        platform.gameObject.tag = "moving_platform";
        var sounds = new GameObject("Sounds").AddComponent<SoundManager>();
        sounds.audio_source = sounds.gameObject.AddComponent<AudioSource>();
        // The order fixes the PlaySound indices: death 0, jump 1, blank 2, step 3.
        sounds.sounds = new[] { "death", "jump", "blank", "step" }.Select(n => new AudioClip(n)).ToArray();

        var body = new GameObject("Player");
        body.AddComponent<Rigidbody2D>();
        // Half-height 0.45 on a top at -0.5 puts the centre at -0.05, the height of
        // initial_respawn_pos.
        body.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.9f);
        player = body.AddComponent<Player>();
        player.character_animator = body.AddComponent<Animator>();
        player.reflection_reference = new GameObject("Reflection").AddComponent<Animator>();
        player.respawn_ref = new GameObject("Respawn").AddComponent<Animator>();
        player.particle_ref = new GameObject("Particles").AddComponent<ParticleSystem>();
        player.particle_ref_mirror = new GameObject("Mirrored particles").AddComponent<ParticleSystem>();
        player.sound_manager = sounds;
        player.JumpableMask = new LayerMask(1 << 8);
        player.JumpSpeed = 6;
        player.LeepForce = 10;
        player.MaxHoldTime = 0.5f;
        player.initial_respawn_pos = new Vector3(-2, -0.05f, 0);
        player.respawn_offset = new Vector3(0.25f, 0, 0);
        // Level 1 starts at x = -2 + 0.25 = -1.75, level 3 at -1.25.
        body.transform.position = player.initial_respawn_pos + player.respawn_offset * level_number;
        var camera = player.camera_reference = new GameObject("Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraScript>().Level_Number = level_number;
    }

    static GameObject Box(Vector3 position, Vector2 size)
    {
        var box = new GameObject("Ground") { layer = 8 };
        box.transform.position = position;
        box.AddComponent<BoxCollider2D>().size = size;
        return box;
    }

    /// <summary>
    /// A missing or non-numeric frame count returns the usage text and plays nothing.
    /// </summary>
    public string Play(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || !int.TryParse(words[0], out int frames))
        {
            return "expected: FRAMES [a d s space mouse:X,Y collect]";
        }
        Input.held.Clear();
        // Held keys are replaced on each line, so a key lasts only for this line's frames.
        Input.held.UnionWith(words.Skip(1));
        // The last mouse: word sets the position, read as world offsets from the camera; a bad
        // number or a missing Y throws.
        Input.mouseHeld = false;
        foreach (var word in words.Where(w => w.StartsWith("mouse:")))
        {
            var xy = word.Substring(6).Split(',').Select(float.Parse).ToArray();
            Input.mouseHeld = true;
            Input.mousePosition = new Vector3(xy[0], xy[1], 0);
        }
        player.collectable += words.Count(w => w == "collect");
        // before marks where this line's sounds begin in the level-long played list.
        var played = player.sound_manager.audio_source.played;
        int before = played.Count;
        for (int i = 0; i < frames; i++)
        {
            // The level's animations: the platform's back-and-forth path and the walk clip's footfalls.
            platform.transform.position = platform.transform.position + new Vector3(++frame % 100 < 50 ? 0.01f : -0.01f, 0, 0);
            // Every tenth frame while Walking is set requests a step, so 30 walking frames give
            // three.
            player.StepSound |= frame % 10 == 0 && player.character_animator.bools.Contains("Walking");
            Engine.Frame();
        }
        Vector3 p = player.transform.position;
        Vector2 v = player.GetComponent<Rigidbody2D>().velocity;
        return $"t={Time.time:F2} pos=({p.x:F2},{p.y:F2}) vel=({v.x:F2},{v.y:F2}) anim=[{string.Join(",", player.character_animator.bools)}] "
            + $"sounds=[{string.Join(",", played.Skip(before))}] particles={player.particle_ref.isPlaying},{player.particle_ref_mirror.isPlaying} "
            + $"respawns={player.respawn_ref.triggers.Count} camera_y={player.camera_reference.transform.position.y:F2} "
            + $"scene={SceneManager.GetActiveScene().buildIndex} collectable={player.collectable}";
    }
}
