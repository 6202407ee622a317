// The host's part, which Unity plays in the real game: builds the scene "Battle" in code, runs frames, turns typed
// commands into mouse clicks and button presses, and prints the screen as text, read from the scene's objects.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Keeps the grid in hexes and the game manager in manager; Build sets both on the first frame
/// after Start, so Do and Screen work only once Start has run.
/// </summary>
public static class Battle
{
    /// <summary>
    /// Layers are bit indices: masks are built as 1 &lt;&lt; WallLayer (256) and 1 &lt;&lt;
    /// ExplorerLayer (512).
    /// </summary>
    public const int Columns = 7, Rows = 5, WallLayer = 8, ExplorerLayer = 9;
    public static readonly (int c, int r) PlayerHex = (1, 2), MobHex = (5, 2), Forest = (2, 3), Obstacle = (1, 1);
    public static readonly (int c, int r)[] River = { (4, 2), (5, 2) };
    const string Help = "commands: hover C R | click C R | skill Daga | skill bow | pass | retry | quit | wait S";
    public static gameManager manager;
    public static GameObject[,] hexes;

    /// <summary>
    /// Columns are 1.75·cos 30° ≈ 1.516 apart in x and rows 1.75 apart in z, and odd columns are
    /// raised half a row, so neighbouring centres are 1.75 apart: Hex(4, 2) = (6.06, 0, 3.5) and
    /// Hex(5, 2) = (7.58, 0, 4.375).
    /// </summary>
    public static Vector3 Hex(int c, int r) => new Vector3(c * 1.75f * Mathf.Cos(30 * Mathf.Deg2Rad), 0, r * 1.75f + (c % 2 == 1 ? 0.875f : 0));
    static Vector3 Hex((int c, int r) at) => Hex(at.c, at.r);

    public static void Start(int? seed)
    {
        if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
        Input.mousePosition = default;
        SceneManager.scenes["Battle"] = Build;
        SceneManager.LoadScene("Battle");
        // LoadScene only records the name; the first frame of Run drops what is there, calls Build
        // and then sends Start to each behaviour, so manager is set once this returns.
        Run(1);
    }

    public static void Run(float seconds)
    {
        // Frames are seconds / 0.02, rounded: 1 s gives 50 frames, wait 0.5 gives 25, and a
        // negative time gives none.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
        {
            Loop.Frame();
            // A click holds the button for the first frame only, so GetMouseButtonDown is true
            // once per command, while the hovered point stays until the next hover or click.
            Input.leftButtonDown = false;
        }
    }

