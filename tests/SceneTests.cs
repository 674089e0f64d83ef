/*
 * xUnit tests that drive the scene built by Program.Build through Engine.Step and check the game
 * by reading live components, transforms and the captured console. The constructor resets the
 * shared statics, rebuilds the scene and redirects Console so sound plays can be asserted as text.
 * Helpers run whole frames, clear away all but one enemy and instantiate prefabs. Parallel runs
 * are turned off because the engine, Input and Console are process-wide statics that every test
 * rewrites.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the start's scene on an empty engine with no Game.Instance. The mouse points at the
/// player unless a test moves it, so the spores stay near it.
/// </summary>
public class SceneTests
{
    private const float FRAME = Program.FRAME;
    private readonly Game game;
    private readonly StringWriter output = new StringWriter();

    public SceneTests()
    {
        // The property is static, hence the null target for both the object and the value.
        typeof(Game).GetProperty("Instance").SetValue(null, null);
        Input.axes.Clear();
        // The centre of the 800×600 screen maps to the world origin, where the player starts.
        Input.mousePosition = new Vector3(400, 300, 0);
        // AudioSource.Play writes to the console, so tests look for "sound ..." in this writer.
        Console.SetOut(output);
        game = Program.Build();
    }

    private static void Run(float seconds)
    {
        // Rounds to whole 1/60 s frames: 1 s is 60 steps and 3.45 s is 207.
        for (int i = (int)Math.Round(seconds / FRAME); i > 0; i--)
        {
            Engine.Step(FRAME);
        }
    }

    /// <summary>Removes the other enemies and puts the first at the place given.</summary>
    private static Enemy Alone(float x, float y)
    {
        // The first enemy is the first one created, Enemy1 at (1.5, 1).
        Enemy[] enemies = Program.Live<Enemy>().ToArray();
        foreach (Enemy other in enemies.Skip(1))
        {
            // Destroy acts at the end of the next Engine.Step, so the others still take part in
            // that frame's fixed steps and contacts.
            UnityEngine.Object.Destroy(other.gameObject);
        }
        enemies[0].transform.position = new Vector3(x, y, 0);
        return enemies[0];
    }

    private static GameObject Spawn(GameObject prefab, float x, float y)
    {
        // Instantiate wakes the copy before returning, so its Awake has already run; Start waits
        // for the next step.
        return UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);
    }

    private static string Sprite(Enemy enemy) => enemy.transform.Find("Alive").GetComponent<SpriteRenderer>().sprite.name;

    [Fact]
    public void StartBuildsTheSceneAndAFrameFiresTheFirstVolley()
    {
        // One frame is 0.0167 s, before the first fixed step at 0.02 s.
        Run(FRAME);

        Assert.Same(game, Game.Instance);
        Assert.Equal(30, Program.Live<Projectile>().Count());
    }

    [Fact]
    public void AxesMoveThePlayerAtMoveSpeed()
    {
        Input.axes["Horizontal"] = 1;
        Input.axes["Vertical"] = -1;
        Run(1);

        // Both axes reach 2.5 after one second, so the diagonal is not shortened to unit length.
        Assert.Equal(2.5f, game.player.transform.position.x, 0.01f);
        Assert.Equal(-2.5f, game.player.transform.position.y, 0.01f);
    }

    [Fact]
    public void CrosshairStandsWhereTheMousePoints()
    {
        Input.mousePosition = new Vector3(700, 100, 0);
        Run(FRAME);

        // (700 − 400) / 100 = 3 and (100 − 300) / 100 = −2.
        Assert.Equal(3, game.playerBehaviour.crosshair.transform.position.x, 0.001f);
        Assert.Equal(-2, game.playerBehaviour.crosshair.transform.position.y, 0.001f);
    }

    [Fact]
    public void PlayerFiresAVolleyTowardTheCrosshairEveryAttackCooldown()
    {
        Alone(0, 5);
        // Maps to world (3, 0), so the volley's direction is (1, 0).
        Input.mousePosition = new Vector3(700, 300, 0);
        Run(FRAME);

        Projectile[] volley = Program.Live<Projectile>().ToArray();
        Assert.Equal(30, volley.Length);
        // After one frame no fixed step has run, so each spore still sits at the player's x of 0.
        Assert.All(volley, spore => Assert.Equal((1, 0f, 1f, 0f), (spore.damage, spore.transform.position.x, spore.dir.x, spore.dir.y)));
        Assert.Contains("sound ShootSound", output.ToString());
        // 82 frames in all, about 1.367 s: the count stays 30; after 6 more frames, about 1.467 s,
        // a second volley has joined.
        Run(1.35f);
        Assert.Equal(30, Program.Live<Projectile>().Count());
        Run(0.1f);
        Assert.Equal(60, Program.Live<Projectile>().Count());
    }

    [Fact]
    public void SporeOnALiveEnemyLeavesAnImpactIsRemovedAndHurtsIt()
    {
        Enemy enemy = Alone(0, 0);
        Run(2 * FRAME);

        Assert.Empty(Program.Live<Projectile>());
        Assert.Equal(30, Program.Live<Impact>().Count());
        // Enemy health starts at 10 and 30 spores of damage 1 each leave 10 − 30 = −20.
        Assert.Equal(-20, enemy.health);
    }

    [Fact]
    public void SporeExpiresAfterItsTimeLeavingAnImpact()
    {
        // Far enough that no spore reaches it, so any impact comes only from expiry.
        Alone(0, 20);
        Run(3.45f);
        Assert.Empty(Program.Live<Impact>());
        Run(0.15f);

        Assert.Equal(30, Program.Live<Impact>().Count());
        // By 3.6 s the first volley has expired into 30 impacts, while two later volleys are still
        // in flight.
        Assert.Equal(60, Program.Live<Projectile>().Count());
    }

    [Fact]
    public void LiveEnemyChasesThePlayerFacingItsWay()
    {
        Enemy[] enemies = Program.Live<Enemy>().ToArray();
        enemies[0].transform.position = new Vector3(-10, 0, 0);
        enemies[1].transform.position = new Vector3(10, 0, 0);
        Run(1);

        // 1.2 units in a second toward the player at the origin; the facing checks expect +1 for
        // the enemy moving right and −1 for the one moving left.
        Assert.Equal(-8.8f, enemies[0].transform.position.x, 0.01f);
        Assert.Equal(8.8f, enemies[1].transform.position.x, 0.01f);
        Assert.Equal(1, enemies[0].aliveSpriteObj.transform.localScale.x);
        Assert.Equal(-1, enemies[1].aliveSpriteObj.transform.localScale.x);
    }

    [Fact]
    public void HitEnemyLosesHealthShowsTheDamageIsPushedAlongTheSporeAndTintedRedUntilThePushEnds()
    {
        Enemy enemy = Alone(3, 3);
        // 0.25 apart with radii 0.3 and 0.05 adding to 0.35, so they overlap at the first fixed
        // step; the player's own volley stays near the origin.
        GameObject spore = Spawn(game.player.GetComponent<Player>().bulletPrefab, 3.25f, 3);
        spore.GetComponent<Projectile>().Spawn(game.player, 3, new Vector3(1, 0, 0), 0);
        Run(2 * FRAME);

        // 10 − 3 = 7, using the damage of 3 passed to Spawn.
        Assert.Equal(7, enemy.health);
        GameText text = Program.Live<GameText>().Single();
        Assert.Equal("3", text.textmeshPro.text);
        Assert.Equal(3.25f, text.transform.position.x, 0.001f);
        Assert.Equal(3, text.transform.position.y, 0.01f);
        Assert.Equal(new Color(1, 0, 0), enemy.spriteRenderer.color);
        Assert.Contains("sound HitSound", output.ToString());
        Vector3 hitPlace = enemy.transform.position;
        Run(4 * FRAME);
        Vector3 push = enemy.transform.position - hitPlace;
        // About 0.15 units along the spore's (1, 0) direction during four frames.
        Assert.InRange(push.x, 0.14f, 0.18f);
        Assert.InRange(push.y, -0.02f, 0.02f);
        Assert.Equal(new Color(1, 0, 0), enemy.spriteRenderer.color);
        Run(3 * FRAME);
        Assert.Equal(new Color(1, 1, 1), enemy.spriteRenderer.color);
    }

    [Fact]
    public void EnemyDiesWhenItsPushEndsThenTurnsIntoABabyMushroom()
    {
        Enemy enemy = Alone(0, 0);
        Run(4 * FRAME);
        Assert.Equal(-20, enemy.health);
        Assert.False(enemy.isDead);
        Assert.True(enemy.aliveSpriteObj.activeInHierarchy);
        // 0.1 s more brings the enemy to dead, checked after 0.167 s had it still alive.
        Run(0.1f);

        Assert.True(enemy.isDead);
        Assert.Contains("sound DieSound", output.ToString());
        Assert.False(enemy.spriteAnimation.isActive);
        Assert.False(enemy.aliveSpriteObj.activeInHierarchy);
        Assert.True(enemy.deadSpriteObj.activeInHierarchy);
        // The later volleys that land on the dead enemy leave its health at −20.
        Run(1.5f);
        Assert.Equal(-20, enemy.health);
        Assert.Empty(Program.Live<BabyMushroom>());
        // A slow frame, whose fixed steps pass the two seconds more than once.
        Engine.Step(0.5f);
        // Only one baby appears, though this step runs 25 fixed steps.
        Assert.Empty(Program.Live<Enemy>());
        Assert.Single(Program.Live<BabyMushroom>());
    }

    [Fact]
    public void BabyMushroomFollowsThePlayerAndIsSpentOnItsFirstLiveEnemy()
    {
        Enemy enemy = Alone(2, 0);
        // Maps to world (0, 3), so the player's volleys fly upward, away from the enemy and the
        // baby.
        Input.mousePosition = new Vector3(400, 600, 0);
        GameObject baby = Spawn(enemy.babyPrefab, 4, 0);
        Run(0.5f);
        // 1.35 units in 0.5 s toward the player; contact with the enemy needs the centres within
        // 0.2 + 0.3 = 0.5, so it has not touched yet.
        Assert.Equal(4 - 1.35f, baby.transform.position.x, 0.01f);
        Run(0.7f);

        // 10 − 30 = −20, with the baby damage of 30 set in Build.
        Assert.Equal(-20, enemy.health);
        Assert.Single(Program.Live<Impact>());
        Assert.Empty(Program.Live<BabyMushroom>());
        // Walking unhindered at 1.2 units a second for 1.2 s would leave the enemy near 0.56.
        Assert.True(enemy.transform.position.x > 1.2f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BabyMushroomHitsAnEnemyWhoseColliderIsSolidOrTrigger(bool trigger)
    {
        Enemy enemy = Alone(2, 2);
        // Trigger makes Contacts send OnTriggerEnter2D to both objects; solid sends
        // OnCollisionEnter2D.
        enemy.GetComponent<CircleCollider2D>().isTrigger = trigger;
        Spawn(enemy.babyPrefab, 2, 2);
        Run(2 * FRAME);

        Assert.Equal(-20, enemy.health);
        Assert.Empty(Program.Live<BabyMushroom>());
    }

    [Fact]
    public void SporesAndBabyMushroomsPassDeadEnemiesAndUntaggedObjects()
    {
        Enemy[] enemies = Program.Live<Enemy>().ToArray();
        // One enemy is marked dead and one loses its "Enemy" tag, and both sit in the first volley
        // and on the baby; the third stays at (7, −1), out of reach.
        enemies[0].isDead = true;
        enemies[1].gameObject.tag = "Untagged";
        enemies[0].transform.position = new Vector3(0, 0, 0);
        enemies[1].transform.position = new Vector3(0, 0, 0);
        Spawn(enemies[0].babyPrefab, 0, 0);
        Run(2 * FRAME);

        Assert.Equal(30, Program.Live<Projectile>().Count());
        Assert.Single(Program.Live<BabyMushroom>());
        Assert.Empty(Program.Live<Impact>());
        Assert.All(enemies, enemy => Assert.Equal(10, enemy.health));
    }

    [Fact]
    public void DamageNumberShowsTheAmountBobsFadesAndIsRemovedAfterASecond()
    {
        game.SpawnDamageText(7, new Vector3(1, 1, 0));
        GameText text = Program.Live<GameText>().Single();
        Assert.Equal("7", text.textmeshPro.text);
        Run(0.15f);
        Assert.Equal(1, text.textmeshPro.color.a);
        Assert.NotEqual(1, text.transform.position.y);
        // 0.5 s in, the expected alpha is about 0.4.
        Run(0.35f);
        Assert.Equal(0.4f, text.textmeshPro.color.a, 0.05f);
        Run(0.45f);
        // Still listed at 0.95 s and gone at 1.05 s, since the end of a step removes what was
        // destroyed.
        Assert.Contains(text.gameObject, Engine.objects);
        Run(0.1f);

        Assert.DoesNotContain(text.gameObject, Engine.objects);
    }

    [Fact]
    public void DamageNumberIsGreyUpTo25AndRedAbove()
    {
        game.SpawnDamageText(25, new Vector3(0, 0, 0));
        game.SpawnDamageText(26, new Vector3(0, 0, 0));

        Color[] colors = Program.Live<GameText>().Select(text => text.textmeshPro.color).ToArray();
        // Live returns objects in creation order, so the 25 comes first.
        Assert.Equal(new[] { new Color(0.7f, 0.7f, 0.7f), new Color(1, 0, 0) }, colors);
    }

    [Fact]
    public void ImpactIsRemovedFourSecondsAfterItStarts()
    {
        GameObject impact = Spawn(game.player.GetComponent<Player>().bulletPrefab.GetComponent<Projectile>().impactPrefab, 5, 5);
        // Present at 3.95 s and gone at 4.05 s.
        Run(3.95f);
        Assert.Contains(impact, Engine.objects);
        Run(0.1f);

        Assert.DoesNotContain(impact, Engine.objects);
    }

    [Theory]
    [InlineData(true, true, false, "walk3")]
    [InlineData(false, true, true, "walk0")]
    [InlineData(false, false, true, "walk3")]
    public void SpriteAnimationOnItsLastFrameHidesLoopsOrStaysAndActivateStartsItAgain(bool hideWhenComplete, bool loop, bool shown, string sprite)
    {
        Enemy enemy = Program.Live<Enemy>().First();
        SpriteAnimation animation = enemy.transform.Find("Alive").GetComponent<SpriteAnimation>();
        animation.hideWhenComplete = hideWhenComplete;
        animation.loop = loop;
        // 21 frames, by which time the four-frame animation has reached its last frame.
        Run(0.35f);
        Assert.Equal(shown, animation.gameObject.activeInHierarchy);
        Assert.Equal(sprite, Sprite(enemy));
        // Called directly, between steps, so the checks below see Activate's own effect before any
        // update.
        animation.Activate();

        Assert.True(animation.gameObject.activeInHierarchy);
        Assert.Equal("walk0", Sprite(enemy));
        Run(0.1f);
        Assert.Equal("walk1", Sprite(enemy));
    }
}
