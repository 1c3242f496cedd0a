/*
 * Each test starts a scene, feeds Example.Run text commands (down, move, up, hit, enter, wait,
 * key, skin, peer, back) and checks the status line that Run returns and the objects that
 * Object.FindObjectsOfType finds. Run keeps only the last command's status. Shoot repeats one
 * fixed drag, Enemy picks the current enemy archer, and StartMatch joins a peer before the
 * multiplayer tests. Every test begins with Example.Start, either directly or through StartMatch.
 */
using System.Linq;
using Multiplayer;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the example's scenes with typed input, as a player would, and reads the game's objects.
/// The hero stands at screen point (200, 150); 50 pixels are one world unit.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Only the status of the last line is returned; with no lines the result is null.
    /// </summary>
    private static string Run(params string[] lines)
    {
        string status = null;
        foreach (string line in lines)
        {
            status = Example.Run(line);
        }
        return status;
    }

    /// <summary>
    /// A drag of 3.5 units straight left: half a draw, aimed right.
    /// </summary>
    private static string Shoot()
    {
        return Run("down 300 150", "up 125 150");
    }

    private static Arrow[] Arrows()
    {
        return Object.FindObjectsOfType<Arrow>();
    }

    private static RagdollWithBow Enemy()
    {
        // New objects are appended to the scene roots, so Last returns the newest enemy, such as
        // the replacement spawned after a kill. It throws when no enemy exists.
        return Object.FindObjectsOfType<RagdollWithBow>().Last(r => r.isEnemy);
    }

    private static void StartMatch()
    {
        Example.Start("FindMatch");
        // The wait lets frames run after the join, before the test sends any input.
        Run("peer join", "wait 0.1");
    }

    // What the game does, one test each

    [Fact]
    public void DragAimsAndReleaseShoots()
    {
        Example.Start("Play");
        RagdollWithBow hero = BaseGameManager.instance.hero;
        Run("down 300 150", "move 125 150", "move 125 150");
        Assert.True(hero.touchCircleEnd.activeSelf);
        Assert.Equal(0.9f, hero.touchCircleEnd.GetComponent<LineRenderer>().startColor.g);
        Run("up 125 150");
        // Precision 0 compares after rounding to whole numbers. A 3.5-unit drag gives 500, half of
        // the 1000 that a full draw reaches, and it is positive because dragging left aims right.
        Assert.Equal(500, Arrows().Last().GetComponent<Rigidbody2D>().velocity.x, 0);
        Assert.False(hero.touchCircleEnd.activeSelf);
    }

    [Fact]
    public void HeadHitCostsTwoAndADiamondAndALethalHitScoresAndSpawnsTheNext()
    {
        Example.Start("Play");
        RagdollWithBow enemy = Enemy();
        Shoot();
        // The enemy starts at 3, so a head hit leaves 1. The status shows "-" for lives and cart
        // because this scene has neither.
        Assert.Contains("enemy=1 lives=- cart=- diamonds=1", Run("hit Enemy/golova"));
        Assert.Contains("takeDamage", enemy.GetComponent<Animator>().triggers);
        Assert.Equal(enemy.soundDamage1, enemy.GetComponent<AudioSource>().lastPlayed);
        Assert.True(Example.Named("BloodMax"));

        Shoot();
        // A body hit on the enemy's last point is lethal. The "enemy=3" belongs to the freshly
        // spawned archer.
        Assert.Contains("score=1 hero=3 enemy=3", Run("hit Enemy/telo"));
        Assert.True(enemy.isDead);
        Assert.True(Example.Named("BloodMiddle"));
        Assert.False(enemy.bowBody.GetComponent<Rigidbody2D>().isKinematic);
        Assert.All(enemy.gameObject.GetComponentsInChildren<Rigidbody2D>(), b => Assert.False(b.isKinematic));
        Assert.NotEqual(enemy, Enemy());
    }

    [Fact]
    public void DeadArcherIsClearedAfterFiveSeconds()
    {
        Example.Start("Play");
        RagdollWithBow enemy = Enemy();
        // A scene without a sound manager: the hits still count.
        SoundManager.instance = null;
        Run("down 300 150", "up 125 150", "hit Enemy/golova", "down 300 150", "up 125 150", "hit Enemy/golova");
        // Both head hits land, 3 → 1 → dead, and the body then moves to the ground-only layer.
        Assert.All(enemy.gameObject.GetComponentsInChildren<Transform>(), t => Assert.Equal(LayerMask.NameToLayer("IgnoreAllExceptGround"), t.gameObject.layer));
        // Removal is due five seconds after death: at 4.9 s the enemy remains, and after a further
        // 0.2 s it is gone.
        Run("wait 4.9");
        Assert.True(enemy);
        Run("wait 0.2");
        Assert.False(enemy);
    }

    [Fact]
    public void AppleTargetHitWinsAndTheCartBringsAFreshApple()
    {
        Example.Start("PlayApple");
        RagdollWithApple target = Object.FindObjectOfType<RagdollWithApple>();
        // Each D press moves the cart 2 steps once the wait lets it travel.
        Assert.Contains("cart=2", Run("key D", "wait 1"));
        GameObject apple = Example.Named("Apple");
        Assert.Equal(target.spawnerApple.position, apple.transform.position);
        // A new trip removes the old apple and places a new one at the spawner.
        Run("key D", "wait 1");
        Assert.False(apple);
        Assert.Equal(target.spawnerApple.position, Example.Named("Apple").transform.position);
        Assert.Contains("cart=6", Run("key D", "wait 0.5", "key D", "wait 0.5"));

        SoundManager.instance = null;
        Shoot();
        Assert.Contains("result=win", Run("hit Target/telo"));
        Assert.False(Example.Named("Target/golova").GetComponent<Rigidbody2D>().isKinematic);
        Assert.True(Example.Named("BloodMax"));
    }

    [Fact]
    public void KillZoneRemovesAllAndABottleCostsALife()
    {
        Example.Start("PlayBottles");
        // One bottle reaching the kill zone takes lives from 3 to 2.
        Assert.Contains("lives=2", Run("enter Bottle1 KillZone"));
        Shoot();
        // An arrow in the kill zone is removed but costs no life.
        Assert.Contains("lives=2", Run("enter Arrow KillZone"));
        Assert.Empty(Arrows());
        // Named throws when no object has that name, which shows that Bottle1 was removed.
        Assert.Throws<System.InvalidOperationException>(() => Example.Named("Bottle1"));
    }

    [Fact]
    public void WaterLowersGravity()
    {
        Example.Start("Play");
        Shoot();
        Run("enter Arrow Pond", "enter Hero/golova Pond");
        Assert.Equal(0.5f, Arrows().Last().GetComponent<Rigidbody2D>().gravityScale);
        Assert.Equal(0.15f, Example.Named("Hero/golova").GetComponent<Rigidbody2D>().gravityScale);
    }

    [Fact]
    public void SkinsApplyAndSaveAKnownChoiceOnly()
    {
        Example.Start("Play");
        HeroSkins skins = BaseGameManager.instance.hero.GetComponent<HeroSkins>();
        Assert.Equal("skin1.golova", skins.golova.sprite.name);
        Run("skin Head skin2", "skin Body nope");
        // The enemy also carries skins and keeps a sprite of its own.
        Assert.NotNull(Enemy().GetComponent<HeroSkins>().telo.sprite);
        Assert.Equal("skin2.golova", skins.golova.sprite.name);
        // Only the known choice is stored; "nope" leaves the body sprite and its saved key
        // unchanged.
        Assert.Equal("skin2", PlayerPrefs.GetString("skinHead", null));
        Assert.Equal("skin1.telo", skins.telo.sprite.name);
        Assert.Null(PlayerPrefs.GetString("skinBody", null));
    }

    [Fact]
    public void MatchSendsTheHerosDragsAndThePeerDrivesTheOpponent()
    {
        StartMatch();
        Assert.Contains("scene=PlayMultiplayer", Shoot());
        // The points are the drag in world units, x = pixel/50 − 10 and y = pixel/50 − 5, so
        // (300,150) gives (−4,−2) and (125,150) gives (−7.5,−2).
        Assert.Equal("3 -4 -2 -7.5 -2", Example.peer.received);
        // A 3.5-unit drag from the peer mirrors Shoot, so its arrow flies left at −500 on the
        // enemy arrow layer.
        Run("peer 1 0 0 0 0", "peer 3 0 0 3.5 0");
        Arrow arrow = Arrows().Last();
        Assert.Equal(LayerMask.NameToLayer("EnemyArrow"), arrow.gameObject.layer);
        Assert.Equal(-500, arrow.GetComponent<Rigidbody2D>().velocity.x, 0);

        // Two head hits take the opponent from 3 to 0, which wins the match.
        Run("hit Enemy/golova", "down 300 150", "up 125 150");
        Assert.Contains("result=win", Run("hit Enemy/golova"));
    }

    [Fact]
    public void BackLeavesMatchmaking()
    {
        Example.Start("FindMatch");
        Assert.Contains("scene=MainMenu", Run("back"));
        Assert.Contains("scene=MainMenu", Run("peer join"));
        MatchService.Leave(Example.peer);
    }

    // The rules those rest on

    [Fact]
    public void AimIsClampedAndTheDrawIsFullAtSixUnits()
    {
        Example.Start("Play");
        // The drag is (−100,−500) px, which is (−2,−10) units and longer than 6. It is therefore a
        // full draw at speed 1000, and its upward aim of about 79° is clamped to 60°.
        Run("down 300 150", "up 200 -350");
        Vector2 velocity = Arrows().Last().GetComponent<Rigidbody2D>().velocity;
        Assert.Equal(1000, velocity.magnitude, 0);
        Assert.Equal(60, Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg, 0);
    }

    [Fact]
    public void ShortDragCancels()
    {
        Example.Start("Play");
        // A 75-pixel drag is 1.5 units, too short to shoot, so only the aim reset fires.
        Run("down 300 150", "up 225 150");
        Assert.Empty(Arrows());
        Assert.Equal(new[] { "resetAim" }, BaseGameManager.instance.hero.GetComponent<Animator>().triggers);
    }

    [Fact]
    public void NoShotWithoutAccessWhilePausedOrReloading()
    {
        Example.Start("Play");
        RagdollWithBow hero = BaseGameManager.instance.hero;
        hero.SetAccessShoot(false);
        Shoot();
        hero.SetAccessShoot(true);
        Time.timeScale = 0.0f;
        Shoot();
        Time.timeScale = 1.0f;
        Assert.Empty(Arrows());

        // The two shots come with no frame between them, so the second falls in the reload and
        // only one arrow exists.
        for (int i = 0; i < 2; i++)
        {
            hero.TouchBegan(new Vector2(-4, -2), false);
            hero.TouchEnded(new Vector2(-7.5f, -2), false);
        }
        Assert.Single(Arrows());
    }

    [Fact]
    public void HerosDeathLosesAndEndsShooting()
    {
        Example.Start("Play");
        Run("down 300 150", "up 125 150", "hit Hero/golova", "down 300 150", "up 125 150");
        // Two head hits take the hero from 3 to 0, which loses.
        Assert.Contains("hero=0 enemy=3 lives=- cart=- diamonds=0 result=lose", Run("hit Hero/golova"));
        Shoot();
        // Only the two earlier arrows remain; a shot after losing adds none.
        Assert.Equal(2, Arrows().Length);
    }

    [Fact]
    public void BodyHitCostsOneAndNoDiamond()
    {
        Example.Start("Play");
        Shoot();
        // A body hit takes the enemy from 3 to 2 and drops no diamond.
        Assert.Contains("enemy=2 lives=- cart=- diamonds=0", Run("hit Enemy/telo"));
        Assert.True(Example.Named("BloodMin"));
    }

    [Fact]
    public void CartStaysWithinTenStepsToTheRight()
    {
        Example.Start("PlayApple");
        // The cart is already at the left edge, so A leaves it at 0.
        Assert.Contains("cart=0", Run("key A", "wait 1"));
        for (int i = 0; i < 11; i++)
        {
            Run("key D", "wait 1");
        }
        // Eleven presses of 2 would reach 22; the cart stops at 20.
        Assert.Contains("cart=20", Run("wait 1"));
    }

    [Fact]
    public void RunningOutOfLivesLoses()
    {
        Example.Start("PlayBottles");
        Run("enter Bottle1 KillZone", "enter Bottle2 KillZone");
        // The third lost bottle takes lives to 0 and loses.
        Assert.Contains("lives=0 cart=- diamonds=0 result=lose", Run("enter Bottle3 KillZone"));
    }

    [Fact]
    public void PeerMessageTypes()
    {
        StartMatch();
        RagdollWithBow enemy = Enemy();
        Animator animator = enemy.GetComponent<Animator>();
        Run("peer 0 0 0 3.5 0");
        // A type 0 message sets no trigger, type 1 triggers aim, and type 2 turns the aim object.
        Assert.Empty(animator.triggers);
        Run("peer 1 0 0 0 0");
        Assert.Contains("aim", animator.triggers);
        float aim = enemy.aimObject.transform.eulerAngles.z;
        Run("peer 2 0 0 0 3.5");
        Assert.NotEqual(aim, enemy.aimObject.transform.eulerAngles.z);
    }
}
