/*
 * Checks single rules behind the scenario tests with the same Start, Run and status-line pattern.
 * They cover clamping and refusal in the buy panel, which side of an enemy, door or block counts,
 * the mushroom and hint branches, keeping the best time, the step after the last level, and a dead
 * player ignoring contacts.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules and branches that the jobs rest on.
/// </summary>
public class RuleTests : Play
{
    [Fact]
    public void BuyFieldIsCappedAtTheAffordableAmountAndAtZero()
    {
        Start();
        Run("touch coin1 top", "touch coin2 top", "ButtonBuyClick");
        // -3 is raised to 0, while a typed space stays as it is and shows between "buy" and
        // "(Max:2)".
        Assert.Contains("panels buy 0 (Max:2)", Run("type -3"));
        Assert.Contains("panels buy   (Max:2)", Run("type  "));
    }

    [Fact]
    public void CommitRefusesZeroAndUnaffordableAmounts()
    {
        Start();
        // With score 10 the max is 1, and committing 0 is refused, so the panel stays open and
        // nothing is spent.
        Run("touch coin1 top", "ButtonBuyClick", "type 0");
        Assert.Contains("Pause at (0, 1) speed 0 parent - | score 10 bullets 0 lives 3 | panels buy 0 ", Run("ButtonCommitBuyClick"));
        // Setting the text directly skips the typing clamp, and commit still refuses 2 bullets
        // above the max.
        GameObject.Find("InputField").GetComponent<InputField>().text = "2";
        Assert.Contains("score 10 bullets 0 lives 3 | panels buy 2 ", Run("ButtonCommitBuyClick"));
    }

    [Fact]
    public void EnemyKilledOnlyFromItsDeadSide()
    {
        Start();
        // Contact from below kills the player and leaves the goomba.
        Assert.Contains("Dead at (0, 1) speed 0 parent - | score 0 ", Run("touch goomba bottom"));
        Assert.NotNull(GameObject.Find("goomba"));
    }

    [Fact]
    public void MushroomAtThreeLivesGivesScore()
    {
        Start();
        // At full lives the mushroom gives 50 points instead of a life.
        Assert.Contains("score 50 bullets 0 lives 3 ", Run("touch mushroom right"));
        Assert.Null(GameObject.Find("mushroom"));
    }

    [Fact]
    public void MagicDoorMetFromAWrongSideDoesNothing()
    {
        Start();
        // A side touch on the door starts no transport, and the pipe collider stays solid.
        Assert.Contains("Idle at (0, 1) ", Run("touch door left", "wait 2.1"));
        Assert.False(GameObject.Find("pipe").GetComponent<BoxCollider2D>().isTrigger);
    }

    [Fact]
    public void BlockHitWithoutUpwardSpeedStays()
    {
        Start();
        // Without a jump first, a hit on the brick from below neither scores nor breaks it.
        Assert.Contains("score 0 ", Run("touch brick bottom"));
        Assert.NotNull(GameObject.Find("brick"));
    }

    [Fact]
    public void NoBulletHintPastLevelTwo()
    {
        Start("Level3");
        // In Level3 the coin still scores 10, but no hint panel opens.
        Assert.Contains("score 10 bullets 0 lives 3 | panels - ", Run("touch coin1 top"));
    }

    [Fact]
    public void BestTimeKeptOnlyWhenFasterAndPausesNotCounted()
    {
        PlayerPrefs.SetFloat("Level2BEST", 1);
        Start();
        // Only the two 1 s waits count, not the 5 s pause, so time is 2; the saved best of 1 is
        // faster and stays.
        Assert.Contains("panels finish score 0 time 2 best 1", Run("wait 1", "ButtonPauseClick", "wait 5", "ButtonResumeClick", "wait 1", "touch flag top"));
        Assert.Equal(1, PlayerPrefs.GetFloat("Level2BEST", 0));
    }

    [Fact]
    public void NextAfterTheLastLevelGoesToTheMenu()
    {
        Start("Level3");
        // Next after finishing Level3 loads MainMenu.
        Assert.Equal("MainMenu", Run("touch flag left", "ButtonNextLevelClick"));
    }

    [Fact]
    public void ContactsIgnoredOnceDead()
    {
        Start();
        Run("touch pit top");
        // After the pit death, a side hit by the goomba leaves lives at 2.
        Assert.Contains("score 0 bullets 0 lives 2 ", Run("touch goomba left"));
    }
}
