/*
 * Drives the Player only through Level.Play and reads its status line for velocity, animator
 * bools, new sounds, particles, respawn triggers, camera height, scene and collectables, plus the
 * sprite's facing from localScale. xUnit runs the cases of one class one after another, which
 * matters because the engine and Input keep static state shared by every case.
 */
using UnityEngine;
using Xunit;

// Each case builds a fresh level with the start's builder, plays lines of its input and reads the last
// line it prints; the reflection's animator must match the player's after every line.
public class PlayerTests
{
    /// <summary>
    /// Columns: case name, level number, input lines joined by '|', and space-separated parts the
    /// last output must contain; pos=(-1.25,-0.05) in the respawn case is the level 3 start, -2 +
    /// 0.25 × 3.
    /// </summary>
    [Theory]
    [InlineData("walk left", 1, "5 d|5 a", "vel=(-1.60,0.00) anim=[Walking]")]
    [InlineData("walk right", 1, "5 d", "vel=(1.60,0.00) anim=[Walking]")]
    [InlineData("both keys stop", 1, "5 d|2 a d", "vel=(0.00,0.00) anim=[]")]
    [InlineData("jump, not again in the air", 1, "12 space", "vel=(0.00,3.84) anim=[Jumping] sounds=[jump]")]
    [InlineData("charge", 2, "10 a mouse:-1.5,5", "vel=(0.00,0.00) anim=[Charging]")]
    [InlineData("leap", 2, "10 a mouse:-1.5,5|2", "vel=(0.00,1.80) anim=[Jumping,Leeping] sounds=[jump]")]
    [InlineData("no leap at level 1", 1, "20 mouse:-1.75,5|2", "vel=(0.00,0.00) anim=[] sounds=[]")]
    [InlineData("hold cap", 2, "60 mouse:-1.5,5|2", "vel=(0.00,4.80)")]
    [InlineData("leap kept on its launch step", 2, "10 mouse:5,-0.05|2", "vel=(2.00,0.00) anim=[Leeping]")]
    [InlineData("leap ends on the ground", 2, "10 mouse:5,-0.05|2|10", "vel=(0.00,0.00) anim=[]")]
    [InlineData("look down", 2, "10 s mouse:-1.5,-5|2 s", "vel=(0.00,1.80) camera_y=-10.00")]
    [InlineData("jump out of a leap", 4, "10 mouse:5,5|5|2 space", "vel=(0.00,5.80) anim=[Jumping]")]
    [InlineData("no jump out of a leap below level 4", 3, "10 mouse:5,5|5|2 space", "anim=[Jumping,Leeping]")]
    [InlineData("fall", 3, "50 d|50", "sounds=[death] particles=True,True respawns=1")]
    [InlineData("respawn once", 3, "50 d|80", "pos=(-1.25,-0.05) sounds=[death] respawns=1")]
    [InlineData("two collected", 1, "1 collect collect", "scene=0")]
    [InlineData("finish", 1, "1 collect collect|1 collect", "scene=1")]
    [InlineData("ride", 1, "70 a|30 a space|50|40", "pos=(-5.29,0.95)")]
    [InlineData("step sound", 1, "30 d", "sounds=[step,step,step]")]
    public void Job(string job, int level_number, string lines, string expected)
    {
        // Input is static, but Play rewrites its held keys and mouse button on every line, so no
        // case carries input over from another.
        var level = new Level(level_number);
        string output = null;
        foreach (var line in lines.Split('|'))
        {
            output = level.Play(line);
            Assert.Equal(level.player.character_animator.bools, level.player.reflection_reference.bools);
        }
        // Parts are checked independently and in any order; a failure reports the case name with
        // the whole line.
        foreach (var part in expected.Split(' '))
        {
            Assert.True(output.Contains(part), job + ": " + output);
        }
    }

    [Fact]
    public void WalkingTurnsTheSprite()
    {
        var level = new Level(1);
        level.Play("5 a");
        // Five frames of a leave the x scale at -1; five of d turn it back to 1.
        Assert.Equal(-1, level.player.transform.localScale.x);
        level.Play("5 d");
        Assert.Equal(1, level.player.transform.localScale.x);
    }
}
