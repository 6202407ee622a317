// Plays the example's scene "Battle" through its typed commands (seed 1: the Player's turn comes first).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the scene "Battle" through the same text commands the console host reads, checking the
/// screen text each command returns and the state of the units and tagged objects. The constructor
/// restarts the battle with seed 1 before each test, so turn order and dice repeat from run to run.
/// Battle and its manager are static and shared, which is why test parallelization is disabled for
/// the assembly. Do, Attack and Near let each test stay a short list of commands and spot checks.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// These read Battle.manager anew on each use, so after a "retry" command P and M refer to the
    /// units of the rebuilt battle.
    /// </summary>
    static gameManager Gm => Battle.manager;
    static Player P => Gm.player;
    static Player M => Gm.mob;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from a fresh battle and none
    /// depends on another.
    /// </summary>
    public BattleTests() => Battle.Start(1);

    static string Do(params string[] commands)
    {
        // Only the screen after the last command is returned; with no commands the result is null.
        string screen = null;
        foreach (string command in commands) screen = Battle.Do(command);
        return screen;
    }

    // From (3, 2) with one point left, the dagger reaches the Mob from (4, 3).
    static string Attack() => Do("click 3 2", "skill Daga", "hover 5 2", "click 5 2");

    /// <summary>
    /// A hex and the objects on it are matched by distance to the centre that Battle.Hex gives,
    /// within 0.9 units, rather than by any link between the objects.
    /// </summary>
    static GameObject[] Near(string tag, int c, int r) =>
        GameObject.FindGameObjectsWithTag(tag).Where(g => (g.transform.position - Battle.Hex(c, r)).magnitude < 0.9f).ToArray();

    [Fact]
    public void StartNumbersTheHexesSortsUnitsByInitiativeAndOpensTheFirstTurn()
    {
        // The 35 hexes must carry each number from 0 to 34 exactly once; sorting first means their
        // order in the array doesn't matter.
        Assert.Equal(Enumerable.Range(0, 35), Battle.hexes.Cast<GameObject>().Select(h => h.GetComponent<HexBase>().correlativo).OrderBy(n => n));
        Assert.Equal(new[] { P, M }.OrderByDescending(u => u.initiative), Gm.Players);
        Assert.True(Gm.Players[0].canMov);
        Assert.False(Gm.Players[1].canMov);
    }

    [Fact]
    public void RangeSpendsTheMovementPointsAndLeavesOutRemovedHexes()
    {
        // In the screen, the Player stands on column 1 of row 2 and the Mob on column 5, and the
        // blank in row 1 is the removed hex (1, 1).
        Assert.Contains("4 * * * * . . .\n3 * * * * * . .\n2 * P * * * M .\n1 *   * * * . .\n0 * * * * . . .\n", Do("hover 6 4"));
    }

    [Fact]
    public void EnteringTheForestCostsTheAverageOfBothHexesAndItsPointsToLeave()
    {
        Assert.Equal(1.5f, Battle.hexes[2, 3].GetComponent<HexBase>().Explorador.GetComponent<Explorer>().CapacidadDeMovimiento);
        Do("click 2 3");
        // Entering the forest at (2, 3) spends all of the Player's movement points.
        Assert.Equal(0, P.CapacidadDeMovimientoCurrent);
    }

    [Fact]
    public void AnotherUnitsHexStopsTheExplorers()
    {
        // "pass" twice runs a full round, which brings the Player's turn back with its movement
        // refilled to 3.
        Do("click 4 3", "pass", "pass");
        Assert.Equal(3, P.CapacidadDeMovimientoCurrent);
        // The explorers reach (6, 2), beyond the Mob, but none is placed on (5, 2), where the Mob
        // stands.
        Assert.NotEmpty(Near("Explorer", 6, 2));
        Assert.Empty(Near("Explorer", 5, 2));
    }

    [Fact]
    public void TheObstacleRemovesTheHexAndTheWallsUnderIt()
    {
        Assert.False(Battle.hexes[1, 1].activeInHierarchy);
        Assert.Empty(Near("HexWall", 1, 1));
        Assert.Empty(Near("Explorer", 1, 1));
        // An explorer that walks in after the obstacle smashed leaves play whole, not just its collider.
        Do("hover 0 2");
        Input.leftButtonDown = true;
        // The left button is held for 50 frames of 0.02 s, and every frame is checked, so an
        // explorer found at any moment without its collider fails the test.
        for (int frame = 0; frame < 50; frame++)
        {
            Battle.Run(0.02f);
            Assert.All(Near("Explorer", 1, 1), g => Assert.NotNull(g.GetComponent<Collider>()));
        }
    }

    [Fact]
    public void HoveringAReachableHexShowsThePathToIt()
    {
        // "o" marks the hexes on the path to the hovered hex.
        Assert.Contains("4 * * o o . . .\n3 * o * * * . .\n2 * P", Do("hover 6 4", "hover 3 4"));
    }

    [Fact]
    public void ClickingAReachableHexWalksThereAndKeepsTheRestOfTheMovement()
    {
        // Walking two hexes, from (1, 2) to (3, 2), leaves 1 of the 3 points.
        string screen = Do("click 3 2");
        Assert.Equal(1, P.CapacidadDeMovimientoCurrent);
        Assert.Contains("2 . . * P * M .\n1 .   . * . . .\n", screen);
        // (6, 0) is out of reach with 1 point left, so the click leaves the Player and its points
        // where they were.
        Assert.Contains("2 . . * P * M .\n", Do("click 6 0"));
        Assert.Equal(1, P.CapacidadDeMovimientoCurrent);
    }

    [Fact]
    public void SkillsMarkTheEnemiesInMovePlusReachAndTheSameSkillAgainClearsThem()
    {
        Do("hover 6 4");
        // The Mob shows as "!" while the skill is chosen, and the header switches from "move" to
        // "attack, skill Daga".
        Assert.Contains("attack, skill Daga\n4 * * * * . . .\n3 * * * * * . .\n2 * P * * * ! .\n", Do("skill Daga"));
        Assert.Contains("move\n4 * * * * . . .\n3 * * * * * . .\n2 * P * * * M .\n", Do("skill Daga"));
        Do("click 0 2");
        // From (0, 2) the dagger no longer marks the Mob, but the bow does.
        Assert.Contains("2 P * * . . M .\n", Do("skill Daga"));
        Assert.Contains("2 P * * . . ! .\n", Do("skill bow"));
    }

    [Fact]
    public void HoveringAnEnemyPreviewsTheNearestAttackPositionAndTheFireLine()
    {
        // After a full round the Player at (3, 2) has 3 points again, and (4, 3) is previewed as
        // the hex to attack from.
        Assert.Contains("3 * * * * o * *\n2 * * * P * ! *\n", Do("click 3 2", "pass", "pass", "skill Daga", "hover 5 2"));
        LineRenderer fire = Assert.Single(GameObject.FindGameObjectsWithTag("fireLine")).GetComponent<LineRenderer>();
        Assert.Equal(Battle.Hex(4, 3).ToString(), fire.positions[0].ToString());
        Assert.Equal(M.transform.position.ToString(), fire.positions[1].ToString());
    }

    [Fact]
    public void AttackRollsTheDiceTakesTheDamageAndPassesTheTurn()
    {
        Attack();
        string screen = Do("wait 2");
        // Each side's total is its level times its die plus its modifier; the difference is
        // clamped at 0, so a stronger defence never heals.
        int damage = Math.Max(0, P.nivel * Gm.atqDiceRoll + P.atqModifier - (M.nivel * Gm.defDiceRoll + M.defModifier));
        // Both units start with 35 life, as the screen after "retry" shows.
        Assert.Equal(35 - damage, M.vida);
        Assert.Contains($"attack: die {Gm.atqDiceRoll} + sword 10 | defence: die {Gm.defDiceRoll} + shield 5 | damage {damage}\n", screen);
        Assert.Contains("turn: Mob", Do("wait 3"));
    }

    [Fact]
    public void AStrongerDefenceTakesNoDamageAndGivesNoLife()
    {
        M.defModifier = 50;
        Attack();
        Assert.Contains("| damage 0\n", Do("wait 2"));
        Assert.Equal(35, M.vida);
    }

    [Fact]
    public void AnEnemyOutOfReachCannotBeAttacked()
    {
        // From (0, 2) the Mob is out of dagger reach, so the click starts no attack and no fire
        // line appears.
        Do("click 0 2", "skill Daga", "hover 5 2", "click 5 2", "wait 5");
        Assert.Equal(35, M.vida);
        Assert.Empty(GameObject.FindGameObjectsWithTag("fireLine"));
    }

    [Fact]
    public void TheRiverStopsTheAttackRangeButNotFromTheEnemysSide()
    {
        Do("click 3 1", "skill Daga", "hover 5 2");
        Assert.Empty(GameObject.FindGameObjectsWithTag("fireLine"));
        Do("click 5 2", "wait 5");
        Assert.Equal(35, M.vida);
        // After a full round the Player, on (3, 1) with 3 points again, gets a fire line to the
        // Mob.
        Do("pass", "pass", "skill Daga", "hover 5 2");
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("fireLine"));
        Do("click 5 2");
        // The attack is not made from (4, 2).
        Assert.Empty(Near("Player", 4, 2));
        Assert.True(M.vida < 35);
    }

    [Fact]
    public void TheDiceShowTheirRolls()
    {
        Attack();
        Assert.Contains($"dice show: {Gm.atqDiceRoll} {Gm.defDiceRoll}\n", Do("wait 7"));
    }

    [Fact]
    public void TheHealthBarRunsDownAfterTheHit()
    {
        Attack();
        Do("wait 4");
        Assert.True(M.vida < 35);
        // Four seconds after the hit the immediate bar already shows the new life, while the other
        // bar is still full.
        Assert.Equal(M.vida / 35f, M.healthBar.barInmediat.fillAmount);
        Assert.Equal(1, M.healthBar.bar.fillAmount);
        Do("wait 3");
        // Three seconds later the slower bar has caught up with the same fraction.
        Assert.Equal(M.vida / 35f, M.healthBar.bar.fillAmount);
    }

    [Fact]
    public void PassEndsTheTurnButNotDuringAnAttack()
    {
        Assert.Contains("turn: Mob", Do("pass"));
        Do("pass");
        Attack();
        // While the attack is playing, "pass" is ignored and the turn stays with the Player.
        Assert.Contains("turn: Player", Do("pass"));
    }

    [Fact]
    public void TheBattleEndsWhenASideHasNoLifeAndRetryStartsAgain()
    {
        M.vida = 0;
        // With no life left, the next "pass" ends the battle.
        Assert.Contains("END: you win", Do("pass"));
        string screen = Do("retry");
        Assert.DoesNotContain("END", screen);
        Assert.Contains("Mob: vida 35", screen);
        P.vida = 0;
        Assert.Contains("END: you lose", Do("pass"));
        Do("quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void HealthBarsFaceTheCamera()
    {
        Transform bar = P.healthBar.transform;
        // The camera is placed 10 units straight above the bar, so after one frame the bar must be
        // turned to face upward, at 270 degrees about x.
        Camera.main.transform.position = bar.position + new Vector3(0, 10, 0);
        Do("wait 0.02");
        Assert.Equal(270, bar.eulerAngles.x, 3);
    }

    [Fact]
    public void ShuffleReordersItsPlayersAtRandom()
    {
        var players = Enumerable.Range(0, 5).Select(i => new GameObject().AddComponent<Player>()).ToList();
        Shuffle shuffle = new GameObject().AddComponent<Shuffle>();
        shuffle.Players = players.ToList();
        var orders = new HashSet<string>();
        for (int i = 0; i < 10; i++)
        {
            shuffle.ShufflePlayers();
            // Ordering by hash code compares the lists as sets, so each shuffle must keep all five
            // players and add none.
            Assert.Equal(players.OrderBy(p => p.GetHashCode()), shuffle.Players.OrderBy(p => p.GetHashCode()));
            orders.Add(string.Join(",", shuffle.Players.Select(p => players.IndexOf(p))));
        }
        // Ten shuffles have to give at least two different orders.
        Assert.True(orders.Count > 1);
    }
}