    // Carries out one typed command, runs the loop for 1 s (or S) and gives the screen; anything else gives the help line.
    public static string Do(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = w.Length > 0 ? w[0] : "";
        float seconds = 1;
        if ((verb == "hover" || verb == "click") && w.Length == 3 && int.TryParse(w[1], out int c) && int.TryParse(w[2], out int r))
        {
            // ScreenPointToRay reads screen y as world z, so the hex's z goes in y.
            Input.mousePosition = new Vector3(Hex(c, r).x, Hex(c, r).z, 0);
            Input.leftButtonDown = verb == "click";
        }
        else if (verb == "skill" && w.Length == 2 && (w[1] == "Daga" || w[1] == "bow")) manager.Accion(w[1]);
        else if (verb == "pass" && w.Length == 1) manager.PassTurnButton();
        else if (verb == "retry" && w.Length == 1) manager.Retry();
        else if (verb == "quit" && w.Length == 1) manager.OnApplicationQQuit();
        else if (!(verb == "wait" && w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))) return Help;
        // For wait, seconds comes from the TryParse in the last condition, read with the invariant
        // culture so 1.5 means one and a half in any locale; every other command keeps the default
        // 1.
        Run(seconds);
        return Screen();
    }

    public static string Screen()
    {
        gameManager gm = manager;
        var s = new StringBuilder();
        string turn = gm.Players.Count > 0 ? gm.Players[gm.counter].gameObject.name : "-";
        // accion 1 is shown as attack mode with the chosen skill; any other value is shown as
        // move.
        s.AppendLine($"time {Time.time:0.00} s | turn: {turn} | {(gm.accion == 1 ? "attack, skill " + gm.accioName : "move")}");
        // Only explorers whose MeshRenderer is on print as o; FindGameObjectsWithTag already skips
        // the prefab, which is out of play.
        GameObject[] shown = GameObject.FindGameObjectsWithTag("Explorer").Where(e => e.GetComponent<MeshRenderer>().enabled).ToArray();
        // Rows print from 4 down to 0, so higher z is higher on the screen, as under the downward
        // camera.
        for (int r = Rows - 1; r >= 0; r--)
        {
            s.Append(r);
            for (int c = 0; c < Columns; c++) s.Append(' ').Append(Cell(c, r, shown));
            s.AppendLine();
        }
        s.AppendLine("  0 1 2 3 4 5 6");
        foreach (Player p in new[] { gm.player, gm.mob })
            s.AppendLine($"{p.gameObject.name}: vida {p.vida}, health bar {p.healthBar.bar.fillAmount:0.00}");
        if (gm.damageNumbers.gameObject.activeSelf)
            s.AppendLine($"attack: die {gm.diceAtq.text} + sword {gm.sword.text} | defence: die {gm.diceDef.text} + shield {gm.shield.text} | damage {gm.damageText.text}");
        var dice = Loop.objects.Where(g => g.activeInHierarchy && g.GetComponent<UIsimpleAdmin>() != null).Select(g => g.GetComponent<UIsimpleAdmin>().myText.text);
        if (dice.Any()) s.AppendLine("dice show: " + string.Join(" ", dice));
        // The stub Animator's state is the last trigger's name unless mapped, so a Show trigger on
        // the end screen prints the result, chosen by whether win is active.
        if (gm.endgameScreen.GetCurrentAnimatorStateInfo(0).IsName("Show")) s.AppendLine(gm.win.activeSelf ? "END: you win" : "END: you lose");
        return s.ToString();
    }

    // '!' hostile (only a unit's hex can be), a unit's initial, 'o' a path explorer shown, '*' reachable, '.' plain, blank out of play.
    static char Cell(int c, int r, GameObject[] shown)
    {
        GameObject hex = hexes[c, r];
        if (!hex.activeInHierarchy) return ' ';
        bool Here(GameObject g)
        {
            Vector3 d = g.transform.position - hex.transform.position;
            // Compares only x and z, within 0.875, half the 1.75 centre spacing, so a unit raised
            // 0.25 still counts and nothing on a neighbouring hex ever does.
            return d.x * d.x + d.z * d.z < 0.875f * 0.875f;
        }
        HexBase h = hex.GetComponent<HexBase>();
        Material m = h.hexUI.GetComponent<Renderer>().material;
        // Hostile is tested before units, so a targetable unit's hex prints ! rather than its
        // initial; materials compare by reference against the three made in Build.
        if (m == h.material[2]) return '!';
        Player unit = new[] { manager.player, manager.mob }.FirstOrDefault(p => Here(p.gameObject));
        if (unit != null) return unit.gameObject.name[0];
        if (shown.Any(Here)) return 'o';
        return m == h.material[1] ? '*' : '.';
    }

    static GameObject Make(string name, string tag, Vector3 position, int layer = 0, float collider = 0)
    {
        var g = new GameObject(name) { tag = tag, layer = layer };
        g.transform.position = position;
        if (collider > 0) g.AddComponent<SphereCollider>().radius = collider;
        return g;
    }

    /// <summary>
    /// Loop sends trigger messages only for overlapping pairs where at least one side has a
    /// Rigidbody.
    /// </summary>
    static Rigidbody Body(GameObject g) => g.AddComponent<Rigidbody>();

    static T UI<T>(string name, bool active = true) where T : Component, new() => new GameObject(name) { activeSelf = active }.AddComponent<T>();

    static T Prefab<T>(string tag) where T : MonoBehaviour, new()
    {
        // The tag doubles as the name; the object sits on ExplorerLayer with a 0.1 collider and is
        // taken out of play, so only its clones trigger.
        GameObject g = Loop.Prefab(Make(tag, tag, default, ExplorerLayer, 0.1f));
        Body(g);
        return g.AddComponent<T>();
    }

    static void Build()
    {
        Make("deposito", "deposito", default);
        // The camera stands 20 over the centre hex; that height is where each mouse ray starts
        // downward.
        Make("Main Camera", "MainCamera", Hex(3, 2) + new Vector3(0, 20, 0)).AddComponent<Camera>();
        Material plain = new Material { name = "plain" }, reachable = new Material { name = "reachable" }, hostile = new Material { name = "hostile" };
        Vector3 river = (Hex(River[0]) + Hex(River[1])) * 0.5f;
        hexes = new GameObject[Columns, Rows];
        for (int c = 0; c < Columns; c++)
            for (int r = 0; r < Rows; r++)
            {
                // Hex colliders of radius 0.8 never touch a neighbour's (1.75 > 1.6), but each 0.1
                // wall at 0.875 touches both hexes sharing its edge (0.875 < 0.9).
                GameObject hex = hexes[c, r] = Make($"Hex {c} {r}", "HexBase", Hex(c, r), 0, 0.8f);
                hex.AddComponent<MeshRenderer>().material = plain;
                HexBase h = hex.AddComponent<HexBase>();
                h.material = new[] { plain, reachable, hostile };
                h.hexUI = hex;
                if ((c, r) == Forest) h.puntosMovimiento = 2;
                for (int k = 0; k < 6; k++)
                {
                    // Angles 30°, 90° … 330° point at the six edge midpoints, where the walls of
                    // two neighbours coincide.
                    float angle = (30 + 60 * k) * Mathf.Deg2Rad;
                    GameObject wall = Make("Wall", "HexWall", Hex(c, r) + new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * 0.875f, WallLayer, 0.1f);
                    Body(wall);
                    wall.transform.SetParent(hex.transform);
                    ParedHexHijo p = wall.AddComponent<ParedHexHijo>();
                    p.parent = hex;
                    // The two river hexes are 1.75 apart at 30°, so wall k = 0 of (4, 2) and wall
                    // k = 3 of (5, 2) both land on their midpoint and become obstacleType 1.
                    if ((wall.transform.position - river).magnitude < 0.1f) p.obstacleType = 1;
                }
            }

        GameObject lineFire = Loop.Prefab(Make("fire line", "fireLine", default));
        lineFire.AddComponent<LineRenderer>();
        Explorer explorer = Prefab<Explorer>("Explorer");
        // The prefab's renderer is off, so clones start hidden and print as o only once something
        // enables them.
        explorer.gameObject.AddComponent<MeshRenderer>().enabled = false;
        explorer.line = explorer.gameObject.AddComponent<LineRenderer>();
        explorer.line.enabled = false;
        explorer.lineFire = Body(lineFire);
        explorer.Explorerr = explorer.GetComponent<Rigidbody>();
        explorer.targetLayer = 1 << WallLayer;
        ExplorerDMG damage = Prefab<ExplorerDMG>("ExplorerDMG");
        damage.ExplorerrDMG = damage.GetComponent<Rigidbody>();
        damage.targetLayer = 1 << WallLayer;
        ExplorerAMENAZA threat = Prefab<ExplorerAMENAZA>("ExplorerAMENAZA");
        threat.ExplorerrAMENAZA = threat.GetComponent<Rigidbody>();
        threat.targetLayer = 1 << WallLayer;

        GameObject number = Loop.Prefab(Make("die number", "Untagged", default));
        number.AddComponent<UIsimpleAdmin>().myText = number.AddComponent<TextMeshProUGUI>();
        GameObject die = Loop.Prefab(Make("d10", "Untagged", default));
        die.AddComponent<MeshRenderer>();
        diceTenFaces faces = die.AddComponent<diceTenFaces>();
        faces.material = new[] { new Material { name = "attack die" }, new Material { name = "defence die" } };
        faces.targetRotation = Enumerable.Range(0, 10).Select(i => new Vector3(0, 36 * i, 0)).ToArray();
        faces.UIdisplayer = Body(number);

        GameObject marker = Loop.Prefab(Make("desmarcador", "desMarcar", default, 0, 0.1f));
        Body(marker);
        marker.AddComponent<deathTimer>();
        // The 0.85 radius reaches every wall of Hex(1, 1) (0.875 < 0.95) and its own hex collider,
        // but no neighbouring hex collider (1.75 > 1.65).
        GameObject obstacle = Make("Obstacle", "Untagged", Hex(Obstacle), 0, 0.85f);
        Body(obstacle);
        obstacle.AddComponent<HexObstacle>();

        gameManager gm = manager = Make("GameManager", "GameManager", Hex(3, 2)).AddComponent<gameManager>();
        gm.ignoreLayer = 1 << WallLayer | 1 << ExplorerLayer;
        gm.desmarcador = marker;
        gm.tenFacesDice = Body(die);
        gm.player = Unit("Player", PlayerHex, explorer, damage, threat);
        gm.mob = Unit("Mob", MobHex, explorer, damage, threat);
        gm.semiTrnspPanel = UI<Animator>("semi-transparent panel", false);
        gm.atq = UI<Animator>("attack panel");
        gm.def = UI<Animator>("defence panel");
        gm.skillPanell = UI<Animator>("skill panel");
        // Up and Down lead to these named states; any other trigger leads to a state of its own
        // name.
        gm.skillPanell.transitions["Up"] = "Skill Panel Up";
        gm.skillPanell.transitions["Down"] = "Skill Panel Down";
        gm.damageNumbers = UI<Animator>("damage numbers", false);
        gm.damageText = UI<TextMeshProUGUI>("damage");
        gm.diceAtq = UI<TextMeshProUGUI>("attack die");
        gm.sword = UI<TextMeshProUGUI>("sword");
        gm.diceDef = UI<TextMeshProUGUI>("defence die");
        gm.shield = UI<TextMeshProUGUI>("shield");
        gm.atqImage = UI<Image>("attacker");
        gm.defImage = UI<Image>("defender");
        gm.b1 = new GameObject("Daga button").transform;
        gm.b2 = new GameObject("bow button").transform;
        gm.b2.position = new Vector3(1, 0, 0);
        gm.selector = new GameObject("selector");
        gm.endgameScreen = UI<Animator>("end screen");
        gm.win = new GameObject("win");
        gm.lose = new GameObject("lose");
    }

    // A unit stands 0.25 over its hex's centre (its offset): Player.Update compares its distance to the path's
    // explorers, which stand on the ground, with minDistanceFinal 0.3, so a unit raised 0.5 could never arrive.
    static Player Unit(string name, (int c, int r) at, Explorer explorer, ExplorerDMG damage, ExplorerAMENAZA threat)
    {
        // The 0.6 collider overlaps its own hex collider (0.25 < 1.4) but not its walls (0.91 >
        // 0.7) nor a neighbouring hex (about 1.77 > 1.4).
        GameObject g = Make(name, "Player", Hex(at) + new Vector3(0, 0.25f, 0), 0, 0.6f);
        Body(g);
        Player p = g.AddComponent<Player>();
        p.offset = 0.25f;
        p.Explorer = explorer.GetComponent<Rigidbody>();
        p.ExplorerDMG = damage.GetComponent<Rigidbody>();
        p.ExplorerAMENAZA = threat.GetComponent<Rigidbody>();
        p.PlayerImage = new[] { new Sprite { name = name }, new Sprite { name = name + " attacking" }, new Sprite { name = name + " defending" } };
        // The bar stands 1.5 over the unit as its child, so it is inactive and destroyed along
        // with it.
        GameObject bar = Make(name + " health", "Untagged", g.transform.position + new Vector3(0, 1.5f, 0));
        bar.transform.SetParent(g.transform);
        HealthBar health = p.healthBar = bar.AddComponent<HealthBar>();
        health.StatsContainer = p;
        health.bar = bar.AddComponent<Image>();
        health.barInmediat = bar.AddComponent<Image>();
        bar.AddComponent<lookAtCamera>();
        return p;
    }
}
