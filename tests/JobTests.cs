/*
 * Plays whole game scenarios through the Play base. Each test starts a scene, feeds typed commands
 * (button names, keys, touches, waits) and checks the status line that the last command returns.
 * That line packs player state, position, speed, parent, score, bullets, lives, open panels, last
 * sound and music into one string, so most checks match a slice of it with Contains. Ads() drains
 * the console lines collected since its previous call, so a test calls it once to discard earlier
 * ad lines before checking what a later step prints.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One short test a job, played as a player would.
/// </summary>
public class JobTests : Play
{
    [Fact]
    public void StartLevelSetsUpHud()
    {
        // The status line below shows score 30 at start, so a Level2 start reads this stored total
        // instead of starting from zero.
        PlayerPrefs.SetInt("TOTAL_SCORE2", 30);
        // With MUSIC at 0 the music still reports playing, only muted.
        PlayerPrefs.SetInt("MUSIC", 0);
        Assert.Equal("Level2 Idle at (0, 1) speed 0 parent - | score 30 bullets 0 lives 3 | panels - | sound - | music playing (muted)", Start("Level2"));
        Assert.Equal("2", GameObject.Find("LevelText").GetComponent<Text>().text);
        // Starting a level prints two ad lines, banner removal then a load, which Ads() joins with
        // "; ".
        Assert.Equal("ad: remove banner; ad: load; ", Ads());
    }

    [Fact]
    public void WalkBothWaysAndSteerInTheAir()
    {
        Start();
        // Walking right at speed 4 sets localScale.x to -1, and walking left at -4 sets it back to
        // 1.
        Assert.Contains("Walking at (0, 1) speed 4 ", Run("ButtonMoveRightDown", "wait 0.02"));
        Assert.Equal(-1, PlayerController.Instance.transform.localScale.x);
        // ButtonMoveUp with false ends the button move, back to Idle at speed 0.
        Assert.Contains("Idle at (0, 1) speed 0 ", Run("ButtonMoveUp false", "wait 0.02"));
        Assert.Contains("Walking at (0, 1) speed -4 ", Run("key LeftArrow", "wait 0.02"));
        Assert.Equal(1, PlayerController.Instance.transform.localScale.x);
        Assert.Contains("Idle at (0, 1) speed 0 ", Run("release LeftArrow", "wait 0.04"));
        // Pressing right in the air keeps the Jumping state while speed becomes 3.99, and the jump
        // lifts y from 1 to 1.1.
        Assert.Contains("Jumping at (0, 1.1) speed 3.99 ", Run("ButtonJump", "ButtonMoveRightDown"));
    }

    [Fact]
    public void JumpOnlyFromTheGround()
    {
        Start();
        // A jump pressed while paused does nothing: the state stays Pause and y stays 1.
        Assert.Contains("Pause at (0, 1) ", Run("ButtonPauseClick", "ButtonJump", "wait 0.02"));
        Assert.Contains("Jumping at (0, 1.1) speed 0 parent - | score 0 bullets 0 lives 3 | panels - | sound jump", Run("ButtonResumeClick", "key Space"));
        // A second jump in the air leaves y at 1.1, so there is no double jump.
        Assert.Contains("Jumping at (0, 1.1)", Run("ButtonJump"));
        // Landing on the ground makes the next jump work again, lifting y from 1.1 to 1.2.
        Assert.Contains("Walking at (0, 1.1)", Run("touch ground top"));
        Assert.Contains("Jumping at (0, 1.2)", Run("ButtonJump"));
    }

    [Fact]
    public void FireKillsAnEnemy()
    {
        Start();
        // Firing with 0 bullets spawns no bullet.
        Run("key F");
        Assert.Null(GameObject.Find("bullet(Clone)"));
        // The flower grants 5 bullets (see PickUpCoinMushroomAndFlower), and one shot takes the
        // count to 4.
        Assert.Contains("bullets 4 ", Run("touch flower top", "key F"));
        Assert.Equal(-10, GameObject.Find("bullet(Clone)").GetComponent<Rigidbody2D>().velocity.x);
        // The third word names the object that makes the contact, here the bullet instead of the
        // player; the hit scores 100 and removes both objects.
        Assert.Contains("score 100 bullets 4 ", Run("touch goomba left bullet(Clone)"));
        Assert.Null(GameObject.Find("goomba"));
        Assert.Null(GameObject.Find("bullet(Clone)"));
    }

    [Fact]
    public void PickUpCoinMushroomAndFlower()
    {
        Start();
        // A coin adds 10 and, with 0 bullets, opens the hint panel.
        Assert.Contains("score 10 bullets 0 lives 3 | panels hint | sound coin", Run("touch coin1 top"));
        Assert.Null(GameObject.Find("coin1"));
        Assert.Contains("score 10 bullets 5 ", Run("touch flower left"));
        // A side hit by the goomba costs one life, 3 to 2, and after wait 2 the panels are clear.
        Assert.Contains("lives 2 | panels - ", Run("wait 3", "touch goomba left", "wait 2"));
        // The mushroom restores the lost life, 2 to 3.
        Assert.Contains("lives 3 ", Run("touch mushroom top"));
    }

    [Fact]
    public void BlocksPayOnceAndBringOutWhatTheyHide()
    {
        Start();
        // After a jump, a hit on the block from below scores 20, swaps its sprite to used and
        // brings out mushroom2.
        Assert.Contains("score 20 ", Run("ButtonJump", "touch block bottom"));
        Assert.Equal("used", GameObject.Find("block").GetComponent<SpriteRenderer>().sprite.name);
        Assert.NotNull(GameObject.Find("mushroom2"));
        // A second hit on the used block adds nothing.
        Assert.Contains("score 20 ", Run("touch block bottom"));
        // The brick breaks for 10 more, 20 to 30.
        Assert.Contains("score 30 ", Run("touch brick bottom"));
        Assert.Null(GameObject.Find("brick"));
        // Touching hidden from the left removes it; coin4 then adds 10, 30 to 40.
        Run("touch hidden left");
        Assert.Null(GameObject.Find("hidden"));
        Assert.Contains("score 40 ", Run("touch coin4 top"));
    }

    [Fact]
    public void MagicDoorTakesThePlayerToItsExit()
    {
        Start();
        // After entering the door from above, the player is still in WaitNew at the entrance at
        // 1.9 s.
        Assert.Contains("WaitNew at (0, 1)", Run("touch door top", "wait 1.9"));
        // By 2.0 s the player stands Idle at the exit, (25, 1).
        Assert.Contains("Idle at (25, 1)", Run("wait 0.1"));
    }

    [Fact]
    public void LandingKillsAnEnemyAndSideContactKillsThePlayer()
    {
        Start();
        // Landing on the goomba scores 100 and on the turtle 200, for 300 in total.
        Assert.Contains("score 100 ", Run("touch goomba top"));
        Assert.Null(GameObject.Find("goomba"));
        Assert.Contains("score 300 ", Run("touch turtle top"));
        Assert.Null(GameObject.Find("turtle"));
        Assert.Contains("Dead at", Run("wait 10", "touch turtle left"));
    }

    [Fact]
    public void DeathsCostLivesUntilTheGameIsLost()
    {
        Start();
        // The pit costs a life, 3 to 2, and plays die; y stays at 1.1, where the jump left it.
        Assert.Contains("Dead at (0, 1.1) speed 0 parent - | score 0 bullets 0 lives 2 | panels - | sound die", Run("touch ground top", "ButtonJump", "touch pit top"));
        // The player stays Dead for the first second and is back Idle at (0, 1) one second later.
        Assert.Contains("Dead at (0, 1) ", Run("wait 1"));
        Assert.Contains("Idle at (0, 1) ", Run("wait 1"));
        // This second death leaves one life; the following Ads() call clears earlier output so the
        // last check sees only what losing prints.
        Run("touch goomba left", "wait 2");
        Ads();
        // The third death opens the lose panel, plays gameover and stops the music.
        Assert.Contains("panels lose | sound gameover | music stopped", Run("touch goomba left"));
        Run("wait 1");
        Assert.Equal("ad: add banner; ad: show; ad: load; ", Ads());
    }

    [Fact]
    public void PlatformCarriesThePlayerUntilTheNextContact()
    {
        Start();
        // Standing on the platform makes it the player's parent.
        Assert.Contains("parent platform ", Run("touch platform top"));
        // A bottom contact naming the ground keeps the platform as parent, with the player at (10,
        // 1.5).
        Assert.Contains("at (10, 1.5) speed 0 parent platform ", Run("touch platform bottom ground"));
        // Landing on the ground clears the parent.
        Assert.Contains("parent - ", Run("touch ground top"));
    }

    [Fact]
    public void FinishCarriesTheScoreToTheNextLevel()
    {
        Start();
        // With no saved best, the finish panel shows time 2 from the wait and takes that time as
        // best.
        Assert.Contains("Win at (0, 1) speed 0 parent - | score 10 bullets 0 lives 3 | panels finish score 10 time 2 best 2", Run("touch coin1 top", "wait 2", "touch flag left"));
        // The level's score is saved under TOTAL_SCORE2, so Level2 starts with score 10.
        Assert.Equal(10, PlayerPrefs.GetInt("TOTAL_SCORE2", 0));
        Assert.Contains("Level2 Idle at (0, 1) speed 0 parent - | score 10 ", Run("ButtonNextLevelClick"));
    }

    [Fact]
    public void PauseAndResume()
    {
        Start();
        Assert.Contains("Pause at (0, 1)", Run("ButtonPauseClick"));
        // While paused, a side hit by the goomba costs no life and the music is stopped.
        Assert.Contains("lives 3 | panels - | sound pause | music stopped", Run("touch goomba left"));
        // Resume restarts the music; the last sound stays pause.
        Assert.Contains("Idle at (0, 1) speed 0 parent - | score 0 bullets 0 lives 3 | panels - | sound pause | music playing", Run("ButtonResumeClick"));
    }

    [Fact]
    public void SettingsAreSavedAndUsedAtTheNextStart()
    {
        Start();
        // The three ToogleMute calls step through music muted, then both muted, then only sound
        // muted, and the marks follow the muted channels.
        Assert.Contains("panels setting music-mark | sound - | music playing (muted)", Run("ToogleSettings", "ToogleMute true"));
        Assert.Contains("panels setting music-mark sound-mark | sound - (muted) | music playing (muted)", Run("ToogleMute false"));
        Assert.Contains("panels setting sound-mark | sound - (muted) | music playing", Run("ToogleMute true"));
        // The reset reloads the scene, but the sound mute and its mark remain, so the setting is
        // saved.
        Assert.Contains("panels - | sound - (muted) | music playing", Run("ToogleSettings", "ButtonResetGameClick"));
        Assert.Contains("panels setting sound-mark ", Run("ToogleSettings"));
    }

    [Fact]
    public void BuyBulletsWithTheScore()
    {
        Start();
        // Two coins give score 20. The buy panel pauses play and offers 2 with Max:2, which
        // matches 10 points per bullet.
        Assert.Contains("Pause at (0, 1) speed 0 parent - | score 20 bullets 0 lives 3 | panels buy 2 (Max:2)", Run("touch coin1 top", "touch coin2 left", "ButtonBuyClick"));
        // Typing 99 is capped at the max of 2.
        Assert.Contains("panels buy 2 (Max:2)", Run("type 99"));
        // Committing spends all 20 points on 2 bullets and closes the buy panel.
        Assert.Contains("Idle at (0, 1) speed 0 parent - | score 0 bullets 2 lives 3 | panels hint ", Run("ButtonCommitBuyClick"));
        // Opening and closing the panel without committing leaves score and bullets as they were.
        Assert.Contains("Idle at (0, 1) speed 0 parent - | score 0 bullets 2 lives 3 | panels hint ", Run("ButtonBuyClick", "ButtonCloseBuyClick"));
    }

    [Fact]
    public void SceneButtons()
    {
        Start();
        // Reset reloads Level1 with score 0 and brings coin1 back.
        Assert.StartsWith("Level1 Idle at (0, 1) speed 0 parent - | score 0 ", Run("touch coin1 top", "ButtonJump", "ButtonResetGameClick"));
        Assert.NotNull(GameObject.Find("coin1"));
        // Scene buttons return just the name of the scene they load.
        Assert.Equal("LevelSelect", Run("ButtonLevelClick"));
        Assert.Equal("MainMenu", Run("load Level1", "ButtonMenuClick"));
    }

    [Fact]
    public void AdsAtEachScreen()
    {
        Start();
        Ads();
        Run("ButtonPauseClick", "ButtonResumeClick", "ButtonBuyClick", "ButtonCloseBuyClick", "touch flag left");
        // The expected string lists, in order, every ad line printed by pause, resume, buy, close
        // and finish.
        Assert.Equal("ad: show; ad: load; ad: remove banner; ad: load; ad: show; ad: load; ad: remove banner; ad: load; ad: load; ad: add banner; ", Ads());
        Run("ButtonResetGameClick", "ButtonLevelClick");
        Assert.Equal("ad: remove banner; ad: load; ad: remove banner; ad: load; ad: add banner; ad: show; ad: load; ", Ads());
    }
}
